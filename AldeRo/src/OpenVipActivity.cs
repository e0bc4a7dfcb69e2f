/*
 * Shows a local HTML page in a WebView and lets its script buy a membership through WeChat Pay,
 * using four tier prices cached in the "AldeRoInfo" shared preferences. The page calls the methods
 * exposed as "cui". cuiOpenVipLoadHtml refreshes the cached prices from the server and pushes them
 * into the page through showOpenVipMsg. cuiOpenVipPay reads that cache to pick a price, creates an
 * order through WechatPay and hands the signed PayReq to the WeChat SDK. Both need a stored phone
 * number that matches the mobile pattern; without one the user info is cleared and the login
 * screen opens. The back key, toolbar navigation, the page's return call and the login redirect
 * all end through DoFinish.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Com.Tencent.MM.Opensdk.Modelbase;
using Com.Tencent.MM.Opensdk.Modelpay;
using Com.Tencent.MM.Opensdk.Openapi;
using AldeRo.CuiClass;
using AldeRo.WeiWechatPay;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = (Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize))]
    public partial class OpenVipActivity : AppCompatActivity, View.IOnClickListener, IWXAPIEventHandler
    {
        #region //开通会员页面
        /// <summary>
        /// Read from the cw_code string resource in OnCreate; cuiOpenVipLoadHtml sends it with the
        /// phone number when asking the server for prices.
        /// </summary>
        private string cwCode = "";
        /// <summary>
        /// Shows openvip.html. The EvaluateJavascript calls that push data into the page target it,
        /// and DoFinish passes it to DestroyWebView.
        /// </summary>
        private WebView wvOpenVip;
        //方法区
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();

        // 微信支付--
        public string APP_ID = StaticClass.WXAPPID;
        /// <summary>
        /// Copied into PartnerId on every PayReq built in cuiOpenVipPay.
        /// </summary>
        public string PartnerID = StaticClass.PartnerID;
        /// <summary>
        /// Order number of the latest payment attempt, generated from the phone number on each pass
        /// through cuiOpenVipPay. Because it is static, one value is shared by every instance of
        /// this activity.
        /// </summary>
        public static string out_trade_no = "";
        /// <summary>
        /// Created in OnCreate; the pay path creates it again only if it is still null.
        /// </summary>
        private IWXAPI wxApi = null;
        private const int TIMELINE_SUPPORTED_VERSION = 553779201;
        /// <summary>
        /// 命令页面显示
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials must be initialised with this activity before its APIs are used
            // here.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_openvip);
            //隐藏自带工具条
            // 获取自定义 Toolbar
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.custom_toolbar);
            // 修改 Toolbar 属性（取消显示标题）
            toolbar.Title = "";
            // Blanking the title and subtitle leaves the custom_title TextView as the only visible
            // heading.
            toolbar.Subtitle = "";
            // 将 ToolBar 设置为 应用程序的 ActionBar 
            SetSupportActionBar(toolbar);
            //返回
            toolbar.SetNavigationOnClickListener(this);
            var itemTitle = FindViewById<TextView>(Resource.Id.custom_title);
            itemTitle.Text = "开通会员";
            //命令
            wvOpenVip = FindViewById<WebView>(Resource.Id.webviewOpenVip);
            var cuiPath = "file:///android_asset/openvip.html";
            // CuiWebView is given the WebView and the asset page path to show.
            cuiWebView.SetWebView(this, wvOpenVip, cuiPath);
            // Exposes the [JavascriptInterface]/[Export] methods to the page script as window.cui.
            // These methods are called on a WebView background thread, which is why each of them
            // posts its work with RunOnUiThread.
            wvOpenVip.AddJavascriptInterface(this, "cui");
            //获取微信支付Id
            wxApi = WXAPIFactory.CreateWXAPI(this, APP_ID);
            // Passes the launching intent to the SDK, so a WeChat callback carried in it is
            // delivered to OnReq or OnResp.
            wxApi.HandleIntent(this.Intent, this);
            // The app id must be registered with WeChat before SendReq can start a payment.
            wxApi.RegisterApp(APP_ID);
            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }
        /// <summary>
        /// 基础功能加载
        /// </summary>
        private void CuiActivityLoad()
        {

        }
        /// <summary>
        /// 微信支付处理
        /// </summary>
        /// <param name="intent"></param>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Replaces the stored intent, so later reads of Intent, such as the SDK re-creation in
            // cuiOpenVipPay, see the newest one.
            this.Intent = intent;
            // Hands a WeChat callback that arrives while the activity is already running to OnReq
            // or OnResp.
            wxApi.HandleIntent(intent, this);
        }
        /// <summary>
        /// 微信支付处理
        /// </summary>
        /// <param name="p0"></param>
        public void OnReq(BaseReq p0)
        {
        }
        /// <summary>
        /// 微信支付结果
        /// </summary>
        /// <param name="p0">支付结果参数</param>
        public void OnResp(BaseResp p0)
        {
        }
        /// <summary>
        /// 微信免登陆支付开通会员
        /// </summary>
        /// <param name="accountKind"></param>
        [JavascriptInterface]
        [Export]
        public void cuiOpenVipPay(string accountKind)
        {
            // 确保在UI线程上执行UI更新操作
            RunOnUiThread(() =>
            {
                // Prices come from the cache that cuiOpenVipLoadHtml fills, so the page should
                // call that method first. A key that is missing from the cache reads as an empty
                // string.
                ISharedPreferences pre = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string mobile = pre.GetString("cuiUserName", "");
                string accountPrice = pre.GetString("cuiAccountPrice", "");
                string accountSuperPrice = pre.GetString("cuiAccountSuperPrice", "");
                string accountPriceHalf = pre.GetString("cuiAccountPriceHalf", "");
                string accountSuperPriceHalf = pre.GetString("cuiAccountSuperPriceHalf", "");
                ISharedPreferencesEditor editorPrice = pre.Edit();
                // Every branch below overwrites this starting value.
                string lastPrice = "120000";
                // Maps "0" to cuiAccountPrice, "1" to cuiAccountSuperPrice, "2" to
                // cuiAccountPriceHalf and "3" to cuiAccountSuperPriceHalf, and records the kind
                // under cuiAccountTypePrice; any other value is handled like "0". For example,
                // kind "2" with a cached half price of "60000" gives lastPrice "60000" and stores
                // "2".
                if (accountKind == "0")
                {
                    lastPrice = accountPrice;
                    editorPrice.PutString("cuiAccountTypePrice", "0");
                    editorPrice.Apply();
                }
                else if (accountKind == "1")
                {
                    lastPrice = accountSuperPrice;
                    editorPrice.PutString("cuiAccountTypePrice", "1");
                    editorPrice.Apply();
                }
                else if (accountKind == "2")
                {
                    lastPrice = accountPriceHalf;
                    editorPrice.PutString("cuiAccountTypePrice", "2");
                    editorPrice.Apply();
                }
                else if (accountKind == "3")
                {
                    lastPrice = accountSuperPriceHalf;
                    editorPrice.PutString("cuiAccountTypePrice", "3");
                    editorPrice.Apply();
                }
                else
                {
                    lastPrice = accountPrice;
                    editorPrice.PutString("cuiAccountTypePrice", "0");
                    editorPrice.Apply();
                }
                // The pattern needs 11 characters: a 1, then one character from the listed set,
                // then nine digits. So "13912345678" passes and "12912345678" or a 10-digit value
                // fails; the match runs on the trimmed text.
                if (!string.IsNullOrWhiteSpace(mobile) && Regex.IsMatch(mobile.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    //----微信支付
                    var body = "钢上好用户开通会员费用";
                    var detail = "钢上好-开通会员服务";
                    // Convert.ToInt32 needs the cached price to be a base-10 integer string. The
                    // parsed value is passed unchanged to DoPay as total_fee.
                    var total_fee = Convert.ToInt32(lastPrice);
                    // Each attempt gets a fresh order number, overwriting the static field.
                    out_trade_no = WechatPayHelper.GenerateOutTradeNo(mobile);
                    WechatPay wechatPay = new WechatPay();
                    string strPayInfo = wechatPay.DoPay(APP_ID, body, detail, total_fee, out_trade_no);
                    // Only the return_code field of the DoPay reply, read with GetXmlValue,
                    // decides whether to go on; any value other than "SUCCESS" shows the failure
                    // toast.
                    if (WechatPayHelper.GetXmlValue(strPayInfo, "return_code") == "SUCCESS")
                    {
                        //初始化API
                        if (wxApi == null)
                        {
                            wxApi = WXAPIFactory.CreateWXAPI(this, APP_ID);
                            wxApi.HandleIntent(this.Intent, this);
                        }
                        wxApi.RegisterApp(APP_ID);
                        //加密启动微信支付请求参数
                        string strStartPayInfo = wechatPay.DoPaySecond(APP_ID, strPayInfo);
                        //加密对象
                        string prepayid = strStartPayInfo.Split(',')[0];
                        string noncestr = strStartPayInfo.Split(',')[1];
                        string timestamp = strStartPayInfo.Split(',')[2];
                        string strmd5 = strStartPayInfo.Split(',')[3];
                        //开始调起微信支付
                        PayReq request = new PayReq();
                        request.AppId = APP_ID;
                        request.PartnerId = PartnerID;
                        request.PrepayId = prepayid;
                        // Fixed package value that WeChat app-pay requests carry.
                        request.PackageValue = "Sign=WXPay";
                        request.NonceStr = noncestr;
                        request.TimeStamp = timestamp;
                        request.Sign = strmd5;
                        // SendReq returns false when the SDK could not hand the request to WeChat.
                        bool result = wxApi.SendReq(request);
                        if (!result)
                        {
                            // Starts the whole flow again: a new UI action is queued, the prices
                            // are re-read, and a new out_trade_no and order are created.
                            cuiOpenVipPay(accountKind);
                        }

                    }
                    else
                    {
                        // Uses ApplicationContext, so the toast is not tied to this activity.
                        Toast.MakeText(ApplicationContext, "启动微信支付失败，请重试！", ToastLength.Short).Show();
                    }
                }
                else
                {
                    // A missing or malformed stored phone number sends the user to log in again.
                    ToLoginActivity();
                }
            });
        }

        /// <summary>
        /// 加载页面价格
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiOpenVipLoadHtml()
        {
            // 确保在UI线程上执行UI更新操作
            RunOnUiThread(() =>
            {
                ISharedPreferences pre = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                // shortTime is sent unchanged as the first value to showOpenVipMsg in every branch
                // below.
                string shortTime = pre.GetString("cuiShortTime", "");
                string mobile = pre.GetString("cuiUserName", "");
                string accountPrice = pre.GetString("cuiAccountPrice", "");
                string accountSuperPrice = pre.GetString("cuiAccountSuperPrice", "");
                string accountPriceHalf = pre.GetString("cuiAccountPriceHalf", "");
                string accountSuperPriceHalf = pre.GetString("cuiAccountSuperPriceHalf", "");
                //CheckPayPrice
                if (!string.IsNullOrWhiteSpace(mobile) && Regex.IsMatch(mobile.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    CuiWechatPay cuiWechatPay = new CuiWechatPay();
                    string[] checkValue = { cwCode, mobile };
                    // CheckPayPrice receives cwCode and the phone number. A reply that is blank or
                    // one of cuinothing, cuivalueerror or cuierror counts as no server prices, and
                    // the cached values are then shown unchanged, even when they are empty.
                    string accPrice = cuiWechatPay.CheckPayPrice(checkValue);
                    if (!string.IsNullOrWhiteSpace(accPrice) && accPrice != "cuinothing" && accPrice != "cuivalueerror" && accPrice != "cuierror")
                    {
                        // The reply must be a JSON array whose first element holds the fields
                        // AccountPrice, AccountSuperPrice, AccountPriceHalf and
                        // AccountSuperPriceHalf.
                        JArray jsonAccPrice = (JArray)JsonConvert.DeserializeObject(accPrice);
                        string newAccountPrice = jsonAccPrice[0]["AccountPrice"].ToString().Trim();
                        string newAccountSuperPrice = jsonAccPrice[0]["AccountSuperPrice"].ToString().Trim();
                        string newAccountPriceHalf = jsonAccPrice[0]["AccountPriceHalf"].ToString().Trim();
                        string newAccountSuperPriceHalf = jsonAccPrice[0]["AccountSuperPriceHalf"].ToString().Trim();
                        // In each pair the IsNullOrWhiteSpace test comes first, so Convert.ToInt32
                        // only ever sees non-blank text. All four server prices must be above zero
                        // before they replace the cache.
                        if (!string.IsNullOrWhiteSpace(newAccountPrice) && Convert.ToInt32(newAccountPrice) > 0
                            && !string.IsNullOrWhiteSpace(newAccountSuperPrice) && Convert.ToInt32(newAccountSuperPrice) > 0
                            && !string.IsNullOrWhiteSpace(newAccountPriceHalf) && Convert.ToInt32(newAccountPriceHalf) > 0
                            && !string.IsNullOrWhiteSpace(newAccountSuperPriceHalf) && Convert.ToInt32(newAccountSuperPriceHalf) > 0)
                        {
                            ISharedPreferencesEditor editor = pre.Edit();
                            editor.PutString("cuiAccountPrice", newAccountPrice);
                            editor.PutString("cuiAccountSuperPrice", newAccountSuperPrice);
                            editor.PutString("cuiAccountPriceHalf", newAccountPriceHalf);
                            editor.PutString("cuiAccountSuperPriceHalf", newAccountSuperPriceHalf);
                            // Apply writes in the background, so the page is sent the new values
                            // directly rather than re-reading the preferences.
                            editor.Apply();
                            //eaScript的调用较可靠时用于不想加载URL，或加载URL后页面不正确刷新后再使用
                            wvOpenVip.EvaluateJavascript("showOpenVipMsg('" + shortTime + "," + newAccountPrice + "," + newAccountSuperPrice + "," + newAccountPriceHalf + "," + newAccountSuperPriceHalf + "')", null);
                        }
                        else
                        {
                            // If the server prices fail the check, the cached prices are shown,
                            // but only when all four of them are positive.
                            if (!string.IsNullOrWhiteSpace(accountPrice) && Convert.ToInt32(accountPrice) > 0
                            && !string.IsNullOrWhiteSpace(accountSuperPrice) && Convert.ToInt32(accountSuperPrice) > 0
                            && !string.IsNullOrWhiteSpace(accountPriceHalf) && Convert.ToInt32(accountPriceHalf) > 0
                            && !string.IsNullOrWhiteSpace(accountSuperPriceHalf) && Convert.ToInt32(accountSuperPriceHalf) > 0)
                            {
                                //eaScript的调用较可靠时用于不想加载URL，或加载URL后页面不正确刷新后再使用
                                wvOpenVip.EvaluateJavascript("showOpenVipMsg('" + shortTime + "," + accountPrice + "," + accountSuperPrice + "," + accountPriceHalf + "," + accountSuperPriceHalf + "')", null);
                            }
                            else
                            {
                                //eaScript的调用较可靠时用于不想加载URL，或加载URL后页面不正确刷新后再使用
                                ISharedPreferencesEditor editor = pre.Edit();
                                // When neither the server nor the cache has four positive prices,
                                // the built-in defaults are written to the cache and shown, so a
                                // later cuiOpenVipPay reads the same values.
                                editor.PutString("cuiAccountPrice", "120000");
                                editor.PutString("cuiAccountSuperPrice", "168000");
                                editor.PutString("cuiAccountPriceHalf", "60000");
                                editor.PutString("cuiAccountSuperPriceHalf", "84000");
                                editor.Apply();
                                // showOpenVipMsg receives one quoted string of five
                                // comma-separated values: shortTime, then the four prices in
                                // cache-key order. With shortTime "7", for example, the page gets
                                // '7,120000, 168000,60000,84000'.
                                wvOpenVip.EvaluateJavascript("showOpenVipMsg('" + shortTime + ",120000, 168000,60000,84000')", null);
                            }
                        }
                    }
                    else
                    {
                        //eaScript的调用较可靠时用于不想加载URL，或加载URL后页面不正确刷新后再使用
                        wvOpenVip.EvaluateJavascript("showOpenVipMsg('" + shortTime + "," + accountPrice + "," + accountSuperPrice + "," + accountPriceHalf + "," + accountSuperPriceHalf + "')", null);
                    }
                }
                else
                {
                    // Same redirect as in cuiOpenVipPay when no valid phone number is stored.
                    ToLoginActivity();
                }

            });
        }
        /// <summary>
        ///开通会员返回
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiOpenVipReturn()
        {
            // 确保在UI线程上执行UI更新操作
            RunOnUiThread(() =>
            {
                // Lets the page close the activity through the same path as the back button.
                DoFinish();
            });
        }
        /// <summary>
        /// Toast操作
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            // 确保在UI线程上执行UI更新操作
            RunOnUiThread(() =>
            {
                // Spaces, carriage returns, line feeds and tabs are removed everywhere in the
                // message, not just at the ends, so "a b\nc" is shown as "abc".
                var returnMsgStr = returnMsg;
                //Tost替换异常符号隔断
                var returnMsg0 = returnMsgStr.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, returnMsg0, ToastLength.Short).Show();
            });
        }
        #endregion

        /// <summary>
        /// 进入登录页面--有账号密码错误或没有手机都跳过刷新登录
        /// </summary>
        private void ToLoginActivity()
        {
            // Stored user info is cleared before the login screen opens.
            systemSet.ClearUserInfo(this);
            Intent intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            // The fade transition must follow StartActivity to apply to this switch; DoFinish then
            // closes the current page.
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            DoFinish();
        }
        /// <summary>
        /// 实现返回按键事件
        /// </summary>
        /// <param name="v"></param>
        public void OnClick(View v)
        {
            // Only the toolbar's navigation icon is registered with this listener.
            DoFinish();
        }
        /// <summary>
        /// 绑定右菜单
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflated into the custom toolbar, because OnCreate set that toolbar as the action
            // bar.
            MenuInflater.Inflate(Resource.Menu.toolbar_openvip, menu);
            return true;
        }
        /// <summary>
        /// 右菜单点击事件
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // 监听右上角的菜单事件
            if (item.ItemId == Resource.Id.toolbarChatCenterSet)
            {
                //打开会员中心
                DoMainChatCenterSet();
                // Returning true marks the item handled. That item only asks the page to run
                // showPayCode; DoMainChatCenterSet starts a thread that posts the call straight
                // back to the UI thread.
                return true;
            }
            // Items other than toolbarChatCenterSet fall through to the default handling.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// 打开开通会员中心
        /// </summary>
        private void DoMainChatCenterSet()
        {
            //添加线程
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // 确保在UI线程上执行UI更新操作
                RunOnUiThread(() =>
                {
                    //eaScript的调用较可靠时用于不想加载URL，或加载URL后页面不正确刷新后再使用
                    wvOpenVip.EvaluateJavascript("showPayCode()", null);
                });
            })).Start();
        }
        //实现返回按钮功能
        public override bool OnKeyDown([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only the key-down event of the back key closes the page; the event is still passed
            // to the base class afterwards.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                DoFinish();
            }
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// 退出方法
        /// </summary>
        private void DoFinish()
        {
            // The transition is set right after Finish so that it applies to this close. The
            // WebView is then handed to DestroyWebView.
            this.Finish();
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            //内存清理
            systemSet.DestroyWebView(wvOpenVip);
        }
    }
}
