/*
 * Hosts the material page in a WebView, choosing mainmaterialb.html for user type "1" and
 * mainmateriala.html for every other value. The page script calls back through the "cui"
 * interface. The navigation calls start activities through Parent.StartActivityForResult, so their
 * results go to the parent activity. HandleActivityResult reloads the page data when it is handed
 * request 222 with the matching extra. cuiMainMaterialLoadHtml uses stored preferences to decide
 * whether a share reminder flag is sent. The static bigImg records whether a large image is open,
 * so the Back key can close it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AldeRo.CuiClass;
using AldeRo.WeiMaterial;
using System;

namespace AldeRo
{
    /// <summary>
    /// Rotation is handled in place, so the page, and any large image it shows, is not reloaded on
    /// rotation.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainMaterialActivity : AppCompatActivity
    {
        SystemSet systemSet = new SystemSet();
        CuiWebView cuiWebView = new CuiWebView();
        private WebView wvMainMaterial;
        /// <summary>
        /// Static, so the value is shared by every instance of this activity. The page sets it
        /// through cuiCheckBigImg; OnKeyDown reads it and resets it to "0".
        /// </summary>
        public static string bigImg = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainmaterial);        
            wvMainMaterial = FindViewById<WebView>(Resource.Id.wv_mainmaterial);

            // A missing key gives "", which falls to the last branch and loads the same page as
            // type "0".
            string cuiUserType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            string cuiHtmlUrl;
            //判断账户类型 0普通用户 1商家用户
            if (cuiUserType == "0")
            {             
                cuiHtmlUrl = "file:///android_asset/mainmateriala.html";
            }
            else if (cuiUserType == "1")
            {              
                cuiHtmlUrl = "file:///android_asset/mainmaterialb.html";
            }
            else
            {                                                
                cuiHtmlUrl = "file:///android_asset/mainmateriala.html";
            }          
            cuiWebView.SetWebView(this, wvMainMaterial, cuiHtmlUrl);
            wvMainMaterial.AddJavascriptInterface(this, "cui");
           
            CuiActivityLoad();
        }
        private void CuiActivityLoad()
        {

        }
        /// <summary>
        /// Started through Parent, so the result goes to the parent activity. Request 222 is also
        /// used by mainMaterialB, so HandleActivityResult tells the two apart by the returned
        /// extra.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void mainMaterialA()
        {
            RunOnUiThread(() =>
            {
                var carFindIntent = new Intent(this, typeof(CarFindActivity));
                Parent.StartActivityForResult(carFindIntent, 222);
                OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            });
        }
        /// <summary>
        /// "1" is the only value MainMaterialCenterActivity accepts. Its cuiReturnWithDoThing
        /// writes the "cuiMainMaterialValue" extra that HandleActivityResult checks.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void mainMaterialB()
        {
            RunOnUiThread(() =>
            {
                string returnValue = "1";
                var mainMaterialCenterIntent = new Intent(this, typeof(MainMaterialCenterActivity));
                mainMaterialCenterIntent.PutExtra("cuiMainMaterialCenterValue", returnValue);
                Parent.StartActivityForResult(mainMaterialCenterIntent, 222);
                OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            });
        }
        /// <summary>
        /// Uses request 111, which HandleActivityResult ignores. The page's share prompt is closed
        /// right after the business center is opened.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void mainMaterialToShare()
        {
            RunOnUiThread(() =>
            {
                string returnValue = "0";
                var mainBusinessCenterIntent = new Intent(this, typeof(MainBusinessCenterActivity));
                mainBusinessCenterIntent.PutExtra("cuiMainBusinessCenterValue", returnValue);
                Parent.StartActivityForResult(mainBusinessCenterIntent, 111);
                OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
                wvMainMaterial.EvaluateJavascript("closeOpenShare()", null);
            });
        }
        /// <summary>
        /// All work is posted to the UI thread because it calls EvaluateJavascript. An empty stored
        /// phone sends the user to login. Type "1" receives just the phone; other types receive
        /// "flag,phone", where flag "1" asks the page to show the share reminder.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiMainMaterialLoadHtml()
        {
            RunOnUiThread(() =>
            {
                var cuiOpenShareTime = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                //获取缓存中的手机号
                string cuiPhoneNum = cuiOpenShareTime.GetString("cuiUserName", "");
                //获取缓存中的type值
                string cuiUserType = cuiOpenShareTime.GetString("cuiUserType", "");
                //检查是否为空
                if (!string.IsNullOrWhiteSpace(cuiPhoneNum))
                {
                    // Merchants get the bare phone number, with no reminder flag.
                    if (cuiUserType == "1")
                    {
                        //传回js
                        wvMainMaterial.EvaluateJavascript("showMainMaterialMsg('" + cuiPhoneNum + "')", null);
                    }
                    else
                    {
                        //获取缓存中记录的打开分享提醒时期
                        string cuiIsOpenShareTips = cuiOpenShareTime.GetString("cuiIsOpenShareTips", "");
                        //获取当前时间
                        string cuiShortTime = cuiOpenShareTime.GetString("cuiShortTime", "");
                        // Both values are stored strings. When they match, the reminder has
                        // already been decided for that date, so flag "0" is sent without
                        // recomputing.
                        if (!string.IsNullOrWhiteSpace(cuiIsOpenShareTips) && cuiIsOpenShareTips == cuiShortTime)
                        {
                            wvMainMaterial.EvaluateJavascript("showMainMaterialMsg('0," + cuiPhoneNum + "')", null);                             
                        }
                        else
                        {
                            //获取缓存中记录的登录时刻
                            string cuiDateTime = cuiOpenShareTime.GetString("cuiUserTime", "");
                            //获取配置当前时间内隔多少天提醒一次
                            string cuiCenterTime = cuiOpenShareTime.GetString("cuiShareDay", "");
                            // The flag is "1" only when strictly more days than cuiShareDay have
                            // passed. For example, with cuiShareDay "7", a gap of 8 days sends
                            // '1,' and a gap of 7 days sends '0,'.
                            if (!string.IsNullOrWhiteSpace(cuiDateTime))
                            {
                                //比较天数
                                DateTime cuiStart = Convert.ToDateTime(Convert.ToDateTime(cuiDateTime).ToString("yyyy-MM-dd"));
                                DateTime cuiEnd = Convert.ToDateTime(cuiShortTime);
                                TimeSpan timeSpan = cuiEnd.Subtract(cuiStart);
                                if (timeSpan.Days > Convert.ToInt32(cuiCenterTime))
                                {
                                    wvMainMaterial.EvaluateJavascript("showMainMaterialMsg('1," + cuiPhoneNum + "')", null);
                                }
                                else
                                {
                                    wvMainMaterial.EvaluateJavascript("showMainMaterialMsg('0," + cuiPhoneNum + "')", null);
                                }
                            }
                            else
                            {
                                // With no stored login time, the reminder is always requested.
                                wvMainMaterial.EvaluateJavascript("showMainMaterialMsg('1," + cuiPhoneNum + "')", null);
                            }
                            // Storing cuiShortTime makes later loads with the same cuiShortTime
                            // take the '0,' branch above. Apply writes asynchronously.
                            ISharedPreferencesEditor cuiInfoA = cuiOpenShareTime.Edit();
                            cuiInfoA.PutString("cuiIsOpenShareTips", cuiShortTime);
                            //更新分享提醒日期
                            cuiInfoA.Apply();
                        }
                    }
                }
                else
                {
                    // Clears the stored user info, opens LoginActivity and finishes this screen.
                    ToLoginActivity();
                }

            });
        }
        /// <summary>
        /// The like is recorded with phone, agent user and mill name. Only the reply "cuiok" opens
        /// MainChatCenterActivity, passing "agentUser,factory"; any other reply shows a retry
        /// toast.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiMaterialLikeMe(string cuiAgentUserName, string cuiFactoryName)
        {
            RunOnUiThread(() =>
            {
                var cuiInfoA = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                //获取缓存中的手机号
                string cuiPhoneNum = cuiInfoA.GetString("cuiUserName", "");
                string[] cuiMsgArr = { cuiPhoneNum, cuiAgentUserName, cuiFactoryName };
                WeiChat.CuiChat cuiChat = new WeiChat.CuiChat();
                //点赞记录
                if (cuiChat.DoLikeUser(cuiMsgArr) == "cuiok")
                {
                    //提示点完赞请速度去聊天
                    Toast.MakeText(Application.Context, "快和朋友们一起互动聊天吧", ToastLength.Short).Show();
                    //拼接参数
                    string cuiChatMsg = cuiAgentUserName+","+cuiFactoryName;
                    //跳转至钢厂聊天页面
                    var mainChatCenterIntent = new Intent(this, typeof(MainChatCenterActivity));
                    mainChatCenterIntent.PutExtra("cuiMainChatCenterValue", cuiChatMsg);
                    StartActivity(mainChatCenterIntent);
                    OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
                }
                else
                {
                    Toast.MakeText(Application.Context, "操作失败，请重试...", ToastLength.Short).Show();
                }
            });

        }
        /// <summary>
        /// The stripped text is used as the material guid; if it is empty, nothing happens. On
        /// "cuiok" the unstripped returnMsg is echoed to showMaterialLikeMsg. A failed update gives
        /// no feedback.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiUpdateMaterialLike(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                string cuiMaterialGuid = returnMsg.Replace(" ", "")
                               .Replace("\r", "")
                               .Replace("\n", "")
                               .Replace("\t", "");
                if (cuiMaterialGuid != "")
                {                  
                    CuiMaterial cm = new CuiMaterial();
                    string[] cuiMaterial = { cuiMaterialGuid };
                    string cuiMaterialLike = cm.UpdateMaterialLike(cuiMaterial);
                    if (cuiMaterialLike == "cuiok")
                    {
                        wvMainMaterial.EvaluateJavascript("showMaterialLikeMsg('"+ returnMsg + "')", null);
                    }
                }
            });
        }
        /// <summary>
        /// Not an override; a caller has to hand results in. Only request 222 with result Ok and
        /// the extra "mainmaterialcenter" triggers a reload, which cuiMainMaterialLoadHtml posts to
        /// the UI thread itself.
        /// </summary>
        internal void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok && requestCode == 222 && data.GetStringExtra("cuiMainMaterialValue") == "mainmaterialcenter")
            {
                cuiMainMaterialLoadHtml();
            }
        }
        //显示提示信息
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            // Whitespace characters are stripped before the toast, as in the other activities.
            RunOnUiThread(() =>
            {
                //消除空格
                string cuiReturn = returnMsg.Replace(" ", "")
                        .Replace("\r", "")
                        .Replace("\n", "")
                        .Replace("\t", "");

                //提示
                Toast.MakeText(Application.Context, cuiReturn, ToastLength.Short).Show();
            });
        }
        //跳转至从我开始
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiToMainMyPage(string phoneNum)
        {
            // The phone number from the page is passed through unchanged as the extra.
            RunOnUiThread(() =>
            {
                string returnValue = phoneNum;
                var mainMyPageIntent = new Intent(this, typeof(MainMyPageActivity));
                mainMyPageIntent.PutExtra("cuiMainMyPageValue", returnValue);
                StartActivity(mainMyPageIntent);
                OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            });
        }
        //跳转登录页面
        private void ToLoginActivity()
        {
            systemSet.ClearUserInfo(this);
            Intent intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            Finish();
        }
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            // The page sends "1" while a large image is open. Whitespace is stripped, so " 1\n"
            // still counts as open.
            RunOnUiThread(() =>
            {
                bigImg = returnMsg.Replace(" ", "")
                                .Replace("\r", "")
                                .Replace("\n", "")
                                .Replace("\t", "");
            });
        }
        //重写返回事件
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // When an image is open, Back hides it, resets the flag and consumes the key by
            // returning true. Otherwise Back returns false without calling base. Other keys go to
            // base.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    //隐藏大图
                    wvMainMaterial.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return base.OnKeyDown(keyCode, e);
        }
    }
}
