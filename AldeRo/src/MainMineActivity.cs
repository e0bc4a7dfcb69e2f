/*
 * Shows the user's own page in a WebView, picks the bundled HTML by the stored user type, and
 * fills it from shared preferences and the server. The page asks for its data through
 * cuiMainMineLoadHtml. That method checks the stored login, may replace the stored sales contact
 * with the one from CuiUser.GetUserSalemanInfo, and pushes one comma-joined string into
 * showMainMineMsg. mainMineA, mainMineB and mainMineC open the account or center screen through
 * the parent activity with request code 555, and HandleActivityResult reloads the page when one of
 * them reports a change. A failed login check clears the user and opens the login screen.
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
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using AldeRo.CuiClass;
using AldeRo.WeiUser;

namespace AldeRo
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself, so the page is not reloaded
    /// on rotation.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainMineActivity : AppCompatActivity
    {
        /// <summary>
        /// Read from the cw_code string resource in OnCreate and sent with each server query.
        /// </summary>
        private string cwCode = "";
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        /// <summary>
        /// '1' while the page shows an enlarged image, as reported through cuiCheckBigImg. The
        /// field is static and belongs to this class, so it is separate from
        /// MainMineAccountActivity.bigImg.
        /// </summary>
        public static string bigImg = "0";
        private WebView wvMainMine;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainmine);
            
            wvMainMine = FindViewById<WebView>(Resource.Id.wvMainMine);
            // User types '0', '1' and '2' pick mainminea, mainmineb and mainminec.html. Any other
            // or missing value falls back to mainminea.html.
            string cuiUserType = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private).GetString("cuiUserType", "");
            string cuiUrl;
            if (cuiUserType == "0")
            {
                cuiUrl = "file:///android_asset/mainminea.html";
            }
            else if (cuiUserType == "1")
            {
                cuiUrl = "file:///android_asset/mainmineb.html";
            }
            else if (cuiUserType == "2")
            {
                cuiUrl = "file:///android_asset/mainminec.html";
            }
            else
            {
                cuiUrl = "file:///android_asset/mainminea.html";
            }
            cuiWebView.SetWebView(this, wvMainMine, cuiUrl);
            // The page reaches the bridge methods below through the JavaScript object named cui.
            wvMainMine.AddJavascriptInterface(this, "cui");
            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }
        private void CuiActivityLoad()
        {
        }

        /// <summary>
        /// The leading digit is fixed per method: 0 here, 1 in mainMineB, 2 in mainMineC. str '1'
        /// gives '0,1', which opens the account screen's page. Any other str opens
        /// MainMineCenterActivity with '0,&lt;str&gt;' instead.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void mainMineA(string str)
        {
            RunOnUiThread(() =>
            {
                if (str == "1")
                {
                    string cuiMainMineAccountValue = "0," + str;
                    Intent intent = new Intent(this, typeof(MainMineAccountActivity));
                    intent.PutExtra("cuiMainMineAccountValue", cuiMainMineAccountValue);
                    // The activity is started through Parent, so the result for code 555 goes to
                    // the parent activity, not to an OnActivityResult here. HandleActivityResult
                    // runs only when it is called.
                    Parent.StartActivityForResult(intent, 555);
                    OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                }
                else
                {
                    string cuiMainMineCenterValue = "0," + str;
                    Intent intent = new Intent(this, typeof(MainMineCenterActivity));
                    intent.PutExtra("cuiMainMineCenterValue", cuiMainMineCenterValue);
                    Parent.StartActivityForResult(intent, 555);
                    OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                }
            });
        }
        /// <summary>
        /// Same routing as mainMineA, with leading digit 1.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void mainMineB(string str)
        {
            RunOnUiThread(() =>
            {
                if (str == "1")
                {
                    string cuiMainMineAccountValue = "1," + str;
                    Intent intent = new Intent(this, typeof(MainMineAccountActivity));
                    intent.PutExtra("cuiMainMineAccountValue", cuiMainMineAccountValue);
                    Parent.StartActivityForResult(intent, 555);
                    OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                }
                else
                {
                    string cuiMainMineCenterValue = "1," + str;
                    Intent intent = new Intent(this, typeof(MainMineCenterActivity));
                    intent.PutExtra("cuiMainMineCenterValue", cuiMainMineCenterValue);
                    Parent.StartActivityForResult(intent, 555);
                    OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                }
            });
        }
        /// <summary>
        /// Same routing as mainMineA, with leading digit 2. For the account screen this selects
        /// mainmineaccountc.html.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void mainMineC(string str)
        {
            RunOnUiThread(() =>
            {
                if (str == "1")
                {
                    string cuiMainMineAccountValue = "2," + str;
                    Intent intent = new Intent(this, typeof(MainMineAccountActivity));
                    intent.PutExtra("cuiMainMineAccountValue", cuiMainMineAccountValue);
                    Parent.StartActivityForResult(intent, 555);
                    OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                }
                else
                {
                    string cuiMainMineCenterValue = "2," + str;
                    Intent intent = new Intent(this, typeof(MainMineCenterActivity));
                    intent.PutExtra("cuiMainMineCenterValue", cuiMainMineCenterValue);
                    Parent.StartActivityForResult(intent, 555);
                    OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                }
            });
        }
        //加载数据
        [JavascriptInterface]
        [Export]
        public void cuiMainMineLoadHtml()
        {
            // Bridge calls come on a WebView background thread, so preference and WebView work is
            // posted to the UI thread.
            RunOnUiThread(() =>
            {
                ISharedPreferences cuiPreferences = this.GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                string cuiUserName = cuiPreferences.GetString("cuiUserName", "");
                string cuiUserType = cuiPreferences.GetString("cuiUserType", "");
                string cuiUserNickName = cuiPreferences.GetString("cuiUserNickName", "");
                string cuiUserAvatar = cuiPreferences.GetString("cuiUserAvatar", "");
                string cuiSalemanInfo = cuiPreferences.GetString("cuiSalemanInfo", "");
                // cuiSalemanInfo holds "<name>,<phone>"; an empty or comma-less value (after a
                // logout) gives an empty phone, and the login check below decides. These stored
                // values are the fallback when the server returns no contact.
                string returnSaleman = cuiSalemanInfo.Contains(',') ? cuiSalemanInfo.Split(',')[1] : "";
                // Split always yields at least one part, so an empty stored value gives an empty
                // name here.
                string returnSalemanName = cuiSalemanInfo.Split(',')[0];
                // The stored user name must match the pattern: '1', one character from the class,
                // then nine digits. Anything else goes to login.
                if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    CuiUser cuiUser = new CuiUser();
                    // Every answer other than 'cuiokuser' leads to the login screen.
                    string cuiUserType1 = cuiUser.CheckUserName(cuiUserName);
                    if(cuiUserType1 == "cuiokuser")
                    {
                        string[] getValues = { cwCode, cuiUserName };
                        string returnSalemanInfo = cuiUser.GetUserSalemanInfo(getValues);
                        // A blank reply and the three sentinel replies keep the stored contact.
                        if (!string.IsNullOrWhiteSpace(returnSalemanInfo) && returnSalemanInfo != "cuinothing" && returnSalemanInfo != "cuivalueerror" && returnSalemanInfo != "cuierror")
                        {
                            // The reply is parsed as a JSON array and only its first element is
                            // read. Saleman and SalemanName must both be non-blank to replace the
                            // stored pair.
                            JArray salemanInfoJsonObj = (JArray)JsonConvert.DeserializeObject(returnSalemanInfo);
                            if (!string.IsNullOrWhiteSpace(salemanInfoJsonObj[0]["Saleman"].ToString().Trim()) && !string.IsNullOrWhiteSpace(salemanInfoJsonObj[0]["SalemanName"].ToString().Trim()))
                            {
                                returnSaleman = salemanInfoJsonObj[0]["Saleman"].ToString().Trim();
                                returnSalemanName = salemanInfoJsonObj[0]["SalemanName"].ToString().Trim();
                            }
                        }
                        string returnIsNewVersion = cuiPreferences.GetString("cuiIsNewVersion", "");
                        // The version flag is reduced to exactly '1' or '0', so any stored value
                        // other than '1' becomes '0'.
                        if (!string.IsNullOrWhiteSpace(returnIsNewVersion) && returnIsNewVersion == "1")
                        {
                            returnIsNewVersion = "1";
                        }
                        else
                        {
                            returnIsNewVersion = "0";
                        }
                        string isSelfPublish = "0";
                        // The flag is '1' when the stored nickname still equals the user name.
                        if(cuiUserName == cuiUserNickName)
                        {
                            isSelfPublish = "1";
                        }
                        string cuiUserCallPhone = cuiPreferences.GetString("cuiUserCallPhone", "");
                        string isChangeCall = "0";
                        // The flag is '1' when the stored call phone equals the user name.
                        if (cuiUserName == cuiUserCallPhone)
                        {
                            isChangeCall = "1";
                        }

                        // Types '0' and '1' send nine fields, in this order: avatar, nickname,
                        // account flag, VIP date, contact phone, contact name, version flag,
                        // self-publish flag and call flag. Any other type sends seven, without the
                        // account flag and VIP date.
                        if (cuiUserType == "0")
                        {
                            string cuiIsAccount = cuiPreferences.GetString("cuiIsAccount", "");
                            // cuiUserVipTime must hold text that Convert.ToDateTime can parse. The
                            // date is written as year, month and day, each followed by its Chinese
                            // unit character, with no zero padding, so month 3 stays '3'.
                            DateTime cuiUserVipTime = Convert.ToDateTime(cuiPreferences.GetString("cuiUserVipTime", ""));
                            string cuiUserVipTimeYear = cuiUserVipTime.Year.ToString();
                            string cuiUserVipTimeMonth = cuiUserVipTime.Month.ToString();
                            string cuiUserVipTimeDay = cuiUserVipTime.Day.ToString();
                            string cuiUserVipTimeStr = cuiUserVipTimeYear + "年" + cuiUserVipTimeMonth + "月" + cuiUserVipTimeDay + "日";
                            // JsonConvert.ToString wraps the whole joined string as one escaped,
                            // single-quoted JS argument.
                            wvMainMine.EvaluateJavascript("showMainMineMsg(" + JsonConvert.ToString(cuiUserAvatar + "," + cuiUserNickName + "," + cuiIsAccount + "," + cuiUserVipTimeStr + "," + returnSaleman + "," + returnSalemanName + "," + returnIsNewVersion + "," + isSelfPublish + "," + isChangeCall, '\'') + ")", null);
                        }
                        else if (cuiUserType == "1")
                        {
                            string cuiIsAccount = cuiPreferences.GetString("cuiIsAccount", "");
                            DateTime cuiUserVipTime = Convert.ToDateTime(cuiPreferences.GetString("cuiUserVipTime", ""));
                            string cuiUserVipTimeYear = cuiUserVipTime.Year.ToString();
                            string cuiUserVipTimeMonth = cuiUserVipTime.Month.ToString();
                            string cuiUserVipTimeDay = cuiUserVipTime.Day.ToString();
                            string cuiUserVipTimeStr = cuiUserVipTimeYear + "年" + cuiUserVipTimeMonth + "月" + cuiUserVipTimeDay + "日";
                            wvMainMine.EvaluateJavascript("showMainMineMsg(" + JsonConvert.ToString(cuiUserAvatar + "," + cuiUserNickName + "," + cuiIsAccount + "," + cuiUserVipTimeStr + "," + returnSaleman + "," + returnSalemanName + "," + returnIsNewVersion + "," + isSelfPublish + "," + isChangeCall, '\'') + ")", null);
                        }
                        else
                        {
                            // Seven fields, in the same order as above minus the account flag and
                            // VIP date.
                            wvMainMine.EvaluateJavascript("showMainMineMsg(" + JsonConvert.ToString(cuiUserAvatar + "," + cuiUserNickName + "," + returnSaleman + "," + returnSalemanName + "," + returnIsNewVersion + "," + isSelfPublish + "," + isChangeCall, '\'') + ")", null);
                        }
                    }
                    else if(cuiUserType1 == "cuinouser")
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
        //退出登录
        [Export]
        [JavascriptInterface]
        public void loginOut()
        {
            RunOnUiThread(() =>
            {
                // Logging out uses the same path as a failed login check.
                ToLoginActivity();
            });
        }
        internal void HandleActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            // Only Result.Ok with code 555 counts. 'mainmineavatar', 'mainminenickname' and
            // 'mainmineaccount' each reload the page, and any other value is ignored.
            if (resultCode == Android.App.Result.Ok)
            {
                if (requestCode == 555)
                {
                    // This key matches the one MainMineAccountActivity.cuiReturnWithDoThing
                    // writes.
                    string cuiGetValue = data.GetStringExtra("cuiMainMineValue");
                    if (cuiGetValue == "mainmineavatar")
                    {
                        cuiMainMineLoadHtml();
                    }
                    else if (cuiGetValue == "mainminenickname")
                    {
                        cuiMainMineLoadHtml();
                    }
                    else if (cuiGetValue == "mainmineaccount")
                    {
                        cuiMainMineLoadHtml();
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
                // Every space, CR, LF and tab is removed before the toast, including spaces
                // between words.
                returnMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, returnMsg, ToastLength.Short).Show();
            });
        }
        [Export]
        [JavascriptInterface]
        public void cuiCallPhone(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                // ActionDial only opens the dialer with the number filled in, and the user then
                // places the call.
                Android.Content.Intent intentCall = new Android.Content.Intent(Android.Content.Intent.ActionDial);
                Android.Net.Uri cuiUri = Android.Net.Uri.Parse("tel:" + phoneNum);
                intentCall.SetData(cuiUri);
                StartActivity(intentCall);
            });
        }
        //回到登录
        private void ToLoginActivity()
        {
            // Clears the stored user info, opens login and finishes directly. There is no result
            // to hand back from here.
            systemSet.ClearUserInfo(this);
            Intent intentLogin = new Intent(this, typeof(LoginActivity));
            StartActivity(intentLogin);
            OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            Finish();
        }

        [Export]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Whitespace is stripped, so only an exact '1' afterwards counts as an image being
                // shown.
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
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
                        // A shown enlarged image is hidden and the back key is consumed.
                        wvMainMine.EvaluateJavascript("showHiddenBigImg()", null);
                        bigImg = "0";
                        return true;
                    }
                    // Back with no enlarged image returns false without calling base, so this
                    // activity does not run its own back handling.
                    return false;
                }
            }
            return base.OnKeyDown(keyCode, e);
        }
    }
}
