/*
 * Window setup for three kinds of screens, removal of stored user data, and WebView teardown. All
 * data lives in the "AldeRoInfo" preferences shared with the activities. CreatSetStart writes
 * device facts there, and ClearUserInfo removes only its listed keys, so entries such as
 * aldeRoSystem and cuiShowGuide remain.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Webkit;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 全局窗口状态和用户缓存
    /// </summary>
    public class SystemSet
    {
        //启动页: 全屏; 记下本机的设备码、安卓版本和屏幕尺寸 (启动的使用记录发送它们)
        public void CreatSetStart(Activity activity)
        {
            activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
            var cuiMetrics = activity.Resources.DisplayMetrics;
            var cuiInfoEdit = activity.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).Edit();
            cuiInfoEdit.PutString("cuiPhoneCode", Settings.Secure.GetString(activity.ContentResolver, Settings.Secure.AndroidId));
            cuiInfoEdit.PutString("cuiAndroidVersion", Build.VERSION.Release);
            // Stored as width*height in pixels, for example "1080*2340".
            cuiInfoEdit.PutString("cuiScreen", cuiMetrics.WidthPixels + "*" + cuiMetrics.HeightPixels);
            cuiInfoEdit.Apply();
        }

        //开屏广告页: 全屏, 透明状态栏
        public void CreatSetSplashAd(Activity activity)
        {
            activity.Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TranslucentStatus);
        }

        //普通页面: 非全屏, 白色状态栏
        public void CreatSetMain(Activity activity)
        {
            activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
            // The status bar colour is applied only while the window draws the system bar
            // backgrounds, so this flag is added before the colour is set.
            activity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            activity.Window.StatusBarColor = Color.White;
        }

        //清除用户缓存 (系统设置保留)
        public void ClearUserInfo(Context context)
        {
            var cuiInfoEdit = context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).Edit();
            // Only these keys are removed. A user key stored elsewhere but missing from this list
            // survives the clear.
            foreach (var key in new[] { "cuiUserName", "cuiOldUserName", "cuiUserNickName", "cuiUserAvatar", "cuiUserCallPhone", "cuiUserType", "cuiUserNoticeKind", "cuiUserState", "cuiUserMyMoney", "cuiUserProbationTime", "cuiUserVipTime", "cuiUserVipType", "cuiUserPhoneLBS", "cuiUserControlArea", "cuiUserNewLoginTime", "cuiUserTime", "cuiIsAccount", "cuiAccountTypePrice" })
            {
                cuiInfoEdit.Remove(key);
            }
            cuiInfoEdit.Apply();
        }

        //释放WebView
        public void DestroyWebView(WebView webView)
        {
            // A null WebView is ignored. The steps stop loading, drop history and child views,
            // then destroy it; after that the WebView must not be used.
            if (webView != null)
            {
                webView.StopLoading();
                webView.ClearHistory();
                webView.RemoveAllViews();
                webView.Destroy();
            }
        }
    }
}
