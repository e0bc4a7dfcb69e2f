/*
 * Shows a group chat's member list in a local WebView page and handles leaving the group, removing
 * a member and opening a member's profile. OnCreate splits the "owner,name" extra into two fields,
 * loads the asset page and registers the activity as the "cui" JavaScript object, and the page
 * then calls the exported methods. Each callback posts its work to the UI thread, where it reads
 * the stored user name, compares it with the owner to decide owner rights, calls CuiChat, and
 * either pushes the result into the page or shows a toast. Leaving and removing both end in
 * DoFinish, which closes the screen and destroys the WebView.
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
using Java.Interop;
using AldeRo.WeiChat;
using AldeRo.CuiClass;

namespace AldeRo
{
    /// <summary>
    /// Configuration changes are handled in place, so rotating the phone does not reload the member
    /// list page.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MainChatCenterUserActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Read from a string resource in OnCreate and sent first in the member list and call-reset
        /// requests; the leave and remove requests do not include it.
        /// </summary>
        private string cwCode = "";
        readonly SystemSet systemSet = new SystemSet();
        readonly CuiWebView cuiWebView = new CuiWebView();

        // 指定的界面WebView
        private WebView wvMainChatCenterUser;

        /// <summary>
        /// Taken from the intent extra; every owner check below compares the stored user name with
        /// this field by plain string equality.
        /// </summary>
        private string cuiMainChatCenterUserLikeUser = "";
        private string cuiMainChatCenterUserFactoryName = "";

        // 重写载入界面
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // 设置沉浸状态栏
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainchatcenteruser);
            // 设置Toolbar
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.mainchatcenteruser_toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationOnClickListener(this);

            // 获取群聊信息
            string cuiMainChatCenterUserMsg = Intent.GetStringExtra("cuiMainChatCenterUserValue");

            // Expects the "owner,name" extra built by the chat screen. A missing value or missing
            // comma throws here.
            cuiMainChatCenterUserLikeUser = cuiMainChatCenterUserMsg.Split(',')[0];
            // Only the first two comma parts are used, so extra commas cut the group name short;
            // for example "13812345678,A,B" gives the name "A".
            cuiMainChatCenterUserFactoryName = cuiMainChatCenterUserMsg.Split(',')[1];

            // The group name doubles as the toolbar title.
            string MainTitle = cuiMainChatCenterUserFactoryName;

            // WebView加载页面
            wvMainChatCenterUser = FindViewById<WebView>(Resource.Id.wvMainChatCenterUser);
            // A local asset page that calls back through the "cui" object registered below.
            string Login_filename = "file:///android_asset/mainchatcenteruser.html";
            // 设置WebView
            cuiWebView.SetWebView(this, wvMainChatCenterUser, Login_filename);
            // 绑定JS到域名为cui的JS方法
            // 可以通过window.cui调用
            wvMainChatCenterUser.AddJavascriptInterface(this, "cui");
            // 显示标题
            FindViewById<TextView>(Resource.Id.tv_mainchatcenteruser_title).Text = MainTitle;

            // 获取安全码
            cwCode = Resources.GetString(Resource.String.cw_code);

            // CuiActivityLoad has an empty body, so nothing is fetched here; the member list loads
            // only when the page calls cuiMainChatCenterUserLoadHtml.
            CuiActivityLoad();
        }

        // 加载程序
        private void CuiActivityLoad()
        {
        }

        // 转换为JS字符串内容
        private static string ToJsString(string value)
        {
            // Backslashes are escaped first so the escapes added after them are not doubled, and
            // the result is only valid inside a single-quoted JS string; for example a\b'c becomes
            // a\\b\'c.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// The whole body is posted to the UI thread, so the server call runs there and the
        /// EvaluateJavascript calls need no further posting.
        /// </summary>
        [Export("cuiMainChatCenterUserLoadHtml")]
        [JavascriptInterface]
        // 获取群友信息
        public void cuiMainChatCenterUserLoadHtml()
        {
            this.RunOnUiThread(() =>
            {
                // 获取用户名
                string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");
                // 我是不是圈主
                string cuiIsLike = "0";

                // Ownership is decided only by comparing the stored user name with the owner
                // passed in the extra, and the result is sent to the page as "1" or "0".
                if (cuiUserName == cuiMainChatCenterUserLikeUser)
                {
                    cuiIsLike = "1";
                }
                else
                {
                    cuiIsLike = "0";
                }

                // 获取微信处理类
                CuiChat cuiChat = new CuiChat();
                // Same four-part request as the chat screen: code, stored user, owner and group
                // name.
                string[] valueStringArray = new string[] { cwCode, cuiUserName, cuiMainChatCenterUserLikeUser, cuiMainChatCenterUserFactoryName };
                // A blank result or any of the strings cuinothing, cuivalueerror and cuierror
                // counts as no data.
                string cuiMainChatCenterUserMsg = cuiChat.GetMainChatCenterUserInfo(valueStringArray);

                // 如果数据获取失败，返回错误
                if (!string.IsNullOrWhiteSpace(cuiMainChatCenterUserMsg) 
                    && cuiMainChatCenterUserMsg != "cuinothing" 
                    && cuiMainChatCenterUserMsg != "cuivalueerror"
                    && cuiMainChatCenterUserMsg != "cuierror")
                {
                    // The page receives the fields in this order: owner flag, user, owner, member
                    // data, joined by "??".
                    wvMainChatCenterUser.EvaluateJavascript("showMainChatCenterUserMsg('" + ToJsString(cuiIsLike + "??" + cuiUserName + "??" + cuiMainChatCenterUserLikeUser
                        + "??" + cuiMainChatCenterUserMsg) + "')", null);
                }
                else
                {
                    // On any failure result the page still gets four fields, with a placeholder in
                    // the member data field.
                    cuiMainChatCenterUserMsg = "暂无群友信息";
                    // For example, a member who is not the owner gets "0??" followed by their user
                    // name, the owner and the placeholder text.
                    wvMainChatCenterUser.EvaluateJavascript("showMainChatCenterUserMsg('" + ToJsString(cuiIsLike + "??" + cuiUserName + "??" + cuiMainChatCenterUserLikeUser
                        + "??" + cuiMainChatCenterUserMsg) + "')", null);
                }
            });
        }

        /// <summary>
        /// Leave action called by the page; the owner is refused with a toast, anyone else sends
        /// the leave request.
        /// </summary>
        [Export("cuiMainChatUserExit")]
        [JavascriptInterface]
        // 退出群聊
        public void cuiMainChatUserExit()
        {
            this.RunOnUiThread(() =>
            {
                // 获取用户名
                string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");

                // 圈主不能退出自己的聊天圈
                if (cuiUserName == cuiMainChatCenterUserLikeUser)
                {
                    Toast.MakeText(ApplicationContext, "您是本圈群主，禁止退出本群聊", ToastLength.Short).Show();
                }
                else
                {
                    // 获取微信处理类
                    CuiChat cuiChat = new CuiChat();
                    // The same server call is used for leaving and for removing. Only the first
                    // element differs: here it is the current user, and when removing it is the
                    // chosen member.
                    string[] valueStringArray = new string[] { cuiUserName, cuiMainChatCenterUserLikeUser, cuiMainChatCenterUserFactoryName };
                    // Only "cuiok" counts as success; any other answer shows the retry toast.
                    string cuiIsSend = cuiChat.DoExitLikeUser(valueStringArray);

                    // 如果退出成功，返回主界面
                    if (cuiIsSend == "cuiok")
                    {
                        // The group name from the extra is quoted in the success message.
                        Toast.MakeText(ApplicationContext, "您已退出“" + cuiMainChatCenterUserFactoryName + "”群聊！", ToastLength.Short).Show();
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "操作失败，请重试...", ToastLength.Short).Show();
                    }
                }

                // Runs whatever the result, so the member screen always closes after an attempt to
                // leave.
                DoFinish();
            });
        }

        /// <summary>
        /// Remove action called by the page with the member to remove; only the owner gets past the
        /// check.
        /// </summary>
        [Export("cuiMainChatCenterUserExitUser")]
        [JavascriptInterface]
        // 执行踢出群员操作
        public void cuiMainChatCenterUserExitUser(string userExitStr)
        {
            this.RunOnUiThread(() =>
            {
                // 获取用户名
                string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");

                // 如果是圈主才能操作移出
                if (cuiUserName == cuiMainChatCenterUserLikeUser)
                {
                    // 获取微信处理类
                    CuiChat cuiChat = new CuiChat();
                    // The member to remove is taken from the page without any check.
                    string[] valueStringArray = new string[] { userExitStr, cuiMainChatCenterUserLikeUser, cuiMainChatCenterUserFactoryName };
                    // Same server call as leaving, with the chosen member in the first slot
                    // instead of the current user.
                    string cuiIsSend = cuiChat.DoExitLikeUser(valueStringArray);

                    if (cuiIsSend == "cuiok")
                    {
                        Toast.MakeText(ApplicationContext, "已为您移出此群友！", ToastLength.Short).Show();
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "操作失败，请重试...", ToastLength.Short).Show();
                    }
                }
                else
                {
                    Toast.MakeText(ApplicationContext, "移出群友功能仅圈主可操作...", ToastLength.Short).Show();
                }

                // Runs in every branch, including when a member who is not the owner is refused,
                // so the screen closes after each attempt.
                DoFinish();
            });
        }

        /// <summary>
        /// Closes this screen through DoFinish, so the WebView is destroyed just as with the
        /// toolbar icon and Back.
        /// </summary>
        [Export("cuiMainChatReturn")]
        [JavascriptInterface]
        // 返回群聊界面
        public void cuiMainChatReturn()
        {
            this.RunOnUiThread(() =>
            {
                DoFinish();
            });
        }

        // Toast提示
        [Export("cuiShowToast")]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            this.RunOnUiThread(() =>
            {
                // All spaces are removed, including those between words, and a null message throws
                // on the UI thread.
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
                // 获取用户名
                string cuiUserName = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserName", "");

                // 如果是圈主，清零新消息
                if (cuiUserName == cuiMainChatCenterUserLikeUser)
                {
                    // 获取微信处理类
                    CuiChat cuiChat = new CuiChat();
                    // Here phoneNum, not the stored user, fills the second slot, so the reset
                    // targets the member being opened; its result is not read and the profile
                    // opens either way.
                    string[] valueStringArray = new string[] { cwCode, phoneNum, cuiMainChatCenterUserLikeUser, cuiMainChatCenterUserFactoryName };
                    cuiChat.UpdateIsCall(valueStringArray);
                }

                // Passed on unchanged as the profile screen's extra, for owners and for other
                // members alike.
                string cuiMainMyPageMsg = phoneNum;

                // 打开"我的"界面
                StartActivity(new Intent(this, typeof(MainMyPageActivity)).PutExtra("cuiMainMyPageValue", cuiMainMyPageMsg));
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }

        // 跳转到"登录"界面
        private void ToLoginActivity()
        {
            // 退出系统(清空缓存的用户信息)
            systemSet.ClearUserInfo(this);
            // 返回到"登录"界面
            Intent intentLogin = new Intent(this, typeof(LoginActivity));
            // This screen has no poll flag to clear, so logging out only clears the stored user
            // info and switches to the login screen.
            StartActivity(intentLogin);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // 关闭当前界面
            this.Finish();
        }

        /// <summary>
        /// The toolbar navigation icon was registered with this activity in OnCreate, so tapping it
        /// closes the screen.
        /// </summary>
        public void OnClick(View v)
        {
            DoFinish();
        }

        // 监听返回键
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only the key-down of Back is acted on; other keys go straight to the base handler.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                // The method then falls through to the base handler, which also finishes the
                // activity.
                DoFinish();
            }

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Shared closing path for the toolbar icon, Back, return, leave and remove; it finishes
        /// the activity and then destroys the WebView, which must not be used after this.
        /// </summary>
        private void DoFinish()
        {
            this.Finish();
            // Set right after Finish so the closing screen fades instead of using the default
            // transition.
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // 销毁WebView
            systemSet.DestroyWebView(wvMainChatCenterUser);
        }
    }
}
