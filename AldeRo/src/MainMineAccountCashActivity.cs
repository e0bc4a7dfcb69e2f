/*
 * Runs the withdrawal form. It shows a bundled page, checks the amount the user enters against the
 * coin balance handed over by the account screen, and submits the request. OnCreate keeps the
 * balance extra in cuiMainMineAccountCashMsg. The page then calls cuiMainMineAccountCashLoadHtml
 * to receive '<user name>,<balance>', and cuiDoCashSure with '<type>&<amount>'. A valid request
 * passes CuiUser.CheckUserName and then CuiCashMoney.CashMoney, the activity closes whatever the
 * reply, and each exit in this class goes through DoFinish, which returns 'getmoney' so the
 * account screen reloads its balance.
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
using AldeRo.WeiUser;
using AldeRo.WeiCashMoney;

namespace AldeRo
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself, so the form page survives
    /// rotation without the activity being recreated.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainMineAccountCashActivity : AppCompatActivity, View.IOnClickListener
    {
        private string cwCode = "";
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        /// <summary>
        /// Balance in coins, as passed by MainMineAccountActivity.cuiToGetMoney. It is '0' until
        /// OnCreate replaces it with the extra.
        /// </summary>
        private string cuiMainMineAccountCashMsg = "0";
        private WebView wvMainMineAccountCash;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainmineaccountcash);
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationOnClickListener(this);

            // No default is given, so a missing extra leaves null, and the load call below then
            // closes the activity.
            string mainMineAccountCashValue = Intent.GetStringExtra("cuiMainMineAccountCashValue");
            cuiMainMineAccountCashMsg = mainMineAccountCashValue;
            FindViewById<TextView>(Resource.Id.mainMineAccountCashTitle).Text = "账户提现";
            wvMainMineAccountCash = FindViewById<WebView>(Resource.Id.wvMainMineAccountCash);
            string cuiUrl = "file:///android_asset/mainmineaccountcash.html";
            cuiWebView.SetWebView(this, wvMainMineAccountCash, cuiUrl);
            // The page calls the bridge methods below through the JavaScript object named cui.
            wvMainMineAccountCash.AddJavascriptInterface(this, "cui");
            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }
        private void CuiActivityLoad()
        {
        }
        //加载数据
        [JavascriptInterface]
        [Export]
        public void cuiMainMineAccountCashLoadHtml()
        {
            // Bridge calls arrive on a WebView background thread, so the work is posted to the UI
            // thread.
            RunOnUiThread(() =>
            {
                ISharedPreferences cuiPreferences = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                string cuiUserName = cuiPreferences.GetString("cuiUserName", "");
                // A blank or non-positive balance closes the page at once. Text that is not an
                // integer makes Convert.ToInt32 throw.
                if (!string.IsNullOrWhiteSpace(cuiMainMineAccountCashMsg) && Convert.ToInt32(cuiMainMineAccountCashMsg) > 0)
                {
                    // Both values travel as one escaped, single-quoted JS string, e.g.
                    // showMainMineAccountCashMsg('<user name>,1000').
                    wvMainMineAccountCash.EvaluateJavascript("showMainMineAccountCashMsg(" + JsonConvert.ToString(cuiUserName + "," + cuiMainMineAccountCashMsg, '\'') + ")", null);
                }
                else
                {
                    DoFinish();
                }
            });
        }
        [Export]
        [JavascriptInterface]
        public void cuiDoCashSure(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // returnMsg must contain '&', and both of its parts have all whitespace removed.
                // Without '&', the [1] index on the next line throws.
                string cuiNumType = returnMsg.Split('&')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiCashNumMsg = returnMsg.Split('&')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The form amount is in yuan and the balance in coins at 100 coins per yuan: 5
                // yuan becomes 500 coins. An amount that is not a whole number, or whose coins
                // would not fit an Int32, counts as 0 and is refused below.
                string cuiCashNumValue = int.TryParse(cuiCashNumMsg, out int cuiCashNum) && cuiCashNum <= int.MaxValue / 100 ? Convert.ToString(cuiCashNum * 100) : "0";
                // The request is allowed only when 0 < coins <= balance. With a balance of 1000, 5
                // yuan (500 coins) passes and 20 yuan (2000 coins) is refused with the toast
                // below.
                if (Convert.ToInt32(cuiMainMineAccountCashMsg) >= Convert.ToInt32(cuiCashNumValue) && Convert.ToInt32(cuiMainMineAccountCashMsg) > 0 && Convert.ToInt32(cuiCashNumValue) > 0)
                {
                    ISharedPreferences cuiPreferences = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                    string cuiUserName = cuiPreferences.GetString("cuiUserName", "");
                    // The stored user name must match the same pattern the account screen checks;
                    // otherwise the login is cleared.
                    if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        CuiUser cuiUser = new CuiUser();
                        string cuiUserType = cuiUser.CheckUserName(cuiUserName);
                        // Only the reply 'cuiokuser' lets the request go on. 'cuinouser' and every
                        // other reply both go to the login screen.
                        if (cuiUserType == "cuiokuser")
                        {
                            CuiCashMoney cuiCashMoney = new CuiCashMoney();
                            string[] cuiValues = { cwCode, cuiUserName, cuiNumType, cuiCashNumValue };
                            // CashMoney receives { cwCode, user name, type, amount in coins }.
                            // Only 'cuiok' counts as success, and every reply ends the activity.
                            string returnCashMoney = cuiCashMoney.CashMoney(cuiValues);
                            if (returnCashMoney == "cuiok")
                            {
                                Toast.MakeText(ApplicationContext, "提现记录成功\r\n客服将很快联系您并为您转账...", ToastLength.Long).Show();
                                DoFinish();
                            }
                            else if (returnCashMoney == "cuino")
                            {
                                Toast.MakeText(ApplicationContext, "提现失败，请联系客服...", ToastLength.Long).Show();
                                DoFinish();
                            }
                            else
                            {
                                Toast.MakeText(ApplicationContext, "提现失败，请联系客服...", ToastLength.Long).Show();
                                DoFinish();
                            }
                        }
                        else if (cuiUserType == "cuinouser")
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
                }
                else
                {
                    // Integer division rounds down: 250 coins shows a maximum of 2 yuan.
                    string cuiNumZhuan = Convert.ToString(Convert.ToInt32(cuiMainMineAccountCashMsg) / 100);
                    Toast.MakeText(ApplicationContext, "您的账户暂有" + cuiMainMineAccountCashMsg + "钢镚，最多可提现" + cuiNumZhuan + "元", ToastLength.Short).Show();
                }
            });
        }
        //返回
        [JavascriptInterface]
        [Export]
        public void cuiCarFindMsgReturn()
        {
            RunOnUiThread(() =>
            {
                // Exit requested by the page; it goes through DoFinish like every other exit.
                DoFinish();
            });
        }
        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Every space, CR, LF and tab is removed before the toast, including spaces
                // between words.
                returnMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, returnMsg, ToastLength.Short).Show();
            });
        }
        //回到登录
        private void ToLoginActivity()
        {
            // Clears the stored user info and opens login, then leaves through DoFinish, so the
            // account screen still gets 'getmoney'.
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
                Intent intentReturn = new Intent();
                // This key must match the one MainMineAccountActivity.OnActivityResult reads.
                intentReturn.PutExtra("cuiMainMineAccoutValue", returnMsg);
                // DoFinish calls this on the UI thread, where RunOnUiThread runs at once, so the
                // result is set before Finish.
                SetResult(Android.App.Result.Ok, intentReturn);
            });
        }

        //页面点击事件
        public void OnClick(View v)
        {
            // The toolbar's navigation button always leaves the form.
            DoFinish();
        }
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                if (keyCode == Keycode.Back)
                {
                    //物理返回键
                    DoFinish();
                }
            }
            return base.OnKeyDown(keyCode, e);
        }
        /// <summary>
        /// 结束前销毁
        /// </summary>
        private void DoFinish()
        {
            // The value is always 'getmoney', so the account screen reloads after success, failure
            // or cancel alike.
            cuiReturnWithDoThing("getmoney");
            Finish();
            OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            systemSet.DestroyWebView(wvMainMineAccountCash);
        }
    }
}
