/*
 * Registers a new account by phone number from a local HTML page shown in a WebView, whose script
 * calls the methods exposed as "cui". cuiSendSMS draws a four-digit code, keeps it with the phone
 * number in smsCode and smsPhone, and sends it through the Aliyun SMS API. cuiToRegister later
 * checks the typed code against a code cached in shared preferences or, if that is blank or
 * differs, against those two fields. Both methods continue only when CuiUser.CheckUserName reports
 * "cuinouser" for the number. Registration can look up cityT and ispT through UsedWebAPI, sends
 * the collected fields to CuiUser.Register, and closes the page on success. Results appear as
 * toasts posted to the UI thread, because the exposed methods run on a WebView background thread.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Content;
using Android.Webkit;
using Java.Interop;
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using AldeRo.CuiClass;
using AldeRo.WeiUser;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = (Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize))]
    public partial class RegisterActivity : AppCompatActivity, View.IOnClickListener
    {
        #region //注册页面
        private string cwCode = "";
        //方法区
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        /// <summary>
        /// Shows register.html. cuiSendSMS calls yanzhengmaroof in it, and DoFinish passes it to
        /// DestroyWebView.
        /// </summary>
        private WebView wvRegister;
        /// <summary>
        /// Last code drawn by cuiSendSMS, held only in memory. ConfigurationChanges on the Activity
        /// attribute keeps rotation from recreating the activity and clearing this value.
        /// </summary>
        private string smsCode;
        /// <summary>
        /// Phone number that cuiSendSMS last received. It is stored before the number is validated,
        /// so even a rejected number replaces it.
        /// </summary>
        private string smsPhone;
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
            SetContentView(Resource.Layout.activity_register);
            //隐藏自带工具条
            // 获取自定义 Toolbar
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.custom_toolbar);
            // 修改 Toolbar 属性（取消显示标题）
            toolbar.Title = "";
            toolbar.Subtitle = "";
            // 将 ToolBar 设置为 应用程序的 ActionBar 
            SetSupportActionBar(toolbar);
            //返回
            toolbar.SetNavigationOnClickListener(this);
            var itemTitle = FindViewById<TextView>(Resource.Id.custom_title);
            itemTitle.Text = "注册";
            //命令
            wvRegister = FindViewById<WebView>(Resource.Id.webviewRegister);
            var cuiPath = "file:///android_asset/register.html";
            // CuiWebView is given the WebView and the asset page path to show.
            cuiWebView.SetWebView(this, wvRegister, cuiPath);
            // Exposes the [JavascriptInterface]/[Export] methods to the page script as window.cui.
            // These methods run on a WebView background thread, so their calls to CuiUser and
            // UsedWebAPI run off the UI thread.
            wvRegister.AddJavascriptInterface(this, "cui");
            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }
        /// <summary>
        /// 基础功能加载
        /// </summary>
        private void CuiActivityLoad()
        {

        }
        #region 不安全方法区


        /// <summary>
        /// 检测账号
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiRegisterToCheckUserName(string returnMsg)
        {
            // Spaces, carriage returns, line feeds and tabs are removed anywhere in the input, so
            // "139 1234 5678" becomes "13912345678" before the pattern test.
            var mobile = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            //判断合法
            if (!string.IsNullOrWhiteSpace(mobile) && Regex.IsMatch(mobile.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                //获取WebAPI 服务
                CuiUser cuiUser = new CuiUser();
                var cuiT = cuiUser.CheckUserName(mobile);
                // "cuinouser" means the number is free, so nothing is shown.
                if (cuiT == "cuinouser")
                {
                }
                else if (cuiT == "cuiokuser")
                {
                    RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "该账号已存在...", ToastLength.Short).Show(); });
                }
                else
                {
                    // Any reply other than the two known markers is treated as a bad account.
                    RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "您输入账号有问题，请输入正确的账号...", ToastLength.Short).Show(); });
                }
            }
            else
            {
                RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "请输入正确的手机号码...", ToastLength.Short).Show(); });
            }
        }
        /// <summary>
        /// 进入注册
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiToRegister(string returnMsg)
        {
            // returnMsg must hold at least four comma-separated fields: phone, password, typed SMS
            // code (kept in cuiQQ) and photoFlag; fewer fields make the Split index throw. Every
            // field loses its spaces, carriage returns, line feeds and tabs, so "139 1234
            // 5678,abc123,4821,0" gives mobile "13912345678".
            var mobile = returnMsg.Split(',')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            var passwd = returnMsg.Split(',')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            var cuiQQ = returnMsg.Split(',')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            // Always sent as an empty third field to Register.
            var cuiWechat = "";
            var photoFlag = returnMsg.Split(',')[3].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            ISharedPreferences pre = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            // A code cached under cuiTempSMS is read here; an empty value makes the check below
            // fall back to smsCode.
            var SmSMsg = pre.GetString("cuiTempSMS", "");
            if (!string.IsNullOrWhiteSpace(mobile) && Regex.IsMatch(mobile.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                // The length is counted after whitespace removal, so "abc 123" counts as six
                // characters.
                if (passwd.Length >= 6 && passwd.Length <= 18)
                {
                    CuiUser cuiUser = new CuiUser();
                    var cuiT = cuiUser.CheckUserName(mobile);
                    if (cuiT == "cuinouser")
                    {
                        //判断短信验证码
                        if (!string.IsNullOrWhiteSpace(SmSMsg) && cuiQQ == SmSMsg)
                        {
                            var cityT = "";
                            var ispT = "";

                            // Only photoFlag "0" triggers the lookup; any other value leaves cityT
                            // and ispT empty.
                            if (photoFlag == "0")
                            {
                                //获取
                                try
                                {
                                    // A reply of "0,X,Y" from PhoneInfoApi gives cityT X and ispT
                                    // Y. Any other status, or the reply "error", falls back to
                                    // PhoneTBInfo, whose reply becomes cityT unless it is "error1"
                                    // or "error2". An exception leaves both empty, so registration
                                    // still goes ahead.
                                    var str = UsedWebAPI.PhoneInfoApi(mobile);
                                    if (str != "error")
                                    {
                                        var status = str.Split(',')[0];
                                        if (status == "0")
                                        {
                                            cityT = str.Split(',')[1];
                                            ispT = str.Split(',')[2];
                                        }
                                        else
                                        {
                                            var cuiApi = UsedWebAPI.PhoneTBInfo(mobile);
                                            if (cuiApi != "error1" && cuiApi != "error2")
                                            {
                                                cityT = cuiApi;
                                                ispT = "";
                                            }
                                            else
                                            {
                                                cityT = "";
                                                ispT = "";
                                            }

                                        }
                                    }
                                    else
                                    {
                                        var cuiApi = UsedWebAPI.PhoneTBInfo(mobile);
                                        if (cuiApi != "error1" && cuiApi != "error2")
                                        {
                                            cityT = cuiApi;
                                            ispT = "";
                                        }
                                        else
                                        {
                                            cityT = "";
                                            ispT = "";
                                        }
                                    }
                                }
                                catch
                                {
                                    cityT = "";
                                    ispT = "";
                                }
                            }
                            else
                            {
                                cityT = "";
                                ispT = "";
                            }
                            //获取的数据
                            var userPhone = new[] { mobile, passwd, cuiWechat, photoFlag, cityT, ispT };
                            // Register receives the fields in this order: phone, password, the
                            // empty value, photoFlag, cityT, ispT. Only the reply "cuiok" counts
                            // as success.
                            if (cuiUser.Register(userPhone) == "cuiok")
                            {
                                RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "账号注册成功，请登录使用...", ToastLength.Short).Show(); });
                                // The two posted actions run in order, so the toast is queued
                                // before the page closes. Because the toast uses
                                // ApplicationContext, it stays visible after Finish.
                                RunOnUiThread(() => { DoFinish(); });
                            }
                            else
                            {
                                RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "账号注册失败，请重试...", ToastLength.Short).Show(); });
                            }
                        }
                        else
                        {
                            // If cuiSendSMS has not run in this activity, smsCode is null and no
                            // typed code can match it.
                            if (cuiQQ == smsCode)
                            {
                                // The code must have been sent to this same number; a match with
                                // another number is rejected with its own toast.
                                if (mobile == smsPhone)
                                {
                                    // Same lookup and fallbacks as the cached-code branch above.
                                    var cityT = "";
                                    var ispT = "";
                                    if (photoFlag == "0")
                                    {
                                        //获取
                                        try
                                        {
                                            var str = UsedWebAPI.PhoneInfoApi(mobile);
                                            if (str != "error")
                                            {
                                                var status = str.Split(',')[0];
                                                if (status == "0")
                                                {
                                                    cityT = str.Split(',')[1];
                                                    ispT = str.Split(',')[2];
                                                }
                                                else
                                                {
                                                    var cuiApi = UsedWebAPI.PhoneTBInfo(mobile);
                                                    if (cuiApi != "error1" && cuiApi != "error2")
                                                    {
                                                        cityT = cuiApi;
                                                        ispT = "";
                                                    }
                                                    else
                                                    {
                                                        cityT = "";
                                                        ispT = "";
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                var cuiApi = UsedWebAPI.PhoneTBInfo(mobile);
                                                if (cuiApi != "error1" && cuiApi != "error2")
                                                {
                                                    cityT = cuiApi;
                                                    ispT = "";
                                                }
                                                else
                                                {
                                                    cityT = "";
                                                    ispT = "";
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            cityT = "";
                                            ispT = "";
                                        }
                                    }
                                    else
                                    {
                                        cityT = "";
                                        ispT = "";
                                    }
                                    //获取的数据
                                    var userPhone = new[] { mobile, passwd, cuiWechat, photoFlag, cityT, ispT };
                                    // Same field order and success marker as the cached-code
                                    // branch.
                                    if (cuiUser.Register(userPhone) == "cuiok")
                                    {
                                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "账号注册成功，请登录使用...", ToastLength.Short).Show(); });
                                        RunOnUiThread(() => { DoFinish(); });
                                    }
                                    else
                                    {
                                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "账号注册失败，请重试...", ToastLength.Short).Show(); });
                                    }
                                }
                                else
                                {
                                    RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "请用您获取短信验证码的手机号来注册...", ToastLength.Short).Show(); });
                                }
                            }
                            else
                            {
                                // A code that matches neither the cached value nor smsCode ends
                                // here.
                                RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "您输入的手机短信验证码错误...", ToastLength.Short).Show(); });
                            }
                        }
                    }
                    else if (cuiT == "cuiokuser")
                    {
                        // Registration stops when CheckUserName reports that the number already
                        // exists.
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "该账号已注册...", ToastLength.Short).Show(); });
                    }
                    else
                    {
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "您输入账号有问题，请输入正确的账号...", ToastLength.Short).Show(); });
                    }
                }
                else
                {
                    // Passwords outside 6 to 18 characters are rejected before any server call.
                    RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "输入的密码不合格，请重新确认...", ToastLength.Short).Show(); });
                }
            }
            else
            {
                // A malformed phone number is rejected before the server is asked.
                RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "请输入正确的手机号码...", ToastLength.Short).Show(); });
            }
        }
        /// <summary>
        /// 按钮功能
        /// </summary>
        /// <param name="str"></param>
        [JavascriptInterface]
        [Export]
        public void registerFunction(string str)
        {
            // "1" closes the page. "2" and "3" open RegisterCenterActivity with
            // cuiRegisterCenterValue "0" or "1" and leave this page open underneath. Any other
            // value does nothing.
            RunOnUiThread(() =>
            {
                if (str == "1")
                {
                    DoFinish();
                }
                else if (str == "2")
                {
                    Intent intent = new Intent(this, typeof(RegisterCenterActivity));
                    intent.PutExtra("cuiRegisterCenterValue", "0");
                    StartActivity(intent);
                    this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                }
                else if (str == "3")
                {
                    Intent intent = new Intent(this, typeof(RegisterCenterActivity));
                    intent.PutExtra("cuiRegisterCenterValue", "1");
                    StartActivity(intent);
                    this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                }
            });
        }
        /// <summary>
        /// Toast操作
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Spaces, carriage returns, line feeds and tabs are removed everywhere in the text
                // before it is shown.
                var returnMsgStr = returnMsg;
                //Tost替换异常符号隔断
                var returnMsg0 = returnMsgStr.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, returnMsg0, ToastLength.Short).Show();
            });
        }
        /// <summary>
        /// 发送短信
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiSendSMS(string phonenum)
        {
            // The cached code is read only so that the new code can be drawn to differ from it.
            ISharedPreferences pre = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            var SmSMsg = pre.GetString("cuiTempSMS", "");
            //验证码随机生成
            smsCode = Convert.ToString(RandomNumberGenerator.GetInt32(1000, 9999));
            //防止重复更改
            if (smsCode == SmSMsg)
            {
                // GetInt32's upper bound is exclusive, so codes range from 1000 to 9998. On a
                // clash with the cached code, one new code is drawn.
                smsCode = Convert.ToString(RandomNumberGenerator.GetInt32(1000, 9999));
            }
            //获取电话
            smsPhone = phonenum;
            //手机号判断
            if (!string.IsNullOrWhiteSpace(smsPhone) && Regex.IsMatch(smsPhone.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
            {
                // A code is sent only when CheckUserName reports the number as free.
                CuiUser cuiUser = new CuiUser();
                var cuiT = cuiUser.CheckUserName(smsPhone);
                if (cuiT == "cuinouser")
                {
                    // 填写你的aliyun帐户的accesskey和accesssecret
                    DefaultAcsClient client = new DefaultAcsClient(DefaultProfile.GetProfile("cn-hangzhou", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET"));
                    // A POST SendSms request to the dysmsapi host. Its query carries the phone
                    // number, the sign name, the template code, and TemplateParam as JSON such as
                    // {"code":"4821"}.
                    CommonRequest request = new CommonRequest
                    {
                        Method = MethodType.POST,
                        Domain = "dysmsapi.aliyuncs.com",
                        Version = "2017-05-25",
                        Action = "SendSms"
                    };
                    //填写需要发送短信的手机号
                    request.AddQueryParameters("PhoneNumbers", smsPhone);
                    //自己的签名名称
                    request.AddQueryParameters("SignName", "钢上好");
                    request.AddQueryParameters("TemplateCode", "SMS_182675830");
                    //替换成自己的参数名val
                    request.AddQueryParameters("TemplateParam", "{\"code\":\"" + smsCode + "\"}");
                    // The try block covers both sending and parsing, so a network error or an
                    // unexpected body gives the same toast as a rejected send.
                    try
                    {
                        // The response body is decoded with Encoding.Default and parsed as a JSON
                        // object; its Message field decides success.
                        CommonResponse response = client.GetCommonResponse(request);
                        //发送响应数据
                        var rMsg = ((JObject)JsonConvert.DeserializeObject(Encoding.Default.GetString(response.HttpResponse.Content)))["Message"].ToString();
                        // Only "OK" or "ok" count as sent.
                        if (rMsg == "OK" || rMsg == "ok")
                        {
                            RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "请及时查收短信验证码...", ToastLength.Short).Show(); });
                            // After a successful send, the page's yanzhengmaroof function is
                            // called on the UI thread.
                            RunOnUiThread(() => { wvRegister.EvaluateJavascript("yanzhengmaroof()", null); });
                        }
                        else
                        {
                            RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "短信验证码发送失败...", ToastLength.Short).Show(); });
                        }
                    }
                    catch
                    {
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "短信验证码发送失败...", ToastLength.Short).Show(); });
                    }
                }
                else if (cuiT == "cuiokuser")
                {
                    RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "该账号已存在...", ToastLength.Short).Show(); });
                }
                else
                {
                    RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "您输入账号有问题，请输入正确的账号...", ToastLength.Short).Show(); });
                }
            }
            else
            {
                RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "请输入正确的手机号码...", ToastLength.Short).Show(); });
            }
        }

        /// <summary>
        /// 实现返回按键事件
        /// </summary>
        /// <param name="v"></param>
        public void OnClick(View v)
        {
            // Toolbar navigation closes the page through registerFunction("1"), which posts
            // DoFinish to the UI thread.
            registerFunction("1");
        }
        //实现返回按钮功能
        public override bool OnKeyDown([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only the key-down event of the back key closes the page; the event is still passed
            // to the base class.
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
            systemSet.DestroyWebView(wvRegister);
        }
        #endregion
        #endregion
    }
}
