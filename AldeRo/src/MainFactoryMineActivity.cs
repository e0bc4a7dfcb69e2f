/*
 * Shows a merchant's own steel mills in a WebView and lets the page script call back into the
 * activity through the "cui" JavaScript interface. OnCreate loads the page only when the stored
 * user type is "1". CuiActivityLoad then starts a background check for mill price updates, which
 * can post a delayed toast. The page calls cuiMainFactoryMineLoadHtml to fetch the agent mills and
 * their update status through CuiUserAgent, and the results go back to the page with
 * EvaluateJavascript after ToJsString escaping. Opening a mill starts MainFactoryCenterActivity
 * with request 333, and a matching result reloads the list on a new thread. The toolbar, the Back
 * key and the non-merchant case all leave through DoFinish.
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
using AldeRo.WeiUserAgent;
using System;
using System.Threading;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AldeRo
{
    /// <summary>
    /// Orientation and ScreenSize are handled in place, so rotating does not recreate the activity.
    /// The loaded page and fields such as isFirstCome survive rotation.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainFactoryMineActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Filled from the cw_code string resource near the end of OnCreate.
        /// </summary>
        private string cwCode = "";
        SystemSet systemSet = new SystemSet();
        CuiWebView cuiWebView = new CuiWebView();
        private WebView wvMainFactoryMine;
        /// <summary>
        /// Becomes "1" only when the stored user type is "1". CuiActivityLoad requires it before
        /// starting the update check.
        /// </summary>
        private string cuiMainFactoryType = "0";
        /// <summary>
        /// Stays "0" until the first load that has update data. After that it is "1", so later
        /// loads close the update tips at once instead of after 20 seconds.
        /// </summary>
        private string isFirstCome = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainfactorymine);
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);

            // A tap on the navigation icon reaches OnClick, which closes through DoFinish.
            toolbar.SetNavigationOnClickListener(this);

            string CuiHomeTitle = "";
            wvMainFactoryMine = FindViewById<WebView>(Resource.Id.wv_mainfactorymine);

            // A missing key yields "", which is handled like any other value that is not "1".
            string cuiUserType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            string cuiHtmlUrl = "";
            //判断账户类型 0普通用户 1商家用户
            if (cuiUserType == "1")
            {
                CuiHomeTitle = "我的钢厂";
                cuiHtmlUrl = "file:///android_asset/mainfactorymine.html";
                cuiMainFactoryType = "1";
            }
            else
            {
                // Finish only schedules closing. The rest of OnCreate still runs with an empty URL
                // and an empty title.
                DoFinish();
            }
            // The "cui" name makes every [JavascriptInterface] method below callable from the page
            // script as cui.methodName(...).
            cuiWebView.SetWebView(this, wvMainFactoryMine, cuiHtmlUrl);
            wvMainFactoryMine.AddJavascriptInterface(this, "cui");

            FindViewById<TextView>(Resource.Id.tv_title).Text = CuiHomeTitle;
            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }
        private void CuiActivityLoad()
        {
            // Runs only for merchants, and only while isFirstCome is still "0".
            if (cuiMainFactoryType == "1" && isFirstCome == "0")
            {
                //在后台线程检查, 提示经主线程的 Handler 显示
                new Thread(() =>
                {
                    //获取缓存中的手机号
                    string cuiPhoneNum = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                    //创建用户对象并检查是否有新的钢厂报价表更新--需要获取用户手机号
                    CuiUserAgent cuiUserAgent = new CuiUserAgent();
                    // The CuiUserAgent calls take their arguments as a string array, here holding
                    // just the stored phone number.
                    string[] cuiPhoneNumUp = { cuiPhoneNum };
                    string cuiAgentUserName = cuiUserAgent.CheckMyFactoryIsUpdate(cuiPhoneNumUp);
                    // The same test appears throughout the file. An empty or whitespace reply, or
                    // any of the three markers, counts as no data; anything else is treated as
                    // payload.
                    if (!string.IsNullOrWhiteSpace(cuiAgentUserName) && cuiAgentUserName != "cuinothing" && cuiAgentUserName != "cuivalueerror" && cuiAgentUserName != "cuierror")
                    {
                        // The Handler is bound to the main looper because the toast must be shown
                        // on the UI thread. It appears 5000 ms after the check succeeds.
                        new Handler(Looper.MainLooper).PostDelayed(() =>
                        {
                            //默认提示
                            Toast.MakeText(Application.Context, "检测钢厂价格表有变动，请及时完善您维护的钢厂信息", ToastLength.Long).Show();
                        }, 5000);
                    }
                }).Start();
            }
        }
        /// <summary>
        /// Called by page script on the WebView's bridge thread rather than the UI thread, so
        /// starting the activity is posted with RunOnUiThread. For example, isOldTips "0" and
        /// factoryName "A" send "1,0,A".
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void mainFactoryMine(string isOldTips, string factoryName)
        {
            RunOnUiThread(() =>
            {
                string returnValue = "1," + isOldTips + "," + factoryName;
                var mainFactoryCenterIntent = new Intent(this, typeof(MainFactoryCenterActivity));
                mainFactoryCenterIntent.PutExtra("cuiMainFactoryCenterValue", returnValue);
                // Request code 333 is the one OnActivityResult looks for to trigger a reload.
                StartActivityForResult(mainFactoryCenterIntent, 333);
                OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            });
        }
        /// <summary>
        /// Both CuiUserAgent calls run on whichever thread invoked this method: the bridge thread,
        /// or the thread started in OnActivityResult. Only the EvaluateJavascript work is posted to
        /// the UI thread. The page always receives "mills#updates", with placeholder text filling
        /// in any part that has no data.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiMainFactoryMineLoadHtml()
        {
            //获取缓存中的手机号
            string cuiPhoneNum = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
            //创建用户对象并获取代理钢厂 (在调用线程上, 界面操作交给主线程)
            CuiUserAgent cuiUserAgent = new CuiUserAgent();
            string[] cuiPhoneNumArry = { cuiPhoneNum };
            string cuiAgentFactoryValue = cuiUserAgent.GetAgentFactory(cuiPhoneNumArry);
            string cuiFactoryValueIsUp = cuiUserAgent.CheckMyFactoryIsUpdate(cuiPhoneNumArry);
            RunOnUiThread(() =>
            {
                if (!string.IsNullOrWhiteSpace(cuiAgentFactoryValue) && cuiAgentFactoryValue != "cuinothing" && cuiAgentFactoryValue != "cuivalueerror" && cuiAgentFactoryValue != "cuierror")
                {
                    if(!string.IsNullOrWhiteSpace(cuiFactoryValueIsUp) && cuiFactoryValueIsUp != "cuinothing" && cuiFactoryValueIsUp != "cuivalueerror" && cuiFactoryValueIsUp != "cuierror")
                    {
                        // For example, mills "A,B" with updates "C" produce
                        // showMainFactoryMineMsg('A,B#C'). ToJsString keeps quotes or line breaks
                        // in the data from ending the JS literal.
                        wvMainFactoryMine.EvaluateJavascript("showMainFactoryMineMsg('" + ToJsString(cuiAgentFactoryValue + "#" + cuiFactoryValueIsUp) + "')", null);

                        // On the first load the update tips stay visible for 20 seconds and then
                        // close. On every later load they close immediately.
                        if (isFirstCome == "0")
                        {
                            isFirstCome = "1";
                            //弹出时间延迟20s关闭提示框
                            new Handler().PostDelayed(() =>
                            {
                            //继续调用webjs-关闭提示框
                            wvMainFactoryMine.EvaluateJavascript("showCloseUpdateTips()", null);

                            }, 20000);
                        }
                        else
                        {
                            wvMainFactoryMine.EvaluateJavascript("showCloseUpdateTips()", null);
                        }
                        
                    }
                    else
                    {
                        // Mills exist but none changed, so only the update part is replaced with
                        // placeholder text.
                        cuiFactoryValueIsUp = "暂无更新的钢厂";
                        wvMainFactoryMine.EvaluateJavascript("showMainFactoryMineMsg('" + ToJsString(cuiAgentFactoryValue + "#" + cuiFactoryValueIsUp) + "')", null);
                    }
                    
                }
                else
                {
                    // No mills at all, so both parts of the message are placeholders.
                    cuiAgentFactoryValue = "暂无维护钢厂";
                    cuiFactoryValueIsUp = "暂无更新的钢厂";
                    wvMainFactoryMine.EvaluateJavascript("showMainFactoryMineMsg('" + ToJsString(cuiAgentFactoryValue + "#" + cuiFactoryValueIsUp) + "')", null);
                }
            });
               
        }
        /// <summary>
        /// Only mills with isSuper "0" are sent for deletion; any other value just shows the
        /// customer-service toast. Success is counted only on the exact reply "cuiok". The list is
        /// not reloaded here.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiDelAgentFactory(string guid, string factoryName, string isSuper)
        {
            //只有不是认证钢厂才能删除
            if (isSuper == "0")
            {
                //获取缓存中的手机号
                string cuiPhoneNum = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                //创建用户对象并删除代理钢厂 (在调用线程上, 提示交给主线程)
                CuiUserAgent cuiUserAgent = new CuiUserAgent();
                // The argument order is phone, guid, mill name.
                string[] cuiAgentFactoryMsg = { cuiPhoneNum, guid, factoryName };
                string cuiAgentFactoryValue = cuiUserAgent.DelAgentFactory(cuiAgentFactoryMsg);
                if (cuiAgentFactoryValue == "cuiok")
                {
                    RunOnUiThread(() => { Toast.MakeText(Application.Context, "删除成功", ToastLength.Short).Show(); });
                }
                else
                {
                    RunOnUiThread(() => { Toast.MakeText(Application.Context, "删除失败", ToastLength.Short).Show(); });
                }
            }
            else
            {
                RunOnUiThread(() => { Toast.MakeText(Application.Context, "认证钢厂如需删除或更换请联系客服", ToastLength.Short).Show(); });
            }
        }
        /// <summary>
        /// The search text is sent as a one-element array. Either the result or placeholder text
        /// goes to showSearchFactoryMsg.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiSearchFactory(string searchFactoryMsg)
        {
            //创建用户对象并获取搜索回来的钢厂 (在调用线程上, 界面操作交给主线程)
            CuiUserAgent cuiUserAgent = new CuiUserAgent();
            string[] cuiAgentFactoryMsg = { searchFactoryMsg };
            string cuiAgentFactoryValue = cuiUserAgent.SearchFactory(cuiAgentFactoryMsg);
            RunOnUiThread(() =>
            {
                //下面对应webjs的代码进行ui处理
                if (!string.IsNullOrWhiteSpace(cuiAgentFactoryValue) && cuiAgentFactoryValue != "cuinothing" && cuiAgentFactoryValue != "cuivalueerror" && cuiAgentFactoryValue != "cuierror")
                {
                    wvMainFactoryMine.EvaluateJavascript("showSearchFactoryMsg('" + ToJsString(cuiAgentFactoryValue) + "')", null);
                }
                else
                {
                    cuiAgentFactoryValue = "无搜索结果";
                    wvMainFactoryMine.EvaluateJavascript("showSearchFactoryMsg('" + ToJsString(cuiAgentFactoryValue) + "')", null);
                }
            });
        }
        /// <summary>
        /// Sends "1", the only value for which MainMaterialCenterActivity stays open; it closes on
        /// anything else. The activity is started without a result, so nothing reloads on return.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiToMaterialCenter()
        {
            RunOnUiThread(() =>
            {
                string returnValue = "1";
                var mainMaterialCenterIntent = new Intent(this, typeof(MainMaterialCenterActivity));
                mainMaterialCenterIntent.PutExtra("cuiMainMaterialCenterValue", returnValue);
                StartActivity(mainMaterialCenterIntent);
                OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            });
        }

        /// <summary>
        /// Reloads only when all three match: result Ok, request 333, and the extra equals
        /// "mainfactorymine". A new thread is used because cuiMainFactoryMineLoadHtml runs its
        /// CuiUserAgent calls on the calling thread, which here would otherwise be the UI thread.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok && requestCode == 333 && data.GetStringExtra("cuiMainFactoryMineValue") == "mainfactorymine")
            {
            new Thread(cuiMainFactoryMineLoadHtml).Start();
            }
        }
        //显示提示信息
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            // Spaces, CR, LF and tabs are removed before showing the text, so " ok \n" becomes
            // "ok".
            RunOnUiThread(() =>
            {
                //消除空格
                string cuiReturn = returnMsg.Replace(" ", "")
                        .Replace("\r", "")
                        .Replace("\n", "")
                        .Replace("\t", "");

                //提示
                Toast.MakeText(Application.Context, cuiReturn, ToastLength.Short).Show();
            });
        }
        //带值返回前一个窗口
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            // Only records the result for the caller; it does not finish the activity.
            RunOnUiThread(() =>
            {
                //创建返回对象
                var getResult = new Intent();
                getResult.PutExtra("cuiMainFactoryValue", returnMsg);
                SetResult(Result.Ok, getResult);
            });
        }
        //转换为单引号 JS 字符串的内容
        private static string ToJsString(string value)
        {
            // Backslashes are escaped first so the backslashes added for quotes and line breaks
            // are not doubled. For example, it's becomes it\'s, and a\b becomes a\\b.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }
        //实现返回上一级
        public void OnClick(View v)
        {
            // The toolbar navigation icon closes the screen the same way the Back key does.
            DoFinish();
        }
        //重写返回事件
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back is closed through DoFinish. The base result is still returned, so default key
            // handling also runs.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                DoFinish();
            }
            return base.OnKeyDown(keyCode, e);
        }
        private void DoFinish()
        {
            // DoFinish runs on the UI thread, where RunOnUiThread executes at once. That means
            // SetResult takes effect before Finish.
            cuiReturnWithDoThing("mainfactoryb");
            Finish();
            OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            // The WebView is destroyed after Finish and the transition have been requested.
            systemSet.DestroyWebView(wvMainFactoryMine);
        }
    }
}
