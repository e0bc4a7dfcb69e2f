/*
 * Process-wide mutable values shared by the activities: pending file-picker callbacks and their
 * request code, the camera photo location, page refresh loop flags, and the payment ids that
 * WechatPay reads.
 */
using Android.Webkit;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 全局静态值
    /// </summary>
    public static class StaticClass
    {
        //页面选择文件的回调 (旧接口和新接口)
        public static IValueCallback systemChooseFile;
        public static IValueCallback systemChooseFileNew;
        public static int systemChooseFileResultCode = 1001;

        //拍照文件
        public static Android.Net.Uri cameraPhotoUri;
        public static string cameraPhotoPath;

        //页面刷新循环标记
        public static bool isDoMainChatWhile = false;
        public static bool isDoMainChatCenterWhile = false;
        public static bool isDoMoneyOrderWhile = false;

        //微信支付
        public static string WXAPPID = "wxaldero00000001";
        public static string PartnerID = "1000000001";
    }
}
