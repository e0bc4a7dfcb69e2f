/*
 * Shows an advertisement page in a WebView and then routes the user onward when they leave it.
 * OnCreate reads a "number,url" pair from the launching intent. It shows the first part as the
 * toolbar title and hands the URL to CuiWebView for loading. The same URL is kept in a field so
 * the toolbar menu can open it in an external browser. The toolbar navigation button and the back
 * key, once the WebView has no history left, both end in DoFinish. DoFinish picks LoginActivity or
 * MainActivity from values in the "AldeRoInfo" preferences and then destroys the WebView.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Net;
using Android.Webkit;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

using System;
using System.Threading;
using AldeRo.CuiClass;

namespace AldeRo
{
    /// <summary>
    /// 启动页广告
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/EvsanoToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class ShowSplashAdActivity : AppCompatActivity, View.IOnClickListener
    {
        readonly SystemSet systemSet = new SystemSet();
        /// <summary>
        /// Used once, in OnCreate, to set up wvShowSplashAd with the ad URL.
        /// </summary>
        readonly CuiWebView evsanoWebView = new CuiWebView();
        private WebView wvShowSplashAd;
        /// <summary>
        /// Ad URL taken from the intent; it is kept as a field because the browser menu action
        /// reads it after OnCreate has returned.
        /// </summary>
        private string evsanoSplashAdUrl = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            //设置全局状态
            systemSet.CreatSetMain(this);

            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_showsplashad);

            //Toolbar设置为ActionBar
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.evsanoToolbar);
            // Title and subtitle are blanked so that only the evsanoToolBarTitle TextView filled
            // below carries a title.
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);

            //返回首页
            toolbar.SetNavigationOnClickListener(this);

            //接受启动广告参数
            var evsanoSplashAdMsg = Intent.GetStringExtra("cuiSplashAdMsg");
            var evsanoSplashAdNum = evsanoSplashAdMsg.Split(',')[0];
            evsanoSplashAdUrl = evsanoSplashAdMsg.Split(',')[1];

            //初始化参数
            FindViewById<TextView>(Resource.Id.evsanoToolBarTitle).Text = evsanoSplashAdNum;

            //声明WebView
            wvShowSplashAd = FindViewById<WebView>(Resource.Id.wv_show_splashAd);

            //设置webView参数
            var evsanoSplashAdUrls = evsanoSplashAdUrl;
            evsanoWebView.SetWebView(this, wvShowSplashAd, evsanoSplashAdUrls);

            //启动加载
            EvsanoActivityLoad();
        }

        //启动加载
        private void EvsanoActivityLoad()
        {

        }

        //toolBar返回
        public void OnClick(View v)
        {
            // The toolbar navigation button and the final back press both leave through DoFinish,
            // so the routing logic sits in one place.
            DoFinish();
        }

        //菜单加载
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.toolbar_ad, menu);
            // Returning true makes the inflated toolbar_ad menu visible.
            return true;
        }

        //菜单事件加载
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the open-in-browser item is handled here; every other item goes to the base
            // class.
            switch (item.ItemId)
            {
                case Resource.Id.nav_idOpenBrowser:
                    DoBrowserOpen(evsanoSplashAdUrl);
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        //操作：访问浏览器
        private void DoBrowserOpen(string openUrl)
        {
            // The worker thread only posts back to the UI thread, so the package lookup and
            // StartActivity both run on the UI thread.
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    // A null or whitespace URL opens nothing.
                    if (!string.IsNullOrWhiteSpace(openUrl))
                    {
                        // Packages are tried in array order, and the first one that has a launch
                        // intent on the device gets the VIEW intent pinned to it. "NoFind" is a
                        // sentinel kept last: reaching it means none of the packages was found,
                        // and the intent is started with no package so the system picks a handler.
                        var web_content_brow_pkgs = new string[] { "com.tencent.mtt", "com.UCMobile", "com.qihoo.browser", "com.baidu.browser.apps", "sogou.mobile.explorer", "com.baidu.searchbox", "com.android.browser", "NoFind" };
                        var intent = new Intent("android.intent.action.VIEW", Android.Net.Uri.Parse(openUrl));
                        foreach (var web_content_brow_pkg in web_content_brow_pkgs)
                        {
                            if (web_content_brow_pkg != "NoFind")
                            {
                                if (PackageManager.GetLaunchIntentForPackage(web_content_brow_pkg) != null)
                                {
                                    intent.SetPackage(web_content_brow_pkg);
                                    this.StartActivity(intent);
                                    break;
                                }
                            }
                            else
                            {
                                this.StartActivity(intent);
                                break;
                            }
                        }
                    }
                });
            }).Start();
        }

        //窗口键盘事件
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back first walks back through the WebView history; only when no history is left does
            // a back key-down leave the page. The first branch does not check the key action.
            if (keyCode == Keycode.Back && wvShowSplashAd.CanGoBack())
            {
                wvShowSplashAd.GoBack();
                return true;
            }
            else if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                DoFinish();
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }

        //启动完成 
        private void DoFinish()
        {
            // With no stored user name or no last-login time, DoFinish goes to LoginActivity.
            // Otherwise the whole-day gap from cuiUserNewLoginTime to cuiShortTime decides.
            // TimeSpan.Days truncates, so a gap of 30 days 23 hours gives 30 and goes to
            // MainActivity, while 31 days gives 31 and goes to LoginActivity.
            var sharedPref = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            string evsanoUserName = sharedPref.GetString("cuiUserName", "");
            string evsanoShortTime = sharedPref.GetString("cuiShortTime", "");
            string evsanoUserNewLoginTime = sharedPref.GetString("cuiUserNewLoginTime", "");

            if (!string.IsNullOrWhiteSpace(evsanoUserName) && !string.IsNullOrWhiteSpace(evsanoUserNewLoginTime))
            {
                // When the user name and login time are both set, cuiShortTime must also parse as
                // a date; an empty value makes Convert.ToDateTime throw.
                var evsanoDBTime = Convert.ToDateTime(evsanoUserNewLoginTime);
                var timeSubEvsanoDb = Convert.ToDateTime(evsanoShortTime).Subtract(evsanoDBTime);

                var evsanoTimeNum = Convert.ToInt32(timeSubEvsanoDb.Days);

                //30天后注销账户
                if (evsanoTimeNum > 30)
                {
                    Intent evsanoIntent = new Intent(this, typeof(LoginActivity));
                    StartActivity(evsanoIntent);

                    Finish();
                    // OverridePendingTransition follows StartActivity and Finish so the fade
                    // applies to this switch; the WebView is destroyed last, after the next screen
                    // has been started.
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);

                    systemSet.DestroyWebView(wvShowSplashAd);
                }
                else
                {
                    Intent evsanoIntent = new Intent(this, typeof(MainActivity));
                    StartActivity(evsanoIntent);

                    Finish();
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);

                    systemSet.DestroyWebView(wvShowSplashAd);
                }
            }
            else
            {
                Intent evsanoIntent = new Intent(this, typeof(LoginActivity));
                StartActivity(evsanoIntent);

                Finish();
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);

                systemSet.DestroyWebView(wvShowSplashAd);
            }
        }
    }
}
