/*
 * Lets a merchant pick a material type from the mills they maintain and go on to publish it. The
 * activity stays open only when the extra "cuiMainMaterialCenterValue" is "1". The page calls
 * cuiMainMaterialBLoadHtml to list the agent mills, cuiGetAgentKind to list one mill's material
 * types, and cuiToMaterialPublish to open the publish screen. Before each lookup, the stored phone
 * is checked against the mobile-number pattern; a failed check sends the user to login.
 * cuiReturnWithDoThing sets the result that MainMaterialActivity.HandleActivityResult reads.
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
using System;
using System.Text.RegularExpressions;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainMaterialCenterActivity : AppCompatActivity, View.IOnClickListener
    {
        SystemSet systemSet = new SystemSet();
        CuiWebView cuiWebView = new CuiWebView();
        private WebView wvMainMaterialCenter;
        private string cuiMainMaterialCenterMsg = "";
        /// <summary>
        /// Taken from the intent extra. It is null if the extra is missing, which also leads to
        /// DoFinish.
        /// </summary>
        private string cuiMainMaterialCenterType = "0";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainmaterialcenter);
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);

            toolbar.SetNavigationOnClickListener(this);

            //获取料型类别标志
            string cuiMainMaterialCenter = this.Intent.GetStringExtra("cuiMainMaterialCenterValue");
            cuiMainMaterialCenterType = cuiMainMaterialCenter;
            string CuiHomeTitle = "";
            wvMainMaterialCenter = FindViewById<WebView>(Resource.Id.wv_mainmaterialcenter);
            string cuiHtmlUrl = "";
            if (cuiMainMaterialCenterType == "1")
            {
                CuiHomeTitle = "选择料型";
                cuiHtmlUrl = "file:///android_asset/mainmaterialcenterb.html";
            }
            else
            {
                // Finish only schedules closing, so the WebView setup below still runs with an
                // empty URL.
                DoFinish();
            }
            cuiWebView.SetWebView(this, wvMainMaterialCenter, cuiHtmlUrl);
            wvMainMaterialCenter.AddJavascriptInterface(this, "cui");

            FindViewById<TextView>(Resource.Id.tv_title).Text = CuiHomeTitle;
            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {

        }
        /// <summary>
        /// Runs entirely on the UI thread, including the CuiMaterial lookup. Either the mills or
        /// placeholder text goes to showMainMaterialBMsg.
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiMainMaterialBLoadHtml()
        {
            RunOnUiThread(() =>
            {
                //获取缓存中的手机号
                string cuiPhoneNum = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                //检查是否为空 且是否手机号
                if (!string.IsNullOrWhiteSpace(cuiPhoneNum) && Regex.IsMatch(cuiPhoneNum.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    //获取代理的钢厂
                    WeiMaterial.CuiMaterial cuiMaterial = new WeiMaterial.CuiMaterial();
                    string[] cuiUser = { cuiPhoneNum };
                    string cuiUserMyAgentFactory = cuiMaterial.GetAgentFactory(cuiUser);
                    if (!string.IsNullOrWhiteSpace(cuiUserMyAgentFactory) && cuiUserMyAgentFactory != "cuinothing" && cuiUserMyAgentFactory != "cuivalueerror" && cuiUserMyAgentFactory != "cuierror")
                    {
                        wvMainMaterialCenter.EvaluateJavascript("showMainMaterialBMsg('" + cuiUserMyAgentFactory + "')", null);
                    }
                    else
                    {
                        //传回js
                        cuiUserMyAgentFactory = "暂无维护钢厂";                   
                        wvMainMaterialCenter.EvaluateJavascript("showMainMaterialBMsg('" + cuiUserMyAgentFactory + "')", null); 
                    }
                }else{
                    ToLoginActivity();
                }              
            });
        }
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiGetAgentKind(string factoryGuid, string factoryName)
        {
            RunOnUiThread(() =>
            {
                //获取缓存中的手机号
                string cuiPhoneNum = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                //检查是否为空
                if (!string.IsNullOrWhiteSpace(cuiPhoneNum) && Regex.IsMatch(cuiPhoneNum.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    //获取代理的料型
                    WeiMaterial.CuiMaterial cuiMaterial = new WeiMaterial.CuiMaterial();
                    // Only the phone and mill name are sent. The guid is just echoed back to the
                    // page.
                    string[] cuiUser = { cuiPhoneNum, factoryName };
                    string cuiUserMyAgentFactory = cuiMaterial.GetAgentKind(cuiUser);
                    if (!string.IsNullOrWhiteSpace(cuiUserMyAgentFactory) && cuiUserMyAgentFactory != "cuinothing" && cuiUserMyAgentFactory != "cuivalueerror" && cuiUserMyAgentFactory != "cuierror")
                    {
                        //传回js
                        wvMainMaterialCenter.EvaluateJavascript("showAgentKindMsg('" + factoryGuid+ "?" + factoryName + "?" + cuiUserMyAgentFactory + "')", null);
                    }
                    else
                    {
                        cuiUserMyAgentFactory = "暂无维护料型";
                        //传回js
                        wvMainMaterialCenter.EvaluateJavascript("showAgentKindMsg('" + factoryGuid + "?" + factoryName + "?" + cuiUserMyAgentFactory + "')", null);
                    }
                }else{
                    ToLoginActivity();
                }
                
            });
        }
        /// <summary>
        /// The six fields are joined with commas in this order: guid, mill, type, size, thickness,
        /// price. For example, "g,M,t,s,th,p".
        /// </summary>
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiToMaterialPublish(string agentKindGuid, string factoryName, string agentKindType, string agentKindSize, string agentKindThickness, string agentKindPrice)
        {
            RunOnUiThread(() =>
            {
                string returnValue = agentKindGuid + "," + factoryName + "," + agentKindType + "," + agentKindSize + "," + agentKindThickness + "," + agentKindPrice;
                var mainMaterialCenterPublishIntent = new Intent(this, typeof(MainMaterialCenterPublishActivity));
                mainMaterialCenterPublishIntent.PutExtra("cuiMainMaterialCenterPublishValue", returnValue);
                StartActivity(mainMaterialCenterPublishIntent);
                OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            });
        }
        //显示提示信息
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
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
        /// <summary>
        /// Uses DoFinish rather than Finish, so the WebView is also destroyed.
        /// </summary>
        private void ToLoginActivity()
        {
            systemSet.ClearUserInfo(this);
            Intent intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            DoFinish();
        }
        //带值返回前一个窗口
        [Java.Interop.Export()]
        [JavascriptInterface]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            // MainMaterialActivity reloads only when this extra equals "mainmaterialcenter". This
            // method does not finish the activity, and DoFinish sets no result.
            RunOnUiThread(() =>
            {
                //创建返回对象
                var getResult = new Intent();
                getResult.PutExtra("cuiMainMaterialValue", returnMsg);
                SetResult(Result.Ok, getResult);
            });
        }
        //实现返回上一级
        public void OnClick(View v)
        {
            DoFinish();
        }
        //重写返回事件
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back closes through DoFinish, and the base result is still returned.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                DoFinish();
            }
            return base.OnKeyDown(keyCode, e);
        }
        private void DoFinish()
        {
            // The WebView is destroyed after Finish and the transition have been requested.
            Finish();
            OverridePendingTransition(Resource.Animation.actrank_slide_up_stay, Resource.Animation.actrank_slide_up_out);
            systemSet.DestroyWebView(wvMainMaterialCenter);
        }
    }
}
