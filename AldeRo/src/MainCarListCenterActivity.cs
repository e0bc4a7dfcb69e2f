/*
 * Hosts a local HTML form in a WebView where a user of type "2" completes vehicle details for a
 * search passed in by the calling activity, then validates the submitted fields and creates an
 * order through CuiCar. OnCreate splits the intent value into a type and five search fields, loads
 * the page and exposes this activity to page script as "cui", and a delayed call then asks for
 * storage and camera permissions. The page calls the exported methods to read the last saved call
 * name, submit the form, show toasts and report whether an enlarged image is open, a flag the Back
 * key and toolbar both consult. Images picked or captured for the page come back through
 * OnActivityResult, are compressed into a temp folder and handed to the WebView's pending
 * file-chooser callback held in StaticClass.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AldeRo.CuiClass;
using AldeRo.WeiCar;
using AldeRo.WeiUser;
using Java.Interop;
using Java.IO;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static System.Convert;
using Uri = Android.Net.Uri;
using Environment = Android.OS.Environment;

namespace AldeRo
{
    /// <summary>
    /// Listing orientation, keyboard and screen-size changes means the activity is not recreated on
    /// rotation, so the loaded WebView and the parsed search fields survive it.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class MainCarListCenterActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// RequestPermissions is always sent this whole array, even when only some entries are
        /// missing; permissionList only decides whether a request is made at all.
        /// </summary>
        private readonly String[] permissions = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera };
        /// <summary>
        /// Rebuilt by GetPermission with the permissions not yet granted; only its count is read.
        /// </summary>
        private readonly List<string> permissionList = new List<string>();
        /// <summary>
        /// OnRequestPermissionsResult acts on denials only when the incoming request code equals
        /// this value; results with any other code leave hasPermissionDismiss false and nothing
        /// happens.
        /// </summary>
        private static readonly int permissionRequestCode = 100;
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        private WebView wvMainCarListCenter;
        private String cuiMainCarListCenterMsg = "";
        /// <summary>
        /// Overwritten in OnCreate by the first field of the intent value, and must equal "2" for
        /// the page to load.
        /// </summary>
        private String cuiMainCarListCenterType = "2";
        /// <summary>
        /// These five search fields come from the intent; submission is refused while any of them
        /// is empty, and they are copied into the order array in this order.
        /// </summary>
        private string carlistcenterFromA = "";
        private string carlistcenterFromB = "";
        private string carlistcenterToA = "";
        private string carlistcenterToB = "";
        private string carlistcenterSearchWeight = "";
        /// <summary>
        /// Static, so the value is shared by every instance and outlives the activity; "1" means
        /// the page reported an enlarged image, and both back paths reset it to "0" after hiding
        /// it.
        /// </summary>
        public static string bigImg = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);//系统属性
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials is initialised here, and OnRequestPermissionsResult forwards
            // permission results to it.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_maincarlistcenter);
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // The toolbar's navigation icon is routed to OnClick, which behaves like the Back key.
            toolbar.SetNavigationOnClickListener(this);

            // The extra must hold at least six comma-separated fields: type, fromA, fromB, toA,
            // toB, weight; for example "2,a,b,c,d,5" yields type "2" and weight "5". With fewer
            // fields the indexing throws, and a missing extra leaves getData null.
            string getData = Intent.GetStringExtra("cuiMainCarListCenterValue");
            cuiMainCarListCenterType = getData.Split(',')[0];
            carlistcenterFromA = getData.Split(',')[1];
            carlistcenterFromB = getData.Split(',')[2];
            carlistcenterToA = getData.Split(',')[3];
            carlistcenterToB = getData.Split(',')[4];
            carlistcenterSearchWeight = getData.Split(',')[5];

            String str1 = "";
            wvMainCarListCenter = FindViewById<WebView>(Resource.Id.wvMainCarListCenter);
            string cuiUserType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            string url = "";
            // The page URL and title are set only when both the stored user type and the intent
            // type are "2"; otherwise a toast is shown and DoFinish runs, and the remaining setup
            // below proceeds with an empty URL and title.
            if (cuiUserType == "2" && cuiMainCarListCenterType == "2") { str1 = "完善车辆信息"; url = "file:///android_asset/maincarlistcenter.html"; }
            else
            {
                Toast.MakeText(ApplicationContext, "您的身份不可使用此功能...", ToastLength.Short).Show();
                DoFinish();
            }
            cuiWebView.SetWebView(this, wvMainCarListCenter, url);
            // Page script reaches this activity as the object "cui"; only methods carrying
            // JavascriptInterface and Export are callable from it.
            wvMainCarListCenter.AddJavascriptInterface(this, "cui");
            FindViewById<TextView>(Resource.Id.tvgdCenterName).Text = str1;

            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {
            // The Handler is created on the UI thread, so GetPermission runs there 100 ms after
            // OnCreate returns rather than during creation.
            Handler handler = new Handler();
            Action action = new Action(() =>
            {
                GetPermission();
            });
            handler.PostDelayed(action, 100);
        }

        /// <summary>
        /// On API 23 and above it collects the permissions not yet granted and, if there are any,
        /// requests all three with permissionRequestCode; below API 23 nothing is requested. Any
        /// exception shows a toast and closes the screen.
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
                        if (ContextCompat.CheckSelfPermission(this, permissions[i]) != Android.Content.PM.Permission.Granted)
                        {
                            permissionList.Add(permissions[i]);
                        }
                    }
                    if (permissionList.Count > 0)
                    {
                        ActivityCompat.RequestPermissions(this, permissions, permissionRequestCode);
                    }
                }
            }
            catch
            {
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                // Results are first forwarded to Xamarin.Essentials and the base class before this
                // activity inspects them.
                Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                bool hasPermissionDismiss = false;//有权限没有通过  
                // A single denied entry is enough to set the flag; the loop stops at the first
                // one.
                if (permissionRequestCode == requestCode)
                {
                    for (int i = 0; i < grantResults.Length; ++i)
                    {
                        if (grantResults[i] == Android.Content.PM.Permission.Denied)
                        {
                            hasPermissionDismiss = true;
                            break;
                        }
                    }
                }
                //如果有权限没有被允许  
                if (hasPermissionDismiss)
                {
                    //若未授权 显示先关设置界面  
                    bool isShowReadExternalStorageInfo = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted;
                    // Each flag is false only when the permission is still not granted and
                    // ShouldShowRequestPermissionRationale returns false, which after a denial
                    // means the system dialog will not be shown again and the user has to grant it
                    // in settings.
                    bool isShowWriteExternalStorageInfo = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
                    bool isShowCameraInfo = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
                    // Both storage flags must be false to take this branch; for example, read
                    // false, write true and camera true falls through to the retry branch below.
                    if (!isShowReadExternalStorageInfo && !isShowWriteExternalStorageInfo)
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”权限\r\n以便进行接单图片处理操作", ToastLength.Long).Show();
                        Intent intent = new Intent();
                        intent.AddFlags(ActivityFlags.NewTask);
                        //9以后
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            // Opens the system app-details settings screen for this package, built
                            // from a "package" URI of PackageName.
                            intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Uri.FromParts("package", PackageName, null));
                        }
                        else if (Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                        {
                            //9以前
                            intent.SetAction(Intent.ActionView);
                            intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            intent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }
                        // The activity finishes right after launching settings, so returning from
                        // settings does not resume this screen.
                        StartActivity(intent);
                        DoFinish();
                    }
                    else if (!isShowCameraInfo)
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "请手动授权“相机”权限\r\n以便进行接单图片选择操作", ToastLength.Short).Show();
                        Intent intent = new Intent();
                        intent.AddFlags(ActivityFlags.NewTask);
                        //9以后
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Uri.FromParts("package", PackageName, null));
                        }
                        else if (Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                        {
                            //9以前
                            intent.SetAction(Intent.ActionView);
                            intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            intent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }
                        StartActivity(intent);
                        DoFinish();
                    }
                    else
                    {
                        // Here every denied permission can still be asked for through the dialog,
                        // so the request is retried.
                        Android.Widget.Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”和“相机”权限\r\n以便操作接单图片", ToastLength.Long).Show();
                        Handler handler = new Handler();
                        Action action = new Action(() =>
                        {
                            GetPermission();
                        });
                        // GetPermission runs again after 2000 ms and requests again if anything is
                        // still missing, so this repeats for as long as the user keeps denying
                        // while the dialog remains available.
                        handler.PostDelayed(action, 2000);
                    }
                }
                return;
            }
            catch
            {
                // Any exception while handling the result shows a toast and closes the screen.
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }

        /// <summary>
        /// JavaScript bridge calls arrive off the UI thread, which is why this and the other
        /// exported methods wrap their work in RunOnUiThread before touching views or the WebView.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMainCarListCenterLoadHtml()
        {
            RunOnUiThread(() =>
            {
                string CuiCarListCenterCallName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiCarListCenterCallName", "");
                // Backslashes are escaped before single quotes so the saved name stays inside the
                // quoted JavaScript string; a'b becomes a\'b, and doing quotes first would double
                // the backslash just added. An empty or blank saved name shows the "no record"
                // text instead.
                if (!string.IsNullOrWhiteSpace(CuiCarListCenterCallName)) wvMainCarListCenter.EvaluateJavascript("showMainCarListCenterMsg('" + CuiCarListCenterCallName.Replace("\\", "\\\\").Replace("'", "\\'") + "')", null);
                else wvMainCarListCenter.EvaluateJavascript("showMainCarListCenterMsg('暂无记录')", null);
            });
        }

        /// <summary>
        /// returnMsg must hold at least nine '&amp;'-separated fields; each has all spaces, CR, LF
        /// and tabs removed, including ones inside the text. Fewer fields make the indexing throw
        /// inside the UI-thread action.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiDoMainCarListCentera(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                ISharedPreferences preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiUserNamePhone = preferences.GetString("cuiUserName", "");
                string returnMsgOne = returnMsg.Split('&')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string returnMsgTwo = returnMsg.Split('&')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string returnMsgThree = returnMsg.Split('&')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string returnMsgFour = returnMsg.Split('&')[3].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string returnMsgFive = returnMsg.Split('&')[4].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string returnMsgSix = returnMsg.Split('&')[5].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string returnMsgSeven = returnMsg.Split('&')[6].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string returnMsgEight = returnMsg.Split('&')[7].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string returnMsgNine = returnMsg.Split('&')[8].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The stored user name must be exactly 11 characters: a 1, then one character from
                // the bracketed set, then nine digits; otherwise the stored user info is cleared
                // and the login screen opens.
                if (!string.IsNullOrWhiteSpace(cuiUserNamePhone) && Regex.IsMatch(cuiUserNamePhone.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$")) //检验手机号
                {
                    // If any search field from the intent is empty, a toast asks the user to
                    // search again and the screen stays open.
                    if (carlistcenterFromA != "" && carlistcenterFromB != "" && carlistcenterToA != "" && carlistcenterToB != "" && carlistcenterSearchWeight != "")
                    {
                        // Field 1 needs 1 to 20 characters, field 2 5 to 10, field 3 2 to 20,
                        // field 4 exactly 11; fields 5 and 6 must parse as integers 0 to 4, field
                        // 7 as a number from 1 to 100 (7.5 passes, 0.5 fails), field 8 as an
                        // integer 1 to 9999, and field 9 is not checked.
                        if (returnMsgOne.Length >= 1 && returnMsgOne.Length <= 20 && returnMsgTwo.Length >= 5 && returnMsgTwo.Length <= 10 && returnMsgThree.Length >= 2 && returnMsgThree.Length <= 20 && returnMsgFour.Length == 11 && int.TryParse(returnMsgFive, out int cuiFive) && cuiFive >= 0 && cuiFive <= 4 && int.TryParse(returnMsgSix, out int cuiSix) && cuiSix >= 0 && cuiSix <= 4 && double.TryParse(returnMsgSeven, out double cuiSeven) && cuiSeven >= 1 && cuiSeven <= 100 && int.TryParse(returnMsgEight, out int cuiEight) && cuiEight >= 1 && cuiEight <= 9999)
                        {
                            // The call name is saved before the user check and the insert, so it
                            // persists even if those fail, and cuiMainCarListCenterLoadHtml shows
                            // it on the next load.
                            ISharedPreferencesEditor editor = preferences.Edit();
                            editor.PutString("cuiCarListCenterCallName", returnMsgOne);
                            editor.Apply();
                            CuiUser cuiUser = new CuiUser();
                            // CheckUserName returns a status string; only "cuiokuser" lets the
                            // order proceed, and every other value sends the user to login with
                            // stored info cleared.
                            string canCuiNext = cuiUser.CheckUserName(cuiUserNamePhone);
                            if (canCuiNext == "cuiokuser") //允许操作
                            {
                                Random ran = new Random();
                                // Next(9999999) returns 0 to 9999998, which {2:0000000} pads to
                                // seven digits (42 becomes 0000042), so the id is the 11-character
                                // user name, a 14-digit local timestamp and seven digits: 32
                                // characters.
                                int RandKey = ran.Next(9999999);
                                string cuiCarOrderId = string.Format("{0}{1}{2:0000000}", cuiUserNamePhone, DateTime.Now.ToString("yyyyMMddHHmmss"), RandKey);
                                // Order of entries: id, user name, the five search fields, then
                                // the nine form fields as their cleaned strings rather than the
                                // parsed numbers.
                                string[] cuiCarInfo = { cuiCarOrderId, cuiUserNamePhone, carlistcenterFromA, carlistcenterFromB, carlistcenterToA, carlistcenterToB, carlistcenterSearchWeight, returnMsgOne, returnMsgTwo, returnMsgThree, returnMsgFour, returnMsgFive, returnMsgSix, returnMsgSeven, returnMsgEight, returnMsgNine };
                                CuiCar cuiCar = new CuiCar();
                                var cuiInfo = cuiCar.InsertOrderCar(cuiCarInfo);
                                // Each outcome, success or any of the failure strings, shows its
                                // own toast and closes the screen; only "cuiok" also clears the
                                // temp image folder and sets a result for the caller.
                                if (cuiInfo == "cuiok")
                                {
                                    Toast.MakeText(ApplicationContext, "发布成功，祝生意兴隆...", ToastLength.Short).Show();
                                    FileUtils.DelFileInDirectory(Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra" + File.Separator + "Temp");
                                    // Called from the UI thread, RunOnUiThread runs the SetResult
                                    // immediately, so the result is in place before DoFinish
                                    // finishes the activity.
                                    cuiReturnWithDoThing("maincarordercenter");
                                    DoFinish();
                                }
                                else if (cuiInfo == "cuinothing") { Toast.MakeText(ApplicationContext, "此物流暂无找车需求，请重新搜索后下单...", ToastLength.Short).Show(); DoFinish(); }
                                else if (cuiInfo == "cuinoother") { Toast.MakeText(ApplicationContext, "订单已生成，但无分配物流信息，请手动取消订单...", ToastLength.Short).Show(); DoFinish(); }
                                else if (cuiInfo == "cuino") { Android.Widget.Toast.MakeText(ApplicationContext, "发布失败，请重试...", ToastLength.Short).Show(); DoFinish(); }
                                else { Android.Widget.Toast.MakeText(ApplicationContext, "发布出错，请重试...", ToastLength.Short).Show(); DoFinish(); }
                            }
                            else if (canCuiNext == "cuinouser") { ToLoginActivity(); } //身份异常清除缓存
                            else { ToLoginActivity(); } //出错清除缓存
                        }
                        else { Android.Widget.Toast.MakeText(ApplicationContext, "请补充提交的车辆信息", ToastLength.Short).Show(); }
                    }
                    else { Android.Widget.Toast.MakeText(ApplicationContext, "发单出错，请返回重新搜索后发单", ToastLength.Short).Show(); }
                }
                else { ToLoginActivity(); } //身份异常清除缓存
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // All spaces and line breaks are removed, including those between words, before
                // the text is shown.
                var returnMsgOne = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, returnMsgOne, ToastLength.Short).Show();
            });
        }

        private void ToLoginActivity() //清空用户信息重登录
        {
            // Stored user info is cleared first, then the login screen opens with a fade and this
            // screen closes.
            systemSet.ClearUserInfo(this);
            Intent intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        [Export]
        [JavascriptInterface]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                Intent data = new Intent();
                // The caller receives returnMsg under "cuiMainCarOrderValue" with Result.Ok once
                // this activity finishes; a later call replaces the earlier result.
                data.PutExtra("cuiMainCarOrderValue", returnMsg);
                //设置返回数据   
                SetResult(Result.Ok, data);
            });
        }

        ///选择相册返回的图片在onActivityResult方法中回掉获取
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // On success only the file-chooser request code is handled, and only if one of the two
            // pending callbacks in StaticClass is set; API 21 and above uses the array callback,
            // older versions the single-Uri one.
            if (resultCode == Result.Ok)
            {
                if (requestCode == StaticClass.systemChooseFileResultCode)
                {
                    if (StaticClass.systemChooseFile == null && StaticClass.systemChooseFileNew == null) return;
                    Uri result = data == null ? null : data.Data;
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        if (StaticClass.systemChooseFileNew != null) { OnActivityResultAboveL(data); }
                    }
                    else
                    {
                        // Each callback is cleared after it receives a value so a later result
                        // cannot be delivered to it again.
                        if (StaticClass.systemChooseFile != null) { StaticClass.systemChooseFile.OnReceiveValue(result); StaticClass.systemChooseFile = null; }
                    }
                }
                // The camera folder is emptied after every OK result, whatever the request code.
                DelCameraCacheFile();
            }
            else
            {
                // Any non-OK result delivers null to the pending callback, which reports a
                // cancelled pick to the page, and then clears it.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    if (StaticClass.systemChooseFileNew != null) { StaticClass.systemChooseFileNew.OnReceiveValue(null); StaticClass.systemChooseFileNew = null; }
                }
                else
                {
                    if (StaticClass.systemChooseFile != null) { StaticClass.systemChooseFile.OnReceiveValue(null); StaticClass.systemChooseFile = null; }
                }
                DelCameraCacheFile();
            }
        }

        /// <summary>
        /// Builds the Uri array for the chooser from one of three sources: a returned DataString, a
        /// multi-select ClipData, or, with no returned data, the camera photo recorded in
        /// StaticClass. Each readable image file is compressed by FileUtils.GetCompressBitmap and
        /// saved under the Temp folder with a millisecond-timestamp name; if compression yields
        /// null the original Uri is used.
        /// </summary>
        private void OnActivityResultAboveL(Intent data)
        {
            Android.Net.Uri[] results = null;
            try
            {
                //特殊手机本身自带相册或者其他软件打开相机后返回的
                if (data != null)
                {
                    string dataString = data.DataString;
                    if (dataString != null)
                    {
                        Android.Net.Uri tempUri = Android.Net.Uri.Parse(dataString);
                        string tempPath;
                        string folderPath;
                        string folderTempPath;
                        string goalPath;
                        string fileTempName;
                        // URIs from the app's file provider are mapped to a file path by swapping
                        // the provider prefix for /storage/emulated/0, e.g. prefix +
                        // "/Pictures/a.jpg" becomes "/storage/emulated/0/Pictures/a.jpg"; other
                        // URIs are resolved by UriUtils.
                        if (dataString.Contains("content://com.garvatra.aldero.fileProvider/external_files"))
                        {
                            tempPath = dataString.Replace("content://com.garvatra.aldero.fileProvider/external_files", "/storage/emulated/0");
                            folderPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra";
                            folderTempPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra" + File.Separator + "Temp";
                            fileTempName = "GarvaTraOtherCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            goalPath = folderTempPath + File.Separator + fileTempName;
                        }
                        else
                        {
                            tempPath = UriUtils.GetUriToRealPath(this, tempUri);
                            folderPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra";
                            folderTempPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra" + File.Separator + "Temp";
                            fileTempName = "GarvaTraCar_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            goalPath = folderTempPath + File.Separator + fileTempName;
                        }
                        FileUtils.SetMkdir(folderPath);
                        FileUtils.SetMkdir(folderTempPath);
                        // If the path is empty or the file is missing, results stays null for this
                        // source.
                        if (!TextUtils.IsEmpty(tempPath)) //特殊手机会返回绝对地址
                        {
                            Java.IO.File fileImage = new Java.IO.File(tempPath);
                            if (fileImage.Exists() && fileImage.IsFile)
                            {
                                Android.Graphics.Bitmap cameraBitmap = FileUtils.GetCompressBitmap(tempPath);
                                if (cameraBitmap != null)
                                {
                                    Java.IO.File cameraFileTure = FileUtils.SaveBitmapToFile(cameraBitmap, goalPath);
                                    results = new[] { Android.Net.Uri.FromFile(cameraFileTure) };
                                }
                                else { results = new[] { tempUri }; }
                            }
                        }
                    }

                    // ClipData is checked after DataString, so a valid selection of 1 to 4 items
                    // replaces whatever the single-item branch produced.
                    ClipData clipData = data.ClipData;
                    if (clipData != null)
                    {
                        int itemCount = clipData.ItemCount;
                        // With zero or more than four items only a toast is shown and results
                        // keeps its earlier value.
                        if (itemCount < 1) { Android.Widget.Toast.MakeText(ApplicationContext, "请上传描述信息的图片", ToastLength.Short).Show(); }
                        else if (itemCount > 4) { Android.Widget.Toast.MakeText(ApplicationContext, "最多选择4张图片", ToastLength.Short).Show(); }
                        else
                        {
                            // The array is sized to the item count; an item whose path is empty or
                            // whose file is missing stays null in it.
                            results = new Android.Net.Uri[itemCount];
                            for (int i = 0; i < itemCount; i++)
                            {
                                Android.Net.Uri uri = clipData.GetItemAt(i).Uri;
                                string pathImage = UriUtils.GetUriToRealPath(this, uri);
                                string folderPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra";
                                string folderTempPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra" + File.Separator + "Temp";
                                string fileTempName = "GarvaTraCar_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                                string goalPath = folderTempPath + File.Separator + fileTempName;
                                FileUtils.SetMkdir(folderPath);
                                FileUtils.SetMkdir(folderTempPath);
                                if (!TextUtils.IsEmpty(pathImage)) //多选经常返回绝对路径
                                {
                                    Java.IO.File fileImage = new Java.IO.File(pathImage);
                                    if (fileImage.Exists() && fileImage.IsFile)
                                    {
                                        Android.Graphics.Bitmap cameraBitmap = FileUtils.GetCompressBitmap(pathImage);
                                        if (cameraBitmap != null)
                                        {
                                            Java.IO.File cameraFileTure = FileUtils.SaveBitmapToFile(cameraBitmap, goalPath);
                                            results[i] = Android.Net.Uri.FromFile(cameraFileTure);
                                        }
                                        else { results[i] = uri; }
                                    }
                                }
                            }
                        }
                    }
                }
                else //大部分手机直接通过照相图片为Intent设置Uri参数回调了我们的“imageUri”
                {
                    // The Uri recorded for the camera takes priority; the stored path string is
                    // used only when no Uri was recorded.
                    if (StaticClass.cameraPhotoUri != null)
                    {
                        Android.Net.Uri tempUri = StaticClass.cameraPhotoUri;
                        string tempPath;
                        if (tempUri.ToString().Contains("content://com.garvatra.aldero.fileProvider/external_files"))
                        {
                            tempPath = tempUri.ToString().Replace("content://com.garvatra.aldero.fileProvider/external_files", "/storage/emulated/0");
                        }
                        else
                        {
                            // The path is rebuilt from the part starting at the app's folder name,
                            // e.g. ".../GarvaTra/Camera/x.jpeg" becomes
                            // "/storage/emulated/0/GarvaTra/Camera/x.jpeg".
                            int GarvaTraIndex = tempUri.ToString().IndexOf("GarvaTra");
                            // If the folder name is not in the Uri, IndexOf returns -1, Remove
                            // throws, and the catch below delivers results as it stands.
                            string GetLocalPath = tempUri.ToString().Remove(0, GarvaTraIndex); //包含“GarvaTra/Camera/GarvaTra_1643019262825.jpeg”
                            tempPath = "/storage/emulated/0/" + GetLocalPath;
                        }
                        string folderPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra";
                        string folderTempPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra" + File.Separator + "Temp";
                        string fileTempName = "GarvaTraCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        string goalPath = folderTempPath + File.Separator + fileTempName;
                        FileUtils.SetMkdir(folderPath);
                        FileUtils.SetMkdir(folderTempPath);
                        if (!TextUtils.IsEmpty(tempPath)) //大部分手机会返回content Uri
                        {
                            Java.IO.File fileImage = new Java.IO.File(tempPath);
                            if (fileImage.Exists() && fileImage.IsFile)
                            {
                                Android.Graphics.Bitmap cameraBitmap = FileUtils.GetCompressBitmap(tempPath);
                                if (cameraBitmap != null)
                                {
                                    Java.IO.File cameraFileTure = FileUtils.SaveBitmapToFile(cameraBitmap, goalPath);
                                    results = new[] { Android.Net.Uri.FromFile(cameraFileTure) };
                                }
                                else { results = new[] { tempUri }; }
                            }
                        }
                    }
                    else if (StaticClass.cameraPhotoPath != null)
                    {
                        // The stored path string is parsed as a Uri and resolved to a file path by
                        // UriUtils.
                        Android.Net.Uri tempUri = Android.Net.Uri.Parse(StaticClass.cameraPhotoPath);
                        string tempPath = UriUtils.GetUriToRealPath(this, tempUri);
                        string folderPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra";
                        string folderTempPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra" + File.Separator + "Temp";
                        string fileTempName = "GarvaTraCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        string goalPath = folderTempPath + File.Separator + fileTempName;
                        FileUtils.SetMkdir(folderPath);
                        FileUtils.SetMkdir(folderTempPath);
                        if (!TextUtils.IsEmpty(tempPath)) //三星手机会返回content Uri
                        {
                            Java.IO.File fileImage = new Java.IO.File(tempPath);
                            if (fileImage.Exists() && fileImage.IsFile)
                            {
                                Android.Graphics.Bitmap cameraBitmap = FileUtils.GetCompressBitmap(tempPath);
                                if (cameraBitmap != null)
                                {
                                    Java.IO.File cameraFileTure = FileUtils.SaveBitmapToFile(cameraBitmap, goalPath);
                                    results = new[] { Android.Net.Uri.FromFile(cameraFileTure) };
                                }
                                else { results = new[] { tempUri }; }
                            }
                        }
                    }
                }
                // The callback receives the array, possibly null, and is cleared so it is answered
                // only once.
                StaticClass.systemChooseFileNew.OnReceiveValue(results);
                StaticClass.systemChooseFileNew = null;
            }
            catch
            {
                // An exception anywhere above still answers the pending callback with what was
                // collected so far, then clears it.
                StaticClass.systemChooseFileNew.OnReceiveValue(results);
                StaticClass.systemChooseFileNew = null;
            }
        }

        //删除相机抓拍的照片
        public void DelCameraCacheFile()
        {
            try
            {
                // Failures while deleting camera files are ignored so result handling is not
                // interrupted.
                FileUtils.DelCameraFileInDirectory(Environment.ExternalStorageDirectory.Path + File.Separator + "GarvaTra" + File.Separator + "Camera");
            }
            catch { }
        }

        //点击返回上一页面而不是退出浏览器
        public void OnClick(View v)
        {
            // With an enlarged image open, the page is told to hide it and the flag is reset
            // instead of closing the screen.
            if (bigImg == "1") { wvMainCarListCenter.EvaluateJavascript("showHiddenBigImg()", null); bigImg = "0"; }
            else { DoFinish(); }
        }

        /// <summary>
        /// The page sends "1" when an enlarged image is shown; the value is stored with whitespace
        /// removed, and any other value counts as no image open.
        /// </summary>
        [JavascriptInterface, Export]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }

        //点击返回上一页面而不是退出浏览器
        public override bool OnKeyDown([GeneratedEnum] Android.Views.Keycode keyCode, KeyEvent e)
        {
            // Only a Back key-down is intercepted; other keys go straight to the base class.
            if (keyCode == Android.Views.Keycode.Back && e.Action == Android.Views.KeyEventActions.Down)
            {
                // Returning true consumes the key so the screen stays open; in the other branch
                // DoFinish runs and base.OnKeyDown is still called.
                if (bigImg == "1") { wvMainCarListCenter.EvaluateJavascript("showHiddenBigImg()", null); bigImg = "0"; return true; }
                else { DoFinish(); }
            }
            return base.OnKeyDown(keyCode, e);
        }

        private void DoFinish()
        {
            // OverridePendingTransition is called right after Finish so the fade applies to this
            // close, and the WebView is destroyed last.
            Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvMainCarListCenter);
        }
    }
}
