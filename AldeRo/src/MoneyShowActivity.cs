/*
 * Shows the details of one money order in a WebView loaded from a local HTML asset, and exposes
 * this activity to that page's JavaScript under the name "cui". OnCreate reads the order number,
 * sender and receiver from one comma-joined intent extra and keeps them in fields that the page
 * callbacks later reuse. Each callback marshals its work onto the UI thread. Callbacks that touch
 * order data first re-read the stored user name and check it, and fall back to the login screen
 * when either step fails. The bigImg flag is set by the page, and back navigation reads it to
 * close an enlarged image before closing the screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using Android.Net;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Java.Net;
using System.Text;
using Android.Graphics;
using Android.Graphics.Drawables;
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using AldeRo.CuiClass;
using static Android.Graphics.Paint;
using AldeRo.WeiMoney;
using AldeRo.WeiUser;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MoneyShowActivity : AndroidX.AppCompat.App.AppCompatActivity, View.IOnClickListener

    {

        /// <summary>
        /// Resource string read in OnCreate; it is sent as the first element of the details query.
        /// </summary>
        private string cwCode = "";
        readonly SystemSet systemSet = new SystemSet();
        readonly CuiWebView cuiWebView = new CuiWebView();
        private WebView wvMoneyShow;
        /// <summary>
        /// These three hold the parts of the "cuiMoneyShow" extra and are reused by the load,
        /// cancel and publish callbacks.
        /// </summary>
        private string moneyOrder = "";
        private string fromUser = "";
        private string toUser = "";

        /// <summary>
        /// Each screen has its own flag; "1" means the page shows an enlarged image.
        /// </summary>
        public string bigImg = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate, so its settings apply before the activity is created.
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.activity_moneyshow);


            //自定义标题栏
            var tool = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.moneyshow_toolbar);
            // Blanks the default toolbar texts, because the visible title is set on a separate
            // TextView below.
            tool.Title = "";
            tool.Subtitle = "";
            this.SetSupportActionBar(tool);

            //模拟点击事件
            tool.SetNavigationOnClickListener(this);

            // The extra must hold at least three comma-separated parts. For example, "A1,B2,C3"
            // gives moneyOrder "A1", fromUser "B2" and toUser "C3". Any parts after the third are
            // ignored.
            string moneyShow = Intent.GetStringExtra("cuiMoneyShow");
            moneyOrder = moneyShow.Split(',')[0];
            fromUser = moneyShow.Split(',')[1];
            toUser = moneyShow.Split(',')[2];

            wvMoneyShow = FindViewById<WebView>(Resource.Id.wv_moneyshow);
            const string title = "货单信息";
            const string cuifileStr = "file:///android_asset/moneyshow.html";
            // The page is set up before the interface is registered, and the page script can then
            // reach the public [JavascriptInterface] methods as cui.methodName.
            cuiWebView.SetWebView(this, wvMoneyShow, cuifileStr);
            wvMoneyShow.AddJavascriptInterface(this, "cui");

            FindViewById<TextView>(Resource.Id.moneyshow_toolbar_title).Text = title;

            cwCode = Resources.GetString(Resource.String.cw_code);

            //此句必须放到最后
            CuiActivityLoad();

        }

        private void CuiActivityLoad()
        {

        }

        /// <summary>
        /// 加载动态和登录数据
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMoneyShowLoadHtml()
        {
            // JavaScript interface calls arrive off the UI thread, so the WebView and the activity
            // are only touched inside RunOnUiThread.
            RunOnUiThread(() =>
            {
                // An empty string is used when no user name is stored, so it fails the check below
                // and leads to login.
                string userName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "") ?? "";
                // The trimmed name must be exactly 11 characters: a leading 1, a second character
                // from the bracketed set, and nine digits. For example, "13900000000" passes and
                // "12900000000" fails.
                if (!string.IsNullOrWhiteSpace(userName) && Regex.IsMatch(userName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    CuiUser cuiUser = new CuiUser();
                    string checkInfo = cuiUser.CheckUserName(userName);
                    // Only "cuiokuser" continues. Any other result, including "cuinouser", clears
                    // the login and leaves the screen.
                    if (checkInfo == "cuiokuser")
                    {
                        string[] strMsg = new string[] { cwCode, moneyOrder, fromUser, toUser };
                        CuiMoney cuiMoney = new CuiMoney();
                        string infoMsg = cuiMoney.SelectMoneyOrderAllInfo(strMsg);
                        // "cuinothing", "cuivalueerror", "cuierror" and blank results all count as
                        // no data, and the page then shows the placeholder text instead.
                        if (!string.IsNullOrWhiteSpace(infoMsg) && infoMsg != "cuinothing" && infoMsg != "cuivalueerror" && infoMsg != "cuierror")
                        {
                            // The page receives "userName##details" as one quoted argument, so
                            // showMoneyShowMsg has to split on "##".
                            wvMoneyShow.EvaluateJavascript("showMoneyShowMsg('" + JsEscape(userName + "##" + infoMsg) + "')", null);
                        }
                        else
                        {
                            infoMsg = "暂无信息";
                            wvMoneyShow.EvaluateJavascript("showMoneyShowMsg('" + JsEscape(userName + "##" + infoMsg) + "')", null);
                        }
                    }
                    else if (checkInfo == "cuinouser")
                    {
                        ToLoginActivity();
                    }
                    else
                    {
                        ToLoginActivity();
                    }

                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        /// <summary>
        /// 转义JS字符串字面量中的特殊字符
        /// </summary>
        private static string JsEscape(string value)
        {
            // Backslashes are doubled first, so the backslashes added for quotes and line breaks
            // are not doubled again. For example, it's becomes it\'s and a newline becomes \n.
            // Null becomes an empty string.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// 打开发布跳转
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiToMoneyShowPublish()
        {
            RunOnUiThread(() =>
            {
                // Rebuilds the same comma-joined format that OnCreate parsed, for the publish
                // screen's extra.
                string moneyPublish = moneyOrder + "," + fromUser + "," + toUser;
                Intent mMoneyShowPublish = new Intent(this, typeof(MoneyShowPublishActivity));
                mMoneyShowPublish.PutExtra("cuiMoneyShowPublish", moneyPublish);
                StartActivity(mMoneyShowPublish);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
                // This screen closes after the publish screen starts, so back from publish does
                // not return here.
                DoFinish();
            });
        }

        /// <summary>
        /// 取消订单
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMoneyOrderExit()
        {
            RunOnUiThread(() =>
            {
                string userName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "") ?? "";
                if (!string.IsNullOrWhiteSpace(userName) && Regex.IsMatch(userName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    CuiUser cuiUser = new CuiUser();
                    string checkInfo = cuiUser.CheckUserName(userName);
                    if (checkInfo == "cuiokuser")
                    {
                        // Unlike the details query, the cancel request does not include cwCode.
                        string[] strMsg = new string[] { moneyOrder, fromUser, toUser };
                        CuiMoney cuiMoney = new CuiMoney();
                        string infoMsg = cuiMoney.CloseMoneyOrder(strMsg);
                        // Only the exact reply "cuiok" counts as success. On any other reply the
                        // screen stays open so the user can retry.
                        if (!string.IsNullOrWhiteSpace(infoMsg) && infoMsg == "cuiok")
                        {
                            Toast.MakeText(ApplicationContext, "当前订单已取消", ToastLength.Short).Show();
                            DoFinish();
                        }
                        else
                        {
                            Toast.MakeText(ApplicationContext, "取消订单失败，请重试...", ToastLength.Short).Show();
                        }
                    }
                    else if (checkInfo == "cuinouser")
                    {
                        ToLoginActivity();
                    }
                    else
                    {
                        ToLoginActivity();
                    }

                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        /// <summary>
        /// 返回图文信息
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMoneyShowMsgReturn()
        {
            RunOnUiThread(() =>
            {
                DoFinish();

            });
        }

        /// <summary>
        /// H5消息提示
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                string tipMsg = returnMsg;
                Toast.MakeText(ApplicationContext, tipMsg, ToastLength.Short).Show();

            });
        }

        /// <summary>
        /// H5联系拨打电话
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiCallPhone(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                Intent intent = new Intent(Intent.ActionDial);
                // ActionDial only fills in the dialer; the user still has to place the call.
                var uri = global::Android.Net.Uri.Parse("tel:" + phoneNum);
                intent.SetData(uri);
                StartActivity(intent);
            });
        }


        /// <summary>
        /// 清空登录信息转到登录页
        /// </summary>
        private void ToLoginActivity()
        {
            // The stored login is cleared before the login screen starts, so the next load
            // callback cannot pass with the old name.
            systemSet.ClearUserInfo(this);
            Intent mLogin = new Intent(this, typeof(LoginActivity));
            StartActivity(mLogin);
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        /// <summary>
        /// 响应标题栏返回事件
        /// </summary>
        /// <param name="v">被点击的视图</param>
        public void OnClick(View v)
        {
            // While the page reports an open enlarged image, the toolbar back button hides that
            // image and resets the flag, and does not close the screen.
            if (bigImg == "1")
            {
                wvMoneyShow.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }

        }

        /// <summary>
        /// 检查状态
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                //隐藏大图标志 "1"隐藏  "0"未隐藏
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }

        /// <summary>
        /// 重写返回键方法监听返回键
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // The check on Down means the action fires once per press and not again on key
            // release.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    wvMoneyShow.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    // Returning true consumes the key, so the activity does not also handle back.
                    return true;
                }
                else
                {
                    DoFinish();
                }
            }
            // Keys other than back, and back presses that already finished the activity, go to the
            // default handling.
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// 关闭当前页面
        /// </summary>
        private void DoFinish()
        {
            this.Finish();
            // The fade animation is set right after Finish so it applies to this close transition.
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            // The WebView is handed to systemSet for teardown after the finish request.
            systemSet.DestroyWebView(wvMoneyShow);
        }



    }
}
