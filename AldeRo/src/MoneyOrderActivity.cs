/*
 * Shows the signed-in user's supplier orders in a WebView page and refreshes them on a timer.
 * CuiActivityLoad starts a polling thread that reloads the list while the shared StaticClass flag
 * is set and the screen is not finishing. The page can also call the same loader through the cui
 * bridge, and the toolbar Refresh item runs it too. The loader checks the stored phone number and
 * account, fetches the orders and hands the result to page script, or clears the sign-in and moves
 * to the login screen when a check fails. DoFinish clears the flag, closes the screen and releases
 * the WebView.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Java.Interop;
using AldeRo.CuiClass;
using AldeRo.WeiMoney;
using AldeRo.WeiUser;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Essentials;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | 
    global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MoneyOrderActivity : AppCompatActivity, View.IOnClickListener
    {
        public static string bigImg = "0";
        private readonly SystemSet systemSet = new();
        private readonly CuiWebView cuiWebView = new();
        private WebView wvMoneyOrder;
        /// <summary>
        /// Code from the cw_code string resource, sent with each order query.
        /// </summary>
        private string cwCode = "";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_moneyorder);
            global::AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<global::AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationOnClickListener(this);

            wvMoneyOrder = FindViewById<WebView>(Resource.Id.wvMoneyOrder);
            string cuiActivityTitle = "供货订单";
            string cuiIndexUrl = "file:///android_asset/moneyorder.html";
            cuiWebView.SetWebView(this, wvMoneyOrder, cuiIndexUrl);
            wvMoneyOrder.AddJavascriptInterface(this, "cui");
            FindViewById<global::Android.Widget.TextView>(Resource.Id.title).Text = cuiActivityTitle;
            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {
            // The flag is static and shared. Opening this screen sets it, and DoFinish clears it
            // to end the polling loop; a loop also ends once its own screen is finishing.
            StaticClass.isDoMoneyOrderWhile = true;
            new Thread(new ThreadStart(ChatCenterPushTimer)).Start();
        }

        private void ChatCenterPushTimer()//定时刷新
        {
            // This catch covers only the polling thread: an exception here ends polling without
            // any message, while failures inside the per-tick threads fall outside it.
            try
            {
                // The list reloads about every 3000 ms. Each tick starts a thread that runs the
                // service calls and posts only the page update to the UI thread.
                while (StaticClass.isDoMoneyOrderWhile && !IsFinishing)
                {
                    GetChatPush();
                    Thread.Sleep(3000);//线程停止x毫秒
                }
            }
            catch { }
        }

        private void GetChatPush()
        {
            // A new thread per tick means that a query slower than the sleep can overlap the next
            // one.
            new Thread(new ThreadStart(() =>
            {
                cuiMoneyOrderLoadHtml();
            })).Start();
        }

        /// <summary>
        /// Runs on whichever thread calls it (the per-tick thread, the refresh thread or the bridge
        /// thread), so the service calls stay off the UI thread and only WebView and navigation
        /// work is posted there.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMoneyOrderLoadHtml()//加载dom完成
        {
            string phoneNum = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
            // The stored user name must be "1", one character from the bracketed set, then nine
            // digits, 11 characters in all after trimming; anything else goes straight to login.
            if (!string.IsNullOrWhiteSpace(phoneNum) && Regex.IsMatch(phoneNum.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                CuiUser cuiUser = new();
                string checkUser = cuiUser.CheckUserName(phoneNum);
                // Only the "cuiokuser" reply loads orders; "cuinouser" and every other reply send
                // the user to login.
                if (checkUser == "cuiokuser")
                {
                    string[] cuiArrB = { cwCode, phoneNum};
                    CuiMoney cuiMoney = new();
                    string returnMsg = cuiMoney.SelectMoneyOrder(cuiArrB);
                    if (!string.IsNullOrWhiteSpace(returnMsg) && returnMsg != "cuinothing" && returnMsg != "cuivalueerror" && returnMsg != "cuierror")
                    {
                        RunOnUiThread(() => { wvMoneyOrder.EvaluateJavascript("showMoneyOrderMsg(" + ToJsString(phoneNum + "##" + returnMsg) + ")", null); });//载入数据
                    }
                    else
                    {
                        // A blank reply or a marker string is replaced with the text to show, so
                        // the page always receives "<phone>##<text>".
                        returnMsg = "暂无订单";
                        RunOnUiThread(() => { wvMoneyOrder.EvaluateJavascript("showMoneyOrderMsg(" + ToJsString(phoneNum + "##" + returnMsg) + ")", null); });//数据错误或没有数据
                    }
                }
                else if (checkUser == "cuinouser")
                {
                    RunOnUiThread(() => { ToLoginActivity(); });
                }
                else
                {
                    RunOnUiThread(() => { ToLoginActivity(); });
                }
            }
            else
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }
        }

        [Export]
        [JavascriptInterface]
        public void cuiToMoneyShow(string orderAndFromAndToUser)
        {
            // Passes the page's string unchanged to MoneyShowActivity under the "cuiMoneyShow"
            // extra.
            RunOnUiThread(() =>
            {
                Intent intent = new(this, typeof(MoneyShowActivity));
                intent.PutExtra("cuiMoneyShow", orderAndFromAndToUser);
                StartActivity(intent);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The message is shown as given, with no whitespace removed.
                string msg = returnMsg;
                //跳出消息提示窗信息                
                Toast.MakeText(ApplicationContext, msg, ToastLength.Short).Show();
            });
        }

        private static string ToJsString(string value)
        {
            // Wraps the value as a single-quoted JavaScript string with JSON escaping; null
            // becomes ''.
            return Newtonsoft.Json.JsonConvert.ToString(value ?? "", '\'');
        }

        private void ToLoginActivity()
        {
            // Reached from background threads only through RunOnUiThread; it clears sign-in data
            // and opens login, and the closing DoFinish also stops polling.
            systemSet.ClearUserInfo(this);

            Intent intent = new(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        public void OnClick(global::Android.Views.View v)
        {
            DoFinish();
        }

        //创建菜单选项
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates the toolbar menu that holds the Refresh item handled below.
            MenuInflater.Inflate(Resource.Menu.toolbar_carmain, menu);
            return true;
        }

        //菜单的选项被点击时在这里处理
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.Refresh)
            {
                DoCarFindOrderRefresh();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void DoCarFindOrderRefresh()
        {
            // The toast is posted to the UI thread before the reload starts, so it appears
            // whatever the reload's outcome.
            new Thread(new ThreadStart(() =>
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(ApplicationContext, "已为您更新到最新状态", ToastLength.Short).Show();
                });
                cuiMoneyOrderLoadHtml();
            })).Start();
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                DoFinish();
            }
            return base.OnKeyDown(keyCode, e);
        }

        private void DoFinish()
        {
            // Clearing the shared flag first makes the polling loop exit at its next check, at
            // most one sleep later; the fade must follow Finish to apply.
            StaticClass.isDoMoneyOrderWhile = false;
            Finish();
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvMoneyOrder);
        }
    }
}
