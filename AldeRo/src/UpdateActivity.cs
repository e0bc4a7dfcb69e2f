/*
 * Shows a bundled update page in a WebView, and the page's script picks how the app gets updated
 * by calling cuiUpdate through the "cui" bridge. The reply selects one of three routes: an app
 * store listing, a system download-manager download, or opening the address in a browser. The
 * store and download routes both fall back to the browser route when they throw. Every route takes
 * its address from the AldeRoInfo preferences or the my_url string resource. Pressing back twice
 * within two seconds ends the whole process instead of just closing this activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AldeRo.CuiClass;
using Java.Interop;
using System;
using System.Threading;

namespace AldeRo
{
    /// <summary>
    /// Listing these configuration changes means rotation, screen-size and keyboard changes don't
    /// recreate the activity, so the WebView and its loaded page survive them.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.SmallestScreenSize)]
    public class UpdateActivity : Activity
    {
        /// <summary>
        /// Assigned in OnCreate; cuiUpdate later uses it to call back into the page script.
        /// </summary>
        WebView wvUpdate;
        SystemSet systemSet = new SystemSet();
        CuiWebView cuiWebView = new CuiWebView();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);

            // Xamarin.Essentials must be initialised with the activity before any of its APIs are
            // used.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_update);

            wvUpdate = FindViewById<WebView>(Resource.Id.wvUpdate);
            string url = "file:///android_asset/update.html";
            cuiWebView.SetWebView(this, wvUpdate, url);
            // Registers this activity under the name "cui", so the page script can reach methods
            // marked JavascriptInterface and Export, such as cui.cuiUpdate(msg).
            wvUpdate.AddJavascriptInterface(this, "cui");

            CuiActivityLoad();
        }
        /// <summary>
        /// 窗体加载
        /// </summary>
        private void CuiActivityLoad()
        {
            
        }
        
        /// <summary>
        /// Entry point for the page script. The WebView calls bridge methods on a background
        /// thread, so the work is posted back to the UI thread before views are touched or
        /// activities started; the extra thread does nothing but that posting. The reply is
        /// compared after removing spaces, CR, LF and tab, so " 1\r\n" takes the same route as "1".
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiUpdate(string returnMsg)
        {
            Thread thread = new Thread(() =>
            {
                this.RunOnUiThread(() =>
                {
                    ISharedPreferences sharedPreferences = this.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                    // An address saved under cuiDownloadUrl wins; when it is missing, empty or
                    // whitespace, the my_url string resource is used instead.
                    string cuiDownloadUrl = sharedPreferences.GetString("cuiDownloadUrl", "");
                    if (string.IsNullOrWhiteSpace(cuiDownloadUrl))
                    {
                        cuiDownloadUrl = this.Resources.GetString(Resource.String.my_url);
                    }
                    // Reply "0" goes to the app-store route, with the my_package resource as the
                    // listing id.
                    if (returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "") == "0")
                    {
                        string packageName = this.Resources.GetString(Resource.String.my_package);
                        DoMarketUpdateFile(packageName, cuiDownloadUrl);
                    }
                    else if (returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "") == "1")
                    {
                        // Reply "1" queues a download and then runs downloadroof() in the page;
                        // the script call happens even when the download attempt fell back to the
                        // browser.
                        DoDownloadUpdateFile(cuiDownloadUrl);
                        wvUpdate.EvaluateJavascript("downloadroof()", null);
                    }
                    else if (returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "") == "2")
                    {
                        // Reply "2" and any other reply, including an empty one, open the address
                        // in a browser.
                        DoBrowserUpdateFile(cuiDownloadUrl);
                    }
                    else
                    {
                        DoBrowserUpdateFile(cuiDownloadUrl);
                    }

                });
            });
            thread.Start();
        }
        /// <summary>
        /// 跳转应用市场更新
        /// </summary>
        /// <param name="packageName"></param>
        private void DoMarketUpdateFile(string packageName, string downloadUrl)
        {
            // Like cuiUpdate, this posts its work to the UI thread from a new thread. A blank
            // packageName skips the stores and opens the my_url resource in a browser, which
            // ignores downloadUrl.
            Thread thread = new Thread(() =>
            {
                this.RunOnUiThread(() =>
                {
                    if (string.IsNullOrWhiteSpace(packageName))
                    {
                        DoBrowserUpdateFile(this.Resources.GetString(Resource.String.my_url));                        
                    }
                    else
                    {
                        // Store packages are tried in array order, and the first installed one
                        // wins. NoFind is a sentinel that must stay last, because reaching it
                        // means none of the listed stores was found.
                        string[] km = new string[]
                        {
                                        "com.huawei.appmarket",//华为应用市场
                                        "com.xiaomi.market",//小米应用市场
                                        "com.oppo.market",//OPPO应用市场
                                        "com.heytap.market",//OPPO应用市场
                                        "com.bbk.appstore",//VIVO应用市场
                                        "com.meizu.mstore",//魅族应用市场
                                        "com.tencent.android.qqdownloader",//腾讯应用宝
                                        "com.qihoo.appstore",//360应用市场
                                        "NoFind",//获取应用市场包名失败
                        };
                        Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
                        for (int i = 0; i < km.Length; i++)
                        {
                            var kmm = km[i];
                            if (kmm != "NoFind")
                            {
                                // GetLaunchIntentForPackage returns null when the package is not
                                // installed or has no launcher entry, which is how presence is
                                // tested here.
                                if (PackageManager.GetLaunchIntentForPackage(kmm) != null)
                                {
                                    intent.SetPackage(kmm);
                                    StartActivity(intent);
                                    return;
                                }
                            }
                            else
                            {
                                try
                                {
                                    String uri = "market://details?id=" + packageName;
                                    Intent intent1 = new Intent(Intent.ActionView);
                                    intent1.SetData(Android.Net.Uri.Parse(uri));
                                    StartActivity(intent1);
                                    return;
                                }
                                catch
                                {
                                    Toast.MakeText(ApplicationContext, "打开应用商店失败", ToastLength.Short).Show();
                                    DoBrowserUpdateFile(downloadUrl);
                                    return;
                                }
                            }
                        }
                    }
                });
            });
            thread.Start();
        }
        /// <summary>
        /// 下载管理器下载安装包
        /// </summary>
        private void DoDownloadUpdateFile(string downloadUrl)
        {
            // Runs on the UI thread, because it is only called from cuiUpdate's posted action. Any
            // exception while building or queuing the request, for example from an unparsable
            // address, switches to the browser route with the same address.
            try
            {
                //创建下载任务
                string strTilte = "钢上好.apk";
                string strDescription = "钢上好应用更新";
                DownloadManager.Request request = new DownloadManager.Request(Android.Net.Uri.Parse(downloadUrl));
                //移动网络情况下是否允许漫游
                request.SetAllowedNetworkTypes(DownloadNetwork.Mobile | DownloadNetwork.Wifi);
                request.SetAllowedOverRoaming(true);
                // strTilte is both the notification title and, further down, the file name under
                // the app-specific external Downloads directory.
                request.SetTitle(strTilte);
                request.SetDescription(strDescription);
                // The package-archive MIME type lets the finished download be opened by the
                // package installer.
                request.SetMimeType("application/vnd.android.package-archive");
                //在通知栏中显示，默认就是显示的
                request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                //设置下载的路径
                request.SetDestinationInExternalFilesDir(ApplicationContext, Android.OS.Environment.DirectoryDownloads, strTilte);

                // Both version checks guard calls that exist only from those API levels on. The N
                // block lets the download run while the device is in use, while it is not
                // charging, and over metered networks.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    request.AllowScanningByMediaScanner();
                }

                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    request.SetRequiresDeviceIdle(false);
                    request.SetRequiresCharging(false);
                    request.SetAllowedOverMetered(true);
                }

                request.SetShowRunningNotification(true);
                request.SetVisibleInDownloadsUi(true);
                // 将任务加入到队列并获取到 taskId
                long downloadId = ((DownloadManager)this.GetSystemService(Context.DownloadService)).Enqueue(request);

                // 注册广播接收者，监听下载状态
                IntentFilter filter = new IntentFilter(DownloadManager.ActionDownloadComplete);
                // The id returned by Enqueue is handed to the receiver, so it can match this
                // download's completion broadcast among others.
                AldeRo.CuiClass.CuiBroadcastReceiver receiver = new AldeRo.CuiClass.CuiBroadcastReceiver(downloadId);
                this.RegisterReceiver(receiver, filter);
            }
            catch 
            {
                // The user is told the downloader failed, and the same address is then opened in a
                // browser.
                Toast.MakeText(ApplicationContext, "下载器未能成功下载，将使用浏览器下载功能", ToastLength.Short).Show();
                DoBrowserUpdateFile(downloadUrl);
            }

        }
        /// <summary>
        /// 浏览器打开下载地址
        /// </summary>
        private void DoBrowserUpdateFile(string openUrl)
        {
            // Posts to the UI thread like the other routes. A blank openUrl restarts this method
            // with the my_url resource.
            Thread thread = new Thread(() =>
            {
                this.RunOnUiThread(() =>
                {
                    if (string.IsNullOrWhiteSpace(openUrl))
                    {
                        DoBrowserUpdateFile(this.Resources.GetString(Resource.String.my_url));
                    }
                    else
                    {
                        // Browsers are tried in array order, and the first installed one is used;
                        // the trailing NoFind sentinel means none of them matched.
                        string[] km = new string[]
                        {
                                        "com.tencent.mtt",//QQ浏览器
                                        "com.UCMobile",//UC浏览器
                                        "com.qihoo.browser",//360浏览器
                                        "com.baidu.browser.apps",//百度浏览器
                                        "sogou.mobile.explorer",//搜狗浏览器
                                        "com.baidu.searchbox",//百度app
                                        "com.android.browser",//pc100系统自带浏览器
                                        "NoFind",//获取浏览器包名失败
                        };
                        Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(openUrl));
                        for (int i = 0; i < km.Length; i++)
                        {
                            var kmm = km[i];
                            if (kmm != "NoFind")
                            {
                                if (PackageManager.GetLaunchIntentForPackage(kmm) != null)
                                {
                                    // The toast names the chosen package before the view intent is
                                    // pinned to it.
                                    Toast.MakeText(ApplicationContext, kmm + "已安装并设置默认浏览器...", ToastLength.Short).Show();
                                    intent.SetPackage(kmm);
                                    StartActivity(intent);
                                    return;
                                }
                            }
                            else
                            {
                                // With no package set, the ACTION_VIEW intent lets the system use
                                // the default browser or show a chooser.
                                Toast.MakeText(ApplicationContext, "均未安装或未设置默认浏览器，请自己选择...", ToastLength.Short).Show();
                                StartActivity(intent);
                                return;
                            }
                        }
                    }
                });
            });
            thread.Start();
        }
        /// <summary> 
        /// 此方法实现点击键盘上的返回键就相当于点按某个控件事件 
        /// </summary> 
        /// <param name="keyCode">键码</param> 
        /// <param name="e">按键事件</param> 
        /// <returns></returns> 
        public override bool OnKeyDown([Android.Runtime.GeneratedEnumAttribute] Keycode keyCode, KeyEvent e)
        {
            // The first back press, or one coming more than two seconds after the last, only shows
            // a hint and records the time; a press within two seconds exits. Example: presses at 0
            // s and 1.5 s exit, while presses at 0 s and 3 s show the hint twice.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (!this.lastBackKeyDownTime.HasValue ||
                    DateTime.Now - this.lastBackKeyDownTime.Value > new TimeSpan(0, 0, 2))
                {
                    Toast.MakeText(this.ApplicationContext, "再按一次退出", ToastLength.Short).Show();
                    this.lastBackKeyDownTime = DateTime.Now;
                }
                else
                {
                    DoFinish();
                }

                // Returning true consumes every back press, so the default back behaviour never
                // closes this activity.
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }
        /// <summary>
        /// Null until the first back press; afterwards it holds the time of the last press that
        /// showed the hint.
        /// </summary>
        DateTime? lastBackKeyDownTime = null;

        /// <summary>
        /// 界面关闭
        /// </summary>
        private void DoFinish()
        {
            System.GC.Collect();
            Finish();
            //设置Activity直接消失的效果
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // Ends the whole process, not just this activity: after Finish and the fade,
            // Environment.Exit and KillProcess stop the app.
            System.Environment.Exit(0);
            Process.KillProcess(Process.MyPid());
        }

    }
}
