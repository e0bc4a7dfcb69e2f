/*
 * Hosts the local login page, checks the phone number and password the page sends through a
 * JavaScript bridge, then has the service verify them. On success it stores the number as
 * cuiUserName and restarts the launch flow at SplashActivity. Any other outcome shows a toast and
 * keeps the page open. The page can also open registration, which slides in over this activity.
 */
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using Java.Interop;
using AldeRo.CuiClass;
using AldeRo.WeiUser;

namespace AldeRo
{
    /// <summary>
    /// 登录页: 手机号和密码由服务验证
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class LoginActivity : AppCompatActivity
    {
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        private WebView wvLogin;
        /// <summary>
        /// Read from the cw_code string resource and sent as the first value in every login
        /// request.
        /// </summary>
        private string cwCode = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_login);

            wvLogin = FindViewById<WebView>(Resource.Id.wvLogin);
            cuiWebView.SetWebView(this, wvLogin, "file:///android_asset/login.html");
            wvLogin.AddJavascriptInterface(this, "cui");
            cwCode = Resources.GetString(Resource.String.cw_code);
        }

        /// <summary>
        /// 登录: "手机号,密码"
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiLogin(string returnMsg)
        {
            // Bridge calls come off the UI thread, and toasts and activity changes need it, so all
            // the work runs inside this action.
            RunOnUiThread(() =>
            {
                // Only the first two comma-separated parts are used, with spaces, tabs and line
                // breaks removed. For example, " 13800000000 ,abc123\n" gives mobile 13800000000
                // and password abc123. With no comma the password is empty and fails the length
                // check.
                var mobile = returnMsg.Split(',')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var passwd = returnMsg.Split(',').Length > 1 ? returnMsg.Split(',')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "") : "";
                // Requires eleven digits: a leading 1, then a digit from 3 to 9.
                if (string.IsNullOrWhiteSpace(mobile) || !Regex.IsMatch(mobile.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    Toast.MakeText(ApplicationContext, "请输入正确的手机号码...", ToastLength.Short).Show();
                    return;
                }
                // Length is counted after whitespace is removed, so 6 to 18 characters pass.
                if (passwd.Length < 6 || passwd.Length > 18)
                {
                    Toast.MakeText(ApplicationContext, "请输入6-18位密码...", ToastLength.Short).Show();
                    return;
                }
                CuiUser cuiUser = new CuiUser();
                var cuiT = cuiUser.UserLogin(new[] { cwCode, mobile, passwd });
                if (cuiT == "cuiok")
                {
                    //保存账号, 按已登录用户的启动流程继续
                    var cuiInfoEdit = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).Edit();
                    cuiInfoEdit.PutString("cuiUserName", mobile);
                    cuiInfoEdit.Apply();
                    Toast.MakeText(ApplicationContext, "登录成功...", ToastLength.Short).Show();
                    Intent cuiIntent = new Intent(this, typeof(SplashActivity));
                    StartActivity(cuiIntent);
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                    // Finish removes the login page from the back stack before its WebView is
                    // destroyed.
                    Finish();
                    systemSet.DestroyWebView(wvLogin);
                }
                else if (cuiT == "cuino")
                {
                    Toast.MakeText(ApplicationContext, "密码错误，请重新输入...", ToastLength.Short).Show();
                }
                else if (cuiT == "cuinouser")
                {
                    Toast.MakeText(ApplicationContext, "该账号不存在，请先注册...", ToastLength.Short).Show();
                }
                else
                {
                    // Any reply other than the three known codes ends up here.
                    Toast.MakeText(ApplicationContext, "当前网络不稳定，请重试...", ToastLength.Short).Show();
                }
            });
        }

        /// <summary>
        /// 去注册
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiToRegister()
        {
            RunOnUiThread(() =>
            {
                Intent cuiIntent = new Intent(this, typeof(RegisterActivity));
                StartActivity(cuiIntent);
                // This activity is not finished, so pressing back in registration returns here.
                OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            });
        }
    }
}
