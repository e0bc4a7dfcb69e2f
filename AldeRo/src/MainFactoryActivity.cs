/*
 * Hosts a WebView page for the factory list and bridges it to native code under the JavaScript
 * name "cui". The stored user type picks page a or page b, and type "1" also starts a background
 * price-table check that may show a toast five seconds later. Page calls query a user-agent
 * service and answer by evaluating a show… function whose argument is a single-quoted literal
 * built by JsStringLiteral. The navigation methods open the center and mine screens through Parent
 * with request code 333. HandleActivityResult reloads the list when a result carries
 * "mainfactoryb".
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AldeRo.CuiClass;
using Java.Interop;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainFactoryActivity : AppCompatActivity
    {
        private string cwCode = "";

        /// <summary>
        /// Helper whose SetWebView configures the WebView and loads the chosen asset.
        /// </summary>
        readonly CuiWebView cuiWebView = new CuiWebView();

        private WebView wvMainFactory;
        /// <summary>
        /// Mode chosen in OnCreate: "1" for page b and "0" for every other stored user type.
        /// CuiActivityLoad reads it.
        /// </summary>
        private string cuiMainFactoryType = "0";
        /// <summary>
        /// Gate for the update check in CuiActivityLoad, which runs only while this is "0".
        /// </summary>
        private string isFirstCome = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Create your application here
            SetContentView(Resource.Layout.activity_mainfactory);

            wvMainFactory = FindViewById<WebView>(Resource.Id.wvMainFactory);

            // A missing user type reads as an empty string, falls into the default branch and gets
            // the same page as type "0".
            var cuiUserType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            string cuiWebassetName;
            if (cuiUserType == "0")
            {
                cuiWebassetName = "file:///android_asset/mainfactorya.html";
                cuiMainFactoryType = "0";
            }
            else if (cuiUserType == "1")
            {
                cuiWebassetName = "file:///android_asset/mainfactoryb.html";
                cuiMainFactoryType = "1";
            }
            else
            {
                cuiWebassetName = "file:///android_asset/mainfactorya.html";
                cuiMainFactoryType = "0";
            }

            cuiWebView.SetWebView(this, wvMainFactory, cuiWebassetName);
            // Registers this activity under the name "cui", so each [Export][JavascriptInterface]
            // method below can be called from the page.
            wvMainFactory.AddJavascriptInterface(this, "cui");

            CuiActivityLoad();
        }

        /// <summary>
        /// 页面载入
        /// </summary>
        private void CuiActivityLoad()
        {
            // Only page-b mode starts the check, and the stored user name is the only value sent
            // to the service.
            if (cuiMainFactoryType == "1" && isFirstCome == "0")
            {
                // The service call runs on a worker thread; the toast goes through the main
                // thread's handler.
                new System.Threading.Thread(() =>
                {
                    //检测价格表是否有更新
                    var cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                    var jsonBll = new WeiUserAgent.CuiUserAgent();
                    string[] paraArr = { cuiUserName };
                    string callBackJson = jsonBll.CheckMyFactoryIsUpdate(paraArr);
                    // Any non-blank reply other than the three sentinel strings counts as a
                    // change. A blank or sentinel reply ends the thread without any message.
                    if (!string.IsNullOrWhiteSpace(callBackJson))
                    {
                        if (callBackJson != "cuinothing" && callBackJson != "cuivalueerror" && callBackJson != "cuierror")
                        {
                            // The toast is posted to a handler on the main looper because the
                            // worker thread has no looper. The 5000 ms delay holds it back five
                            // seconds.
                            new Android.OS.Handler(Looper.MainLooper).PostDelayed(() =>
                            {
                                Toast.MakeText(ApplicationContext, "检测钢厂价格表有变动，请及时完善您维护的钢厂信息", ToastLength.Long).Show();
                            }, 5000);
                        }
                    }
                }).Start();
            }
        }

        [Export]
        [JavascriptInterface]
        public void mainFactoryA(string agentUserName, string factoryName, string agentAvatar, string agentNickName, string agentCallPhone, string agentControlTime, string agentIsSuper, string agentIsAccount)
        {
            RunOnUiThread(() =>
            {
                // Builds the comma-separated value that MainFactoryCenterActivity splits by
                // position. Field 0 "0" selects its agent view, and fields 1–8 must stay in this
                // order to land in the matching fields there.
                var dataIntent = "0,"
                      + agentUserName + ","
                      + factoryName + ","
                      + agentAvatar + ","
                      + agentNickName + ","
                      + agentCallPhone + ","
                      + agentControlTime + ","
                      + agentIsSuper + ","
                      + agentIsAccount;

                var intent = new Intent(this, typeof(MainFactoryCenterActivity));
                intent.PutExtra("cuiMainFactoryCenterValue", dataIntent);
                // Started through Parent with request code 333, the code HandleActivityResult
                // checks for.
                Parent.StartActivityForResult(intent, 333);
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }

        [Export]
        [JavascriptInterface]
        public void mainFactoryMine()
        {
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(MainFactoryMineActivity));
                // Uses the same request code 333, so a result from this screen goes through the
                // same case in HandleActivityResult.
                Parent.StartActivityForResult(intent, 333);
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiOpenVip()
        {
            RunOnUiThread(() =>
            {
                //下面可以写那些要打开的Activity，自己定义的Class
                var intent = new Intent(this, typeof(OpenVipActivity));
                // Opened with StartActivity, so no result comes back here.
                StartActivity(intent);
                //界面切换动画效果（淡入淡出）
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiMainFactoryALoadHtmlAndSearch(string areaSelect)
        {
            // The service is called on the calling thread; only the page update is posted to the
            // UI thread.
            string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
            var jsonBll = new WeiUserAgent.CuiUserAgent();
            string[] paraArr = { cuiUserName, areaSelect };
            // Runs on whichever thread called this method, including the worker thread started by
            // HandleActivityResult.
            string agentKindShow = jsonBll.GetSupplierFactory(paraArr);
            RunOnUiThread(() =>
            {
                // Every outcome makes exactly one showMainFactoryAMsg call. Real data is passed as
                // is, while a blank reply or any sentinel string is replaced by the fixed
                // no-factory text.
                if (!string.IsNullOrWhiteSpace(agentKindShow))
                {
                    if (agentKindShow != "cuinothing" && agentKindShow != "cuivalueerror" && agentKindShow != "cuierror")
                    {
                        wvMainFactory.EvaluateJavascript("showMainFactoryAMsg(" + JsStringLiteral(agentKindShow) + ")", null);
                    }
                    else
                    {
                        agentKindShow = "无钢厂信息";
                        wvMainFactory.EvaluateJavascript("showMainFactoryAMsg(" + JsStringLiteral(agentKindShow) + ")", null);
                    }
                }
                else
                {
                    agentKindShow = "无钢厂信息";
                    wvMainFactory.EvaluateJavascript("showMainFactoryAMsg(" + JsStringLiteral(agentKindShow) + ")", null);
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiGetSupplierAgent(string guid, string factoryName)
        {
            var jsonBll = new WeiUserAgent.CuiUserAgent();
            string[] paraArr = { factoryName };
            // Only the factory name goes to the service; guid is not sent and is used only to
            // build the reply.
            string agentKindShow = jsonBll.GetSupplierAgent(paraArr);
            RunOnUiThread(() =>
            {
                if (!string.IsNullOrWhiteSpace(agentKindShow))
                {
                    if (agentKindShow != "cuinothing" && agentKindShow != "cuivalueerror" && agentKindShow != "cuierror")
                    {
                        // The payload is guid, then '?', then the data or the fixed no-account
                        // text. For example, guid "g1" and reply "x" give 'g1?x'.
                        wvMainFactory.EvaluateJavascript("showAgentMsg(" + JsStringLiteral(guid + "?" + agentKindShow) + ")", null);
                    }
                    else
                    {
                        agentKindShow = "无户头信息";
                        wvMainFactory.EvaluateJavascript("showAgentMsg(" + JsStringLiteral(guid + "?" + agentKindShow) + ")", null);
                    }
                }
                else
                {
                    agentKindShow = "无户头信息";
                    wvMainFactory.EvaluateJavascript("showAgentMsg(" + JsStringLiteral(guid + "?" + agentKindShow) + ")", null);
                }
            });
        }

        /// <summary>
        /// Handles results from the screens opened with code 333. Any other request code, and any
        /// result other than Ok, is ignored.
        /// </summary>
        internal void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                case 333:
                    if (resultCode == Result.Ok)
                    {
                        // Only the extra value "mainfactoryb" triggers a reload. The search reruns
                        // with area "0" on a new thread because it calls the service before
                        // switching to the UI thread.
                        if (data.GetStringExtra("cuiMainFactoryValue") == "mainfactoryb")
                        {
                            //重新加载 (在后台线程调用服务)
                            new System.Threading.Thread(() => cuiMainFactoryALoadHtmlAndSearch("0")).Start();
                        }
                    }
                    break;
            }
        }

        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Removes spaces, CR, LF and tabs before showing the text, so "a b\n" is shown as
                // "ab".
                string finalValue = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, finalValue, ToastLength.Short).Show();
            });
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // The base handler still runs, but returning false reports the key as not handled.
            base.OnKeyDown(keyCode, e);
            return false;
        }

        private static string JsStringLiteral(string value)
        {
            var sb = new System.Text.StringBuilder("'");
            foreach (char c in value ?? "")
            {
                if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c < 0x20 || c == '\u2028' || c == '\u2029')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.Append('\'').ToString();
        }
    }
}
