/*
 * Shows a local official-news page in a WebView, linked to native code through the "cui"
 * JavaScript object. After load, the page calls cuiMainChatOfficialLoadHtml, which checks the
 * stored user, fetches news for the stored user type with cwCode, and passes the result back
 * through showMainOfficialMsg. Unlike the chat screen, it starts no polling, and CuiActivityLoad
 * does nothing. An invalid stored user clears the user info and leads to login.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Webkit;
using Android.Content;
using Android.Runtime;
using Xamarin.Essentials;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using System.Text.RegularExpressions;
using Java.Interop;
using AldeRo.WeiChat;
using AldeRo.CuiClass;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MainChatOfficialActivity : AppCompatActivity, View.IOnClickListener
    {
        private string cwCode = "";
        readonly SystemSet systemSet = new SystemSet();
        readonly CuiWebView cuiWebView = new CuiWebView();

        // 指定的界面WebView
        private WebView wvMainChatOfficial;

        // 重写载入界面
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // 设置沉浸状态栏
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainchatofficial);
            // 设置Toolbar
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.mainchatofficial_toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationOnClickListener(this);

            // WebView加载页面
            wvMainChatOfficial = FindViewById<WebView>(Resource.Id.wvMainChatOfficial);
            // A fixed title, shown in the layout's TextView because the toolbar title is blanked.
            string MainTitle = "官方简讯";
            string Login_filename = "file:///android_asset/mainchatofficial.html";
            // 设置WebView
            cuiWebView.SetWebView(this, wvMainChatOfficial, Login_filename);
            // 绑定JS到域名为cui的JS方法
            // 可以通过window.cui调用
            wvMainChatOfficial.AddJavascriptInterface(this, "cui");
            // 显示标题
            FindViewById<TextView>(Resource.Id.tv_mainchatofficial_title).Text = MainTitle;

            // 获取安全码
            cwCode = Resources.GetString(Resource.String.cw_code);

            // Called last so cwCode is already read, although the loader itself does nothing.
            CuiActivityLoad();
        }

        // 加载程序
        private void CuiActivityLoad()
        {
        }

        // 转换为JS字符串内容
        private static string ToJsString(string value)
        {
            // Backslashes are escaped before quotes and line breaks, so the added escapes are not
            // doubled; it's becomes it\'s.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        // 获取官方简讯
        [JavascriptInterface]
        [Export("cuiMainChatOfficialLoadHtml")]
        public void cuiMainChatOfficialLoadHtml()
        {
            // The fetch and the WebView update both run inside this UI-thread callback, so the
            // screen waits for the fetch to finish.
            this.RunOnUiThread(() =>
            {
                try
                {
                    // 获取用户信息
                    ISharedPreferences cuiUserGet = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                    // 获取用户名
                    string cuiUserName = cuiUserGet.GetString("cuiUserName", "");
                    // May be "" if no type was stored; it is sent as is.
                    string userType = cuiUserGet.GetString("cuiUserType", "");

                    // 检查用户名是否合格
                    if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        // The user name is used only for the check above; the request carries just
                        // cwCode and the user type.
                        string[] valueStringArray = new string[] { cwCode, userType };

                        // 获取微信处理类
                        CuiChat cuiChat = new CuiChat();
                        // An empty or sentinel reply ("cuinothing", "cuivalueerror", "cuierror")
                        // is replaced by the placeholder below; an exception also shows the
                        // placeholder.
                        string cuiMainChatOfficialMsg = cuiChat.ShowOfficialMsg(valueStringArray);

                        // 如果数据获取失败，返回错误
                        if (!string.IsNullOrWhiteSpace(cuiMainChatOfficialMsg)
                            && cuiMainChatOfficialMsg != "cuinothing"
                            && cuiMainChatOfficialMsg != "cuivalueerror"
                            && cuiMainChatOfficialMsg != "cuierror")
                        {
                            wvMainChatOfficial.EvaluateJavascript("showMainOfficialMsg('" + ToJsString(cuiMainChatOfficialMsg) + "')", null);
                        }
                        else
                        {
                            cuiMainChatOfficialMsg = "暂无信息";
                            wvMainChatOfficial.EvaluateJavascript("showMainOfficialMsg('" + ToJsString(cuiMainChatOfficialMsg) + "')", null);
                        }
                    }
                    else
                    {
                        // Clears the stored user, opens login and closes this screen.
                        ToLoginActivity();
                        }
                        }
                        catch
                        {
                        // 出错时页面也显示占位信息
                        wvMainChatOfficial.EvaluateJavascript("showMainOfficialMsg('暂无信息')", null);
                        }
                        });
        }

        // Toast提示
        [Export("cuiShowToast")]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            this.RunOnUiThread(() =>
            {
                // All whitespace is removed before showing, so "no data" appears as "nodata".
                string cuiShowMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");

                Toast.MakeText(ApplicationContext, cuiShowMsg, ToastLength.Short).Show();
            });
        }

        // 跳转到"登录"界面
        private void ToLoginActivity()
        {
            // 退出系统(清空缓存的用户信息)
            systemSet.ClearUserInfo(this);
            // 返回到"登录"界面
            Intent intentLogin = new Intent(this, typeof(LoginActivity));
            StartActivity(intentLogin);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // 关闭当前界面
            this.Finish();
        }

        public void OnClick(View v)
        {
            DoFinish();
        }

        // 监听返回键
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // There is no big-image state here, so any back-key press closes the screen and then
            // still reaches the base class.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                DoFinish();
            }

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// There is no polling flag to clear here; the activity is finished and its WebView is
        /// destroyed.
        /// </summary>
        private void DoFinish()
        {
            this.Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // 销毁WebView
            systemSet.DestroyWebView(wvMainChatOfficial);
        }
    }
}
