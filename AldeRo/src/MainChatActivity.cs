/*
 * Hosts the chat list page in a WebView and exposes this activity to its JavaScript as "cui", so
 * the page can load the group chat list, open the personal centre, the official group, the
 * money/order screen, a chat circle or a user's page, show toasts and open the dialer. OnCreate
 * starts a background loop that runs while the shared static StaticClass.isDoMainChatWhile is true
 * and, every 5 seconds, gets cuiMainChatLoadHtml run on the UI thread. That method queries
 * CuiChat.ShowChatList with cwCode and the stored user name and passes "user??result" to the
 * page's showMainChatMsg. This file only sets the flag to true, so the loop continues until it
 * becomes false or an exception ends it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AldeRo.CuiClass;
using AldeRo.WeiChat;
using Java.Interop;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Action = System.Action;

namespace AldeRo
{
    /// <summary>
    /// These configuration changes are handled without recreating the activity, so the page, and
    /// OnCreate with its polling thread, are not restarted on rotation or keyboard changes.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class MainChatActivity : AppCompatActivity
    {
        private WebView wvMainChat;  //WebView对象

        readonly SystemSet systemSet = new SystemSet();  //实例化系统设置方法类
        readonly CuiWebView cuiWebView = new CuiWebView();  //实例化WebView方法类
        /// <summary>
        /// Set to "0" in OnCreate and only read in CuiActivityLoad; nothing in this class changes
        /// it, so each OnCreate starts a polling thread.
        /// </summary>
        private string thisWebViewState = "0";  //该WebView的状态

        //WebView加载HTML
        private string cwCode = "";  //网页中的cw的标识码

        //Activity加载动作
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainchat);  //加载指定布局文件

            //获取布局中的控件
            wvMainChat = FindViewById<WebView>(Resource.Id.wvMainChat);
            //设置webview加载本地html文件
            var url = "file:///android_asset/mainchat.html";
            thisWebViewState = "0";
            cuiWebView.SetWebView(this, wvMainChat, url);
            wvMainChat.AddJavascriptInterface(this, "cui");
            cwCode = Resources.GetString(Resource.String.cw_code);

            //调用Activity加载方法
            CuiActivityLoad();
        }

        //Activity加载方法
        private void CuiActivityLoad()
        {
            if (thisWebViewState == "0")
            {
                // The flag is set before the thread starts, so the loop's first check passes;
                // because it is static, any instance clearing it stops every loop that reads it.
                StaticClass.isDoMainChatWhile = true;
                new Thread(ChatPushTimer).Start();
            }
        }

        //消息推送方法
        private void ChatPushTimer()
        {
            try
            {
                // Each pass asks for a refresh and then waits 5000 ms, so the list is refreshed
                // about every 5 seconds.
                while (StaticClass.isDoMainChatWhile)
                {
                    GetChatPush();
                    Thread.Sleep(5000);
                }
            }
            catch
            {
            }
        }

        //执行任务
        private void GetChatPush()
        {
            // A short-lived thread only posts to the UI thread; cuiMainChatLoadHtml posts again,
            // and RunOnUiThread runs immediately when already on the UI thread, so the query
            // itself runs on the UI thread.
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    //调用拉取方法
                    cuiMainChatLoadHtml();
                });
            }).Start();
        }

        //*加载数据列表数据
        [Export]
        [JavascriptInterface]
        public void cuiMainChatLoadHtml()
        {
            // All work, including the ShowChatList request, runs on the UI thread; the empty catch
            // swallows any exception, so a failed refresh leaves the page showing its previous
            // content.
            RunOnUiThread(() =>
            {
                try
                {
                    string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                    // The trimmed name must be 11 characters: "1", one character from the
                    // bracketed class, then nine digits; anything else clears the account via
                    // ToLoginActivity.
                    if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        //执行查询群聊列表
                        string[] doWithSelectChatArr = { cwCode, cuiUserName };
                        CuiChat cuiChat = new CuiChat();
                        // The request array is cwCode then the user name.
                        string selectObj = cuiChat.ShowChatList(doWithSelectChatArr);
                        //返回查询群聊列表
                        if (!string.IsNullOrWhiteSpace(selectObj) && selectObj != "cuinothing" && selectObj != "cuivalueerror" && selectObj != "cuierror")
                        {
                            //有查到数据
                            wvMainChat.EvaluateJavascript("showMainChatMsg('" + JsString(cuiUserName + "??" + selectObj) + "')", null);
                        }
                        else
                        {
                            //没查到数据
                            selectObj = "暂无群聊";
                            // The user name and the text are joined with "??" so the page gets
                            // both in one argument, e.g. "13800000000??暂无群聊" when nothing was
                            // found or a marker came back.
                            wvMainChat.EvaluateJavascript("showMainChatMsg('" + JsString(cuiUserName + "??" + selectObj) + "')", null);
                        }
                    }
                    else
                    {
                        //跳转登录界面
                        ToLoginActivity();
                    }
                }
                catch
                {
                }
            });
        }

        //*沟通标题组跳转个人中心
        [Export]
        [JavascriptInterface]
        public void mainChatToMainMineCenterDoPropose()
        {
            RunOnUiThread(() =>
            {
                //提取个人类别
                string userType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
                // The stored "cuiUserType" picks the extra: "0" sends "0,10", "1" sends "1,11",
                // and any other value, including a missing one, sends "2,9".
                if (userType == "0")
                {
                    string doorType = "0,10";  //没有descId的Type：0
                    Intent mainMineCenterIntent = new Intent(this, typeof(MainMineCenterActivity));
                    mainMineCenterIntent.PutExtra("cuiMainMineCenterValue", doorType);
                    StartActivity(mainMineCenterIntent);
                    OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
                }
                else if (userType == "1")
                {
                    string doorType = "1,11";  //没有descId的Type：1
                    Intent mainMineCenterIntent = new Intent(this, typeof(MainMineCenterActivity));
                    mainMineCenterIntent.PutExtra("cuiMainMineCenterValue", doorType);
                    StartActivity(mainMineCenterIntent);
                    OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
                }
                else
                {
                    string doorType = "2,9";  //没有descId的Type：2
                    Intent mainMineCenterIntent = new Intent(this, typeof(MainMineCenterActivity));
                    mainMineCenterIntent.PutExtra("cuiMainMineCenterValue", doorType);
                    StartActivity(mainMineCenterIntent);
                    OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
                }
            });
        }

        //点击进入官方群聊
        [Export]
        [JavascriptInterface]
        public void mainChatOfficial()
        {
            RunOnUiThread(() =>
            {
                Intent mainChatOfficialIntent = new Intent(this, typeof(MainChatOfficialActivity));
                StartActivity(mainChatOfficialIntent);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            });
        }

        //点击进入聊天红包/订单
        [Export]
        [JavascriptInterface]
        public void mainChatMoneyOrder()
        {
            RunOnUiThread(() =>
            {
                Intent moneyOrderIntent = new Intent(this, typeof(MoneyOrderActivity));
                StartActivity(moneyOrderIntent);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            });
        }

        //*进入聊天界面沟通圈
        [JavascriptInterface]
        [Export]
        public void mainChatQuan(string mainchatHtmlReturn)
        {
            RunOnUiThread(() =>
            {
                // The page's value is passed unchanged as the "cuiMainChatCenterValue" extra.
                string doorType = mainchatHtmlReturn;  //没有descId的Type：0或1或2
                Intent mainChatCenterIntent = new Intent(this, typeof(MainChatCenterActivity));
                mainChatCenterIntent.PutExtra("cuiMainChatCenterValue", doorType);
                StartActivity(mainChatCenterIntent);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            });
        }

        //处理activity返回时执行任务
        internal void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok && requestCode == 444)
            {
                // Only a result of Ok with request code 444 and the extra "mainchatb" triggers a
                // refresh; cuiMainChatLoadHtml posts its work to the UI thread itself.
                string small = data.GetStringExtra("cuiMainChatValue");
                if (small == "mainchatb")
                {
                    //更新当前界面
                    cuiMainChatLoadHtml();
                }
            }
        }

        //手机端界面Toast展示消息
        [JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // All spaces, CR, LF and tabs are removed, including those between words.
                string showMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, showMsg, ToastLength.Short).Show();
            });
        }

        //手机端进行打电话任务
        [Export]
        [JavascriptInterface]
        public void cuiCallPhone(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                // The DIAL action only opens the dialer with the number filled in; the call is not
                // placed.
                Intent phoneIntent = new Intent("android.intent.action.DIAL");
                Uri uri = Uri.Parse("tel:" + phoneNum);
                phoneIntent.SetData(uri);
                StartActivity(phoneIntent);
            });
        }

        //点击进入个人中心
        [JavascriptInterface]
        [Export]
        public void cuiToMainMyPage(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                // The page's value, named phoneNum, is passed unchanged as the
                // "cuiMainMyPageValue" extra.
                string doorType = phoneNum;
                Intent mainMyPageIntent = new Intent(this, typeof(MainMyPageActivity));
                mainMyPageIntent.PutExtra("cuiMainMyPageValue", doorType);
                StartActivity(mainMyPageIntent);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            });
        }

        //将文本转为JavaScript单引号字符串内容
        private static string JsString(string value)
        {
            // Escapes text for a single-quoted JavaScript literal; the extra capacity leaves room
            // for escape sequences.
            StringBuilder sb = new StringBuilder(value.Length + 16);
            foreach (char c in value)
            {
                switch (c)
                {
                    // Backslash, quotes, CR and LF are escaped so the text cannot end the literal
                    // or break its line.
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '<': sb.Append("\\u003c"); break;
                    case '>': sb.Append("\\u003e"); break;
                    case '\u2028': sb.Append("\\u2028"); break;
                    case '\u2029': sb.Append("\\u2029"); break;
                    default:
                        if (c < 0x20) sb.AppendFormat("\\u{0:x4}", (int)c);
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        //*Activity跳转（去登录界面）
        void ToLoginActivity()
        {
            //清除本地账户数据
            systemSet.ClearUserInfo(this);
            // Account data is cleared first; Finish then removes this activity so Back does not
            // return to it.
            Intent intent1 = new Intent(this, typeof(LoginActivity));  //登录界面
            StartActivity(intent1);  //跳转界面
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);  //界面跳转动画
            Finish();  //结束掉当前activity
        }

        //Activity按键被监听
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            base.OnKeyDown(keyCode, e);  //调用默认的按键处理方法

            // The base result is ignored and false is returned for every key.
            return false;
        }
    }
}
