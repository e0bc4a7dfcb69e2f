/*
 * Shows the signed-in user's orders in a WebView page loaded from app assets, and lets that page
 * call back into the activity through a JavaScript bridge named "cui". Each bridge call reads the
 * stored user name, checks it locally and with CuiUser, then queries or changes orders through
 * CuiCar using the resource code and user name. Results go back to the page as script calls whose
 * string argument is built by ToJsString. Failed sign-in checks clear the user and open
 * LoginActivity. The detail screen, the toolbar refresh and a cancelled order all reload the list
 * through cuiCarFindOrderLoadHtml on a worker thread.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Android.Webkit;
using Xamarin.Essentials;
using AndroidX.AppCompat.App;
using Java.Interop;

using AldeRo.WeiCar;
using AldeRo.WeiUser;
using AldeRo.CuiClass;
using System.Threading;
using System.Text;
using System.Text.RegularExpressions;

namespace AldeRo
{
    /// <summary>
    /// Listing these configuration changes keeps Android from recreating the activity on rotation,
    /// keyboard or screen-size changes, so the WebView and its loaded page survive them.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.SmallestScreenSize | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class CarFindOrderActivity : AppCompatActivity, View.IOnClickListener
    {
        WebView wvCarFindOrder;
        /// <summary>
        /// Filled from the cw_code string resource in OnCreate; it is the first element of every
        /// parameter array sent to CuiCar, and worker threads read it later.
        /// </summary>
        string cwCode = "";

        readonly SystemSet systemSet = new SystemSet();
        readonly CuiWebView cuiWebView = new CuiWebView();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate, ahead of any layout or view work below.
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);

            Platform.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.activity_carfindorder);
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.carfindordertoolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationOnClickListener(this);

            string bs = "";
            // The WebView is looked up before the user-type check, so DoFinish on the rejected
            // path still hands DestroyWebView a real view.
            wvCarFindOrder = FindViewById<WebView>(Resource.Id.wvCarFindOrder);
            ISharedPreferences preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            string userType = preferences.GetString("cuiUserType", "");
            string cuiLoadUrl = "";
            // Only stored types "0" and "1" may see this screen; a missing value reads as "" and,
            // like any other type, closes the activity before the page or bridge is set up.
            if (userType == "0" || userType == "1")
            {
                bs = "我的订单";
                cuiLoadUrl = "file:///android_asset/carfindorder.html";
            }
            else
            {
                DoFinish();
                return;
            }
            cuiWebView.SetWebView(this, wvCarFindOrder, cuiLoadUrl);
            // Exposes this activity to the page's script as "cui"; only methods marked both
            // JavascriptInterface and Export below can be called from it.
            wvCarFindOrder.AddJavascriptInterface(this, "cui");
            FindViewById<TextView>(Resource.Id.tvcarfindordertoolbarname).Text = bs;

            cwCode = Resources.GetString(Resource.String.cw_code);

            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {

        }

        private static string ToJsString(string value)
        {
            StringBuilder sb = new StringBuilder("'");
            foreach (char c in value ?? "")
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
            }
            return sb.Append('\'').ToString();
        }

        //检查用户登录
        [JavascriptInterface]
        [Export]
        public void cuiCarFindOrderLoadHtml()
        {
            // The page calls JavascriptInterface methods off the UI thread, where the service
            // calls run; the WebView may only be touched on the UI thread, so only the page
            // updates and screen changes are posted back to it.
            ISharedPreferences preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            string cuiUserName = preferences.GetString("cuiUserName", "");
            // The trimmed name must be exactly 11 characters: a 1, one character from the bracket
            // class, then nine digits. A blank or non-matching name goes straight to login without
            // any service call.
            if (string.IsNullOrWhiteSpace(cuiUserName) || !Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                RunOnUiThread(() => { ToLoginActivity(); });
                return;
            }

            CuiUser cuiUser = new CuiUser();
            //检查用户是否可用
            string returnMsg = cuiUser.CheckUserName(cuiUserName);
            // Only the exact reply "cuiokuser" goes on to the order query; "cuinouser" and every
            // other reply send the user to login.
            if (returnMsg == "cuiokuser")
            {
                string[] parms = new string[2] { cwCode, cuiUserName };
                CuiCar cuiCar = new CuiCar();
                string returnMsg2 = cuiCar.SelectOrderGoods(parms);
                // Any non-blank reply other than the three error markers counts as order data;
                // otherwise the page is still called, with placeholder text.
                if (!string.IsNullOrWhiteSpace(returnMsg2) && returnMsg2 != "cuinothing" && returnMsg2 != "cuivalueerror" && returnMsg2 != "cuierror")
                {
                    RunOnUiThread(() => { wvCarFindOrder.EvaluateJavascript("showCarFindOrderMsg(" + ToJsString(returnMsg2) + ")", null); });
                }
                else
                {
                    // The lambda captures the variable itself, so it is reassigned before
                    // RunOnUiThread is called, and the page gets the placeholder.
                    returnMsg2 = "暂无信息";
                    RunOnUiThread(() => { wvCarFindOrder.EvaluateJavascript("showCarFindOrderMsg(" + ToJsString(returnMsg2) + ")", null); });
                }
            }
            else if (returnMsg == "cuinouser")
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }
            else
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }
        }

        //检查用户登录
        [JavascriptInterface]
        [Export]
        public void cuiCarFindOrderCarUser()
        {
            ISharedPreferences preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            string cuiUserName = preferences.GetString("cuiUserName", "");
            if (string.IsNullOrWhiteSpace(cuiUserName) || !Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                RunOnUiThread(() => { ToLoginActivity(); });
                return;
            }

            CuiUser cuiUser = new CuiUser();
            //检查用户是否可用
            string returnMsg = cuiUser.CheckUserName(cuiUserName);
            if (returnMsg == "cuiokuser")
            {
                string[] parms = new string[2] { cwCode, cuiUserName };
                CuiCar cuiCar = new CuiCar();
                // Same checks and flow as cuiCarFindOrderLoadHtml, but it uses
                // SelectOrderGoodsNoMsg and sends the result to the page's showCarFindOrderCarUser
                // function.
                string returnMsg2 = cuiCar.SelectOrderGoodsNoMsg(parms);
                if (!string.IsNullOrWhiteSpace(returnMsg2) && returnMsg2 != "cuinothing" && returnMsg2 != "cuivalueerror" && returnMsg2 != "cuierror")
                {
                    RunOnUiThread(() => { wvCarFindOrder.EvaluateJavascript("showCarFindOrderCarUser(" + ToJsString(returnMsg2) + ")", null); });
                }
                else
                {
                    returnMsg2 = "暂无信息";
                    RunOnUiThread(() => { wvCarFindOrder.EvaluateJavascript("showCarFindOrderCarUser(" + ToJsString(returnMsg2) + ")", null); });
                }
            }
            else if (returnMsg == "cuinouser")
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }
            else
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }
        }

        //检查用户登录
        [JavascriptInterface]
        [Export]
        public void cuiOrderDoDel(string returnMsg)
        {
            ISharedPreferences preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            string cuiUserName = preferences.GetString("cuiUserName", "");
            if (string.IsNullOrWhiteSpace(cuiUserName) || !Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                RunOnUiThread(() => { ToLoginActivity(); });
                return;
            }

            CuiUser cuiUser = new CuiUser();
            //检查用户是否可用
            string returnMsg2 = cuiUser.CheckUserName(cuiUserName);
            if (returnMsg2 == "cuiokuser")
            {
                // Spaces, carriage returns, line feeds and tabs are stripped from the
                // page-supplied order id before it becomes the third parameter.
                string tid = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string[] parms = new string[3] { cwCode, cuiUserName, tid };
                CuiCar cuiCar = new CuiCar();
                string returnValue = cuiCar.DoOrderGoodsDel(parms);
                if (!string.IsNullOrWhiteSpace(returnValue) && returnValue != "cuinothing" && returnValue != "cuivalueerror" && returnValue != "cuierror")
                {
                    // A successful cancel re-runs the full list load on this same worker thread,
                    // which repeats the sign-in check and posts the new list to the page.
                    cuiCarFindOrderLoadHtml();
                }
                else
                {
                    // The toast is posted to the UI thread because this method runs on the bridge
                    // thread.
                    RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "取消订单失败...", ToastLength.Short).Show(); });
                }
            }
            else if (returnMsg2 == "cuinouser")
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }
            else
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }
        }

        //检查用户登录
        [JavascriptInterface]
        [Export]
        public void cuiShowCarList(string returnMsg)
        {
            ISharedPreferences preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            string cuiUserName = preferences.GetString("cuiUserName", "");
            if (string.IsNullOrWhiteSpace(cuiUserName) || !Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                RunOnUiThread(() => { ToLoginActivity(); });
                return;
            }

            CuiUser cuiUser = new CuiUser();
            //检查用户是否可用
            string returnMsg2 = cuiUser.CheckUserName(cuiUserName);
            if (returnMsg2 == "cuiokuser")
            {
                string tid = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string[] parms = new string[3] { cwCode, cuiUserName, tid };
                CuiCar cuiCar = new CuiCar();
                // The cleaned order id is sent along with the code and user name to fetch that
                // order's list.
                string returnValue = cuiCar.SelectOrderGoodsGetCarList(parms);
                if (!string.IsNullOrWhiteSpace(returnValue) && returnValue != "cuinothing" && returnValue != "cuivalueerror" && returnValue != "cuierror")
                {
                    RunOnUiThread(() => { wvCarFindOrder.EvaluateJavascript("showCarListMsg(" + ToJsString(tid + "&" + returnValue) + ")", null); });
                }
                else
                {
                    returnValue = "暂无信息";
                    RunOnUiThread(() => { wvCarFindOrder.EvaluateJavascript("showCarListMsg(" + ToJsString(tid + "&" + returnValue) + ")", null); });
                }
            }
            else if (returnMsg2 == "cuinouser")
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }
            else
            {
                RunOnUiThread(() => { ToLoginActivity(); });
            }

        }

        [JavascriptInterface]
        [Export]
        public void cuiCarFindMsg(string returnMsg)
        {
            // Starting an activity runs on the UI thread. The order id goes through unchanged, and
            // request code 888 ties the detail screen's result to OnActivityResult.
            RunOnUiThread(() =>
            {
                string tid = returnMsg;
                Intent intent = new Intent(this, typeof(CarFindMsgActivity));
                intent.PutExtra("cuiCarFindOrderValue", tid);
                StartActivityForResult(intent, 888);
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });

        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A reload happens only when the result is Ok, the request code is 888 and the
            // returned extra equals "carfindordermsg"; other results leave the page as it is.
            if (resultCode == Result.Ok)
            {
                if (requestCode == 888)
                {
                    if (data.GetStringExtra("cuiCarFindOrderValue") == "carfindordermsg")
                    {
                    // OnActivityResult runs on the UI thread, so the reload and its service calls
                    // are moved to a new thread; the load method posts its own page update back.
                    new Thread(cuiCarFindOrderLoadHtml).Start();
                    }
                }
            }
        }

        [JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                string cuiValue = returnMsg;
                Toast.MakeText(ApplicationContext, cuiValue, ToastLength.Short).Show();
            });
        }
        
        /// <summary>
        /// Always reached through RunOnUiThread: it clears the stored user info, opens the login
        /// screen with a fade and closes this activity through DoFinish.
        /// </summary>
        private void ToLoginActivity()
        {
            //清除用户信息
            systemSet.ClearUserInfo(this);

            //去登录
            Intent intent = new Intent(this, typeof(LoginActivity));
            this.StartActivity(intent);
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        /// <summary>
        /// The only listener registered is the toolbar navigation button in OnCreate, so any click
        /// closes the screen.
        /// </summary>
        public void OnClick(View v)
        {
            DoFinish();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.toolbar_carfindorder, menu);
            return true;
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the toolbar refresh item is handled here; any other item goes to the base
            // class.
            if (item.ItemId == Resource.Id.carfindordertoolbarrefresh)
            {
                DoCarFindOrderRefresh();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The worker thread runs the reload, which posts only its page update back to the UI
        /// thread.
        /// </summary>
        private void DoCarFindOrderRefresh()
        {
            new Thread(new ThreadStart(() =>
            {
                cuiCarFindOrderLoadHtml();
            })).Start();
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // A Back key-down closes the screen through DoFinish, and the event still goes to
            // base.OnKeyDown afterward.
            if (keyCode == Keycode.Back)
            {
                if (e.Action == KeyEventActions.Down)
                {
                    DoFinish();
                }
            }
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Every exit from this screen goes through here: it asks the activity to finish, sets the
        /// fade transition, then passes the WebView to DestroyWebView.
        /// </summary>
        private void DoFinish()
        {
            this.Finish();
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvCarFindOrder);
        }
    }
}
