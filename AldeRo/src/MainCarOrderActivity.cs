/*
 * Hosts a WebView page from the app's assets and exposes this activity to its JavaScript as "cui",
 * so the page can list the user's orders, cancel or complete an order, show an order's goods list,
 * show toasts and open the phone dialer. Each order call reads the stored user name from the
 * "AldeRoInfo" preferences, checks its format, asks CuiUser.CheckUserName whether it is still
 * valid, then calls a CuiCar method with cwCode, the user name and any order fields. Results are
 * escaped by JsString and handed back to page functions through EvaluateJavascript on the UI
 * thread. A failed user check clears the account and opens LoginActivity. cwCode is set only in
 * OnCreate, so bridge calls depend on OnCreate having run.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AldeRo.CuiClass;
using AldeRo.WeiCar;
using AldeRo.WeiUser;
using Java.Interop;
using System.Text;
using System.Text.RegularExpressions;
using Action = System.Action;

namespace AldeRo
{
    /// <summary>
    /// Listing these configuration changes means rotation, keyboard and screen-size changes do not
    /// recreate the activity, so the WebView keeps its loaded page and state.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class MainCarOrderActivity : AppCompatActivity
    {
        /// <summary>
        /// Assigned in OnCreate; every bridge method and HandleActivityResult use it.
        /// </summary>
        private WebView wvMainCarOrder;  //WebView对象

        /// <summary>
        /// Used here only by ToLoginActivity to clear stored account data.
        /// </summary>
        readonly SystemSet systemSet = new SystemSet();  //实例化系统设置方法类
        readonly CuiWebView cuiWebView = new CuiWebView();  //实例化WebView方法类

        //WebView加载HTML
        private string cwCode = "";  //网页中的cw的标识码

        //Activity加载动作
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Xamarin.Essentials must be initialised with this activity before any of its APIs are
            // used.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_maincarorder);  //加载指定布局文件

            //获取布局中的控件
            wvMainCarOrder = FindViewById<WebView>(Resource.Id.wvMainCarOrder);
            //设置webview加载本地html文件
            var url = "file:///android_asset/maincarorder.html";
            cuiWebView.SetWebView(this, wvMainCarOrder, url);
            // Registers this activity as the JavaScript object "cui"; only methods marked with
            // both [JavascriptInterface] and [Export] are callable from the page under their own
            // names.
            wvMainCarOrder.AddJavascriptInterface(this, "cui");
            // cwCode comes from a string resource and is always the first element of every request
            // array sent to CuiCar.
            cwCode = Resources.GetString(Resource.String.cw_code);

            //调用Activity加载方法
            CuiActivityLoad();
        }

        //Activity加载方法
        private void CuiActivityLoad()
        {
        }

        //*加载订单列表数据
        [Export]
        [JavascriptInterface]
        public void cuiMainCarOrderLoadHtml()
        {
            // JavaScript interface calls arrive on a background thread, where the service calls
            // run. WebView calls and starting activities must happen on the UI thread, so only
            // those are posted there.
            string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
            // The trimmed name must be exactly 11 characters: "1", one character from the
            // bracketed class, then nine digits; e.g. "13800000000" passes, while an empty or
            // 10-digit value goes straight to login.
            if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                CuiUser user = new CuiUser();
                // Only "cuiokuser" lets the request continue; "cuinouser" and any other result
                // both end in ToLoginActivity.
                string docheckResult = user.CheckUserName(cuiUserName);
                if (docheckResult == "cuiokuser")
                {
                    //执行查询订单列表
                    string[] doWithSelectOrderArr = { cwCode, cuiUserName };
                    CuiCar cuiCar = new CuiCar();
                    // The request array is cwCode then the user name; the returned text is passed
                    // to the page unparsed.
                    string selectObj = cuiCar.SelectOrderCar(doWithSelectOrderArr);
                    //返回查询订单列表
                    if (!string.IsNullOrWhiteSpace(selectObj) && selectObj != "cuinothing" && selectObj != "cuivalueerror" && selectObj != "cuierror")
                    {
                        //有查到数据
                        RunOnUiThread(() => { wvMainCarOrder.EvaluateJavascript("showMainCarOrderMsg('" + JsString(selectObj) + "')", null); });
                    }
                    else
                    {
                        //没查到数据
                        selectObj = "暂无信息";
                        // A blank result or one of the markers "cuinothing", "cuivalueerror" or
                        // "cuierror" is replaced with the placeholder text, so the page's
                        // showMainCarOrderMsg is called in every case.
                        RunOnUiThread(() => { wvMainCarOrder.EvaluateJavascript("showMainCarOrderMsg('" + JsString(selectObj) + "')", null); });
                    }
                }
                else if (docheckResult == "cuinouser")
                {
                    // ToLoginActivity starts an activity and calls Finish, so it is posted to the
                    // UI thread.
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

        //*订单点击取消订单
        [JavascriptInterface]
        [Export]
        public void cuiOrderDoDel(string returnMsg)
        {
            string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
            if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                CuiUser user = new CuiUser();
                string docheckResult = user.CheckUserName(cuiUserName);
                if (docheckResult == "cuiokuser")
                {
                    //执行取消订单
                    string orderId = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                    // orderId is returnMsg with spaces, CR, LF and tabs removed, e.g. " 12 3\n"
                    // becomes "123"; the array order is cwCode, user name, order id.
                    string[] doWithSelectOrderArr = { cwCode, cuiUserName, orderId };
                    CuiCar cuiCar = new CuiCar();
                    // Any non-blank result other than the three markers counts as success, and the
                    // list is reloaded by calling cuiMainCarOrderLoadHtml directly on this same
                    // background thread, which posts its own UI work.
                    string selectObj = cuiCar.DoOrderCarDel(doWithSelectOrderArr);
                    //返回取消结果
                    if (!string.IsNullOrWhiteSpace(selectObj) && selectObj != "cuinothing" && selectObj != "cuivalueerror" && selectObj != "cuierror")
                    {
                        //成功则刷新订单列表
                        cuiMainCarOrderLoadHtml();
                    }
                    else
                    {
                        // On failure only a short toast is shown and the list is not reloaded.
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "取消订单失败...", ToastLength.Short).Show(); });
                    }
                }
                else if (docheckResult == "cuinouser")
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

        //*订单点击完成订单
        [Export]
        [JavascriptInterface]
        public void cuiOrderDoEnd(string returnMsg)
        {
            string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
            if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                CuiUser user = new CuiUser();
                string docheckResult = user.CheckUserName(cuiUserName);
                if (docheckResult == "cuiokuser")
                {
                    //执行完成订单
                    string orderId = returnMsg.Split(',')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                    // returnMsg is split on commas: the first field is the order id, the second
                    // the car user name, each with whitespace removed; e.g. "A1, 13800000000"
                    // gives "A1" and "13800000000". Extra fields are ignored, and a message
                    // without a comma makes Split(',')[1] throw IndexOutOfRangeException.
                    string carUserName = returnMsg.Split(',')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                    // The array order is cwCode, user name, order id, car user name.
                    string[] doWithSelectOrderArr = { cwCode, cuiUserName, orderId, carUserName };
                    CuiCar cuiCar = new CuiCar();
                    string selectObj = cuiCar.DoOrderCarEnd(doWithSelectOrderArr);
                    //返回完成结果
                    if (!string.IsNullOrWhiteSpace(selectObj) && selectObj != "cuinothing" && selectObj != "cuivalueerror" && selectObj != "cuierror")
                    {
                        //成功则刷新订单列表
                        cuiMainCarOrderLoadHtml();
                    }
                    else
                    {
                        // As with cancelling, a failed result only shows a toast and leaves the
                        // list as it is.
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "取消订单失败...", ToastLength.Short).Show(); });
                    }
                }
                else if (docheckResult == "cuinouser")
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

        //*显示订单货物列表
        [Export]
        [JavascriptInterface]
        public void cuiShowGoodsList(string returnMsg)
        {
            string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
            if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                CuiUser user = new CuiUser();
                string docheckResult = user.CheckUserName(cuiUserName);
                if (docheckResult == "cuiokuser")
                {
                    //执行查询货物列表
                    string orderId = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                    string[] doWithSelectOrderArr = { cwCode, cuiUserName, orderId };
                    CuiCar cuiCar = new CuiCar();
                    // The page function shoGoodsListMsg receives the order id and the result
                    // joined by "&", e.g. order "123" with no data yields "123&暂无信息", so the page
                    // can tell which order the list belongs to.
                    string selectObj = cuiCar.SelectOrderCarGetGoodsList(doWithSelectOrderArr);
                    //返回查询货物列表
                    if (!string.IsNullOrWhiteSpace(selectObj) && selectObj != "cuinothing" && selectObj != "cuivalueerror" && selectObj != "cuierror")
                    {
                        //有查到数据
                        RunOnUiThread(() => { wvMainCarOrder.EvaluateJavascript("shoGoodsListMsg('" + JsString(orderId + "&" + selectObj) + "')", null); });
                    }
                    else
                    {
                        //没查到数据
                        selectObj = "暂无信息";
                        RunOnUiThread(() => { wvMainCarOrder.EvaluateJavascript("shoGoodsListMsg('" + JsString(orderId + "&" + selectObj) + "')", null); });
                    }
                }
                else if (docheckResult == "cuinouser")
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

        //处理activity返回时执行任务
        internal void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Acts only when the result is Ok, the request code is 777 and the extra
            // "cuiMainCarOrderValue" equals "maincarordercenter"; any other combination is
            // ignored.
            if (resultCode == Result.Ok && requestCode == 777)
            {
                string small = data.GetStringExtra("cuiMainCarOrderValue");
                if (small == "maincarordercenter")
                {
                    // The list is reloaded on a worker thread, and the pager is switched to page 1
                    // with no animation (false).
                    new System.Threading.Thread(cuiMainCarOrderLoadHtml).Start();
                    MainActivity.cuiViewPager.SetCurrentItem(1, false);
                }
            }
        }

        //手机端界面Toast展示消息
        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Whitespace is stripped from the whole message, so inner spaces vanish too, e.g.
                // "Order saved" shows as "Ordersaved".
                string showMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, showMsg, ToastLength.Short).Show();
            });
        }

        //手机端进行打电话任务
        [Export]
        [JavascriptInterface]
        public void cuiCallPhone(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                // The DIAL action opens the dialer with the number filled in and does not place
                // the call.
                Intent phoneIntent = new Intent("android.intent.action.DIAL");
                // Uri here is Android.Net.Uri, from the Android.Net using; the number is appended
                // as given.
                Uri uri = Uri.Parse("tel:" + phoneNum);
                phoneIntent.SetData(uri);
                StartActivity(phoneIntent);
            });
        }

        //将文本转为JavaScript单引号字符串内容
        private static string JsString(string value)
        {
            // The extra 16 characters of capacity leave room for escape sequences before the
            // builder has to grow.
            StringBuilder sb = new StringBuilder(value.Length + 16);
            foreach (char c in value)
            {
                switch (c)
                {
                    // Backslash and both quote kinds are escaped so the text cannot end the
                    // single-quoted literal built around it in EvaluateJavascript.
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    // CR and LF become \r and \n because a raw line break inside a JavaScript
                    // string literal is a syntax error.
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '<': sb.Append("\\u003c"); break;
                    case '>': sb.Append("\\u003e"); break;
                    // U+2028 and U+2029 are line terminators in older JavaScript string literals
                    // and are written as escapes for the same reason as CR and LF.
                    case '\u2028': sb.Append("\\u2028"); break;
                    case '\u2029': sb.Append("\\u2029"); break;
                    default:
                        if (c < 0x20) sb.AppendFormat("\\u{0:x4}", (int)c);
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        //*Activity跳转（去登录界面）
        void ToLoginActivity()
        {
            //清除本地账户数据
            systemSet.ClearUserInfo(this);
            // Account data is cleared before LoginActivity starts, and Finish removes this
            // activity so Back does not return to it.
            Intent intent1 = new Intent(this, typeof(LoginActivity));  //登录界面
            StartActivity(intent1);  //跳转界面
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);  //界面跳转动画
            Finish();  //结束掉当前activity
        }

        //Activity按键被监听
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            base.OnKeyDown(keyCode, e);  //调用默认的按键处理方法

            // The base result is discarded, so false is returned for every key even when the base
            // class handled it.
            return false;
        }
    }
}
