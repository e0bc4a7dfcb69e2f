/*
 * Hosts a WebView showing the bundled maincarget.html page and registers the activity as the
 * script object "cui", so the page drives the work by calling the exported methods. Each data call
 * runs on the UI thread, reads the stored user name from the "AldeRoInfo" preferences, checks it
 * against a local pattern and then with CuiUser.CheckUserName, asks CuiCar for data keyed by the
 * app code and user name, and pushes the reply into a page function through EvaluateJavascript.
 * Replies are escaped with JsLiteral before being spliced into script text. A failed user check
 * clears the user info and replaces this screen with the login screen. Detail screens are started
 * through the parent activity with request code 888, and HandleActivityResult reloads the page for
 * their results.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using Java.Interop;
using System;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Essentials;

using AldeRo.CuiClass;
using AldeRo.WeiUser;
using AldeRo.WeiCar;

namespace AldeRo
{
    [Activity(Label = "@string/app_name",
            Theme = "@style/CuiToolbarTheme",
            ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class MainCarGetActivity : AppCompatActivity
    {
        /// <summary>
        /// Found in the layout during OnCreate and used by the exported methods to send data back
        /// to the page, so those calls rely on OnCreate having run first.
        /// </summary>
        private WebView wvMainCarGet;
        readonly SystemSet systemSet = new SystemSet();//加载系统数据
        readonly CuiWebView cuiWebView = new CuiWebView();//加载webview方法
        /// <summary>
        /// Read from the cw_code string resource in OnCreate and always sent as the first element
        /// of the value arrays passed to CuiCar.
        /// </summary>
        private string cwCode = "";//得到系统码值

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials is initialised for this activity before the content view is set.
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_maincarget);

            //js部分
            wvMainCarGet = FindViewById<WebView>(Resource.Id.wvMainCarGet);
            string _url = "file:///android_asset/maincarget.html";
            cuiWebView.SetWebView(this, wvMainCarGet, _url);
            // Registering this instance as "cui" makes each method marked with both Export and
            // JavascriptInterface callable from page script as cui.methodName(...); private
            // helpers such as JsLiteral are not reachable from the page.
            wvMainCarGet.AddJavascriptInterface(this, "cui");

            //得到码值
            cwCode = Resources.GetString(Resource.String.cw_code);//得到应用码值


            //Activity页面初始化数据加载
            CuiActivityLoad();
        }

        #region 自定义方法

        /// <summary>
        /// Activity页面初始化数据加载
        /// </summary>
        private void CuiActivityLoad()
        {
        }

        /// <summary>
        /// html加载
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMainCarGetLoadHtml()
        {
            // JavascriptInterface methods are called on a WebView background thread, so the body
            // is posted to the UI thread because it touches the WebView and starts activities.
            // When the caller is already on the UI thread, as in the reload from cuiOrderDoDel,
            // the action runs at once.
            RunOnUiThread(() =>
            {
                ISharedPreferences _preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                // A missing key yields the empty default, which fails the check below and leads to
                // the login screen.
                string cuirname = _preferences.GetString("cuiUserName", "");

                //判断是否存储了登录信息
                if (!String.IsNullOrWhiteSpace(cuirname) && Regex.IsMatch(cuirname.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))//用户名
                {
                    //检验用户是否可用...
                    WeiUser.CuiUser cuiUser = new WeiUser.CuiUser();
                    // Only the reply "cuiokuser" lets data be loaded; "cuinouser" and every other
                    // reply go to login. The local pattern must already match: a 1, one character
                    // from the class, then nine digits, 11 characters in all.
                    string checkuname = cuiUser.CheckUserName(cuirname);//检验用户名是否存在可用

                    //正确的用户
                    if(checkuname== "cuiokuser")
                    {
                        // Order matters: CuiCar receives the app code first and the user name
                        // second.
                        string[] Tvalue = { cwCode, cuirname };
                        WeiCar.CuiCar cuiCar = new WeiCar.CuiCar();
                        // The reply counts as page data unless it is blank or one of "cuinothing",
                        // "cuivalueerror" or "cuierror"; in those cases the fallback text is shown
                        // instead.
                        string cuireGetData = cuiCar.SelectOrderGoods(Tvalue);

                        //通过
                        if (!String.IsNullOrWhiteSpace(cuireGetData) && cuireGetData != "cuinothing" && cuireGetData != "cuivalueerror" && cuireGetData != "cuierror")
                        {
                            //合法数据...
                            wvMainCarGet.EvaluateJavascript("showMainCarGetMsg('" + JsLiteral(cuireGetData) + "')", null);                            
                        }
                        else
                        {  
                            // The fallback goes through the same page function, so the page gets
                            // either data or this message in its single parameter.
                            cuireGetData = "暂无信息";
                            wvMainCarGet.EvaluateJavascript("showMainCarGetMsg('" + JsLiteral(cuireGetData) + "')", null);
                        }
                    }                    
                    else if (checkuname == "cuinouser")//无用户名，退出登录
                    {
                        ToLoginActivity();
                    }
                    else//错误的用户
                    {
                        ToLoginActivity();
                    }

                }
                else
                {
                    // Reached when no name is stored or it fails the pattern.
                    ToLoginActivity();
                }
            });

        }

        /// <summary>
        /// 取消莅临约约单
        /// </summary>
        /// <param name="returnMsg"></param>
        /// 
        [Export]
        [JavascriptInterface]
        public void cuiOrderDoDel(string returnMsg)
        {
            // Uses the same user check as cuiMainCarGetLoadHtml; only the CuiCar request and the
            // handling of its reply differ.
            RunOnUiThread(() =>
            {
                ISharedPreferences _preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string cuirname = _preferences.GetString("cuiUserName", "");

                //判断是否存储了登录信息
                if (!String.IsNullOrWhiteSpace(cuirname) && Regex.IsMatch(cuirname.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))//用户名
                {
                    //检验用户是否可用...
                    WeiUser.CuiUser cuiUser = new WeiUser.CuiUser();
                    string checkuname = cuiUser.CheckUserName(cuirname);//检验用户名是否存在可用

                    //正确的用户
                    if (checkuname == "cuiokuser")
                    {
                        //接收参数
                        string cuitemvalue = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                        // The page value has spaces, carriage returns, line feeds and tabs removed
                        // before being sent third, after the app code and user name; for example "
                        // 12\n" becomes "12".
                        string[] Tvalue = { cwCode, cuirname, cuitemvalue };
                        WeiCar.CuiCar cuiCar = new WeiCar.CuiCar();
                        // A non-sentinel reply counts as success and reloads the whole page
                        // through cuiMainCarGetLoadHtml, which repeats the user check; a blank or
                        // sentinel reply only shows a short toast and leaves the page as it was.
                        string cuireGetData = cuiCar.DoOrderGoodsDel(Tvalue);

                        //通过
                        if (!String.IsNullOrWhiteSpace(cuireGetData) && cuireGetData != "cuinothing" && cuireGetData != "cuivalueerror" && cuireGetData != "cuierror")
                        {
                            //合法数据...重新加载数据...
                            cuiMainCarGetLoadHtml();
                        }
                        else
                        {
                            Toast.MakeText(ApplicationContext, "取消订单失败...", ToastLength.Short).Show();
                        }
                    }                    
                    else if (checkuname == "cuinouser")//无用户名，退出登录
                    {
                        ToLoginActivity();
                    }
                    else//错误的用户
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


        /// <summary>
        /// Js 调取显示购物车列表
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiShowCarList(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                ISharedPreferences _preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string cuirname = _preferences.GetString("cuiUserName", "");

                //判断是否存储了登录信息
                if (!String.IsNullOrWhiteSpace(cuirname) && Regex.IsMatch(cuirname.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))//用户名
                {
                    //检验用户是否可用...
                    WeiUser.CuiUser cuiUser = new WeiUser.CuiUser();
                    string checkuname = cuiUser.CheckUserName(cuirname);//检验用户名是否存在可用

                    //正确的用户
                    if (checkuname == "cuiokuser")
                    {
                        //接收参数
                        string cuitemvalue = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                        string[] Tvalue = { cwCode, cuirname, cuitemvalue };
                        WeiCar.CuiCar cuiCar = new WeiCar.CuiCar();
                        // The page receives the stripped request value and the reply joined by
                        // "&": with value "12" and reply "abc" it gets "12&abc".
                        string cuireGetData = cuiCar.SelectOrderGoodsGetCarList(Tvalue);

                        //通过
                        if (!String.IsNullOrWhiteSpace(cuireGetData) && cuireGetData != "cuinothing" && cuireGetData != "cuivalueerror" && cuireGetData != "cuierror")
                        {
                            //合法数据...
                            wvMainCarGet.EvaluateJavascript("shoCarListMsg('" + JsLiteral(cuitemvalue + "&" + cuireGetData) + "')", null);

                        }
                        else
                        {
                            // The fallback keeps the same "value&text" shape, so a failed lookup
                            // for "12" sends "12&暂无信息".
                            cuireGetData = "暂无信息";
                            wvMainCarGet.EvaluateJavascript("shoCarListMsg('" + JsLiteral(cuitemvalue + "&" + cuireGetData) + "')", null);
                        }
                    }                    
                    else if (checkuname == "cuinouser")//无用户名，退出登录
                    {
                        ToLoginActivity();
                    }
                    else//错误的用户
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

        /// <summary>
        /// Js 加载获取返回数据到页面(一般表单加载)
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiCarFindMsg(string returnMsg)
        {
            // Unlike the other methods, returnMsg is forwarded exactly as received, with no
            // whitespace removal.
            RunOnUiThread(() =>
            {
                //接收参数
                string cuitemvalue = returnMsg;

                //打开页面，传值                
                Intent _Intent = new Intent(this, typeof(CarFindMsgActivity));//打开页面
                _Intent.PutExtra("cuiCarFindOrderValue", cuitemvalue);//传值
                // Starting through Parent means the result is delivered to the parent activity,
                // not to this one; 888 is the code HandleActivityResult looks for.
                Parent.StartActivityForResult(_Intent, 888);

                //页面效果
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);

            });
        }

        /// <summary>
        /// Js 新增发布复印诉求
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiCarFindPublish()
        {
            RunOnUiThread(() =>
            {
                //打开页面，传值                
                Intent _Intent = new Intent(this, typeof(CarFindPublishActivity));//打开页面
                // Same launch path and request code as cuiCarFindMsg, but no extra is attached.
                Parent.StartActivityForResult(_Intent, 888);

                //页面效果
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);

            });

        }


        /// <summary>
        /// 返回数据
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="resultCode"></param>
        /// <param name="data"></param>
        internal void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only results carrying request code 888 trigger a reload.
            if (resultCode == Result.Ok && requestCode == 888)//返回的代码是否可用
            {
                //判断来源及结果              
                if (data.GetStringExtra("cuiCarFindPublishValue") == "carfindpublish")
                {
                    // The two markers are tested separately, so an intent carrying both expected
                    // values reloads the page twice.
                    cuiMainCarGetLoadHtml();
                }

                //判断来源及结果              
                if (data.GetStringExtra("cuiCarFindOrderValue") == "carfindordermsg")
                {
                    cuiMainCarGetLoadHtml();
                }
            }
        }

        /// <summary>
        /// Js 打印消息到界面
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                //信息读取...
                string sendValue = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The toast shows the page text with all spaces, line breaks and tabs removed, so
                // "a b" appears as "ab".
                Toast.MakeText(ApplicationContext, sendValue, ToastLength.Short).Show();

            });
        }

        /// <summary>
        /// 拨打电话
        /// </summary>
        /// <param name="phoneNum"></param>
        [Export]
        [JavascriptInterface]
        public void cuiCallPhone(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                // The dial action opens the dialer with the number filled in; the user still has
                // to place the call.
                Intent intent = new Intent("android.intent.action.DIAL");
                Android.Net.Uri data = Android.Net.Uri.Parse("tel:" + phoneNum);
                intent.SetData(data);
                StartActivity(intent);
            });
        }

        /// <summary>
        /// 转换为 JavaScript 单引号字符串内容
        /// </summary>
        private static string JsLiteral(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // U+2028 and U+2029 are line terminators inside older JavaScript string literals,
                // so they are escaped along with the ASCII control characters.
                if (c == '\\' || c == '\'' || c == '"' || c < 0x20 || c == '<' || c == '>' || c == '\u2028' || c == '\u2029')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            // Each escaped character grows from one to six characters; all others are copied
            // unchanged.
            return sb.ToString();
        }

        /// <summary>
        /// 跳转登录页面
        /// </summary>
        private void ToLoginActivity()
        {
            // Stored user info is cleared before the login screen starts, and Finish removes this
            // activity so Back from login does not return here.
            systemSet.ClearUserInfo(this);//清除缓存
            Intent _Intent = new Intent(this, typeof(LoginActivity));
            StartActivity(_Intent);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            Finish();
        }

        /// <summary>
        /// The base handler runs but its result is discarded; returning false reports every key,
        /// Back included, as not handled here.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            base.OnKeyDown(keyCode, e);
            

            return false;

        }

        #endregion

    }
}
