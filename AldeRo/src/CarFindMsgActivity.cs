/*
 * Shows the details of one car entry in a WebView page and lets the user confirm that car or call
 * a number from it. OnCreate splits the start extra into a flag, a goods id and a car id, which
 * are kept in fields for later use. The page then calls the methods exposed under "cui": loading
 * fetches the car details for the stored user name, and confirming sends the choice, sets a result
 * for the calling screen and finishes. Both paths first check the stored name's format and the
 * CuiUser reply, and fall back to login otherwise. The bigImg flag, set by the page, makes Back
 * and the toolbar close an enlarged image before they close the screen.
 */
using System;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AldeRo.CuiClass;
using AldeRo.WeiCar;
using AldeRo.WeiUser;
using Java.Interop;
using Org.Json;

namespace AldeRo
{
    /// <summary>
    /// The listed configuration changes do not recreate the activity, so rotating the screen keeps
    /// the fields and the loaded WebView page.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class CarFindMsgActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Filled from a string resource in OnCreate and sent as the first request field to both
        /// SelectTheCarInfo and DoCarSure.
        /// </summary>
        private string cwCode = "";
        SystemSet systemSet = new SystemSet();
        CuiWebView cuiWebView = new CuiWebView();
        private WebView wvCarFindMsg;
        /// <summary>
        /// Set from the start extra in OnCreate; when it is not "0", a return button is also shown.
        /// </summary>
        private string cuiOrderIsGet = "0";
        /// <summary>
        /// Used only by the confirm request.
        /// </summary>
        private string cuiOrderGoods = "";
        /// <summary>
        /// Sent in both the detail request and the confirm request.
        /// </summary>
        private string cuiOrderCar = "";
        /// <summary>
        /// This is separate from the list screen's flag, and each instance of this screen has
        /// its own.
        /// </summary>
        public string bigImg = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_carfindmsg);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // Navigation clicks go to OnClick.
            toolbar.SetNavigationOnClickListener(this);

            //===============配置参数的传入===============
            String strOrder = this.Intent.GetStringExtra("cuiCarFindOrderValue");
            // The extra must hold at least three "&"-separated parts: a flag, the goods id and the
            // car id. A missing extra or fewer parts throws here.
            cuiOrderIsGet = strOrder.Split('&')[0];
            // For example, "1&G7&C9" gives flag "1", goods "G7" and car "C9"; any parts after the
            // third are ignored.
            cuiOrderGoods = strOrder.Split('&')[1];
            cuiOrderCar = strOrder.Split('&')[2];
            //===============End===============配置参数的传入===============

            String showTitleStr = "";
            wvCarFindMsg = FindViewById<WebView>(Resource.Id.wvCarFindMsg);
            //判断UserType，进行不同身份操作
            String userType = Application.Context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            String htmlPath = "";
            // User types "0", "1" and "2" all open the same page; any other type finishes the
            // screen, but setup still continues below.
            if (userType == "0" || userType == "1")
            {
                showTitleStr = "配货信息";
                htmlPath = "file:///android_asset/carfindmsg.html";
            }
            else if (userType == "2")
            {
                showTitleStr = "配货信息";
                htmlPath = "file:///android_asset/carfindmsg.html";
            }
            else
            {
                DoFinish();
            }
            // When the user type is unknown, this still runs, with an empty path.
            cuiWebView.SetWebView(this, wvCarFindMsg, htmlPath);
            wvCarFindMsg.AddJavascriptInterface(this, "cui");

            FindViewById<TextView>(Resource.Id.CarFindMsgTitle).Text = showTitleStr;

            cwCode = Application.Context.Resources.GetString(Resource.String.cw_code);

            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {
        }

        //加载车单信息html
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCarFindMsgLoadHtml()
        {
            // The WebView calls bridge methods off the UI thread, so the whole body is posted,
            // since EvaluateJavascript must run on the UI thread. The CuiUser and CuiCar calls
            // therefore also run on the UI thread.
            RunOnUiThread(() =>
            {
                var sharedPreferences = Application.Context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                // A missing name reads as "", which fails the check below and leads to login.
                string mUsername = sharedPreferences.GetString("cuiUserName", "");

                //须确认是否为正确的手机号才加载列表，错误则提示未登录并返回登录页面
                if (!string.IsNullOrWhiteSpace(mUsername) && Regex.IsMatch(mUsername.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    // Reached only when the trimmed name is 11 digits, starting with 1 and then 3
                    // to 9; the untrimmed name is what gets passed on.
                    CuiUser cuiUser = new CuiUser();
                    // Only "cuiokuser" goes on; "cuinouser" and any other reply both clear the
                    // stored user and open login.
                    string userCheckbool = cuiUser.CheckUserName(mUsername);
                    //判断返回是否正确
                    if (userCheckbool == "cuiokuser")
                    {
                        //请求车源数据库2.车源CarFind表
                        string[] checkStrings = new string[] { cwCode, mUsername, cuiOrderCar };
                        CuiCar cuiCar = new CuiCar();
                        // The request fields are, in order, cwCode, the user name and the car id.
                        string cuiCarFindStr = cuiCar.SelectTheCarInfo(checkStrings);
                        // An empty reply or any of the three sentinel strings counts as no data.
                        if (!string.IsNullOrWhiteSpace(cuiCarFindStr) && cuiCarFindStr != "cuinothing" && cuiCarFindStr != "cuivalueerror" && cuiCarFindStr != "cuierror")
                        {
                            // When the flag is not "0", a return button is also shown. The no-data
                            // branch always shows it.
                            if (cuiOrderIsGet == "0")
                            {
                                // JSONObject.Quote turns the text into a quoted script string, so
                                // quotes or line breaks in the data cannot break the call.
                                wvCarFindMsg.EvaluateJavascript("showCarFindMsgMsg(" + JSONObject.Quote(cuiCarFindStr) + ")", null);
                            }
                            else
                            {
                                wvCarFindMsg.EvaluateJavascript("showCarFindMsgMsg(" + JSONObject.Quote(cuiCarFindStr) + ")", null);
                                wvCarFindMsg.EvaluateJavascript("showCarFindMsgShowReturnButton()", null);
                            }
                        }
                        else
                        {
                            // The placeholder takes the place of the reply and is passed to the
                            // page in the same way.
                            cuiCarFindStr = "暂无信息";
                            wvCarFindMsg.EvaluateJavascript("showCarFindMsgMsg(" + JSONObject.Quote(cuiCarFindStr) + ")", null);
                            wvCarFindMsg.EvaluateJavascript("showCarFindMsgShowReturnButton()", null);
                        }
                    }
                    else if (userCheckbool == "cuinouser")
                    {
                        ToLoginActivity();
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                    return;
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        //提交车辆确认werb
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCarFindCarSure(string userCar)
        {
            RunOnUiThread(() =>
            {
                var sharedPreferences = Application.Context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string mUsername = sharedPreferences.GetString("cuiUserName", "");
                //须确认是否为正确的手机号才加载列表，错误则提示未登录并返回登录页面
                if (!string.IsNullOrWhiteSpace(mUsername) && Regex.IsMatch(mUsername.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    CuiUser cuiUser = new CuiUser();
                    string userCheckbool = cuiUser.CheckUserName(mUsername);
                    //判断返回是否正确
                    if (userCheckbool == "cuiokuser")
                    {
                        //请求车源数据库2.车源CarFind表
                        string[] checkStrings = new string[] { cwCode, userCar, mUsername, cuiOrderCar, cuiOrderGoods };
                        // The fields are, in order, cwCode, the car chosen on the page, the user
                        // name, the car id and the goods id.
                        CuiCar cuiCar = new CuiCar();
                        // "cuiissure" is checked before the general success test, because it would
                        // otherwise count as success.
                        string cuiCarFindStr = cuiCar.DoCarSure(checkStrings);
                        // "cuiissure" means another user has already confirmed this car, so the
                        // screen stays open and only a toast is shown.
                        if (!string.IsNullOrWhiteSpace(cuiCarFindStr) && cuiCarFindStr == "cuiissure")
                        {
                            Toast.MakeText(Application.Context, "您手慢啦，此车已出单，请联系其他配货人员...", ToastLength.Short).Show();
                        }
                        else if (!string.IsNullOrWhiteSpace(cuiCarFindStr) && cuiCarFindStr != "cuinothing" && cuiCarFindStr != "cuivalueerror" && cuiCarFindStr != "cuierror")
                        {
                            // A successful confirmation first sets the "carfindordermsg" result
                            // for the calling screen and then finishes. Both steps are posted, so
                            // they run in that order.
                            cuiReturnWithDoThing("carfindordermsg");
                            DoFinish();
                        }
                        else
                        {
                            // Empty and sentinel replies end here; the screen stays open, so the
                            // page can try again.
                            Toast.MakeText(Application.Context, "操作出错，请重试...", ToastLength.Short).Show();
                        }
                    }
                    else if (userCheckbool == "cuinouser")
                    {
                        ToLoginActivity();
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                    return;
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCarFindMsgReturn()
        {
            RunOnUiThread(() =>
            {
                // No result is set here, so the caller gets the default canceled result unless
                // cuiReturnWithDoThing ran earlier.
                DoFinish();
            });
        }

        //提示功能werb
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // All spaces and line breaks are removed from the toast text, including those
                // between words.
                var toastInfo = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The application context is used, so the toast does not depend on this activity
                // still being open.
                Toast.MakeText(Application.Context, toastInfo, ToastLength.Short).Show();
                return;
            });
        }

        //开始打电话的werb
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCallPhone(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                // The dial action only opens the dialer with the number filled in; it places no
                // call, so no call permission is needed.
                var uri = Android.Net.Uri.Parse("tel:" + phoneNum);
                // The number from the page is added to "tel:" unchanged.
                var intent = new Intent(Intent.ActionDial, uri);
                StartActivity(intent);
            });
        }

        private void ToLoginActivity()
        {
            //清空用户信息,跳转到登录页面
            systemSet.ClearUserInfo(this);
            // Stored user info is cleared before login opens, so the next read of the preferences
            // gives empty values.
            var intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // Login is started first, then this screen closes behind it with the same fade.
            DoFinish();
        }

        //进行返回操作的werb
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The result uses the same extra key that this screen reads its input from; the
                // caller reads the reply text under that key.
                Intent mainIntent = new Intent();
                // For example, a successful confirm passes "carfindordermsg".
                mainIntent.PutExtra("cuiCarFindOrderValue", returnMsg);
                SetResult(Android.App.Result.Ok, mainIntent);
            });
        }

        #region Activity事件处理
        //toolbar回退事件
        public void OnClick(View v)
        {
            // The toolbar back button follows the same rule as the Back key: it first closes an
            // enlarged image.
            if (bigImg == "1")
            {
                // Unlike OnKeyDown, this branch has no key event to consume; it just hides the
                // image and leaves the screen open.
                wvCarFindMsg.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }

        //检查图片放大状态的werb
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCheckBigImg(String returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The page sends "1" while an image is enlarged; because whitespace is stripped, "
                // 1\n" also counts as "1".
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                return;
            });
        }

        //设置点击实体物理返回键与手机toorbar返回键一致
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only the key-down event of Back is handled; other keys go straight to the base
            // handler.
            if ((keyCode == Keycode.Back) && (e.Action == KeyEventActions.Down))
            {
                if (bigImg == "1")
                {
                    wvCarFindMsg.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    return true;
                }
                // After finishing, the base handler still gets the key.
                DoFinish();
            }
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// The WebView is destroyed after Finish, so later script calls must not use it.
        /// </summary>
        private void DoFinish()
        {
            Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // The WebView is destroyed last, after the finish request and the transition.
            systemSet.DestroyWebView(wvCarFindMsg);
        }
        #endregion
    }
}
