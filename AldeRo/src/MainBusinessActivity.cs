/*
 * Shows a WebView business page and lets that page's JavaScript drive the app through this
 * activity, which is registered as the "cui" object. OnCreate picks one of two bundled HTML pages
 * from the user type stored in the "AldeRoInfo" preferences. The exported methods put their work
 * on the UI thread, read or write those preferences, call CuiUserSupplier, open other screens and
 * send results back to the page with EvaluateJavascript. HandleActivityResult refreshes the page
 * message after a request-code-111 screen returns. A static bigImg flag, set by the page, decides
 * whether Back closes an enlarged image.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.App;
using AldeRo.CuiClass;
using AldeRo.WeiUserSupplier;
using Java.Interop;
using System;
using static Android.App.ActivityManager;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.HardKeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.Density)]
    public class MainBusinessActivity : AppCompatActivity
    {
        private WebView wvMainBusiness;

        /// <summary>
        /// Used only by ToLoginActivity to clear the stored user info before leaving for the login
        /// screen.
        /// </summary>
        AldeRo.CuiClass.SystemSet systemSet = new AldeRo.CuiClass.SystemSet();
        /// <summary>
        /// Sets up wvMainBusiness and gives it the start URL in OnCreate.
        /// </summary>
        AldeRo.CuiClass.CuiWebView cuiWebView = new AldeRo.CuiClass.CuiWebView();

        /// <summary>
        /// Static, so all instances share it; the page sets it through cuiCheckBigImg and OnKeyDown
        /// reads it, with "1" meaning an enlarged image is showing.
        /// </summary>
        public static string bigImg = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials must be initialised with this activity before any of its APIs are
            // used.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.activity_mainbusiness);

            this.wvMainBusiness = FindViewById<WebView>(Resource.Id.wvMainB);
            // Defaults to an empty string when no user type has been saved, which falls into the
            // final else branch.
            string cuiUserType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            string cuiMainBusinessPath;
            // Type "0" and every unknown or missing type get mainbusinessa.html; only "1" gets
            // mainbusinessb.html.
            if (cuiUserType == "0")
            {
                cuiMainBusinessPath = "file:///android_asset/mainbusinessa.html";
            }
            else if (cuiUserType == "1")
            {
                cuiMainBusinessPath = "file:///android_asset/mainbusinessb.html";
            }
            else
            {
                cuiMainBusinessPath = "file:///android_asset/mainbusinessa.html";
            }
            cuiWebView.SetWebView(this, wvMainBusiness, cuiMainBusinessPath);
            // Every method marked JavascriptInterface and Export becomes callable from page script
            // as cui.methodName.
            wvMainBusiness.AddJavascriptInterface(this, "cui");
            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {
        }

        [JavascriptInterface]
        [Export]
        public void mainBusinessA()
        {
            // JavaScript bridge calls arrive on a background thread, so the activity launch and
            // transition are posted to the UI thread.
            RunOnUiThread(() =>
            {
                string cuiMainBusinessCenterValue = "0";
                Intent intent = new Intent(this, typeof(MainBusinessCenterActivity));
                // Request code 111 is the code HandleActivityResult checks before it reloads the
                // page message.
                intent.PutExtra("cuiMainBusinessCenterValue", cuiMainBusinessCenterValue);
                // Launched through Parent, so the result goes to the parent activity and not to
                // this one.
                Parent.StartActivityForResult(intent, 111);
                OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            });
        }

        [JavascriptInterface]
        [Export]
        public void mainBusinessB()
        {
            RunOnUiThread(() =>
            {
                Intent intent = new Intent(this, typeof(CarFindActivity));
                // Shares request code 111 with mainBusinessA, so either child can trigger the
                // reload in HandleActivityResult.
                Parent.StartActivityForResult(intent, 111);
                OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            });
        }

        [JavascriptInterface]
        [Export]
        public void mainBusinessToShare()
        {
            RunOnUiThread(() =>
            {
                string cuiMainMaterialCenterValue = "1";
                Intent intent = new Intent(this, typeof(MainMaterialCenterActivity));
                intent.PutExtra("cuiMainMaterialCenterValue", cuiMainMaterialCenterValue);
                // HandleActivityResult does not act on request code 222.
                Parent.StartActivityForResult(intent, 222);
                OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                // Tells the page to close its share panel once the material center has been
                // launched.
                wvMainBusiness.EvaluateJavascript("closeOpenShare()", null);
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiMainBusinessLoadHtml()
        {
            RunOnUiThread(() =>
            {
                ISharedPreferences cuiShare = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string cuiUserPhoneNum = cuiShare.GetString("cuiUserName", "");
                string cuiUserType = cuiShare.GetString("cuiUserType", "");
                // A missing or blank stored user name is treated as logged out, and the user is
                // sent to the login screen.
                if (!string.IsNullOrWhiteSpace(cuiUserPhoneNum))
                {
                    // Type "0" gets the bare phone number; other types get a "0," or "1," prefix
                    // that the page reads as a flag.
                    if (cuiUserType == "0")
                    {
                        wvMainBusiness.EvaluateJavascript("showMainBusinessMsg('" + cuiUserPhoneNum + "')", null);
                    }
                    else
                    {
                        string cuiIsOpenShareTips = cuiShare.GetString("cuiIsOpenShareTips", "");
                        string cuiShortTime = cuiShare.GetString("cuiShortTime", "");
                        // The tip date matches cuiShortTime, so the prompt was already recorded
                        // for this date and "0," is sent.
                        if (!string.IsNullOrWhiteSpace(cuiIsOpenShareTips) && cuiIsOpenShareTips == cuiShortTime)
                        {
                            wvMainBusiness.EvaluateJavascript("showMainBusinessMsg('0," + cuiUserPhoneNum + "')", null);
                        }
                        else
                        {
                            string cuiRegTime = cuiShare.GetString("cuiUserTime", "");
                            string cuiShareDay = cuiShare.GetString("cuiShareDay", "");
                            if (!string.IsNullOrWhiteSpace(cuiRegTime))
                            {
                                // Converting to "yyyy-MM-dd" and parsing again drops the time of
                                // day, so the subtraction counts whole days from the registration
                                // date.
                                DateTime dtRegTime = Convert.ToDateTime(Convert.ToDateTime(cuiRegTime).ToString("yyyy-MM-dd"));
                                DateTime dtNowTime = Convert.ToDateTime(cuiShortTime);
                                TimeSpan cuiDayTime = dtNowTime.Subtract(dtRegTime);
                                // Example: registration 10 days before cuiShortTime with
                                // cuiShareDay "7" gives 10 > 7 and sends "1,"; 7 days gives "0,".
                                // cuiShareDay must parse as an integer.
                                if (cuiDayTime.Days > Convert.ToInt32(cuiShareDay))
                                {
                                    wvMainBusiness.EvaluateJavascript("showMainBusinessMsg('1," + cuiUserPhoneNum + "')", null);
                                }
                                else
                                {
                                    wvMainBusiness.EvaluateJavascript("showMainBusinessMsg('0," + cuiUserPhoneNum + "')", null);
                                }
                            }
                            else
                            {
                                // No stored registration time sends the "1," flag.
                                wvMainBusiness.EvaluateJavascript("showMainBusinessMsg('1," + cuiUserPhoneNum + "')", null);
                            }
                            // Saving cuiShortTime here makes the next call with the same
                            // cuiShortTime take the "0," branch above.
                            ISharedPreferencesEditor cuiIsOpenShareTipsEdit = cuiShare.Edit();
                            cuiIsOpenShareTipsEdit.PutString("cuiIsOpenShareTips", cuiShortTime);
                            cuiIsOpenShareTipsEdit.Apply();
                        }
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiUpdateBusinessLike(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Strips spaces, carriage returns, newlines and tabs; input made only of these is
                // ignored.
                string cuiDoBusinessLike = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                if (cuiDoBusinessLike != "")
                {
                    CuiUserSupplier cuiBusinessLike = new CuiUserSupplier();
                    string[] cuiBusinessLikeValue = new string[] { cuiDoBusinessLike };
                    string cuiBusinessLikeResult = cuiBusinessLike.UpdateBusinessLike(cuiBusinessLikeValue);
                    // Only "cuiok" updates the page, and it passes the original unstripped
                    // returnMsg; any other result is dropped silently.
                    switch (cuiBusinessLikeResult)
                    {
                        case "cuiok":
                            wvMainBusiness.EvaluateJavascript("showBusinessLikeMsg('" + returnMsg + "')",null);
                            break;
                        default:
                            break;
                    }
                }
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiDoBusinessPayPrice(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The message must have the form "id??price"; element 1 is read directly, so the
                // "??" separator is required.
                string cuiDoRentId = returnMsg.Split("??")[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiDoPriceVal = returnMsg.Split("??")[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // Example: "12??350.5" passes; "12??0", "12??abc" and a price longer than 8
                // characters, such as "123456789", are rejected with no feedback.
                if (!string.IsNullOrWhiteSpace(cuiDoRentId) && !string.IsNullOrWhiteSpace(cuiDoPriceVal) && cuiDoPriceVal.Length<=8 && double.TryParse(cuiDoPriceVal, out double cuiDoPrice) && cuiDoPrice>0)
                {
                    string cuiDoPhoneNum = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                    CuiUserSupplier cuiBusinessPayPrice = new CuiUserSupplier();
                    // The stored phone number is sent as the second value, between the id and the
                    // price.
                    string[] cuiBusinessPayPriceValue = new string[] { cuiDoRentId, cuiDoPhoneNum , cuiDoPriceVal};
                    string cuiBusinessPayPriceResult = cuiBusinessPayPrice.UpdateBusinessPrice(cuiBusinessPayPriceValue);
                    switch (cuiBusinessPayPriceResult)
                    {
                        case "cuiok":
                            // A short success toast is shown only for "cuiok"; other results give
                            // no message.
                            Android.Widget.Toast.MakeText(ApplicationContext, "报价成功", Android.Widget.ToastLength.Short).Show();
                            break;
                        default:
                            break;
                    }
                }
            });
        }

        [JavascriptInterface]
        [Export]
        public string cuiDoBusinessGetPriceUserInfo(string returnMsg)
        {
            // Runs on the bridge thread without RunOnUiThread, because its string is returned
            // straight to the calling script; it does no UI work.
            string cuiDoBusinessGetPriceUserInfoId = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            if (!string.IsNullOrWhiteSpace(cuiDoBusinessGetPriceUserInfoId))
            {
                CuiUserSupplier cuiGetPriceUserInfo = new CuiUserSupplier();
                return cuiGetPriceUserInfo.BusinessGetPriceUserInfo(cuiDoBusinessGetPriceUserInfoId);
            }
            else
            {
                // "cuierror" is the reply the page gets for a blank id.
                return "cuierror";
            }
        }

        internal void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                if (requestCode == 111)
                {
                    // The reload happens only when the child returns OK with cuiMainBusinessValue
                    // set to "mainbusinesscenter".
                    if (data.GetStringExtra("cuiMainBusinessValue") == "mainbusinesscenter")
                    {
                        cuiMainBusinessLoadHtml();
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
                // All whitespace is removed, including the spaces between words, before the toast
                // is shown.
                string cuiShowToastMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Android.Widget.Toast.MakeText(ApplicationContext, cuiShowToastMsg, Android.Widget.ToastLength.Short).Show();
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiToMainMyPage(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                string cuiMainMyPageValue = phoneNum;
                Intent intent = new Intent(this, typeof(MainMyPageActivity));
                intent.PutExtra("cuiMainMyPageValue", cuiMainMyPageValue);
                // Started without a request code, so no result comes back from the profile page.
                StartActivity(intent);
                OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            });
        }

        private void ToLoginActivity()
        {
            // Stored user info is cleared before the login screen opens.
            systemSet.ClearUserInfo(this);
            Intent intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            // Finishing removes this page from the back stack, so Back from login does not return
            // to it.
            this.Finish();
        }

        [JavascriptInterface]
        [Export]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Written on the UI thread, the same thread on which OnKeyDown reads it.
                bigImg = returnMsg;
            });
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {

                // While an enlarged image is showing, Back asks the page to hide it, resets the
                // flag and consumes the key.
                if (bigImg=="1")
                {
                    wvMainBusiness.EvaluateJavascript("showHiddenBigImg()",null);
                    bigImg = "0";
                    return true;
                }
                else
                {
                    // Returns false without calling base, so this activity's default Back handling
                    // is skipped and the key is reported as not handled here.
                    return false;
                }
            }
            // Keys other than a Back press go to the default handling.
            return base.OnKeyDown(keyCode, e);
        }
    }
}
