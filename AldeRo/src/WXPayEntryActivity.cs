/*
 * Receives payment results from the WeChat open SDK and turns them into a membership record on the
 * server. The SDK object passes each incoming intent, from OnCreate or OnNewIntent, to OnResp. For
 * a reported success, OnResp confirms the order with a query, looks up the user's inviter and
 * calls DoAccount with a status flag. It then either sends the user to LoginActivity or closes.
 * The WebView page can also trigger the login redirect and show toasts through the "cui" bridge.
 * Account details come from the AldeRoInfo preferences, and the order number comes from the shared
 * static OpenVipActivity.out_trade_no.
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
using AndroidX.AppCompat.Widget;
using AldeRo.CuiClass;
using AldeRo.WeiUser;
using AldeRo.WeiWechatPay;
using Java.Interop;
using System;
using Com.Tencent.MM.Opensdk.Modelbase;
using System.Text.RegularExpressions;
using Com.Tencent.MM.Opensdk.Openapi;

namespace AldeRo
{
    /// <summary>
    /// WXPayEntryActivity
    /// </summary>
    [Activity(Label = "@string/app_name", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.SmallestScreenSize,
       Name = "com.gangshanghao.aldero.wxapi.WXPayEntryActivity",
       Exported = true,
       Theme = "@style/CuiToolbarTheme",
       LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop)]
    /// <summary>
    /// 重要提示：
    /// WXPayEntryActivity 这个类的名称，
    /// 必须位于创建微信登录支付实例类的那个app的包名+.wxapi下面
    /// 比如：该app命名空间为：com.xxx.wxloginpaydemo
    /// 那么这个类就必须放在com.xxx.wxloginpaydemo.wxapi这个命名空间下面
    /// </summary>
    public class WXPayEntryActivity : AndroidX.AppCompat.App.AppCompatActivity, Android.Views.View.IOnClickListener, IWXAPIEventHandler
    {
        /// <summary>
        /// Hosts wxpayentry.html; it is also the target of showHiddenBigImg() when back or the
        /// toolbar arrow is pressed.
        /// </summary>
        WebView wvWXPayEntry;
        /// <summary>
        /// Loaded from the cw_code resource and sent as the first argument of every SelectInviter
        /// and DoAccount call.
        /// </summary>
        string cwCode = "";
        /// <summary>
        /// A static "0"/"1" flag shared by all instances; "1" makes back and the toolbar arrow hide
        /// the enlarged image instead of closing.
        /// </summary>
        public static string bigImg = "0";
        SystemSet systemSet = new SystemSet();
        CuiWebView cuiWebView = new CuiWebView();
        /// <summary>
        /// The same app id is used to create the SDK object, to register the app, and to query the
        /// order.
        /// </summary>
        public string APP_ID = StaticClass.WXAPPID;
        IWXAPI wxApi;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);

            // Xamarin.Essentials must be initialised with the activity before its APIs are used.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_wxpayentry);

            // 创建微信自定义Toolbar
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.cuitoolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            //设置标题，设置要在SupportActionBar之前
            SetSupportActionBar(toolbar);
            // This activity is the navigation click listener, so the toolbar arrow runs OnClick.
            toolbar.SetNavigationOnClickListener(this);

            string titletext = "";
            wvWXPayEntry = FindViewById<WebView>(Resource.Id.wvWXPayEntry);
            titletext = "微信支付";
            string url = "file:///android_asset/wxpayentry.html";
            cuiWebView.SetWebView(this, wvWXPayEntry, url);
            // Exposes cuiWXPayEntryReturnLogin and cuiShowToast to the page script as cui.*
            // methods.
            wvWXPayEntry.AddJavascriptInterface(this, "cui");

            var TitleBar = FindViewById<TextView>(Resource.Id.tvcuititle);
            // The toolbar's own title is left empty, so this custom tvcuititle view is the only
            // visible title.
            TitleBar.Text = titletext;

            // Exported = true in the attribute lets another app start this activity with the
            // result intent. HandleIntent reads that intent and calls back OnReq or OnResp on this
            // handler.
            wxApi = WXAPIFactory.CreateWXAPI(this, APP_ID);
            wxApi.HandleIntent(Intent, this);
            wxApi.RegisterApp(APP_ID);


            // cwCode is read only after HandleIntent; OnResp reloads it for that reason.
            cwCode = this.Resources.GetString(Resource.String.cw_code);

            CuiActivityLoad();
        }
        /// <summary>
        /// 窗体加载
        /// </summary>
        private void CuiActivityLoad()
        {
            
        }
        /// <summary>
        /// With SingleTop launch mode, a result that arrives while this activity is on top comes
        /// here instead of creating a new instance. The Intent property is replaced first, so later
        /// reads see the newest intent, and then the result is dispatched again.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Intent = intent;
            wxApi.HandleIntent(intent, this);
        }
        /// <summary>
        /// 向微信订阅的请求
        /// </summary>
        /// <param name="p0"></param>
        public void OnReq(BaseReq p0)
        {
        }
        /// <summary>
        /// 请求的回调
        /// </summary>
        /// <param name="p0"></param>
        public void OnResp(BaseResp p0)
        {
            // Only responses with Type 5 are processed; any other type simply closes the activity.
            // The error code picks the flag sent to DoAccount: 0 sends "0" after the order is
            // confirmed, -2 sends "1", and any other code sends "2".
            this.RunOnUiThread(() =>
            {
                // Reloaded here because OnResp can be reached during HandleIntent in OnCreate,
                // before cwCode is set; RunOnUiThread executes at once when it is already on the
                // UI thread.
                cwCode = this.Resources.GetString(Resource.String.cw_code);
                if (p0.Type == 5)
                {
                    string out_trade_no = "";
                    // A blank shared order number becomes an empty string, and that empty string
                    // is still passed to SearchPay and DoAccount.
                    if (!string.IsNullOrWhiteSpace(OpenVipActivity.out_trade_no))
                    {
                        out_trade_no = OpenVipActivity.out_trade_no;
                    }
                    else
                    {
                        out_trade_no = "";
                    }
                    // Error code 0: the SDK result is confirmed with the order query below before
                    // anything is recorded.
                    if (p0.MyErrCode == 0)
                    {
                        WechatPay wp = new WechatPay();
                        // SearchPay's reply is read as XML. Membership is recorded only when
                        // return_code, result_code and trade_state are all SUCCESS.
                        string returnJson = wp.SearchPay(APP_ID, out_trade_no);
                        if (WechatPayHelper.GetXmlValue(returnJson, "return_code") == "SUCCESS")
                        {
                            if(WechatPayHelper.GetXmlValue(returnJson, "result_code") == "SUCCESS")
                            {
                                if (WechatPayHelper.GetXmlValue(returnJson, "trade_state") == "SUCCESS")
                                {
                                    ISharedPreferences sharedPreferences = this.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                                    var userName = sharedPreferences.GetString("cuiUserName", "");
                                    var cuiAccountTypePrice = sharedPreferences.GetString("cuiAccountTypePrice", "");
                                    string cuiAccountType1 = "0";
                                    var cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                                    // The stored cuiAccountTypePrice selects which saved price key
                                    // is sent: "0" uses cuiAccountPrice, "1" uses
                                    // cuiAccountSuperPrice, "2" uses cuiAccountPriceHalf, "3" uses
                                    // cuiAccountSuperPriceHalf, and anything else uses
                                    // cuiAccountPrice. For example, a stored "2" sends the value
                                    // saved under cuiAccountPriceHalf, and "2" itself is sent as
                                    // the type.
                                    if (cuiAccountTypePrice == "0")
                                    {
                                        cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                                    }
                                    else if (cuiAccountTypePrice == "1")
                                    {
                                        cuiAccountPrice = sharedPreferences.GetString("cuiAccountSuperPrice", "");
                                    }
                                    else if (cuiAccountTypePrice == "2")
                                    {
                                        cuiAccountPrice = sharedPreferences.GetString("cuiAccountPriceHalf", "");
                                    }
                                    else if (cuiAccountTypePrice == "3")
                                    {
                                        cuiAccountPrice = sharedPreferences.GetString("cuiAccountSuperPriceHalf", "");
                                    }
                                    else
                                    {
                                        cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                                    }
                                    // The user name must be 11 characters: a 1, then one character
                                    // from the bracketed set, then nine digits. A missing or
                                    // non-matching name goes straight to the login screen.
                                    if (!string.IsNullOrWhiteSpace(userName) && Regex.IsMatch(userName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                                    {
                                        CuiUser cuiSelect = new CuiUser();
                                        // Only the reply cuiokuser continues; cuinouser and any
                                        // other reply clear the stored user and go to login.
                                        string cuiReturn = cuiSelect.CheckUserName(userName);
                                        if (cuiReturn == "cuiokuser")
                                        {
                                            string[] cuiSelectArgs = new string[] { cwCode, userName };
                                            // SelectInviter returns either an inviter number in
                                            // the same 11-character form, the literal noInviter,
                                            // or something else. Each case still records the
                                            // account, with an empty inviter in the last two
                                            // cases.
                                            string json = cuiSelect.SelectInviter(cuiSelectArgs);
                                            if (!string.IsNullOrWhiteSpace(json) && Regex.IsMatch(json.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                                            {
                                                string inviter = json;
                                                CuiWechatPay wechatPay = new CuiWechatPay();
                                                // DoAccount relies on this argument order: code,
                                                // user, inviter, price type, price, order number,
                                                // status flag.
                                                string[] cuiSelectArgs1 = new string[] { cwCode, userName, inviter, cuiAccountTypePrice, cuiAccountPrice, out_trade_no, cuiAccountType1 };
                                                string returnJson1 = wechatPay.DoAccount(cuiSelectArgs1);
                                                if (returnJson1 == "cuiok")
                                                {
                                                    Toast.MakeText(this.ApplicationContext, "开通会员成功，请重新登录加载会员特权资源...", ToastLength.Short).Show();
                                                    // cuiok means the membership was recorded, so stored
                                                    // user data is cleared and login is shown to reload
                                                    // it. Any other reply closes with the failure toast.
                                                    ToLoginActivity();
                                                }
                                                else if (returnJson1 == "cuino")
                                                {
                                                    Toast.MakeText(this.ApplicationContext, "开通会员失败，请联系客服...", ToastLength.Short).Show();
                                                    DoFinish();
                                                }
                                                else
                                                {
                                                    Toast.MakeText(this.ApplicationContext, "开通会员失败，请联系客服...", ToastLength.Short).Show();
                                                    DoFinish();
                                                }
                                            }
                                            else if (json == "noInviter")
                                            {
                                                string inviter = "";
                                                CuiWechatPay wechatPay = new CuiWechatPay();
                                                string[] cuiSelectArgs1 = new string[] { cwCode, userName, inviter, cuiAccountTypePrice, cuiAccountPrice, out_trade_no, cuiAccountType1 };
                                                string returnJson1 = wechatPay.DoAccount(cuiSelectArgs1);
                                                if (returnJson1 == "cuiok")
                                                {
                                                    Toast.MakeText(this.ApplicationContext, "开通会员成功，请重新登录加载会员特权资源...", ToastLength.Short).Show();
                                                    ToLoginActivity();
                                                }
                                                else if (returnJson1 == "cuino")
                                                {
                                                    Toast.MakeText(this.ApplicationContext, "开通会员失败，请联系客服...", ToastLength.Short).Show();
                                                    DoFinish();
                                                }
                                                else
                                                {
                                                    Toast.MakeText(this.ApplicationContext, "开通会员失败，请联系客服...", ToastLength.Short).Show();
                                                    DoFinish();
                                                }
                                            }
                                            else
                                            {
                                                // This toast is shown before DoAccount runs, so it
                                                // appears even when that call then fails.
                                                Toast.MakeText(this.ApplicationContext, "开通会员成功，请重新登录加载会员特权资源\r\n但获取您的邀请人出错，请联系客服补入平台...", ToastLength.Short).Show();
                                                string inviter = "";
                                                CuiWechatPay wechatPay = new CuiWechatPay();
                                                string[] cuiSelectArgs1 = new string[] { cwCode, userName, inviter, cuiAccountTypePrice, cuiAccountPrice, out_trade_no, cuiAccountType1 };
                                                string returnJson1 = wechatPay.DoAccount(cuiSelectArgs1);
                                                if (returnJson1 == "cuiok")
                                                {
                                                    ToLoginActivity();
                                                }
                                                else if (returnJson1 == "cuino")
                                                {
                                                    DoFinish();
                                                }
                                                else
                                                {
                                                    DoFinish();
                                                }
                                            }
                                        }
                                        else if (cuiReturn == "cuinouser")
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
                            }
                            else
                            {
                                //OrderStatusQueryResult.return_code was 'SUCCESS' but result_code was not 'SUCCESS'
                                //根据实际支付结果，查询出的trade_state不一定是‘SUCCESS’，可能是NOTPAY等状态。 根据实际状态提示用户重新支付或等待支付完成的通知   
                                if (WechatPayHelper.GetXmlValue(returnJson, "trade_state") == "SUCCESS")
                                {
                                    Toast.MakeText(this.ApplicationContext, "您的支付状态异常，如支付成功，请联系客服进行查询！", ToastLength.Short).Show();
                                    DoFinish();
                                }
                            }
                        }
                        else
                        {
                            //-OrderStatusQueryResult.return_code was not ‘SUCCESS’
                            Toast.MakeText(this.ApplicationContext, "微信支付失败，请重试！", ToastLength.Short).Show();
                            DoFinish();
                        }
                    }
                    else if (p0.MyErrCode == -2)
                    {
                        // Error -2 uses the same preference and user checks as above but skips the
                        // order query and inviter lookup. It sends flag "1" with an empty inviter,
                        // and the activity closes whatever DoAccount returns.
                        ISharedPreferences sharedPreferences = this.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                        var userName = sharedPreferences.GetString("cuiUserName", "");
                        var cuiAccountTypePrice = sharedPreferences.GetString("cuiAccountTypePrice", "");
                        string cuiAccountType1 = "1";
                        var cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                        if (cuiAccountTypePrice == "0")
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                        }
                        else if (cuiAccountTypePrice == "1")
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountSuperPrice", "");
                        }
                        else if (cuiAccountTypePrice == "2")
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountPriceHalf", "");
                        }
                        else if (cuiAccountTypePrice == "3")
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountSuperPriceHalf", "");
                        }
                        else
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                        }
                        if (!string.IsNullOrWhiteSpace(userName) && Regex.IsMatch(userName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                        {
                            CuiUser cuiSelect = new CuiUser();
                            string cuiReturn = cuiSelect.CheckUserName(userName);
                            if (cuiReturn == "cuiokuser")
                            {
                                string inviter = "";
                                CuiWechatPay wechatPay = new CuiWechatPay();
                                string[] cuiSelectArgs1 = new string[] { cwCode, userName, inviter, cuiAccountTypePrice, cuiAccountPrice, out_trade_no, cuiAccountType1 };
                                string returnJson1 = wechatPay.DoAccount(cuiSelectArgs1);
                                if (returnJson1 == "cuiok")
                                {
                                    DoFinish();
                                }
                                else if (returnJson1 == "cuino")
                                {
                                    DoFinish();
                                }
                                else
                                {
                                    DoFinish();
                                }

                            }
                            else if (cuiReturn == "cuinouser")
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
                        // Any other error code is recorded with flag "2". The toast about payment
                        // channels is shown only when DoAccount returns cuiok, and the activity
                        // closes in every DoAccount outcome.
                        ISharedPreferences sharedPreferences = this.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                        var userName = sharedPreferences.GetString("cuiUserName", "");
                        var cuiAccountTypePrice = sharedPreferences.GetString("cuiAccountTypePrice", "");
                        string cuiAccountType1 = "2";
                        var cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                        if (cuiAccountTypePrice == "0")
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                        }
                        else if (cuiAccountTypePrice == "1")
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountSuperPrice", "");
                        }
                        else if (cuiAccountTypePrice == "2")
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountPriceHalf", "");
                        }
                        else if (cuiAccountTypePrice == "3")
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountSuperPriceHalf", "");
                        }
                        else
                        {
                            cuiAccountPrice = sharedPreferences.GetString("cuiAccountPrice", "");
                        }
                        if (!string.IsNullOrWhiteSpace(userName) && Regex.IsMatch(userName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                        {
                            CuiUser cuiSelect = new CuiUser();
                            string cuiReturn = cuiSelect.CheckUserName(userName);
                            if (cuiReturn == "cuiokuser")
                            {
                                string inviter = "";
                                CuiWechatPay wechatPay = new CuiWechatPay();
                                string[] cuiSelectArgs1 = new string[] { cwCode, userName, inviter, cuiAccountTypePrice, cuiAccountPrice, out_trade_no, cuiAccountType1 };
                                string returnJson1 = wechatPay.DoAccount(cuiSelectArgs1);
                                if (returnJson1 == "cuiok")
                                {
                                    Toast.MakeText(this.ApplicationContext, "为了您的支付安全，请勿使用双开工具等官方不建议的渠道支付\r\n如有疑问请联系客服...", ToastLength.Short).Show();
                                    DoFinish();
                                }
                                else if (returnJson1 == "cuino")
                                {
                                    DoFinish();
                                }
                                else
                                {
                                    DoFinish();
                                }

                            }
                            else if (cuiReturn == "cuinouser")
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
                }
                else
                {
                    // A response whose Type is not 5 just closes the activity.
                    DoFinish();
                }
            });
        }

        /// <summary>
        /// 执行返回登录，此方法给webview继承该类的js调用
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiWXPayEntryReturnLogin()
        {
            // Page-script entry point. Bridge calls arrive off the UI thread, so the redirect is
            // posted to the UI thread.
            this.RunOnUiThread(() =>
            {
                ToLoginActivity();
            });
        }
        /// <summary>
        /// 弹出消息提示，此方法给webview继承该类的js调用
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            this.RunOnUiThread(() =>
            {
                // Spaces, CR, LF and tab are removed everywhere, including inside the text, so " a
                // b\n" is shown as "ab".
                string Msg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(this.ApplicationContext, Msg, ToastLength.Short).Show();
            });
        }

        private void ToLoginActivity()
        {
            // Clears the stored user data and sets cuiCallPhoneCount to "5" before opening
            // LoginActivity. Apply writes to disk asynchronously, but the in-memory value is
            // visible at once.
            systemSet.ClearUserInfo(this);
            
            ISharedPreferences sharedPreferences = this.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            ISharedPreferencesEditor editor = sharedPreferences.Edit();
            editor.PutString("cuiCallPhoneCount", "5");
            editor.Apply();

            Intent loginActivity = new Intent(this, typeof(LoginActivity));
            StartActivity(loginActivity);
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // The activity and its WebView close only after LoginActivity has been started, so the
            // login screen replaces this one.
            DoFinish();
        }
        /// <summary>
        /// 设置左箭头按钮点击事件
        /// </summary>
        /// <param name="v">V.</param>
        public void OnClick(View v)
        {
            // Toolbar arrow: it first dismisses an enlarged image if one is flagged; otherwise it
            // closes the activity.
            if (bigImg == "1")
            {
                wvWXPayEntry.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }
        /// <summary> 
        /// 此方法实现点击键盘上的返回键就相当于点按某个控件事件 
        /// </summary> 
        /// <param name="keyCode">键码</param> 
        /// <param name="e">按键事件</param> 
        /// <returns></returns> 
        public override bool OnKeyDown([Android.Runtime.GeneratedEnumAttribute] Keycode keyCode, KeyEvent e)
        {
            // Back with an enlarged image flagged hides the image and consumes the press.
            // Otherwise DoFinish runs, and the press still reaches base.OnKeyDown.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    wvWXPayEntry.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    return true;
                }
                else
                {
                    DoFinish();
                }
            }
            return base.OnKeyDown(keyCode, e);
        }

        private void DoFinish()
        {
            // Only this activity is finished and its WebView is released through DestroyWebView;
            // the process keeps running, unlike the update screen's exit.
            this.Finish();
            //设置Activity直接消失的效果
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvWXPayEntry);
        }
    }
}
