/*
 * Runs at app launch to check connectivity and copy system settings and the stored user's profile
 * from a web service into the "AldeRoInfo" preferences. It then moves on to the guide or the ad
 * screen. OnCreate loads the company code and starts CheckNetWorkAndType on a worker thread. For
 * any network code other than "1", that method runs the web-service init, then GetSystemSet and
 * DoInitSystemSet; when a user name is stored, it also runs GetUserInfo, DoInitUserInfo and two
 * usage calls. Success records "isok" and calls DoSplash on the UI thread. Failures show a toast,
 * record "iserror" and call DoFinish, which ends the process after two seconds.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json.Linq;
using AndroidX.AppCompat.App;

using AldeRo.CuiClass;
using AldeRo.WeiSystem;
using AldeRo.WeiUser;

using System;
using System.Threading;

namespace AldeRo
{
    /// <summary>
    /// 系统启动页
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class SplashActivity : AppCompatActivity
    {
        readonly SystemSet systemSet = new SystemSet();
        /// <summary>
        /// Counts retries after the web-service init fails to report "cuiok". Values 0 and 1 allow
        /// another attempt, so 0 retries, 1 retries and 2 gives up, for at most three attempts in
        /// total.
        /// </summary>
        private int connectionCount = 0;
        /// <summary>
        /// Company code from resources; it is set in OnCreate before the worker thread starts,
        /// because every web-service call below sends it.
        /// </summary>
        private string cwCode = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            //设置全局状态
            systemSet.CreatSetStart(this);

            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            //加载企业代码
            cwCode = Resources.GetString(Resource.String.cw_code);

            //启动加载
            EvsanoActivityLoad();
        }

        //初始化activity
        private void EvsanoActivityLoad()
        {
            // The network checks and web service calls below run on this thread; only the
            // screen changes and toasts are posted to the UI thread.
            new Thread(CheckNetWorkAndType).Start();
        }

        //网络和系统预判断
        private void CheckNetWorkAndType()
        {
            // Runs on a worker thread. Each retry posts a new thread that calls this method again,
            // which is why connectionCount is an instance field and not a local.
            InitNetWork evsanoInitNetWork = new InitNetWork();
            // Returns a string code. The branches below test for "4" or "3" and for "1", and treat
            // any other value as the last branch.
            var evsanoNetWorkType = evsanoInitNetWork.CheckNetWorkAndType(this);
            var sharedPref = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            var evsanoInfoEdit = sharedPref.Edit();
            CuiUser evsanoUser = new CuiUser();
            // Read once at the start of each attempt, so the usage log below sends the locally
            // stored name even after DoInitUserInfo has replaced cuiUserName.
            string evsanoUserName = sharedPref.GetString("cuiUserName", "");

            //无线wifi
            if (evsanoNetWorkType == "4" || evsanoNetWorkType == "3")
            {
                // 初始化cuiWebService.asmx
                InitWebService evsanoInitWebService = new InitWebService();
                // This call's result is read back from the "aldeRoSystem" preference, so the
                // check below must come after it.
                evsanoInitWebService.DoInitEvsanoSystem(this, Resources.GetString(Resource.String.my_weburl));

                //returnResult
                if (sharedPref.GetString("aldeRoSystem", "") == "cuiok")
                {
                    // Reached only after the init reported "cuiok"; the request carries just the
                    // company code.
                    CuiSystem evsanoSystem = new CuiSystem();
                    var arrData = new[] { cwCode };
                    // JSON on success; a blank result, "cuinothing" or "cuierror" counts as
                    // failure.
                    var aldeRoSystem = evsanoSystem.GetSystemSet(arrData);

                    //ok result
                    if (!string.IsNullOrWhiteSpace(aldeRoSystem) && aldeRoSystem != "cuinothing" && aldeRoSystem != "cuierror")
                    {
                        // System settings are written before the user profile. DoInitUserInfo
                        // then overwrites cuiUserName with the value the server returns.
                        DoInitSystemSet(aldeRoSystem);
                        if (!string.IsNullOrWhiteSpace(evsanoUserName))
                        {
                            var arrUserData = new[] { cwCode, evsanoUserName };
                            var aldeRoUserInfo = evsanoUser.GetUserInfo(arrUserData);

                            // A failed user lookup ("cuinothing", "cuivalueerror", "cuierror" or
                            // blank) does not stop the launch. Only the profile refresh and the
                            // logging are skipped, and the attempt is still recorded as connected.
                            if (!string.IsNullOrWhiteSpace(aldeRoUserInfo) && aldeRoUserInfo != "cuinothing" && aldeRoUserInfo != "cuivalueerror" && aldeRoUserInfo != "cuierror")
                            {
                                DoInitUserInfo(aldeRoUserInfo);

                                //异步更新用户刷新时间
                                evsanoUser.UpdateNewUsedTime(evsanoUserName);

                                //添加log
                                var evsanoPhoneCode = sharedPref.GetString("cuiPhoneCode", "");
                                var evsanoInLogged = "0";
                                var evsanoShowGuide = Resources.GetString(Resource.String.my_guidetext);
                                var evsanoAndroidVersion = sharedPref.GetString("cuiAndroidVersion", "");
                                var evsanoScreen = sharedPref.GetString("cuiScreen", "");

                                // Six fields in fixed order: user name, phone code, the literal
                                // "0", the current guide text resource, Android version and
                                // screen. The phone code, Android version and screen come from
                                // preferences.
                                var arrLogData = new[] { evsanoUserName, evsanoPhoneCode, evsanoInLogged, evsanoShowGuide, evsanoAndroidVersion, evsanoScreen };
                                evsanoUser.InsertLogUsed(arrLogData);
                            }
                        }

                        // This editor carries only these two keys; the settings and user fields
                        // were already applied through the separate editors in DoInitSystemSet and
                        // DoInitUserInfo.
                        evsanoInfoEdit.PutString("cuiIsConnected", "isok");
                        evsanoInfoEdit.PutString("cuiNetWorkType", evsanoNetWorkType);
                        evsanoInfoEdit.Apply();
                        // DoSplash starts activities, so it is posted to the UI thread.
                        RunOnUiThread(() => { DoSplash(); });
                    }
                    else
                    {
                        //toast
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "当前网络不稳定，请重试...", ToastLength.Short).Show(); });

                        // Settings that come back unusable are not retried, unlike a failed init;
                        // the launch ends here.
                        evsanoInfoEdit.PutString("cuiIsConnected", "iserror");
                        evsanoInfoEdit.PutString("cuiNetWorkType", evsanoNetWorkType);
                        evsanoInfoEdit.Apply();
                        RunOnUiThread(() => { DoFinish(); });
                    }
                }
                else
                {
                    //返回 预防出错
                    if (connectionCount == 0 || connectionCount == 1)
                    {
                        // Incremented before the retry is scheduled, so the next pass sees the new
                        // value.
                        connectionCount++;
                        // The Handler posts to the UI thread, so after 1000 ms the new thread
                        // starts from there and calls back into this method.
                        new Handler(Looper.MainLooper).PostDelayed(() =>
                        {
                            new Thread(CheckNetWorkAndType).Start();
                        }, 1000);
                    }
                    else
                    {
                        //toast
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "当前网络不稳定，请重试...", ToastLength.Short).Show(); });

                        evsanoInfoEdit.PutString("cuiIsConnected", "iserror");
                        evsanoInfoEdit.PutString("cuiNetWorkType", evsanoNetWorkType);
                        evsanoInfoEdit.Apply();
                        RunOnUiThread(() => { DoFinish(); });
                    }
                }
            }
            else if (evsanoNetWorkType == "1")
            {
                // Network code "1" gets no web-service call and no retry; the launch ends straight
                // after the toast.
                RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "手机网络为关闭状态，请启动后使用...", ToastLength.Short).Show(); });

                evsanoInfoEdit.PutString("cuiIsConnected", "iserror");
                evsanoInfoEdit.PutString("cuiNetWorkType", evsanoNetWorkType);
                evsanoInfoEdit.Apply();
                RunOnUiThread(() => { DoFinish(); });
            }
            else
            {
                //手机wifi
                InitWebService evsanoInitWebService = new InitWebService();
                // This branch mirrors the first one.
                evsanoInitWebService.DoInitEvsanoSystem(this, Resources.GetString(Resource.String.my_weburl));

                //returnResult
                if (sharedPref.GetString("aldeRoSystem", "") == "cuiok")
                {
                    CuiSystem evsanoSystem = new CuiSystem();
                    var arrData = new[] { cwCode };
                    var aldeRoSystem = evsanoSystem.GetSystemSet(arrData);

                    //ok result
                    if (!string.IsNullOrWhiteSpace(aldeRoSystem) && aldeRoSystem != "cuinothing" && aldeRoSystem != "cuierror")
                    {
                        DoInitSystemSet(aldeRoSystem);
                        if (!string.IsNullOrWhiteSpace(evsanoUserName))
                        {
                            var arrUserData = new[] { cwCode, evsanoUserName };
                            var aldeRoUserInfo = evsanoUser.GetUserInfo(arrUserData);

                            if (!string.IsNullOrWhiteSpace(aldeRoUserInfo) && aldeRoUserInfo != "cuinothing" && aldeRoUserInfo != "cuivalueerror" && aldeRoUserInfo != "cuierror")
                            {
                                DoInitUserInfo(aldeRoUserInfo);

                                //异步更新用户刷新时间
                                evsanoUser.UpdateNewUsedTime(evsanoUserName);

                                //添加log
                                var evsanoPhoneCode = sharedPref.GetString("cuiPhoneCode", "");
                                var evsanoInLogged = "0";
                                var evsanoShowGuide = Resources.GetString(Resource.String.my_guidetext);
                                var evsanoAndroidVersion = sharedPref.GetString("cuiAndroidVersion", "");
                                var evsanoScreen = sharedPref.GetString("cuiScreen", "");

                                var arrLogData = new[] { evsanoUserName, evsanoPhoneCode, evsanoInLogged, evsanoShowGuide, evsanoAndroidVersion, evsanoScreen };
                                evsanoUser.InsertLogUsed(arrLogData);
                            }
                        }

                        evsanoInfoEdit.PutString("cuiIsConnected", "isok");
                        evsanoInfoEdit.PutString("cuiNetWorkType", evsanoNetWorkType);
                        evsanoInfoEdit.Apply();
                        RunOnUiThread(() => { DoSplash(); });
                    }
                    else
                    {
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "当前网络不稳定，请重试...", ToastLength.Short).Show(); });

                        evsanoInfoEdit.PutString("cuiIsConnected", "iserror");
                        evsanoInfoEdit.PutString("cuiNetWorkType", evsanoNetWorkType);
                        evsanoInfoEdit.Apply();
                        RunOnUiThread(() => { DoFinish(); });
                    }
                }
                else
                {
                    //返回 预防出错
                    if (connectionCount == 0 || connectionCount == 1)
                    {
                        // Same retry rule as the first branch: counter values 0 and 1 retry after
                        // 1000 ms.
                        connectionCount++;
                        new Handler(Looper.MainLooper).PostDelayed(() =>
                        {
                            new Thread(CheckNetWorkAndType).Start();
                        }, 1000);
                    }
                    else
                    {
                        RunOnUiThread(() => { Toast.MakeText(ApplicationContext, "当前网络不稳定，请重试...", ToastLength.Short).Show(); });

                        evsanoInfoEdit.PutString("cuiIsConnected", "iserror");
                        // Unlike the other failure paths, this one stores "iserror" in
                        // cuiNetWorkType instead of the network code.
                        evsanoInfoEdit.PutString("cuiNetWorkType", "iserror");
                        evsanoInfoEdit.Apply();
                        RunOnUiThread(() => { DoFinish(); });
                    }
                }
            }
        }

        //写入本机配置信息
        public void DoInitSystemSet(string aldeRoSystemJson)
        {
            var sharedPref = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            var evsanoInfoEdit = sharedPref.Edit();
            // Expects a JSON array and reads only its first element. A non-array result fails the
            // cast, and a missing property makes the indexer return null, so ToString throws. Each
            // value is trimmed and stored as a string.
            JArray evsanoArray = (JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(aldeRoSystemJson);

            evsanoInfoEdit.PutString("cuiServerUrl", evsanoArray[0]["ServerUrl"].ToString().Trim());         //接口路径base title

            evsanoInfoEdit.PutString("cuiNowVersionName", evsanoArray[0]["NowVersionName"].ToString().Trim());  //当前系统版本号name
            evsanoInfoEdit.PutString("cuiNowVersion", evsanoArray[0]["NowVersion"].ToString().Trim());  //当前系统版本号 
            evsanoInfoEdit.PutString("cuiUsedVersion", evsanoArray[0]["UsedVersion"].ToString().Trim());   //当前支持的最低版本号
            evsanoInfoEdit.PutString("cuiVersionTips", evsanoArray[0]["VersionTips"].ToString().Trim());   //当前最低版本提示
            evsanoInfoEdit.PutString("cuiNeedLogin", evsanoArray[0]["NeedLogin"].ToString().Trim());      //需要登陆
            // cuiShortTime is the server date that ShowSplashAdActivity.DoFinish compares with
            // cuiUserNewLoginTime to choose between LoginActivity and MainActivity.
            evsanoInfoEdit.PutString("cuiShortTime", evsanoArray[0]["ShortTime"].ToString().Trim());      //服务器当前日期

            evsanoInfoEdit.PutString("cuiTempSMS", evsanoArray[0]["TempSMS"].ToString().Trim());      //短信模板
            evsanoInfoEdit.PutString("cuiServerMaintain", evsanoArray[0]["ServerMaintain"].ToString().Trim());    //系统是否维护
            evsanoInfoEdit.PutString("cuiMaintainEndTime", evsanoArray[0]["MaintainEndTime"].ToString().Trim());  //系统维护结束时间
            evsanoInfoEdit.PutString("cuiDownloadUrl", evsanoArray[0]["DownloadUrl"].ToString().Trim()); //下载链接
            evsanoInfoEdit.PutString("cuiAccountPrice", evsanoArray[0]["AccountPrice"].ToString().Trim());   //当前账号广告的价格
            evsanoInfoEdit.PutString("cuiAccountSuperPrice", evsanoArray[0]["AccountSuperPrice"].ToString().Trim()); //当前账号超级广告的价格
            evsanoInfoEdit.PutString("cuiAccountPriceHalf", evsanoArray[0]["AccountPriceHalf"].ToString().Trim());   //账号广告的20%价格
            evsanoInfoEdit.PutString("cuiAccountSuperPriceHalf", evsanoArray[0]["AccountSuperPriceHalf"].ToString().Trim()); //账号超级广告的20%价格

            evsanoInfoEdit.PutString("cuiCarPrice", evsanoArray[0]["CarPrice"].ToString().Trim());   //运输价格
            evsanoInfoEdit.PutString("cuiSalemanInfo", evsanoArray[0]["SalemanInfo"].ToString().Trim());   //销售人员串
            evsanoInfoEdit.PutString("cuiShareDay", evsanoArray[0]["ShareDay"].ToString().Trim());   //当前系统所需广告天数

            evsanoInfoEdit.PutString("cuiEnterpriseTel", evsanoArray[0]["EnterpriseTel"].ToString().Trim());   //当前企业电话
            evsanoInfoEdit.PutString("cuiEnterpriseWeChat", evsanoArray[0]["EnterpriseWeChat"].ToString().Trim());   //平台微信
            evsanoInfoEdit.PutString("cuiEnterpriseQQ", evsanoArray[0]["EnterpriseQQ"].ToString().Trim());   //平台QQ

            evsanoInfoEdit.PutString("cuiSplashAdNumNew", evsanoArray[0]["SplashAdNum"].ToString().Trim());   //最新启动广告称呼
            evsanoInfoEdit.PutString("cuiSplashAdTitleNew", evsanoArray[0]["SplashAdTitle"].ToString().Trim());   //最新启动广告标题
            evsanoInfoEdit.PutString("cuiSplashAdShowNew", evsanoArray[0]["SplashAdShow"].ToString().Trim());   //最新启动广告是否展示
            evsanoInfoEdit.PutString("cuiSplashAdUrlNew", evsanoArray[0]["SplashAdUrl"].ToString().Trim());   //最新启动广告链接

            // Reset to "0" on every successful settings fetch, whatever values the version fields
            // hold.
            evsanoInfoEdit.PutString("cuiIsNewVersion", "0");   //是否有了新版本 1有版本 0无版本

            evsanoInfoEdit.Apply();
        }

        //写入用户本机配置信息
        public void DoInitUserInfo(string evsanoUserInfoJson)
        {
            var sharedPref = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            var evsanoInfoEdit = sharedPref.Edit();

            // Same array shape and failure rules as DoInitSystemSet. Both cuiOldUserName and
            // cuiUserName receive the server's UserName.
            JArray evsanoArray = (JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(evsanoUserInfoJson);
            evsanoInfoEdit.PutString("cuiOldUserName", evsanoArray[0]["UserName"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserName", evsanoArray[0]["UserName"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserNickName", evsanoArray[0]["NickName"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserAvatar", evsanoArray[0]["Avatar"].ToString().Trim());

            evsanoInfoEdit.PutString("cuiUserCallPhone", evsanoArray[0]["CallPhone"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserType", evsanoArray[0]["UserType"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserNoticeKind", evsanoArray[0]["UserNoticeKind"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserState", evsanoArray[0]["State"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserMyMoney", evsanoArray[0]["MyMoney"].ToString().Trim());

            evsanoInfoEdit.PutString("cuiUserProbationTime", evsanoArray[0]["ProbationTime"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserVipTime", evsanoArray[0]["VipTime"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserVipType", evsanoArray[0]["VipType"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserPhoneLBS", evsanoArray[0]["PhoneLBS"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserControlArea", evsanoArray[0]["ControlArea"].ToString().Trim());

            // The other half of the day-gap check in ShowSplashAdActivity.DoFinish.
            evsanoInfoEdit.PutString("cuiUserNewLoginTime", evsanoArray[0]["NewLoginTime"].ToString().Trim());
            evsanoInfoEdit.PutString("cuiUserTime", evsanoArray[0]["UserTime"].ToString().Trim());

            // Both are reset to "0" each time the profile is refreshed.
            evsanoInfoEdit.PutString("cuiIsAccount", "0");
            evsanoInfoEdit.PutString("cuiAccountTypePrice", "0");

            evsanoInfoEdit.Apply();
        }

        //跳转启动页
        public void DoSplash()
        {
            //连接成功 进入主页
            var sharedPref = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            string evsanoShowGuide = sharedPref.GetString("cuiShowGuide", "");

            // The guide is skipped only when the stored cuiShowGuide equals the current
            // my_guidetext resource. Changing that resource text makes every stored value
            // mismatch, so all users are sent to GuideActivity again.
            if (!string.IsNullOrWhiteSpace(evsanoShowGuide) && evsanoShowGuide == Resources.GetString(Resource.String.my_guidetext))
            {
                // DoStartSystem runs on a new thread but posts its work straight back to the UI
                // thread.
                new Thread((new ThreadStart(DoStartSystem))).Start();
            }
            else
            {
                //引导页
                Intent evsanoIntent = new Intent(this, typeof(GuideActivity));
                StartActivity(evsanoIntent);

                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                Finish();
            }
        }

        //启动程序
        public void DoStartSystem()
        {
            RunOnUiThread(() =>
            {
                // Any exception while starting SplashAdActivity is caught here; a toast is shown
                // and the app shuts down through DoFinish.
                try
                {
                    //启动广告展示页
                    Intent evsanoIntent = new Intent(this, typeof(SplashAdActivity));
                    StartActivity(evsanoIntent);
                    //切换动画
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                    Finish();
                }
                catch
                {
                    //toast
                    Toast.MakeText(ApplicationContext, "钢上好运行出错啦，请重试！！！", ToastLength.Short).Show();
                    DoFinish();
                }
            });
        }

        //启动失败 关闭程序
        private void DoFinish()
        {
            // A Handler built with no argument binds to the calling thread's looper, so DoFinish
            // must run on a looper thread. Every call in this file comes from inside
            // RunOnUiThread. After 2000 ms the activity is finished and the process exits.
            new Handler().PostDelayed(() =>
            {
                System.GC.Collect();
                Finish();
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                System.Environment.Exit(0);
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }, 2000);
        }

        //窗口键盘事件
        public override bool OnKeyDown([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back key-down events are swallowed, so the user cannot leave the splash screen
            // during the checks; other keys and back key-up go to the base class.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }
    }
}
