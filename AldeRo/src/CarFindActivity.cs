/*
 * Shows a freight listing in a WebView and exposes this activity to page script under the name
 * "cui", so the page can ask for loads, searches, toasts and navigation. cuiCarFindLoadHtml,
 * called from the page or the refresh menu item, sends the stored user name into the page and then
 * runs a default cuiCarFindSearch. That search checks the stored name with a local pattern and
 * with CuiUser, fetches rows through CuiCar, and passes them to the page's showCarFindMsg
 * function. Any failed user check clears the stored user info and opens LoginActivity. The bigImg
 * flag, set by the page, lets the back key close an enlarged image before the screen closes.
 */
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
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
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class CarFindActivity : AppCompatActivity, View.IOnClickListener
    {
        private string cwCode = "";
        /// <summary>
        /// Holds the helpers used for screen setup at the start of OnCreate, for clearing user info
        /// in ToLoginActivity, and for destroying the WebView in DoFinish.
        /// </summary>
        SystemSet systemSet = new SystemSet();
        CuiWebView cuiWebView = new CuiWebView();
        private WebView wvCarFind;
        /// <summary>
        /// Each instance of this screen has its own enlarged-image state.
        /// </summary>
        public string bigImg = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate. Keep this order when editing.
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_carfind);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationOnClickListener(this);

            String showTitleStr = "";
            wvCarFind = FindViewById<WebView>(Resource.Id.wvCarFind);
            //判断UserType，进行不同身份操作
            String userType = Application.Context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            String htmlPath = "";
            // Only user types "0" and "1" get the title and the carfind.html page; any other value
            // leads to DoFinish.
            if (userType == "0" || userType == "1")
            {
                showTitleStr = "货运信息";
                htmlPath = "file:///android_asset/carfind.html";
            }
            else
            {
                DoFinish();
            }
            cuiWebView.SetWebView(this, wvCarFind, htmlPath);
            // Every method below marked JavascriptInterface and Export becomes callable from page
            // script as cui.methodName.
            wvCarFind.AddJavascriptInterface(this, "cui");

            FindViewById<TextView>(Resource.Id.CarFindTitle).Text = showTitleStr;

            cwCode = Application.Context.Resources.GetString(Resource.String.cw_code);

            CuiActivityLoad();
        }

        //activity启动加载的事件
        private void CuiActivityLoad()
        {
        }

        //加载货源信息html
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCarFindLoadHtml()
        {
            // Bridge calls arrive off the UI thread, so WebView and activity work is posted here.
            // Each bridge method below does the same.
            RunOnUiThread(() =>
            {
                var sharedPreferences = Application.Context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string mUsername = sharedPreferences.GetString("cuiUserName", "");
                if (!string.IsNullOrWhiteSpace(mUsername))
                {
                    // JSONObject.Quote turns the name into a quoted, escaped JavaScript string
                    // literal, so quotes in the name cannot break the script.
                    wvCarFind.EvaluateJavascript("getMyUserNameMsg(" + JSONObject.Quote(mUsername) + ")", null);
                }
                else
                {
                // With no stored name, the user goes to login and the return skips the default
                // search.
                ToLoginActivity();
                return;
                }

                // After the name is pushed to the page, a default search runs with from-point "0"
                // and the other five fields empty.
                string returnMsg = "0,,,,,";
                // Because this call is made on the UI thread, its own RunOnUiThread runs at once
                // rather than being queued.
                cuiCarFindSearch(returnMsg);
            });
        }

        //加载搜索后的最新货源信息html
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCarFindSearch(String returnMsg)
        {
            RunOnUiThread(() =>
            {
                var sharedPreferences = Application.Context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string mUsername = sharedPreferences.GetString("cuiUserName", "");

                // returnMsg must contain at least five commas (six fields), or indexing the split
                // throws. Each field has spaces, tabs and line breaks removed, so "0,,,,," gives
                // frompoint "0" and five empty strings.
                string frompoint = returnMsg.Split(',')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string topoint = returnMsg.Split(',')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string pagenum = returnMsg.Split(',')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string carNeed = returnMsg.Split(',')[3].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string goodneed = returnMsg.Split(',')[4].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string goodneed1 = returnMsg.Split(',')[5].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");

                //须确认是否为正确的手机号才加载列表，错误则提示未登录并返回登录页面
                if (!string.IsNullOrWhiteSpace(mUsername) && Regex.IsMatch(mUsername.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    CuiUser cuiUser = new CuiUser();
                    // Only the exact reply "cuiokuser" counts as valid. Every other reply,
                    // including "cuinouser", clears user info and goes to login.
                    string userCheckbool = cuiUser.CheckUserName(mUsername);
                    //判断返回是否正确
                    if (userCheckbool == "cuiokuser")
                    {
                        //请求车源数据库2.车源CarFind表
                        string[] checkStrings = new string[] { frompoint, topoint, pagenum, carNeed, goodneed, goodneed1 };
                        CuiCar cuiCar = new CuiCar();
                        string cuiCarFindStr = cuiCar.SelectCarList(checkStrings);
                        // A blank result and the three sentinel replies are all treated as having
                        // no rows.
                        if (!string.IsNullOrWhiteSpace(cuiCarFindStr) && cuiCarFindStr != "cuinothing" && cuiCarFindStr != "cuivalueerror" && cuiCarFindStr != "cuierror")
                        {

                            // The page receives frompoint, then "&", then the result. For example,
                            // with frompoint "0" and rows R, it receives "0&R".
                            wvCarFind.EvaluateJavascript("showCarFindMsg(" + JSONObject.Quote(frompoint + "&" + cuiCarFindStr) + ")", null);
                        }
                        else
                        {
                            // Replaces the missing result with "暂无信息" ("no information yet"), so
                            // the page still gets the same "frompoint&text" shape.
                            cuiCarFindStr = "暂无信息";
                            wvCarFind.EvaluateJavascript("showCarFindMsg(" + JSONObject.Quote(frompoint + "&" + cuiCarFindStr) + ")", null);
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

        //进入物流找车发单页面
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCarFindPublish()
        {
            RunOnUiThread(() =>
            {
                var sharedPreferences = Application.Context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string cuiIsAccount = sharedPreferences.GetString("cuiIsAccount", "");
                // Only account levels "2", "3" and "4" may open the publish screen. Any other
                // value, including a missing one, shows a membership toast and opens
                // OpenVipActivity instead.
                if (cuiIsAccount == "2" || cuiIsAccount == "3" || cuiIsAccount == "4")
                {
                    var intent = new Intent(this, typeof(CarFindPublishActivity));
                    StartActivity(intent);
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                }
                else
                {
                    Toast.MakeText(Application.Context, "成为会员后可进行物流找车\r\n活动火热进行中...", ToastLength.Short).Show();
                    var intent = new Intent(this, typeof(OpenVipActivity));
                    StartActivity(intent);
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                }

                return;
            });
        }

        //提示功能werb
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiShowToast(String returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The text comes straight from the page without changes.
                var toastInfo = returnMsg;
                Toast.MakeText(Application.Context, toastInfo, ToastLength.Short).Show();
                return;
            });
        }

        /// <summary>
        /// Opens MainMyPageActivity and passes the page-supplied phone number under the extra key
        /// "cuiMainMyPageValue".
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiToMainMyPage(String phoneNum)
        {
            RunOnUiThread(() =>
            {
                var phoneNumStr = phoneNum;
                var intent = new Intent(this, typeof(MainMyPageActivity));
                intent.PutExtra("cuiMainMyPageValue", phoneNumStr);
                StartActivity(intent);
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }

        /// <summary>
        /// Clears stored user info first, then opens login and closes this screen, so the user must
        /// sign in again.
        /// </summary>
        private void ToLoginActivity()
        {
            //清空用户信息,跳转到登录页面
            systemSet.ClearUserInfo(this);
            var intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        #region Activity事件处理
        //toolbar回退事件
        public void OnClick(View v)
        {
            // The toolbar navigation icon closes the screen the same way the back key does.
            DoFinish();
        }

        //toolbar加载menu的layout资源
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.toolbar_carfind, menu);
            return true;
        }

        //toolbar点击事件
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_carfind_refresh:
                    DoCarFindRefresh();
                    return true;
                case Resource.Id.action_carfind_to_order:
                    DoCarFindToOrder();
                    return true;
            }
            // Items other than the two handled ones fall through to the base handler.
            return base.OnOptionsItemSelected(item);
        }

        private void DoCarFindRefresh()
        {
            // The worker thread posts straight back to the UI thread. The reload itself runs there
            // and repeats the user-name push and default search.
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    cuiCarFindLoadHtml();
                });
            }).Start();
        }

        /// <summary>
        /// Opens CarFindOrderActivity without closing this screen.
        /// </summary>
        private void DoCarFindToOrder()
        {
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    var intent = new Intent(this, typeof(CarFindOrderActivity));
                    StartActivity(intent);
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                });
            }).Start();
        }

        //检查图片放大状态的werb
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCheckBigImg(String returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The page reports "1" while an enlarged image is shown. Whitespace is stripped so
                // the exact comparison in OnKeyDown works.
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                return;
            });
        }

        //设置点击实体物理返回键与手机toorbar返回键一致
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only a Back key press-down is intercepted. Other keys go straight to the base
            // handler.
            if ((keyCode == Keycode.Back) && (e.Action == KeyEventActions.Down))
            {
                if (bigImg == "1")
                {
                    // While an image is enlarged, Back asks the page to hide it, resets the flag
                    // and consumes the event, so the screen stays open.
                    wvCarFind.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    return true;
                }
                // In this case the screen is finished, and base.OnKeyDown still runs afterwards.
                DoFinish();
            }
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// All exits from this screen go through this method, so the WebView is destroyed on every
        /// exit path shown here.
        /// </summary>
        private void DoFinish()
        {
            Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvCarFind);
        }
        #endregion
    }
}
