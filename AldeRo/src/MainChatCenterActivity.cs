/*
 * Hosts a chat page between the stored user and one counterpart in a WebView, and links it to
 * native code through the "cui" JavaScript object. OnCreate reads a "likeUser,factoryName" pair
 * from the intent, loads the local page and reads cwCode. It then marks the chat as read and
 * starts a background loop that refreshes the page every 3 seconds through
 * cuiMainChatCenterLoadHtml. The page calls back to send messages, look up records, show toasts,
 * open other screens and report big-image mode. The static StaticClass.isDoMainChatCenterWhile
 * flag and the static bigImg field are shared state, and every exit path clears the flag so the
 * loop ends.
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
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Java.Interop;
using AldeRo.WeiChat;
using AldeRo.WeiUser;
using AldeRo.CuiClass;

namespace AldeRo
{
    /// <summary>
    /// Because rotation, keyboard and screen-size changes are listed, Android does not recreate the
    /// activity for them, so OnCreate does not run again and no second poll thread is started.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MainChatCenterActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Set from a string resource near the end of OnCreate, before CuiActivityLoad runs; it is
        /// always the first element of the arrays passed to the CuiChat chat calls.
        /// </summary>
        private string cwCode = "";
        readonly SystemSet systemSet = new SystemSet();
        readonly CuiWebView cuiWebView = new CuiWebView();

        // 指定的界面WebView
        private WebView wvMainChatCenter;

        /// <summary>
        /// Both fields come from splitting the intent extra; together they name the conversation in
        /// every CuiChat call and in the page payload.
        /// </summary>
        private string cuiMainChatCenterMsgLikeUser = "";
        private string cuiMainChatCenterMsgFactoryName = "";

        /// <summary>
        /// Static, so it is shared by all instances of this activity; "1" means the page reports a
        /// big image is open, and any other value lets the back key leave the screen.
        /// </summary>
        public static string bigImg = "0";

        // 重写载入界面
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // 设置沉浸状态栏
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            // Initializes Xamarin.Essentials with this activity before any Essentials API is used.
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainchatcenter);
            // 设置Toolbar
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.mainchatcenter_toolbar);
            // The toolbar's own title is blanked because the title is shown in the separate
            // TextView set below.
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // The navigation icon routes to OnClick, which leaves the screen the same way the back
            // key does.
            toolbar.SetNavigationOnClickListener(this);

            // 获取群聊信息
            string cuiMainChatCenterMsg = Intent.GetStringExtra("cuiMainChatCenterValue");

            // The extra must hold at least one comma: "a,b" gives likeUser "a" and factoryName
            // "b", and for "a,b,c" the "c" is ignored. A missing extra or a value with no comma
            // throws here.
            cuiMainChatCenterMsgLikeUser = cuiMainChatCenterMsg.Split(',')[0];
            cuiMainChatCenterMsgFactoryName = cuiMainChatCenterMsg.Split(',')[1];

            string MainTitle = cuiMainChatCenterMsgFactoryName;

            // WebView加载页面
            wvMainChatCenter = FindViewById<WebView>(Resource.Id.wvMainChatCenter);
            // Local asset page; it must define showMainCenterMsg, showEndSend and
            // showHiddenBigImg, which the native side calls by name.
            string Login_filename = "file:///android_asset/mainchatcenter.html";
            // 设置WebView
            cuiWebView.SetWebView(this, wvMainChatCenter, Login_filename);
            // 绑定JS到域名为cui的JS方法
            // 可以通过window.cui调用
            wvMainChatCenter.AddJavascriptInterface(this, "cui");
            // 显示标题
            FindViewById<TextView>(Resource.Id.tv_mainchatcenter_title).Text = MainTitle;

            // 获取安全码
            cwCode = Resources.GetString(Resource.String.cw_code);

            // Runs after cwCode is read, because the read-mark and poll calls send cwCode as their
            // first value.
            CuiActivityLoad();
        }

        /// <summary>
        /// Marks the chat as read for the stored user and starts polling. If the stored user name
        /// fails the check, it sends to login and starts no poll thread.
        /// </summary>
        private void CuiActivityLoad()
        {
            // 获取用户名
            string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");

            // The pattern accepts 11 characters: a "1", then one character from the class, then
            // nine digits. For example, 13800000000 passes and 12800000000 fails. The trimmed name
            // is tested, but the untrimmed name is what gets sent.
            if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                // 获取微信处理类
                CuiChat cuiChat = new CuiChat();
                // The order cwCode, user, likeUser, factoryName is the order the CuiChat calls
                // here expect; the send path appends the message as a fifth value.
                string[] valueStringArray = new string[] { cwCode, cuiUserName, cuiMainChatCenterMsgLikeUser, cuiMainChatCenterMsgFactoryName };
                cuiChat.UpdateIsLook(valueStringArray);
            }
            else
            {
                // Leaving here returns before the flag is set, so a failed check starts no poll
                // thread.
                ToLoginActivity();
                return;
            }

            // 开始轮询定时器
            StaticClass.isDoMainChatCenterWhile = true;
            // A dedicated thread, because the loop sleeps between rounds and must not block the UI
            // thread.
            Thread t = new Thread(new ThreadStart(ChatCenterPushTimer));
            t.Start();
        }

        // 轮询推送定时器
        private void ChatCenterPushTimer()
        {
            // Any exception ends the loop quietly; polling then stops until the activity is opened
            // again.
            try
            {
                // 轮询
                while (StaticClass.isDoMainChatCenterWhile && !IsFinishing)
                {
                    // This only starts a short thread that fetches and posts the page update to
                    // the UI thread, so the 3 second wait does not include the fetch time. A slow
                    // fetch can overlap the next one.
                    GetChatPush();

                    // 3秒轮巡
                    System.Threading.Thread.Sleep(3000);
                }
            }
            catch { }
        }

        // 获取聊天记录
        private void GetChatPush()
        {
            // The extra thread fetches the chat; the loaded method posts only the page update to
            // the UI thread.
            Thread t = new Thread(() =>
            {
                // 获取数据，并刷新显示
                cuiMainChatCenterLoadHtml();
            });
            t.Start();
        }

        // 转换为JS字符串内容
        private static string ToJsString(string value)
        {
            // Backslashes are escaped first; otherwise the backslash added before a quote would
            // itself be doubled. For example, it's becomes it\'s, and a line break becomes the two
            // characters \n, so the value fits inside the single-quoted JS argument.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        // 获取聊天记录
        [Export("cuiMainChatCenterLoadHtml")]
        [JavascriptInterface]
        public void cuiMainChatCenterLoadHtml()
        {
            // The chat fetch runs on the calling thread; only the WebView calls are posted to the
            // UI thread, where they must run.
            try
            {
                // 获取用户名
                string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");

                // 检查用户名是否合格
                if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    // 获取微信处理类
                    CuiChat cuiChat = new CuiChat();
                    string[] valueStringArray = new string[] { cwCode, cuiUserName, cuiMainChatCenterMsgLikeUser, cuiMainChatCenterMsgFactoryName };
                    string cuiMainChatCenterMsg = cuiChat.ShowChatMsg(valueStringArray);

                    // 如果数据获取失败，返回错误
                    if (!string.IsNullOrWhiteSpace(cuiMainChatCenterMsg)
                        && cuiMainChatCenterMsg != "cuinothing"
                        && cuiMainChatCenterMsg != "cuivalueerror"
                        && cuiMainChatCenterMsg != "cuierror")
                    {
                        // The page receives one string joined by "??": user, likeUser,
                        // factoryName, then the chat data. EvaluateJavascript must run on the UI
                        // thread, so only this call is posted there.
                        RunOnUiThread(() => { wvMainChatCenter.EvaluateJavascript("showMainCenterMsg('" + ToJsString(cuiUserName + "??" + cuiMainChatCenterMsgLikeUser + "??" + cuiMainChatCenterMsgFactoryName + "??" + cuiMainChatCenterMsg) + "')", null); });
                    }
                    else
                    {
                        // An empty or sentinel reply ("cuinothing", "cuivalueerror", "cuierror")
                        // is replaced by this placeholder, so the page always receives four "??"
                        // parts.
                        cuiMainChatCenterMsg = "暂无信息";
                        RunOnUiThread(() => { wvMainChatCenter.EvaluateJavascript("showMainCenterMsg('" + ToJsString(cuiUserName + "??" + cuiMainChatCenterMsgLikeUser + "??" + cuiMainChatCenterMsgFactoryName + "??" + cuiMainChatCenterMsg) + "')", null); });
                    }
                }
                else
                {
                    // ToLoginActivity also clears the poll flag, so a failed user check stops the
                    // loop after the current round.
                    RunOnUiThread(() => { ToLoginActivity(); });
                }
            }
            catch { }
        }

        // 发表聊天言论
        [Export("mainchatMsgSend")]
        [JavascriptInterface]
        public void mainchatMsgSend(string returnMsg)
        {
            // 获取用户名
            string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");

            // Tabs, carriage returns and the "??" separator are removed first, and the text is
            // then HTML-encoded. Newlines become <br/> after encoding so the tag itself is not
            // escaped. For example, a<b plus a newline becomes a&lt;b<br/>.
            string replaceMessage = WebUtility.HtmlEncode((returnMsg ?? "").Replace("\t", "").Replace("\r", "").Replace("??", "")).Replace("\n", "<br/>");

            // 检查手机号码
            if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                // 检查聊天内容是否合规
                if (replaceMessage.Length >= 1 && replaceMessage.Length <= 300)
                {
                    // 获取当前登陆人信息
                    CuiUser cuiUser = new CuiUser();
                    // The user is checked again on the server side before sending: "cuiokuser"
                    // continues, and any other reply sends the user to login.
                    string CheckUser = cuiUser.CheckUserName(cuiUserName);

                    // 如果当前用户有效
                    if (CheckUser == "cuiokuser")
                    {
                        // 获取微信处理类
                        CuiChat cuiChat = new CuiChat();
                        // The same four values as the read and poll calls, followed by the encoded
                        // message.
                        string[] ValueStringArray = new string[] { cwCode, cuiUserName, cuiMainChatCenterMsgLikeUser, cuiMainChatCenterMsgFactoryName, replaceMessage };

                        string IsSend = cuiChat.InsertChatMsg(ValueStringArray);

                        // "cuiok" tells the page the send finished, "cuino" shows a retry toast,
                        // and any other reply shows an error toast.
                        if (IsSend == "cuiok")
                        {
                            RunOnUiThread(() => { wvMainChatCenter.EvaluateJavascript("showEndSend()", null); });
                            return;
                        }
                        else if (IsSend == "cuino")
                        {
                            RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "聊天内容发送失败，请重试...", ToastLength.Short).Show(); });
                            return;
                        }
                        else
                        {
                            RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "聊天内容发送出错，请重试...", ToastLength.Short).Show(); });
                            return;
                        }
                    }
                    else if (CheckUser == "cuinouser")
                    {
                        RunOnUiThread(() => { ToLoginActivity(); });
                        return;
                    }
                    else
                    {
                        RunOnUiThread(() => { ToLoginActivity(); });
                        return;
                    }
                }
                else
                {
                    // An empty or over-300-character encoded message only shows a toast; nothing
                    // is sent and the user stays on the page.
                    RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "聊天内容字符不符合规范...", ToastLength.Short).Show(); });
                    return;
                }
            }
            else
            {
                RunOnUiThread(() => { ToLoginActivity(); });
                return;
            }
        }

        // 获取采购信息
        [Export("cuiDoChatGetMaterialInfo")]
        [JavascriptInterface]
        public string cuiDoChatGetMaterialInfo(string returnMsg)
        {
            // 获取用户名
            string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");
            // All spaces, tabs and line breaks are removed, so " 12 3 " becomes "123". An id made
            // only of whitespace returns "cuierror" without a lookup.
            string cuiId = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");

            if (!string.IsNullOrWhiteSpace(cuiId))
            {
                // 获取微信处理类
                CuiChat cuiChat = new CuiChat();
                string[] valueStringArray = new string[] { cuiUserName, cuiId };

                // The lookup result is returned straight to the calling JavaScript as the method's
                // return value; unlike the chat calls, cwCode is not sent.
                return cuiChat.SelectChatMaterialMsg(valueStringArray);
            }
            else
            {
                return "cuierror";
            }
        }

        // 获取出售信息
        [Export("cuiDoChatGetBusinessInfo")]
        [JavascriptInterface]
        public string cuiDoChatGetBusinessInfo(string returnMsg)
        {
            // 获取用户名
            string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");
            string cuiId = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");

            if (!string.IsNullOrWhiteSpace(cuiId))
            {
                // 获取微信处理类
                CuiChat cuiChat = new CuiChat();
                string[] valueStringArray = new string[] { cuiUserName, cuiId };

                // Same rules as the purchase lookup above, using the sale lookup instead.
                return cuiChat.SelectChatBusinessMsg(valueStringArray);
            }
            else
            {
                return "cuierror";
            }
        }

        // Toast提示
        [Export("cuiShowToast")]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            this.RunOnUiThread(() =>
            {
                // All whitespace is removed from the text, so "send failed" is shown as
                // "sendfailed".
                string cuiShowMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");

                Toast.MakeText(ApplicationContext, cuiShowMsg, ToastLength.Short).Show();
            });
        }

        // 跳转到"我的"界面
        [Export("cuiToMainMyPage")]
        [JavascriptInterface]
        public void cuiToMainMyPage(string phoneNum)
        {
            this.RunOnUiThread(() =>
            {
                // The value from the page is passed on unchanged; this activity stays open
                // underneath and polling continues.
                string cuiMainMyPageMsg = phoneNum;

                // 打开"我的"界面
                StartActivity(new Intent(this, typeof(MainMyPageActivity)).PutExtra("cuiMainMyPageValue", cuiMainMyPageMsg));
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }
        // 跳转到"登录"界面
        private void ToLoginActivity()
        {
            // 停止轮询
            StaticClass.isDoMainChatCenterWhile = false;
            // 退出系统(清空缓存的用户信息)
            systemSet.ClearUserInfo(this);
            // 返回到"登录"界面
            Intent intentLogin = new Intent(this, typeof(LoginActivity));
            StartActivity(intentLogin);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // 关闭当前界面
            this.Finish();
        }

        /// <summary>
        /// Registered only on the toolbar navigation icon.
        /// </summary>
        public void OnClick(View v)
        {
            DoFinish();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Returning true makes the inflated menu visible.
            MenuInflater.Inflate(Resource.Menu.toolbar_mainchatcenter, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Both handled items return true to mark the event consumed; other items go to the
                // base class.
                case Resource.Id.chatactivity_menu_report:
                    DoMainChatCenterReport();
                    return true;
                case Resource.Id.chatactivity_menu_message_set:
                    DoMainChatCenterSet();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void DoMainChatCenterReport()
        {
            // The thread immediately posts its work back to the UI thread, so the preference read
            // and StartActivity both run there.
            Thread t = new Thread(() =>
            {
                // 获取数据，并刷新显示
                this.RunOnUiThread(() =>
                {
                    // 获取用户类型
                    string userType = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserType", "");

                    // User type "0" sends "0,9", type "1" sends "1,10", and any other value,
                    // including a missing type (""), sends "2,8".
                    if (userType == "0")
                    {
                        string cuiMainMineCenterMsg = "0,9";
                        StartActivity(new Intent(this, typeof(MainMineCenterActivity)).PutExtra("cuiMainMineCenterValue", cuiMainMineCenterMsg));
                        OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                    }
                    else if (userType == "1")
                    {
                        string cuiMainMineCenterMsg = "1,10";
                        StartActivity(new Intent(this, typeof(MainMineCenterActivity)).PutExtra("cuiMainMineCenterValue", cuiMainMineCenterMsg));
                        OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                    }
                    else
                    {
                        string cuiMainMineCenterMsg = "2,8";
                        StartActivity(new Intent(this, typeof(MainMineCenterActivity)).PutExtra("cuiMainMineCenterValue", cuiMainMineCenterMsg));
                        OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                    }
                });
            });
            t.Start();
        }

        private void DoMainChatCenterSet()
        {
            Thread t = new Thread(() =>
            {
                // 获取数据，并刷新显示
                this.RunOnUiThread(() =>
                {
                    // Rebuilds the same "likeUser,factoryName" format this activity received, for
                    // the settings screen.
                    string cuiMainChatCenterUserMsg = cuiMainChatCenterMsgLikeUser + "," + cuiMainChatCenterMsgFactoryName;

                    StartActivity(new Intent(this, typeof(MainChatCenterUserActivity)).PutExtra("cuiMainChatCenterUserValue", cuiMainChatCenterUserMsg));
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                });
            });
            t.Start();
        }

        // 大图模式判断
        [Export("cuiCheckBigImg")]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            this.RunOnUiThread(() =>
            {
                string CuiReturnMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // Whitespace is removed before storing, so " 1 " is stored as "1" and turns on the
                // back-key handling for big images.
                bigImg = CuiReturnMsg;
            });
        }

        // 监听返回键
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Both the back key and the Down action are checked, so other keys and key-up events
            // go straight to the base class.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    // The flag is reset at once, so a second back press leaves the screen.
                    wvMainChatCenter.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    return true;
                }
                else
                {
                    // After DoFinish the event still reaches the base class.
                    DoFinish();
                }
            }

            return base.OnKeyDown(keyCode, e);
        }

        private void DoFinish()
        {
            // The flag is cleared first so the poll loop exits at its next check; the loop also
            // stops once IsFinishing becomes true.
            StaticClass.isDoMainChatCenterWhile = false;
            this.Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // 销毁WebView
            systemSet.DestroyWebView(wvMainChatCenter);
        }
    }
}
