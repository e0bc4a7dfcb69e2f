/*
 * Shows one member's listings in a WebView, picking a business-circle page or a material page from
 * the "phone,type" extra it is started with. The page script calls back through the "cui"
 * interface. Load callbacks ask a service for the list and hand the reply, or fixed "no data"
 * text, to a show function in the page. Like callbacks forward the stripped value and echo it back
 * on "cuiok". The bigImg flag, set by the script, is shared by the toolbar arrow and the Back key
 * so that either one first closes an enlarged image. DoFinish closes the screen and destroys the
 * WebView.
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
using Java.Lang;
using AldeRo.CuiClass;
using AldeRo.WeiUserSupplier;
using Xamarin.Essentials;
using Exception = System.Exception;
using AldeRo.WeiMaterial;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | 
    global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainMyPageCenterActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Each screen has its own flag. "1" means the page is showing an enlarged image; the
        /// script sets it through cuiCheckBigImg.
        /// </summary>
        public string bigImg = "0";
        private readonly SystemSet systemSet = new();
        private readonly CuiWebView cuiWebView = new();
        private WebView wvMainMyPageCenter;
        private string cwCode = "";
        private string cuiMainMyPageCenterPhoneNum = "";
        /// <summary>
        /// The "0" default is always overwritten in OnCreate by the second part of the extra. "0"
        /// then loads mainmypagecentera.html, "1" loads mainmypagecenterb.html, and anything else
        /// finishes the screen.
        /// </summary>
        private string cuiMainMyPageCenterUserType = "0";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials needs Platform.Init with this activity before its APIs are used.
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainmypagecenter);
            global::AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<global::AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // The toolbar's navigation arrow is routed to OnClick, which checks the enlarged-image
            // flag before leaving.
            toolbar.SetNavigationOnClickListener(this);

            // If the extra is absent, GetStringExtra returns null and the Split below throws.
            string cuiMainMyPageCenterValue = Intent.GetStringExtra("cuiMainMyPageCenterValue");
            // The extra must contain a comma, or index [1] throws. Example: "13800000000,1" gives
            // the phone "13800000000" and the type "1".
            cuiMainMyPageCenterPhoneNum = cuiMainMyPageCenterValue.Split(',')[0];
            cuiMainMyPageCenterUserType = cuiMainMyPageCenterValue.Split(',')[1];

            wvMainMyPageCenter = FindViewById<WebView>(Resource.Id.wvMainMyPageCenter);
            string cuiIndexUrl = "";
            string cuiActivityTitle = "";
            if (cuiMainMyPageCenterUserType == "0")//商圈
            {
                cuiActivityTitle = "用户商圈";
                cuiIndexUrl = "file:///android_asset/mainmypagecentera.html";
            }
            else if (cuiMainMyPageCenterUserType == "1")//料型
            {
                cuiActivityTitle = "用户料型";
                cuiIndexUrl = "file:///android_asset/mainmypagecenterb.html";
            }
            else
            {
                // Finish only schedules the close. The setup below still runs, with an empty URL
                // and title.
                DoFinish();
            }
            cuiWebView.SetWebView(this, wvMainMyPageCenter, cuiIndexUrl);
            wvMainMyPageCenter.AddJavascriptInterface(this, "cui");
            FindViewById<global::Android.Widget.TextView>(Resource.Id.title).Text = cuiActivityTitle;
            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }

        /// <summary>
        /// This is called last in OnCreate and does nothing on this screen.
        /// </summary>
        private void CuiActivityLoad()
        {
            //无
        }

        [Export]
        [JavascriptInterface]
        public void cuiMainMyPageCenterALoadHtml()//加载dom完成
        {
            RunOnUiThread(() =>
            {
                // The inner RunOnUiThread runs immediately, because it is already called from the
                // UI thread.
                RunOnUiThread(() =>
                {
                    CuiUserSupplier cuiUser = new();
                    string[] cuiArr = { cuiMainMyPageCenterPhoneNum};
                    // The service call runs on the UI thread, which is held until it returns. The
                    // list is requested with the member's phone number only.
                    string returnMsg = cuiUser.SelectMyBusinessList(cuiArr);
                    if (!string.IsNullOrWhiteSpace(returnMsg) && returnMsg != "cuinothing" && returnMsg != "cuivalueerror" && returnMsg != "cuierror")
                    {
                        // The reply reaches the script as one quoted string, so the script does
                        // its own parsing.
                        wvMainMyPageCenter.EvaluateJavascript("showMainMyPageCenterAMsg(" + ToJsString(returnMsg) + ")", null);//载入数据
                    }
                    else
                    {
                        // Failure and an empty result both reach the page as this plain text, not
                        // JSON. The script has to recognise it.
                        returnMsg = "无商圈信息";
                        wvMainMyPageCenter.EvaluateJavascript("showMainMyPageCenterAMsg(" + ToJsString(returnMsg) + ")", null);//数据错误或没有数据
                    }
                });
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiUpdateBusinessLike(string returnMsg)//点赞、取消点赞
        {
            RunOnUiThread(() =>
            {
                // The whitespace-stripped value goes to the service. The original, unstripped
                // value is echoed to the page, and only when the service answers "cuiok".
                string cuiReturn = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // A value made only of whitespace is dropped, and neither the service nor the page
                // is called.
                if (cuiReturn != "")
                {
                    CuiUserSupplier cuiUser = new();
                    string[] cuiArr = { cuiReturn };
                    string result = cuiUser.UpdateBusinessLike(cuiArr);
                    // Any reply other than "cuiok" leaves the page unchanged and shows no message.
                    if (result == "cuiok")
                    {
                        wvMainMyPageCenter.EvaluateJavascript("showBusinessLikeMsg(" + ToJsString(returnMsg) + ")", null);//跟新点赞次数
                    }
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiMainMyPageCenterBLoadHtml(string pageType)//加载dom完成
        {
            // Unlike the A callback, this one queues a single UI-thread action.
            RunOnUiThread(() =>
            {
                //pageType：0-料|1-型
                CuiMaterial cuiUser = new();
                // pageType is passed through without any check. Per the note above, 0 is 料 and 1
                // is 型.
                string[] cuiArr = { cuiMainMyPageCenterPhoneNum, pageType };
                // The material list is keyed by the member's phone and the page type.
                string returnMsg = cuiUser.SelectMyMaterialList(cuiArr);
                if (!string.IsNullOrWhiteSpace(returnMsg) && returnMsg != "cuinothing" && returnMsg != "cuivalueerror" && returnMsg != "cuierror")
                {
                    wvMainMyPageCenter.EvaluateJavascript("showMainMyPageCenterBMsg(" + ToJsString(returnMsg) + ")", null);//载入数据
                }
                else
                {
                    returnMsg = "无料型信息";
                    wvMainMyPageCenter.EvaluateJavascript("showMainMyPageCenterBMsg(" + ToJsString(returnMsg) + ")", null);//数据错误或没有数据
                }

            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiUpdateMaterialLike(string returnMsg)//点赞、取消点赞
        {
            RunOnUiThread(() =>
            {
                string cuiReturn = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                if (cuiReturn != "")
                {
                    // Material likes are sent to CuiMaterial, while business likes go to
                    // CuiUserSupplier.
                    CuiMaterial cuiUser = new();
                    string[] cuiArr = { cuiReturn };
                    string result = cuiUser.UpdateMaterialLike(cuiArr);
                    if (result == "cuiok")
                    {
                        wvMainMyPageCenter.EvaluateJavascript("showMaterialLikeMsg(" + ToJsString(returnMsg) + ")", null);//跟新点赞次数
                    }
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Example: a script message "Saved ok" is shown as "Savedok".
                string msg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                //跳出消息提示窗信息                
                Toast.MakeText(ApplicationContext, msg, ToastLength.Short).Show();
            });
        }

        private static string ToJsString(string value)
        {
            // Example: the text it's becomes the JS literal 'it\'s'.
            return Newtonsoft.Json.JsonConvert.ToString(value ?? "", '\'');
        }

        private void ToLoginActivity()
        {
            systemSet.ClearUserInfo(this);

            Intent intent = new(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        public void OnClick(global::Android.Views.View v)
        {
            // The toolbar arrow first closes an enlarged image. Only the next press leaves the
            // screen.
            if (bigImg == "1")
            {
                wvMainMyPageCenter.EvaluateJavascript("showHiddenBigImg()", null);//隐藏并滚动
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }

        [Export]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The flag holds whatever the script sends, with whitespace removed. Only "1"
                // counts as an enlarged image, so " 1 " counts too and any other value means none.
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    // The flag is reset here at once rather than waiting for the script to report
                    // the image closed.
                    wvMainMyPageCenter.EvaluateJavascript("showHiddenBigImg()", null);//隐藏并滚动
                    bigImg = "0";
                    // Returning true consumes Back, so base does not also close the activity.
                    return true;
                }
                else
                {
                    DoFinish();
                }
            }
            // Other keys, and Back key-up events, go straight to base.
            return base.OnKeyDown(keyCode, e);
        }

        private void DoFinish()
        {
            Finish();
            // The fade pair replaces the default close animation for this finish.
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvMainMyPageCenter);
        }
    }
}
