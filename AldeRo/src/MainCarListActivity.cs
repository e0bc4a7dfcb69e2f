/*
 * Hosts a WebView showing the bundled maincarlist.html page and exposes this activity to its
 * script as "cui". When the page calls cuiMainCarListLoadHtml, the stored user name is sent back
 * with a 0 or 1 flag. The flag depends on how long ago the user joined and on whether it was
 * already worked out for the current stored short time, and a default search follows.
 * cuiMainCarListSearch parses six comma-separated filters, checks the user against a pattern and
 * CuiUser.CheckUserName, and returns CuiCar.SelectCarList results to the page. Other screens are
 * started through the parent activity. The static bigImg flag lets Back close an enlarged image in
 * the page instead of leaving.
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

namespace AldeRo
{
    [Activity(Label = "@string/app_name",
              Theme = "@style/CuiToolbarTheme",
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class MainCarListActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private WebView wvMainCarList;
        readonly SystemSet systemSet = new SystemSet();//加载系统数据
        readonly CuiWebView cuiWebView = new CuiWebView();//加载webview方法
        private string cwCode = "";//得到系统码值
        /// <summary>
        /// Set from page script through cuiCheckBigImg and read by OnKeyDown; "1" means the page
        /// reported an enlarged image as open. Being static, it is shared by every instance of this
        /// activity.
        /// </summary>
        public static string bigImg = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_maincarlist);

            //js部分
            wvMainCarList = FindViewById<WebView>(Resource.Id.wvMainCarList);
            string _url = "file:///android_asset/maincarlist.html";
            cuiWebView.SetWebView(this, wvMainCarList, _url);
            // Only methods marked with both Export and JavascriptInterface become callable from
            // the page as cui.methodName(...).
            wvMainCarList.AddJavascriptInterface(this, "cui");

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
        public void cuiMainCarListLoadHtml()
        {
            // Page calls arrive on a WebView background thread, so the work is posted to the UI
            // thread, where the WebView and activity calls must run.
            RunOnUiThread(() =>
            {
                ISharedPreferences _preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string cuirname = _preferences.GetString("cuiUserName", "");
                string cuirutype = _preferences.GetString("cuiUserType", "");

                //判断是否存储了登录信息
                if (!String.IsNullOrWhiteSpace(cuirname))//用户名
                {
                    // cuiIsOpenShareTips holds the cuiShortTime value from the last time the flag
                    // was worked out; while the two match, flag 0 is sent without recalculating.
                    string cuiIsOpenShareTips = _preferences.GetString("cuiIsOpenShareTips", "");
                    string cuiShortTime = _preferences.GetString("cuiShortTime", "");

                    //如果当日已经标记过，直接封锁当前功能
                    if (!String.IsNullOrWhiteSpace(cuiIsOpenShareTips) && cuiIsOpenShareTips == cuiShortTime)
                    {
                        //正常打开页面(标记为0)
                        wvMainCarList.EvaluateJavascript("getMyUserNameMsg('" + JsLiteral("0," + cuirname) + "')", null);
                    }
                    else
                    {
                        //判断时间是否超过系统配置天数..
                        string cuiUserTime = _preferences.GetString("cuiUserTime", "");//用户加入时间
                        // cuiShareDay must parse as an integer and cuiShortTime as a date; Convert
                        // throws below on an empty or malformed value.
                        string cuiShareDay = _preferences.GetString("cuiShareDay", "");//系统配置时间

                        // With no join time stored, flag 1 is sent at once.
                        if (!String.IsNullOrWhiteSpace(cuiUserTime))
                        {
                            // Formatting to a date and parsing again drops the time of day, so
                            // only whole calendar days are counted.
                            DateTime i1 = Convert.ToDateTime(Convert.ToDateTime(cuiUserTime).ToString("yyyy-MM-dd"));//得到用户创建时间
                            DateTime i2 = Convert.ToDateTime(cuiShortTime);//得到获取当前时间

                            // Example: a join date 10 days before cuiShortTime gives i3.Days = 10;
                            // with cuiShareDay "7", 10 > 7 sends "1,name", while exactly 7 days
                            // sends "0,name" because the test is strict.
                            TimeSpan i3 = i2.Subtract(i1);

                            //如果i3 的值>默认值,打开页面
                            if (i3.Days > Convert.ToInt32(cuiShareDay))
                            {
                                //正常打开页面(标记为1)
                                wvMainCarList.EvaluateJavascript("getMyUserNameMsg('" + JsLiteral("1," + cuirname) + "')", null);
                            }
                            else {
                                //正常打开页面(标记为0)
                                wvMainCarList.EvaluateJavascript("getMyUserNameMsg('" + JsLiteral("0," + cuirname) + "')", null);
                            }

                        }
                        else {                            
                            wvMainCarList.EvaluateJavascript("getMyUserNameMsg('" + JsLiteral("1," + cuirname) + "')", null);
                        }

                        //标记时间
                        ISharedPreferencesEditor editor = _preferences.Edit();//缓存加载
                        // The mark is written after every recalculation, whatever flag was sent,
                        // so later loads with the same cuiShortTime take the first branch and send
                        // 0. Apply saves the change asynchronously.
                        editor.PutString("cuiIsOpenShareTips", cuiShortTime);//标记为当前日期                        
                        editor.Apply();// 改变内容
                                    
                    }
                }
                else
                {
                ToLoginActivity();
                // Returning here keeps the default search from running after the activity has been
                // sent to login and finished.
                return;
                }

                //加载数据
                string d = "0,,,,,";
                // "0,,,,," splits into the six fields cuiMainCarListSearch reads: search type "0"
                // and five empty filters.
                cuiMainCarListSearch(d);
            });

        }


        /// <summary>
        /// html加载
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMainCarListSearch(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The name is read straight from preferences; an empty result fails the check
                // below and leads to login.
                string cuirname = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");

                //接收参数
                string cuiSearchIdAll = returnMsg.Split(',')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");//接收参数搜索类型
                // returnMsg is split once per field and items 0 to 5 are taken, so it needs at
                // least five commas or indexing throws. Each field loses spaces, line breaks and
                // tabs; for example "1, abc ,,,," gives type "1" and search text "abc".
                string cuiTextSearch = returnMsg.Split(',')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");//接收参数搜索内容
                string cuiProvince = returnMsg.Split(',')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");//接收参数区(省)
                string cuiCity = returnMsg.Split(',')[3].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");//接收参数区(城市)
                string cuiDistrict = returnMsg.Split(',')[4].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");//接收参数区(区级)
                string cuiTown = returnMsg.Split(',')[5].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");//接收参数区(乡镇)

                //判断是否存储了登录信息
                if (!String.IsNullOrWhiteSpace(cuirname) && Regex.IsMatch(cuirname.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))//用户名
                {
                    //检验用户是否可用...
                    WeiUser.CuiUser cuiUser = new WeiUser.CuiUser();
                    string checkuname = cuiUser.CheckUserName(cuirname);//检验用户名是否存在可用

                    //正确的用户
                    if(checkuname== "cuiokuser")
                    {
                        // The array holds only the six filters in the order received; neither the
                        // app code nor the user name is included.
                        string[] Tvalue = { cuiSearchIdAll, cuiTextSearch, cuiProvince, cuiCity, cuiDistrict, cuiTown };
                        WeiCar.CuiCar cuiCar = new WeiCar.CuiCar();
                        // The page receives the search type and reply joined by "&", for example
                        // "0&" plus the data, or "0&暂无信息" when the reply is blank or a sentinel.
                        string cuireGetData = cuiCar.SelectCarList(Tvalue);

                        //通过
                        if (!String.IsNullOrWhiteSpace(cuireGetData) && cuireGetData != "cuinothing" && cuireGetData != "cuivalueerror" && cuireGetData != "cuierror")
                        {
                            //合法数据...
                            wvMainCarList.EvaluateJavascript("showMainCarListMsg('" + JsLiteral(cuiSearchIdAll + "&" + cuireGetData) + "')", null);
                        }
                        else
                        {
                            cuireGetData = "暂无信息";
                            wvMainCarList.EvaluateJavascript("showMainCarListMsg('" + JsLiteral(cuiSearchIdAll + "&" + cuireGetData) + "')", null);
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
        /// Js 加载购物车
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiToMainCarListCenter(string str)
        {
            RunOnUiThread(() =>
            {
                //接收参数
                string cuitemvalue = str;
                

                //打开页面，传值                
                Intent _Intent = new Intent(this, typeof(MainCarListCenterActivity));//打开页面
                _Intent.PutExtra("cuiMainCarListCenterValue", cuitemvalue);//传值
                // Starting through Parent delivers the result to the parent activity; this launch
                // uses request code 777.
                Parent.StartActivityForResult(_Intent, 777);

                //页面效果
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);

            });
        }

        /// <summary>
        /// 跳实名认证
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void mainCarToShare()
        {
            RunOnUiThread(() =>
            {
                //开始跳转...打开个人中心...
                string MainMineCenterValue = "0,7";
                // "0,7" is passed unchanged as cuiMainMineCenterValue, and the screen is started
                // through the parent with request code 555.
                Intent _Intent = new Intent(this, typeof(MainMineCenterActivity));//打开页面
                _Intent.PutExtra("cuiMainMineCenterValue", MainMineCenterValue);//传值
                Parent.StartActivityForResult(_Intent, 555);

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
            // Only request code 666 with the maincarlistcenter marker reloads the page.
            if (resultCode == Result.Ok && requestCode == 666)//返回的代码是否可用
            {
                //判断来源及结果              
                if (data.GetStringExtra("cuiMainCarListValue") == "maincarlistcenter")
                {
                    // The reload repeats the flag logic and then the default "0,,,,," search, so
                    // filters set on the page are not kept.
                    cuiMainCarListLoadHtml();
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
                // The toast shows the text with all spaces, line breaks and tabs removed.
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
                // The dial action only opens the dialer with "tel:" plus the given number; the
                // user places the call.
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
                if (c == '\\' || c == '\'' || c == '"' || c < 0x20 || c == '<' || c == '>' || c == '\u2028' || c == '\u2029')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 跳转登录页面
        /// </summary>
        private void ToLoginActivity()
        {
            // Stored user info is cleared, then Finish removes this activity so Back from login
            // does not return to the list.
            systemSet.ClearUserInfo(this);//清除缓存
            Intent _Intent = new Intent(this, typeof(LoginActivity));
            StartActivity(_Intent);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            Finish();
        }

        /// <summary>
        ///检验是否查看大图
        /// </summary>
        /// <param name="returnMsg"></param>
        [Export]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Whitespace is removed before storing, so " 1 " becomes "1" and matches the test
                // in OnKeyDown.
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                
            });
        }

        public override bool OnKeyDown([GeneratedEnum] Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            // Only a Back key-down is handled here; every other key goes to the base
            // implementation.
            if (keyCode == Android.Views.Keycode.Back && e.Action == Android.Views.KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    wvMainCarList.EvaluateJavascript("showHiddenBigImg()", null);
                    // The flag is reset right away so the next Back press is not intercepted
                    // again.
                    bigImg = "0";
                    //返回true拦截掉事件
                    return true;
                }

                // Back with no image open returns false without calling base, so the base
                // OnKeyDown never sees this press.
                return false;
            }
                     
            return base.OnKeyDown(keyCode, e);

        }
        #endregion
    }
}
