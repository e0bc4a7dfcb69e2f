/*
 * Runs the startup screen: it shows a splash ad image, checks saved state, and then opens the
 * login, main, update, maintenance or ad screen, or ends the process. OnCreate clears a stale
 * saved account name and loads the ad image from a cached file, a download or the built-in
 * drawable. After 500 ms it asks for storage permissions. Whatever the permission answer,
 * DoCheckNetwork starts the chain DoCheckUpdate, DoCheckSystemMaintain, DoGoSystem and
 * DoCheckToSystem, and each step reads flags saved in the "AldeRoInfo" preferences. The string
 * flags IsClick, IsLoadOver and IsClickToShowAd link a tap on the image to that chain, so the ad
 * screen opens at most once and a tap made before the checks end is handled when DoGoSystem runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Views;
using Android.Widget;
using AldeRo.CuiClass;
using AldeRo.WeiUser;
using Xamarin.Essentials;

namespace AldeRo
{
    /// <summary>
    /// Listing these configuration changes keeps the activity alive through rotation or keyboard
    /// changes, so its flags and pending Handler posts survive instead of being lost to a restart.
    /// </summary>
    [Activity(Label = "@string/app_name",
        Theme = "@style/SplashAdTheme",
        ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class SplashAdActivity : AppCompatActivity
    {
        /// <summary>
        /// Request code passed to RequestPermissions; OnRequestPermissionsResult scans the grant
        /// results only when the returned code matches it.
        /// </summary>
        private static readonly int permissionRequestCode = 100;
        private readonly String[] permissions = {
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage//读写权限
        };

        /// <summary>
        /// GetPermission fills this with the entries of permissions that are not yet granted; it
        /// only decides whether to ask, because the request itself sends the whole permissions
        /// array.
        /// </summary>
        private readonly List<String> permissionList = new List<String>();
        private readonly SystemSet systemSet = new SystemSet();
        private ImageView ivSplashADShow;
        /// <summary>
        /// Flags hold "0" or "1": IsClick records a tap on the image, IsLoadOver turns "1" when
        /// DoGoSystem runs at the end of the checks, and IsClickToShowAd turns "1" when the ad
        /// screen is opened, so a later tap or delayed post only calls Finish.
        /// </summary>
        private string IsClick = "0", IsLoadOver = "0", IsClickToShowAd = "0";
        /// <summary>
        /// The link and title of the ad being shown; an empty cuiSplashAdUrl means a tap never
        /// opens the ad screen, which is why every navigation in DoCheckToSystem clears it.
        /// splashAdPath is the download target that SplashAd_DownloadFileCompleted decodes.
        /// </summary>
        private string cuiSplashAdUrl = "", cuiSplashAdTitle = "", splashAdPath = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetSplashAd(this);
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials needs this Init before it is used; OnRequestPermissionsResult
            // also forwards results to it.
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_splashad);//设置布局

            ivSplashADShow = FindViewById<ImageView>(Resource.Id.ivSplashADShow);
            // The handler is attached before any ad is loaded, so taps made during loading are
            // still recorded in IsClick.
            ivSplashADShow.Click += IvSplashADShow_Click;

            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {
            // RunOnUiThread runs its action at once when called from the UI thread, so the stale
            // account name is cleared during OnCreate, before DoCheckToSystem reads cuiUserName
            // later.
            DoClearUserNameToLogin();
            DoSplashAdPic();
            // This Handler is bound to the main looper, so GetPermission runs on the UI thread 500
            // ms later, after the image work has been queued.
            new Handler().PostDelayed(() => { GetPermission(); }, 500);
        }

        /// <summary>
        /// Clears the saved account name when the calendar day in cuiNeedLogin is later than the
        /// day of cuiUserNewLoginTime, or when cuiNeedLogin is set but no login time is saved;
        /// nothing changes when cuiUserName or cuiNeedLogin is blank.
        /// </summary>
        private void DoClearUserNameToLogin()
        {
            RunOnUiThread(() =>
            {
                ISharedPreferences cuiuserinfo = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiUserName = cuiuserinfo.GetString("cuiUserName", "");
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    var cuiNeedLogin = cuiuserinfo.GetString("cuiNeedLogin", "");
                    if (!string.IsNullOrWhiteSpace(cuiNeedLogin))
                    {
                        var cuiUserNewLoginTime = cuiuserinfo.GetString("cuiUserNewLoginTime", "");
                        if (!string.IsNullOrWhiteSpace(cuiUserNewLoginTime))
                        {
                            // Both values are cut to their date part before subtracting, so only
                            // calendar days count: a login at 23:59 and a cuiNeedLogin of 00:01
                            // the next day give ts.Days = 1 and clear the name, while two times on
                            // the same day give 0.
                            DateTime dat1 = Convert.ToDateTime(Convert.ToDateTime(cuiUserNewLoginTime).ToString("yyyy-MM-dd"));//上次启动时间
                            DateTime dat2 = Convert.ToDateTime(Convert.ToDateTime(cuiNeedLogin).ToString("yyyy-MM-dd"));//本次启动时间
                            TimeSpan ts = dat2.Subtract(dat1);
                            if (ts.Days > 0)//保存的登陆时间大于天
                            {
                                ISharedPreferencesEditor UserEditor = cuiuserinfo.Edit();
                                UserEditor.PutString("cuiUserName", "");//清除账号
                                // Apply updates the in-memory preferences at once and writes to
                                // disk later, so DoCheckToSystem in this same run already reads
                                // the empty name.
                                UserEditor.Apply();
                            }
                        }
                        else
                        {
                            ISharedPreferencesEditor UserEditor = cuiuserinfo.Edit();
                            UserEditor.PutString("cuiUserName", "");//清除账号
                            UserEditor.Apply();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Chooses the image source from saved preferences. With no new image link it shows the
        /// built-in SplashAd drawable. With a non-empty new serial number that differs from the
        /// stored one, it downloads the new image. Otherwise it reuses the file at cuiSplashAdPath
        /// and downloads only if that file is gone.
        /// </summary>
        private void DoSplashAdPic()//下载或加载开屏广告图片
        {
            // The worker thread only posts the whole body back to the UI thread, so preference
            // reads, file decoding and view calls all run on the main thread; only the network
            // transfer is asynchronous, through DownloadFileAsync.
            new Thread(new ThreadStart(delegate
            {
                RunOnUiThread(() =>
                {
                    try
                    {
                        ISharedPreferences cuiuserinfo = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                        var cuiSplashAdNum = cuiuserinfo.GetString("cuiSplashAdNum", "");//原序号
                        var cuiSplashAdNumNew = cuiuserinfo.GetString("cuiSplashAdNumNew", "");//新序号
                        var cuiSplashAdTitleNew = cuiuserinfo.GetString("cuiSplashAdTitleNew", "");//新广告标题
                        var cuiSplashAdShowNew = cuiuserinfo.GetString("cuiSplashAdShowNew", "");//新广告显示图片
                        var cuiSplashAdUrlNew = cuiuserinfo.GetString("cuiSplashAdUrlNew", "");//新广告跳转网址
                        var cuiSplashAdPath = cuiuserinfo.GetString("cuiSplashAdPath", "");//广告图片

                        if (!string.IsNullOrWhiteSpace(cuiSplashAdShowNew))
                        {
                            // The view stays empty until the download or the cache read sets a
                            // bitmap.
                            ivSplashADShow.SetImageDrawable(null);//清除之前背景图片
                            try
                            {
                                if (!string.IsNullOrWhiteSpace(cuiSplashAdNumNew) && cuiSplashAdNum != cuiSplashAdNumNew)
                                {
                                    System.GC.Collect();//垃圾回收
                                    // ServicePointManager is process-wide, so this limit applies
                                    // to every later WebClient request in the app, not only to
                                    // this one.
                                    ServicePointManager.DefaultConnectionLimit = 512;//最大连接数
                                    WebClient webClient = new WebClient();
                                    string cuiSplashAdFilePath = Application.Context.FilesDir.Path;
                                    // Both download paths write to the same fixed file in the
                                    // app's private files directory and overwrite any earlier
                                    // download; the completion handler reads it back through this
                                    // field.
                                    splashAdPath = cuiSplashAdFilePath + "/SplashAd.png";
                                    webClient.DownloadFileCompleted += SplashAd_DownloadFileCompleted;
                                    webClient.DownloadFileAsync(new Uri(cuiSplashAdShowNew), splashAdPath);//异步下载广告图片

                                    // Link and title switch to the new ad at once, before the
                                    // download finishes, so a tap made during the download already
                                    // opens the new ad.
                                    cuiSplashAdUrl = cuiSplashAdUrlNew;
                                    cuiSplashAdTitle = cuiSplashAdTitleNew;
                                }
                                else
                                {
                                    // The serial number is unchanged or no new one is saved: reuse
                                    // the file whose path is saved under cuiSplashAdPath, together
                                    // with the saved link and title, which this activity only
                                    // reads.
                                    Java.IO.File Pic_File = new Java.IO.File(cuiSplashAdPath);
                                    if (Pic_File.Exists())//存在文件
                                    {
                                        using (FileStream fis = new FileStream(cuiSplashAdPath, FileMode.Open))
                                        {
                                            // DecodeStream returns null for data it cannot decode,
                                            // and that leaves the view empty.
                                            Bitmap bitmap = BitmapFactory.DecodeStream(fis);
                                            ivSplashADShow.SetImageBitmap(bitmap);
                                            fis.Close();
                                        }
                                        cuiSplashAdUrl = cuiuserinfo.GetString("cuiSplashAdUrl", "");
                                        cuiSplashAdTitle = cuiuserinfo.GetString("cuiSplashAdTitle", "");
                                    }
                                    else
                                    {
                                        // The cached file is missing, so the new image is fetched
                                        // again, and the new link and title are used here instead
                                        // of the saved ones.
                                        System.GC.Collect();//垃圾回收
                                        WebClient webClient = new WebClient();
                                        string cuiSplashAdFilePath = Application.Context.FilesDir.Path;
                                        splashAdPath = cuiSplashAdFilePath + "/SplashAd.png";
                                        webClient.DownloadFileCompleted += SplashAd_DownloadFileCompleted;
                                        webClient.DownloadFileAsync(new Uri(cuiSplashAdShowNew), splashAdPath);//异步下载广告图片

                                        cuiSplashAdUrl = cuiSplashAdUrlNew;
                                        cuiSplashAdTitle = cuiSplashAdTitleNew;
                                    }
                                }
                            }
                            catch
                            {
                                // Any failure while setting up the download or reading the cache,
                                // such as an image link that makes the Uri constructor throw,
                                // falls back to the built-in image and still keeps the new link
                                // and title.
                                ivSplashADShow.SetImageResource(Resource.Drawable.SplashAd);
                                cuiSplashAdUrl = cuiSplashAdUrlNew;
                                cuiSplashAdTitle = cuiSplashAdTitleNew;
                            }
                        }
                        else
                        {
                            // No new image link is saved, so the built-in image is shown; the link
                            // copied here may be empty, and an empty link turns off tap-to-ad.
                            ivSplashADShow.SetImageResource(Resource.Drawable.SplashAd);
                            cuiSplashAdUrl = cuiSplashAdUrlNew;
                            cuiSplashAdTitle = cuiSplashAdTitleNew;
                        }
                    }
                    catch
                    {
                    }
                });
            })).Start();
        }


        /// <summary>
        /// Fetches the ad image again with DownloadData. It blocks, so it runs on a worker thread;
        /// if it fails too, the built-in image is shown.
        /// </summary>
        private void DoSplashAdDownloadAgain(string cuiSplashAdShowNew)
        {
            new Thread(new ThreadStart(delegate
            {
                try
                {
                    WebClient web = new WebClient();
                    // DownloadData blocks until the whole body is in memory; wrapping the bytes in
                    // a MemoryStream lets BitmapFactory decode them off the UI thread.
                    Stream stream = new MemoryStream(web.DownloadData(cuiSplashAdShowNew));
                    Bitmap bitmap = BitmapFactory.DecodeStream(stream);
                    // Only the view update is posted to the UI thread, because views may only be
                    // touched there; a null bitmap from data that cannot be decoded clears the
                    // image.
                    RunOnUiThread(() => { ivSplashADShow.SetImageBitmap(bitmap); });
                    stream.Close();
                }
                catch
                {
                    RunOnUiThread(() => { ivSplashADShow.SetImageResource(Resource.Drawable.SplashAd); });
                }
            })).Start();
        }

        /// <summary>
        /// Runs when the async download ends. On an error or cancel it fetches the bytes again
        /// on a worker thread. On success it decodes the file at splashAdPath.
        /// </summary>
        private void SplashAd_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // The link is read again from preferences instead of being taken from the failed
            // request, and the shown link and title are reset to the new ad before returning.
            if (e.Error != null)
            {
                ISharedPreferences cuiuserinfo = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiSplashAdTitleNew = cuiuserinfo.GetString("cuiSplashAdTitleNew", "");//新广告标题
                var cuiSplashAdShowNew = cuiuserinfo.GetString("cuiSplashAdShowNew", "");//新广告图片
                var cuiSplashAdUrlNew = cuiuserinfo.GetString("cuiSplashAdUrlNew", "");//广告跳转网址

                DoSplashAdDownloadAgain(cuiSplashAdShowNew);

                cuiSplashAdUrl = cuiSplashAdUrlNew;
                cuiSplashAdTitle = cuiSplashAdTitleNew;
                return;
            }//异步下载有问题使用非异步下载

            if (e.Cancelled)
            {
                ISharedPreferences cuiuserinfo = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiSplashAdTitleNew = cuiuserinfo.GetString("cuiSplashAdTitleNew", "");//新广告标题
                var cuiSplashAdShowNew = cuiuserinfo.GetString("cuiSplashAdShowNew", "");//新广告图片
                var cuiSplashAdUrlNew = cuiuserinfo.GetString("cuiSplashAdUrlNew", "");//广告跳转网址

                DoSplashAdDownloadAgain(cuiSplashAdShowNew);

                cuiSplashAdUrl = cuiSplashAdUrlNew;
                cuiSplashAdTitle = cuiSplashAdTitleNew;
                return;
            }

            // Reached only when the async download reported neither an error nor a cancel, so the
            // file at splashAdPath holds the finished download.
            using (FileStream fis = new FileStream(splashAdPath, FileMode.Open))//广告开屏图
            {
                Bitmap bitmap = BitmapFactory.DecodeStream(fis);
                ivSplashADShow.SetImageBitmap(bitmap);
                fis.Close();
            }
        }

        /// <summary>
        /// Before the startup checks end (IsLoadOver "0"), a tap is only recorded and DoGoSystem
        /// acts on it later. After that, a tap opens the ad screen once when an ad link is set, and
        /// a repeat tap just closes this activity. With no link, the tap is recorded and the
        /// pending timed step carries on.
        /// </summary>
        private void IvSplashADShow_Click(object sender, EventArgs e)
        {
            if (IsLoadOver == "1")
            {
                IsClick = "1";
                if (!string.IsNullOrWhiteSpace(cuiSplashAdUrl))
                {
                    if (IsClickToShowAd == "0")
                    {
                        IsClickToShowAd = "1";
                        Intent cuishowsplashad = new Intent(this, typeof(ShowSplashAdActivity));
                        // Title and link are joined with a comma into one extra, so title "A" and
                        // link "B" give "A,B"; a comma inside the title also ends up in this
                        // joined string.
                        var cuiurl = cuiSplashAdTitle + "," + cuiSplashAdUrl;
                        cuishowsplashad.PutExtra("cuiSplashAdMsg", cuiurl);//广告网址
                        StartActivity(cuishowsplashad);
                        OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                        // Finishing removes the splash from the back stack, so Back from the ad
                        // screen does not return here.
                        Finish();
                    }
                    else
                    {
                        Finish();
                    }
                }
            }
            else
            {
                IsClick = "1";
            }
        }

        /// <summary>
        /// From SDK level M onward the user must grant storage permissions at run time, so it asks
        /// only when at least one is missing, and the answer arrives in OnRequestPermissionsResult.
        /// Older levels grant them at install time and go straight to DoCheckNetwork.
        /// </summary>
        private void GetPermission()
        {
            try
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    permissionList.Clear();
                    for (int i = 0; i < permissions.Length; i++)
                    {
                        if (ContextCompat.CheckSelfPermission(this, permissions[i]) != Permission.Granted)
                        {
                            permissionList.Add(permissions[i]);
                        }
                    }

                    if (permissionList.Count > 0)
                    {
                        // Requests the whole permissions array, not only the missing entries in
                        // permissionList, with code 100.
                        ActivityCompat.RequestPermissions(this, permissions, permissionRequestCode);
                    }
                    else
                    {
                        // DoCheckNetwork starts on a new thread but posts its own work to the UI
                        // thread.
                        new Thread(new ThreadStart(DoCheckNetwork)).Start();//检查验证
                    }
                }
                else
                {
                    new Thread(new ThreadStart(DoCheckNetwork)).Start();//检查验证
                }

            }
            catch
            {
                // Any exception shows a short error toast and ends the whole process after
                // DoFinish's 2 s delay.
                Toast.MakeText(Application.Context, "钢上好运行出错啦，请重试！！！", ToastLength.Short).Show();
                DoFinish();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                // Results go to Xamarin.Essentials first so that its own permission requests can
                // complete.
                Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                // x becomes true if any requested permission was denied, yet both branches below
                // start DoCheckNetwork. Startup therefore goes on whether or not storage access
                // was granted, and it also goes on for an empty result or another request code.
                var x = false;
                if (permissionRequestCode == requestCode)
                {
                    for (int i = 0; i < grantResults.Length; i++)
                    {
                        if (grantResults[i] == Permission.Denied)
                        {
                            x = true; break;
                        }
                    }
                }

                if (x)
                {
                    new Thread(new ThreadStart(DoCheckNetwork)).Start();//检查验证
                }
                else
                {
                    new Thread(new ThreadStart(DoCheckNetwork)).Start();//检查验证
                }
            }
            catch
            {
                Toast.MakeText(Application.Context, "钢上好运行出错啦，请重试！！！", ToastLength.Short).Show();
                DoFinish();
            }
        }

        /// <summary>
        /// Reads the cuiIsConnected flag saved in preferences; this activity does not test the
        /// network itself. Only "isok" goes on to DoCheckUpdate, while "iserror", an empty value or
        /// any other text closes the app through DoFinish.
        /// </summary>
        private void DoCheckNetwork()
        {
            RunOnUiThread(() =>
            {
                ISharedPreferences cuiApp = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiResult = cuiApp.GetString("cuiIsConnected", "");
                if (cuiResult == "isok")
                {
                    DoCheckUpdate();
                }
                else if (cuiResult == "iserror")
                {
                    DoFinish();
                }
                else
                {
                    DoFinish();
                }
            });
        }

        /// <summary>
        /// Compares the build's my_version resource, as integers, with the saved minimum
        /// cuiUsedVersion and latest cuiNowVersion. Example: current 5, minimum 3 and latest 7 set
        /// cuiIsNewVersion to "1", show the toast if cuiVersionTips is "1", then check maintenance.
        /// Current 2 with minimum 3 sets the flag and opens UpdateActivity after 3 s. A blank or
        /// non-numeric saved value goes straight to the maintenance check.
        /// </summary>
        private void DoCheckUpdate()//检查更新
        {
            // As in DoSplashAdPic, the thread only posts to the UI thread, so the Toast and
            // Handler calls below run on the main thread.
            new Thread(new ThreadStart(delegate
            {
                RunOnUiThread(() =>
                {
                    try
                    {
                        var cuiVersion = Application.Context.Resources.GetString(Resource.String.my_version);//当前版本
                        ISharedPreferences cuiApp = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                        var cuiNowVersion = cuiApp.GetString("cuiNowVersion", "");
                        var cuiUsedVersion = cuiApp.GetString("cuiUsedVersion", "");//不用的老版本

                        if (!string.IsNullOrWhiteSpace(cuiNowVersion) && !string.IsNullOrWhiteSpace(cuiUsedVersion))
                        {
                            if (Convert.ToInt32(cuiVersion) >= Convert.ToInt32(cuiUsedVersion))//大于最低版本
                            {
                                if (Convert.ToInt32(cuiVersion) < Convert.ToInt32(cuiNowVersion))
                                {
                                    ISharedPreferencesEditor appEditor = cuiApp.Edit();
                                    appEditor.PutString("cuiIsNewVersion", "1");
                                    appEditor.Apply();

                                    var cuiVersionTips = cuiApp.GetString("cuiVersionTips", "");
                                    if (!string.IsNullOrWhiteSpace(cuiNowVersion) && cuiVersionTips == "1")
                                    {
                                        Toast.MakeText(Application.Context, "系统有更新\r\n体验新版可于“我的-检查更新”中升级", ToastLength.Short).Show();
                                    }
                                    DoCheckSystemMaintain();//检查维护
                                }
                                else
                                {
                                    DoCheckSystemMaintain();//检查维护
                                }
                            }
                            else
                            {
                                ISharedPreferencesEditor appEditor = cuiApp.Edit();
                                appEditor.PutString("cuiIsNewVersion", "1");
                                appEditor.Apply();
                                // This path skips DoGoSystem, so IsLoadOver stays "0" and taps are
                                // only recorded until UpdateActivity starts.
                                new Handler().PostDelayed(() =>
                                {
                                    Intent cuiupdate = new Intent(this, typeof(UpdateActivity));
                                    StartActivity(cuiupdate);
                                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                                    Finish();
                                }, 3000);
                            }
                        }
                        else
                        {
                            DoCheckSystemMaintain();//检查维护
                        }
                    }
                    catch
                    {
                        DoCheckSystemMaintain();//检查维护
                    }
                });//开启子线程
            })).Start();
        }

        /// <summary>
        /// A cuiServerMaintain of "0", a blank value, any value other than "1", or an exception all
        /// go on to DoGoSystem. "1" opens SystemMaintainActivity after 3 s and closes this screen
        /// without reaching DoGoSystem.
        /// </summary>
        private void DoCheckSystemMaintain()
        {
            try
            {
                ISharedPreferences cuiApp = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiServerMaintain = cuiApp.GetString("cuiServerMaintain", "");
                if (!string.IsNullOrWhiteSpace(cuiServerMaintain))
                {
                    if (cuiServerMaintain == "0")//开启状态
                    {
                        DoGoSystem();//开屏广告
                    }
                    else if (cuiServerMaintain == "1")//服务器维护
                    {
                        new Handler().PostDelayed(() =>
                        {
                            Intent cuiMaintain = new Intent(this, typeof(SystemMaintainActivity));
                            StartActivity(cuiMaintain);
                            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                            Finish();
                        }, 3000);
                    }
                    else
                    {
                        DoGoSystem();//开屏广告
                    }
                }
                else
                {
                    DoGoSystem();//开屏广告
                }
            }
            catch
            {
                DoGoSystem();//开屏广告
            }
        }

        /// <summary>
        /// Marks loading as over, then acts on the recorded tap. With no tap, it verifies the
        /// account after 3 s, unless the ad screen was opened in the meantime, in which case it
        /// just closes. A tap with an ad link opens the ad screen now. A tap without a link takes
        /// the same 3 s path as no tap.
        /// </summary>
        private void DoGoSystem()//跳转进入系统
        {
            // Set first, so a tap made during the 3 s wait is handled by IvSplashADShow_Click
            // instead of only being recorded.
            IsLoadOver = "1";
            if (IsClick == "0")
            {
                new Handler().PostDelayed(() =>
                {
                    // IsClickToShowAd is read when the post runs, not when it is scheduled, so a
                    // tap in the 3 s window that opened the ad prevents a second navigation to
                    // login or main.
                    if (IsClickToShowAd == "0")
                    {
                        DoCheckToSystem();//验证账号
                    }
                    else
                    {
                        Finish();
                    }
                }, 3000);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(cuiSplashAdUrl))
                {
                    if (IsClickToShowAd == "0")
                    {
                        Intent cuishowsplashad = new Intent(this, typeof(ShowSplashAdActivity));
                        var cuiurl = cuiSplashAdTitle + "," + cuiSplashAdUrl;
                        cuishowsplashad.PutExtra("cuiSplashAdMsg", cuiurl);//广告网址
                        IsClickToShowAd = "1";
                        StartActivity(cuishowsplashad);
                        OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                        Finish();
                    }
                    else
                    {
                        Finish();
                    }
                }
                else
                {
                    new Handler().PostDelayed(() =>
                    {
                        if (IsClickToShowAd == "0")
                        {
                            DoCheckToSystem();//验证账号
                        }
                        else
                        {
                            Finish();
                        }
                    }, 3000);
                }
            }
        }

        /// <summary>
        /// Sends the saved account to MainActivity or LoginActivity, and before MainActivity it
        /// writes cuiIsAccount and sets cuiAccountTypePrice to "0". The name must match the pattern
        /// below and CuiUser.CheckUserName must answer "cuiokuser". Any other answer, a missing
        /// login time, a gap over 30 days, a blank or "1" state, or a missing probation time leads
        /// to LoginActivity.
        /// </summary>
        private void DoCheckToSystem()
        {
            ISharedPreferences cuiuserinfo = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            var cuiUserName = cuiuserinfo.GetString("cuiUserName", "");
            var cuiShortTime = cuiuserinfo.GetString("cuiShortTime", "");
            var cuiUserNewLoginTime = cuiuserinfo.GetString("cuiUserNewLoginTime", "");
            var cuiUserProbationTime = cuiuserinfo.GetString("cuiUserProbationTime", "");
            var cuiUserVipTime = cuiuserinfo.GetString("cuiUserVipTime", "");
            var cuiUserVipType = cuiuserinfo.GetString("cuiUserVipType", "");
            var cuiUserState = cuiuserinfo.GetString("cuiUserState", "");
            var cuiUserType = cuiuserinfo.GetString("cuiUserType", "");
            // The trimmed name must be exactly 11 characters: "1", then one character from the
            // bracket set, then nine digits; 15000000000 matches, while 12000000000 or a
            // 10-character value does not.
            if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))//账号是否存在
            {
                var cuiUserNo = cuiUserName;//账户账号
                CuiUser bi = new CuiUser();
                var cuiCheckResult = bi.CheckUserName(cuiUserNo);
                if (cuiCheckResult == "cuiokuser")
                {
                    if (!string.IsNullOrWhiteSpace(cuiUserNewLoginTime))
                    {
                        DateTime dt1 = Convert.ToDateTime(Convert.ToDateTime(cuiUserNewLoginTime).ToString("yyyy-MM-dd"));//上次启动时间
                        // dt1 is cut to its date part but dt2 is parsed as saved, and ts.Days
                        // drops any leftover fraction; a last login 31 days earlier gives Days 31
                        // and forces a new login, while exactly 30 days still passes.
                        DateTime dt2 = Convert.ToDateTime(cuiShortTime);//本次启动时间
                        TimeSpan ts = dt2.Subtract(dt1);
                        if (ts.Days > 30)//保存的登陆时间超过30天
                        {
                            Toast.MakeText(Application.Context, "您的登录信息已过期，请重新登录...", ToastLength.Short).Show();
                            cuiSplashAdUrl = "";
                            Intent cuimainlogin = new Intent(this, typeof(LoginActivity));
                            StartActivity(cuimainlogin);
                            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                            Finish();
                        }
                        else
                        {
                            // A blank state is treated like "1": both go to the account-blocked
                            // toast and the login screen.
                            if (!string.IsNullOrWhiteSpace(cuiUserState) && cuiUserState != "1")//账户状态为启用
                            {
                                // cuiUserType "2" enters the main screen with cuiIsAccount "1" and
                                // skips all expiry dates.
                                if (!string.IsNullOrWhiteSpace(cuiUserType) && cuiUserType == "2")
                                {
                                    cuiSplashAdUrl = "";
                                    ISharedPreferencesEditor userEditors = cuiuserinfo.Edit();
                                    userEditors.PutString("cuiIsAccount", "1");
                                    userEditors.PutString("cuiAccountTypePrice", "0");
                                    userEditors.Apply();
                                    Intent mainIntent = new Intent(this, typeof(MainActivity));
                                    StartActivity(mainIntent);
                                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                                    Finish();
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(cuiUserProbationTime))
                                    {
                                        // Both dates must parse here, so a blank cuiUserVipTime
                                        // makes Convert.ToDateTime throw even when the probation
                                        // date is valid.
                                        DateTime dat1 = Convert.ToDateTime(cuiUserProbationTime);//什么时间到期试用
                                        DateTime dat2 = Convert.ToDateTime(cuiUserVipTime);//什么时间到期VIP
                                        DateTime dat3 = Convert.ToDateTime(cuiShortTime);//当前时间
                                        // Access continues while the current time is on or before
                                        // either end date; a probation that ended yesterday with a
                                        // VIP period ending next week still passes. When both
                                        // dates are past, cuiIsAccount becomes "0".
                                        if (System.DateTime.Compare(dat3, dat1) <= 0 || System.DateTime.Compare(dat3, dat2) <= 0)
                                        {
                                            cuiSplashAdUrl = "";
                                            ISharedPreferencesEditor userEditors = cuiuserinfo.Edit();
                                            // Equal end dates give "2"; otherwise VIP type "0"
                                            // gives "3" and any other type gives "4". The
                                            // comparison is on the saved text, so the same moment
                                            // written in two formats counts as unequal.
                                            if (cuiUserProbationTime == cuiUserVipTime)
                                            {
                                                userEditors.PutString("cuiIsAccount", "2");
                                            }
                                            else
                                            {
                                                if (cuiUserVipType == "0")
                                                {
                                                    userEditors.PutString("cuiIsAccount", "3");
                                                }
                                                else
                                                {
                                                    userEditors.PutString("cuiIsAccount", "4");
                                                }
                                            }
                                            userEditors.PutString("cuiAccountTypePrice", "0");
                                            userEditors.Apply();
                                            Intent mainIntent = new Intent(this, typeof(MainActivity));
                                            StartActivity(mainIntent);
                                            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                                            Finish();
                                        }
                                        else
                                        {
                                            cuiSplashAdUrl = "";
                                            ISharedPreferencesEditor userEditors = cuiuserinfo.Edit();
                                            userEditors.PutString("cuiIsAccount", "0");
                                            userEditors.PutString("cuiAccountTypePrice", "0");
                                            userEditors.Apply();
                                            Intent mainIntent = new Intent(this, typeof(MainActivity));
                                            StartActivity(mainIntent);
                                            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                                            Finish();
                                        }
                                    }
                                    else
                                    {
                                        cuiSplashAdUrl = "";
                                        Intent cuimainlogin = new Intent(this, typeof(LoginActivity));
                                        StartActivity(cuimainlogin);
                                        OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                                        Finish();
                                    }
                                }
                            }
                            else
                            {
                                Toast.MakeText(Application.Context, "您的账号已被封，请联系客服解决...", ToastLength.Short).Show();
                                cuiSplashAdUrl = "";
                                Intent cuimainlogin = new Intent(this, typeof(LoginActivity));
                                StartActivity(cuimainlogin);
                                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                                Finish();
                            }
                        }
                    }
                    else
                    {
                        // With no saved login time the 30-day check cannot run, so the user must
                        // log in again.
                        cuiSplashAdUrl = "";
                        Intent cuimainlogin = new Intent(this, typeof(LoginActivity));
                        StartActivity(cuimainlogin);
                        OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                        Finish();
                    }
                }
                else if (cuiCheckResult == "cuinouser")
                {
                    // CheckUserName answered "cuinouser": the user goes to login, the same as for
                    // any other answer below.
                    cuiSplashAdUrl = "";
                    Intent cuimainlogin = new Intent(this, typeof(LoginActivity));
                    StartActivity(cuimainlogin);
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                    Finish();
                }
                else
                {
                    cuiSplashAdUrl = "";
                    Intent cuimainlogin = new Intent(this, typeof(LoginActivity));
                    StartActivity(cuimainlogin);
                    OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                    Finish();
                }
            }
            else
            {
                // A blank or malformed saved name goes straight to login without calling
                // CheckUserName.
                cuiSplashAdUrl = "";
                Intent cuimainlogin = new Intent(this, typeof(LoginActivity));
                StartActivity(cuimainlogin);
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                Finish();
            }
        }

        /// <summary>
        /// Ends the whole process, not just this activity, 2 s after being called: Finish and the
        /// fade transition are requested first, then Environment.Exit(0) and KillProcess stop the
        /// process.
        /// </summary>
        private void DoFinish()
        {
            new Handler().PostDelayed(() =>
            {
                System.GC.Collect();
                Finish();//结束Activity&&Intent
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                System.Environment.Exit(0);
#pragma warning disable CS0618 // 类型或成员已过时
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
#pragma warning restore CS0618 // 类型或成员已过时
            }, 2000);
        }

        /// <summary>
        /// Back presses are consumed, so the user cannot leave the splash screen with Back; other
        /// keys keep the default handling.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }
    }
}
