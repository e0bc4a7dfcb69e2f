/*
 * Shows the user's account page in a WebView and lets its script read the coin balance, start a
 * withdrawal and leave. OnCreate reads an extra of the form '<page type>,<user type>' from the
 * launching intent and picks a bundled HTML page; for any other combination it closes at once. The
 * page calls back through the 'cui' bridge. cuiMainMineAccountLoadHtml pushes the balance into
 * showMainMineAccountMsg, and cuiToGetMoney opens the withdrawal activity with request code 999.
 * When that activity returns 'getmoney' the balance is loaded again, and each exit through
 * DoFinish hands 'mainmineaccount' back to the caller under the key cuiMainMineValue.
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
using System;
using System.Text.RegularExpressions;
using Java.Interop;
using Newtonsoft.Json;
using Xamarin.Essentials;
using AldeRo.CuiClass;
using AldeRo.WeiCashMoney;

namespace AldeRo
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself, so it is not recreated on
    /// rotation and the loaded WebView page stays as it is.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainMineAccountActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Read from the cw_code string resource in OnCreate and sent as the first value of every
        /// balance query.
        /// </summary>
        private string cwCode = "";
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        /// <summary>
        /// '1' means the page shows an enlarged image, and the navigation button or back key then
        /// hides it instead of leaving. The field is static, so it is shared by all instances and
        /// keeps its value between them.
        /// </summary>
        public static string bigImg = "0";
        private WebView wvMainMineAccount;
        /// <summary>
        /// First field of the launch extra: '0', '1' or '2' lead to a page, and anything else
        /// closes the activity.
        /// </summary>
        private string cuiMainMineAccountType = "0";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainmineaccount);
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // The toolbar's navigation button is handled by OnClick below.
            toolbar.SetNavigationOnClickListener(this);

            string mainMineAccountValue = Intent.GetStringExtra("cuiMainMineAccountValue");
            // The extra must look like '<page type>,<user type>', e.g. '2,1' opens
            // mainmineaccountc.html. Without a comma, the [1] index on the next line throws.
            cuiMainMineAccountType = mainMineAccountValue.Split(',')[0];
            string cuiUserType = mainMineAccountValue.Split(',')[1];
            string cuiDoType = "";
            wvMainMineAccount = FindViewById<WebView>(Resource.Id.wvMainMineAccount);
            string cuiUrl = "";
            // Only user type '1' gets a page. Types 0 and 1 share mainmineaccount.html, type 2
            // uses mainmineaccountc.html, and every other case ends in DoFinish before the WebView
            // is set up.
            if (cuiMainMineAccountType == "0")
            {
                if (cuiUserType == "1")
                {
                    cuiDoType = "我的账户";
                    cuiUrl = "file:///android_asset/mainmineaccount.html";
                }
                else
                {
                    DoFinish();
                    return;
                }
            }
            else if (cuiMainMineAccountType == "1")
            {
                if (cuiUserType == "1")
                {
                    cuiDoType = "我的账户";
                    cuiUrl = "file:///android_asset/mainmineaccount.html";
                }
                else
                {
                    DoFinish();
                    return;
                }
            }
            else if (cuiMainMineAccountType == "2")
            {
                if (cuiUserType == "1")
                {
                    cuiDoType = "我的账户";
                    cuiUrl = "file:///android_asset/mainmineaccountc.html";
                }
                else
                {
                    DoFinish();
                    return;
                }
            }
            else
            {
                DoFinish();
                return;
            }
            cuiWebView.SetWebView(this, wvMainMineAccount, cuiUrl);
            // The page reaches the [Export] [JavascriptInterface] methods below through the
            // JavaScript object named cui.
            wvMainMineAccount.AddJavascriptInterface(this, "cui");
            FindViewById<TextView>(Resource.Id.mainMineAccountTitle).Text = cuiDoType;
            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }
        private void CuiActivityLoad()
        {
        }
        //加载数据
        [Export]
        [JavascriptInterface]
        public void cuiMainMineAccountLoadHtml()
        {
            // Bridge methods are called on a WebView background thread, so preference, WebView and
            // UI work is posted to the UI thread.
            RunOnUiThread(() =>
            {
                ISharedPreferences cuiPreferences = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                string cuiUserName = cuiPreferences.GetString("cuiUserName", "");
                // The stored user name must match the pattern: '1', one character from the class,
                // then nine digits. Anything else, including a blank value, goes to the login
                // screen.
                if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    string cuiIsAccount = cuiPreferences.GetString("cuiIsAccount", "");
                    CuiCashMoney cuiCashMoney = new CuiCashMoney();
                    string[] cuiValues = { cwCode, cuiUserName };
                    // CheckMoney receives { cwCode, user name }. A blank reply and the replies
                    // 'cuinothing', 'cuivalueerror' and 'cuierror' all count as having no balance.
                    string returnCheckMoney = cuiCashMoney.CheckMoney(cuiValues);
                    if (!string.IsNullOrWhiteSpace(returnCheckMoney) && returnCheckMoney != "cuinothing" && returnCheckMoney != "cuivalueerror" && returnCheckMoney != "cuierror")
                    {
                        // JsonConvert.ToString with a single quote turns the text into one
                        // escaped, single-quoted JS string. For example, account flag '1' and
                        // balance '500' give showMainMineAccountMsg('1?500').
                        wvMainMineAccount.EvaluateJavascript("showMainMineAccountMsg(" + JsonConvert.ToString(cuiIsAccount + "?" + returnCheckMoney, '\'') + ")", null);
                    }
                    else
                    {
                        // With no balance the page is still called, and a fixed message replaces
                        // the number after '?'.
                        returnCheckMoney = "未查询到钢镚";
                        wvMainMineAccount.EvaluateJavascript("showMainMineAccountMsg(" + JsonConvert.ToString(cuiIsAccount + "?" + returnCheckMoney, '\'') + ")", null);
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        [Export]
        [JavascriptInterface]
        public void cuiToGetMoney(string myAccountCount)
        {
            RunOnUiThread(() =>
            {
                // myAccountCount is the balance the page passes back. Convert.ToInt32 throws on
                // text that is not an integer, and zero or less only shows a toast.
                if (!string.IsNullOrWhiteSpace(myAccountCount) && Convert.ToInt32(myAccountCount) > 0)
                {
                    string returnMsg = myAccountCount;
                    Intent intentApp = new Intent(this, typeof(MainMineAccountCashActivity));
                    intentApp.PutExtra("cuiMainMineAccountCashValue", returnMsg);
                    // Request code 999 must match the check in OnActivityResult below.
                    StartActivityForResult(intentApp, 999);
                    OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                }
                else
                {
                    Toast.MakeText(ApplicationContext, "您的账户无余额可提现，快分享好友等方式赚取钢镚吧！", ToastLength.Short).Show();
                }
            });
        }
        [Export]
        [JavascriptInterface]
        public void cuiToOpenVip()
        {
            RunOnUiThread(() =>
            {
                Intent intentToOpenVip = new Intent(this, typeof(OpenVipActivity));
                StartActivity(intentToOpenVip);
                OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                // Finish is called directly, not through DoFinish, so this path sets no result for
                // the caller.
                Finish();
            });
        }
        //返回
        [JavascriptInterface]
        [Export]
        public void cuiMainMineAccountReturn()
        {
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Android.App.Result.Ok)
            {
                if (requestCode == 999)
                {
                    // The withdrawal activity always answers 'getmoney' under this key, spelled
                    // exactly as here. Any return from it with Result.Ok therefore reloads the
                    // balance.
                    string cuiGetValue = data.GetStringExtra("cuiMainMineAccoutValue");
                    if (cuiGetValue == "getmoney")
                    {
                        cuiMainMineAccountLoadHtml();
                    }
                }
            }
        }
        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Every space, CR, LF and tab is removed, including spaces between words.
                returnMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, returnMsg, ToastLength.Short).Show();
            });
        }
        //回到登录
        private void ToLoginActivity()
        {
            // Clears the stored user info and opens the login screen. It leaves through DoFinish,
            // so the caller still receives 'mainmineaccount'.
            systemSet.ClearUserInfo(this);
            Intent intentLogin = new Intent(this, typeof(LoginActivity));
            StartActivity(intentLogin);
            OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            DoFinish();
        }

        [Export]
        [JavascriptInterface]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Builds the result for the activity that opened this one. The value under
                // cuiMainMineValue is what MainMineActivity.HandleActivityResult compares.
                Intent intentReturn = new Intent();
                intentReturn.PutExtra("cuiMainMineValue", returnMsg);
                // SetResult has to run before Finish to reach the caller. DoFinish calls this
                // method on the UI thread, where RunOnUiThread runs the action at once, so that
                // order holds.
                SetResult(Android.App.Result.Ok, intentReturn);
            });
        }

        //页面点击事件
        public void OnClick(View v)
        {
            // A tap on the navigation button first hides a shown enlarged image; only a tap with
            // no image shown leaves.
            if(bigImg == "1")
            {
                wvMainMineAccount.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                if (keyCode == Keycode.Back)
                {
                    //物理返回键
                    if (bigImg == "1")
                    {
                        wvMainMineAccount.EvaluateJavascript("showHiddenBigImg()", null);
                        bigImg = "0";
                        return true;
                    }
                    else
                    {
                        // With no enlarged image, back calls DoFinish and then still falls through
                        // to base.OnKeyDown.
                        DoFinish();
                    }
                }
            }
            return base.OnKeyDown(keyCode, e);
        }
        /// <summary>
        /// 结束前销毁
        /// </summary>
        private void DoFinish()
        {
            // The order matters: the result is set first, the activity finishes with the slide
            // animation, and the WebView is destroyed last.
            cuiReturnWithDoThing("mainmineaccount");
            Finish();
            OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            systemSet.DestroyWebView(wvMainMineAccount);
        }
    }
}
