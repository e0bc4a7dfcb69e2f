/*
 * Drives a screen that shows a local HTML form in a WebView, lets the page read the user's saved
 * bank details, and submits a supply order built from the form's fields. OnCreate loads the page
 * and registers this activity as the "cui" JavaScript object, so the page calls the exported
 * methods and the activity answers through EvaluateJavascript. Storage and camera permissions are
 * checked shortly after start; if they stay refused, the app settings screen opens and the
 * activity closes. Pictures chosen or taken for the page come back through OnActivityResult. Each
 * picture is compressed into a temp folder and its Uri is handed to the WebView's pending
 * file-chooser callback in StaticClass. The static bigImg flag, set by the page, decides whether
 * Back or the toolbar arrow closes an enlarged image or the whole screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AldeRo.CuiClass;
using AldeRo.WeiMoney;
using AldeRo.WeiUser;
using Java.Interop;
using Java.IO;
using Java.Lang;
using Java.Util.Regex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using static Android.Views.View;
using Environment = Android.OS.Environment;
using Orientation = Xamarin.Essentials.Orientation;
using Process = System.Diagnostics.Process;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Uri = Android.Net.Uri;

namespace AldeRo
{
    /// <summary>
    /// Listing orientation, keyboard and screen-size changes here keeps the activity alive on
    /// rotation, so the WebView and its form input are not rebuilt.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MoneyPublishActivity : AppCompatActivity, IOnClickListener
    {
        /// <summary>
        /// Every permission the screen asks for; GetPermission checks each one, and
        /// OnRequestPermissionsResult reads the answers by these names.
        /// </summary>
        readonly string[] permissions = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera };
        /// <summary>
        /// Rebuilt on each GetPermission call and holds only the entries not yet granted; it
        /// decides whether a request is made at all.
        /// </summary>
        readonly List<string> permissionList = new List<string>();
        /// <summary>
        /// Ties the permission request to its answer in OnRequestPermissionsResult; answers
        /// carrying any other code are not inspected.
        /// </summary>
        private static readonly int permissionRequestCode = 100;
        /// <summary>
        /// Read from a string resource in OnCreate and sent along with the user name when bank
        /// details are fetched.
        /// </summary>
        string cwCode = "";
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        private WebView wvMoneyPublish;
        /// <summary>
        /// Static, so it is shared by every instance of this activity. "1" means the page reports
        /// an enlarged image is open; any other value lets Back and the toolbar arrow close the
        /// screen.
        /// </summary>
        public static string bigImg = "0";
        /// <summary>
        /// Comes from the "cuiMoneyPublish" intent extra and is stored as the order's recipient in
        /// cuiDoMoneyPublish.
        /// </summary>
        string cuiToUserName = "";
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Runs before base.OnCreate, ahead of any layout or WebView setup.
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            // Create your application here
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_moneypublish);
            Toolbar toolBarMoneyPublish = FindViewById<Toolbar>(Resource.Id.toolBarMoneyPublish);
            toolBarMoneyPublish.Title = "";
            toolBarMoneyPublish.Subtitle = "";
            SetSupportActionBar(toolBarMoneyPublish);
            // The toolbar's navigation arrow is routed to OnClick, which shares its
            // close-or-hide-image logic with the Back key.
            toolBarMoneyPublish.SetNavigationOnClickListener(this);

            // May be null when the extra is absent; the value is stored unchanged and later placed
            // into the order array.
            string cui = this.Intent.GetStringExtra("cuiMoneyPublish");
            this.cuiToUserName = cui;

            string thisPageName = "";

            wvMoneyPublish = FindViewById<WebView>(Resource.Id.wvMoneyPublish);

            string cuiUserType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            thisPageName = "供货订单";
            string url = "file:///android_asset/moneypublish.html";

            // The page must be loaded into this WebView before the page can call the "cui" methods
            // below.
            cuiWebView.SetWebView(this, wvMoneyPublish, url);

            // Exposes the [JavascriptInterface]/[Export] methods of this activity to the page as
            // window.cui. The page calls them on a WebView thread, which is why each one posts its
            // work to RunOnUiThread.
            wvMoneyPublish.AddJavascriptInterface(this, "cui");
            FindViewById<TextView>(Resource.Id.tvMoneyPublishName).Text = thisPageName;

            cwCode = Resources.GetString(Resource.String.cw_code);

            // Called last, so the permission prompt appears only after the layout and the page are
            // set up.
            CuiActivityLoad();
        }

        /// <summary>
        /// Delays the permission check by 100 ms on the main thread's looper, which gives the first
        /// frame time to draw.
        /// </summary>
        private void CuiActivityLoad()
        {
            // Created on the UI thread in OnCreate, so the handler posts to the main looper.
            Handler pause = new Handler();
            pause.PostDelayed(() =>
            {
                GetPermission();
            }, 100);
        }

        /// <summary>
        /// 首先建立权限申请列表
        /// </summary>
        void GetPermission()
        {
            try
            {
                // Runtime permissions only exist from Android 6.0 on; below that, grants come from
                // install time and nothing is asked.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    permissionList.Clear();
                    for (var i = 0; i < permissions.Length; i++)
                        if (ContextCompat.CheckSelfPermission(this, permissions[i]) != Android.Content.PM.Permission.Granted)
                            permissionList.Add(permissions[i]);

                    // When at least one permission is missing, the whole permissions array is
                    // requested, not just the missing ones; already granted entries come back as
                    // Granted.
                    if (permissionList.Count > 0)
                        ActivityCompat.RequestPermissions(this, permissions, permissionRequestCode);
                }
            }
            catch
            {
                // Any exception during the check is treated as a refusal, and the screen closes.
                Toast.MakeText(Application.ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }

        /// <summary>
        /// Forwards the result to Xamarin.Essentials and the base class. For this screen's own
        /// request code, it then decides to retry, send the user to settings, or do nothing.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                // Despite its name, this flag becomes true when any result is Denied, and only
                // then are the branches below taken. If every permission is granted, nothing else
                // happens.
                var isPermissionOk = false;
                if (permissionRequestCode == requestCode)
                {
                    for (var i = 0; i < grantResults.Length; i++)
                    {
                        if (grantResults[i] == Android.Content.PM.Permission.Denied)
                        {
                            isPermissionOk = true;
                            break;
                        }
                    }
                }

                if (isPermissionOk)
                {
                    // Each flag is true when the permission is granted or a rationale may still be
                    // shown. After a denial, false means Android will no longer show the dialog,
                    // so only the settings screen can grant it.
                    var ReadData = ActivityCompat.ShouldShowRequestPermissionRationale(this, "android.permission.READ_EXTERNAL_STORAGE") || ContextCompat.CheckSelfPermission(this, "android.permission.READ_EXTERNAL_STORAGE") == Android.Content.PM.Permission.Granted;
                    var WriteData = ActivityCompat.ShouldShowRequestPermissionRationale(this, "android.permission.WRITE_EXTERNAL_STORAGE") || ContextCompat.CheckSelfPermission(this, "android.permission.WRITE_EXTERNAL_STORAGE") == Android.Content.PM.Permission.Granted;
                    var QueryCamera = ActivityCompat.ShouldShowRequestPermissionRationale(this, "android.permission.CAMERA") || ContextCompat.CheckSelfPermission(this, "android.permission.CAMERA") == Android.Content.PM.Permission.Granted;
                    // Storage refused for good: open this app's details page in system settings
                    // and close, because pictures cannot be handled without storage.
                    if (!ReadData && !WriteData)
                    {
                        Toast.MakeText(Application.ApplicationContext, "请手动授权“读写手机存储”权限\r\n以便进行物流图片处理操作", ToastLength.Long).Show();

                        Intent localIntent = new Intent();
                        localIntent.AddFlags(ActivityFlags.NewTask);

                        // The details-settings action with a "package:" Uri opens this app's own
                        // settings page. The older branch targets the legacy settings class by
                        // name.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            localIntent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            localIntent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
                        }
                        else if (Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                        {
                            localIntent.SetAction(Intent.ActionView);
                            localIntent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            localIntent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }

                        // DoFinish comes after StartActivity, so the settings screen is launched
                        // before this activity and its WebView go away.
                        StartActivity(localIntent);

                        DoFinish();
                    }
                    else if (!QueryCamera)
                    {
                        Toast.MakeText(Application.ApplicationContext, "请手动授权“相机”权限\r\n以便进行物流图片选择操作", ToastLength.Long).Show();

                        Intent localIntent = new Intent();
                        localIntent.AddFlags(ActivityFlags.NewTask);

                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            localIntent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            localIntent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
                        }
                        else if (Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                        {
                            localIntent.SetAction(Intent.ActionView);
                            localIntent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            localIntent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }

                        StartActivity(localIntent);

                        DoFinish();
                    }
                    else
                    {
                        // Every refused permission can still be asked for, so the request is
                        // repeated after 2 seconds. This repeats for as long as the user keeps
                        // denying without choosing "don't ask again".
                        Toast.MakeText(Application.ApplicationContext, "请手动授权“读写手机存储”和“相机”权限\r\n以便操作物流图片", ToastLength.Long).Show();
                        Handler pause = new Handler();
                        pause.PostDelayed(() =>
                        {
                            GetPermission();
                        }, 2000);
                    }
                }
            }
            catch
            {
                Toast.MakeText(Application.ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }

        [JavascriptInterface]
        [Export]
        public void cuiMoneyPublishLoadHtml()
        {
            this.RunOnUiThread(() =>
            {
                string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                string[] cuiMyOddNumberInfo = { cwCode, cuiUserName };
                CuiUser cuiMyUserBank = new CuiUser();
                // The service marks failure with sentinel strings; only a non-blank reply that is
                // not one of the three sentinels is parsed as JSON.
                string returnReceiveAddressInfo = cuiMyUserBank.GetUserBankInfo(cuiMyOddNumberInfo);
                if (!string.IsNullOrWhiteSpace(returnReceiveAddressInfo) && returnReceiveAddressInfo != "cuinothing" && returnReceiveAddressInfo != "cuivalueerror" && returnReceiveAddressInfo != "cuierror")
                {
                    // Expects a JSON array. Only the first object is read, and it must have
                    // BankName, UserBank and BankNum, or the indexing throws.
                    JArray jArraySearchReturn = (JArray)JsonConvert.DeserializeObject(returnReceiveAddressInfo);
                    string BankNameReturn = jArraySearchReturn[0]["BankName"].ToString().Trim();
                    string UserBankReturn = jArraySearchReturn[0]["UserBank"].ToString().Trim();
                    string BankNumReturn = jArraySearchReturn[0]["BankNum"].ToString().Trim();
                    // Escapes the joined text so it fits inside a single-quoted JavaScript
                    // literal. Backslashes go first so the later escapes are not doubled: a\b's
                    // becomes a\\b\'s. Commas inside a field are not escaped, so the page sees
                    // them as extra separators.
                    string cuiBankMsg = (BankNameReturn + "," + UserBankReturn + "," + BankNumReturn).Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
                    wvMoneyPublish.EvaluateJavascript("showMoneyPublishMsg('" + cuiBankMsg + "')", null);
                }
                else
                {
                    // Any failure or empty result sends the same sentinel to the page, so the page
                    // cannot tell "no record" from an error.
                    wvMoneyPublish.EvaluateJavascript("showMoneyPublishMsg('cuinothing')", null);
                }
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiDoMoneyPublish(string returnMsg)
        {
            this.RunOnUiThread(() =>
            {
                string cuiInputUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                // returnMsg must hold at least seven '&'-separated fields in this order: trucker,
                // bank, bank man, bank number, contact, location, start place. A stray '&' inside
                // a field shifts the fields after it. Every space, CR, LF and tab is removed,
                // including those between words.
                string cuiInputBankMan = returnMsg.Split('&')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiInputBank = returnMsg.Split('&')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiInputBankNum = returnMsg.Split('&')[3].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiInputTrucker = returnMsg.Split('&')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiInputTruckerContact = returnMsg.Split('&')[4].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiInputLocation = returnMsg.Split('&')[5].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiInputStartPlace = returnMsg.Split('&')[6].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");

                // The stored login name must match the 11-character pattern. A blank or malformed
                // name counts as a lost session and sends the user to login.
                if (!string.IsNullOrWhiteSpace(cuiInputUserName) && Regex.IsMatch(cuiInputUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    // Location and start place may be blank; the other five fields may not.
                    if (!string.IsNullOrWhiteSpace(cuiInputTrucker) && !string.IsNullOrWhiteSpace(cuiInputBankMan) && !string.IsNullOrWhiteSpace(cuiInputBank) && !string.IsNullOrWhiteSpace(cuiInputBankNum) && !string.IsNullOrWhiteSpace(cuiInputTruckerContact))
                    {
                        // Length windows as coded: trucker 2–20, bank man 5–10, bank 2–20, bank
                        // number 14–20, and the contact must match the same 11-digit pattern.
                        // Location and start place are not checked.
                        if (cuiInputTrucker.Length >= 2 && cuiInputTrucker.Length <= 20 && cuiInputBankMan.Length >= 5 && cuiInputBankMan.Length <= 10 && cuiInputBank.Length >= 2 && cuiInputBank.Length <= 20 && cuiInputBankNum.Length >= 14 && cuiInputBankNum.Length <= 20 && Regex.IsMatch(cuiInputTruckerContact.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                        {
                            CuiUser cuiMyShowUserData = new CuiUser();
                            // Checks the login name with the server before writing the order. Only
                            // "cuiokuser" lets the insert proceed; "cuinouser" and any other reply
                            // both go to login.
                            string returnQueryUserMsg = cuiMyShowUserData.CheckUserName(cuiInputUserName);
                            if (returnQueryUserMsg == "cuiokuser")
                            {
                                Random ran = new Random();
                                // The order number is the login name, the local time as
                                // yyyyMMddHHmmss, and Next(9999999) padded to 7 digits, for
                                // example 42 becomes "0000042". With an 11-character name that
                                // gives 11 + 14 + 7 = 32 characters.
                                string returnOrderNumber = string.Format("{0}{1}{2:0000000}", cuiInputUserName, System.DateTime.Now.ToString("yyyyMMddHHmmss"), ran.Next(9999999));
                                // The element order here has to match what InsertOrderMoneyOne
                                // expects; it differs from the field order of returnMsg.
                                string[] cuiInsertOrderMoneyInfo = { returnOrderNumber, cuiInputUserName, cuiToUserName, cuiInputTrucker, cuiInputBank, cuiInputBankMan, cuiInputBankNum, cuiInputTruckerContact, cuiInputLocation, cuiInputStartPlace };
                                CuiMoney cuiMyInsertOrderMoney = new CuiMoney();
                                if (cuiMyInsertOrderMoney.InsertOrderMoneyOne(cuiInsertOrderMoneyInfo) == "cuiok")
                                {
                                    Toast.MakeText(Application.ApplicationContext, "供货订单提交成功，祝生意兴隆...", ToastLength.Short).Show();

                                    // Once the order is saved, the compressed pictures in the temp
                                    // folder are no longer needed and the folder is emptied.
                                    FileUtils.DelFileInDirectory(Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp");  //清空缓存 2020.1.7

                                    string[] cuiMyMoneyInfo = { cuiInputUserName, cuiInputTrucker, cuiInputBank, cuiInputBankMan };
                                    // Stores the trucker and bank fields for this user after a
                                    // successful insert; its return value is not checked.
                                    cuiMyInsertOrderMoney.UpdateUserSomeInfo(cuiMyMoneyInfo);

                                    DoFinish();
                                }
                                else
                                {
                                    Toast.MakeText(Application.ApplicationContext, "订单提交出错，请重试...", ToastLength.Short).Show();
                                    // On an insert failure the screen also closes, so the user has
                                    // to reopen it to try again.
                                    DoFinish();
                                }
                            }
                            else if (returnQueryUserMsg == "cuinouser")
                            {
                                ToLoginActivity();
                            }
                            else
                            {
                                ToLoginActivity();
                            }
                        }
                        else
                        {
                            Toast.MakeText(Application.ApplicationContext, "请补充提交的车辆信息", ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(Application.ApplicationContext, "发单出错，请返回重新搜索后发单", ToastLength.Short).Show();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            this.RunOnUiThread(() =>
            {
                string cuiInputKeyWorld = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(Application.ApplicationContext, cuiInputKeyWorld, ToastLength.Short).Show();
            });
        }

        /// <summary>
        /// Clears the saved user info before opening login, then closes this screen with a fade.
        /// </summary>
        private void ToLoginActivity()
        {
            systemSet.ClearUserInfo(this);

            Intent intent = new Intent(this, typeof(LoginActivity));

            StartActivity(intent);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        /// <summary>
        /// Receives the file-chooser result for the WebView. The pending callback stored in
        /// StaticClass must always get a value, picked Uris or null, and be cleared; otherwise the
        /// page's next file input would not respond.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode
                                , Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                if (requestCode == StaticClass.systemChooseFileResultCode)
                {
                    // If no chooser is waiting, the result is dropped and the camera cache is left
                    // alone.
                    if (StaticClass.systemChooseFile == null && StaticClass.systemChooseFileNew == null)
                    {
                        return;
                    }
                    Uri result = data == null ? null : data.Data;
                    // Android 5.0 and later use the Uri[] callback (systemChooseFileNew), which is
                    // filled by OnActivityResultAboveL. Older versions get a single Uri through
                    // systemChooseFile.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        if (StaticClass.systemChooseFileNew != null)
                        {
                            OnActivityResultAboveL(data);
                            DelCameraCacheFile();
                            return;
                        }
                    }
                    else
                    {
                        if (StaticClass.systemChooseFile != null)
                        {
                            StaticClass.systemChooseFile.OnReceiveValue(result);
                            StaticClass.systemChooseFile = null;
                            DelCameraCacheFile();
                            return;
                        }
                    }
                }
                // Reached for other request codes, or when the callback for this Android version
                // is missing; only the camera cache is cleaned.
                DelCameraCacheFile();
            }
            else
            {
                // Cancelled or failed: deliver null to release the waiting callback so the page
                // can open the chooser again.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    if (StaticClass.systemChooseFileNew != null)
                    {
                        StaticClass.systemChooseFileNew.OnReceiveValue(null);
                        StaticClass.systemChooseFileNew = null;
                    }
                }
                else
                {
                    if (StaticClass.systemChooseFile != null)
                    {
                        StaticClass.systemChooseFile.OnReceiveValue(null);
                        StaticClass.systemChooseFile = null;
                    }
                }
                DelCameraCacheFile();
            }
        }

        /// <summary>
        /// Builds the Uri array for the page. For a picked or captured file it resolves a real
        /// path, compresses the image into the temp folder and uses that file's Uri, falling back
        /// to the source Uri when compression yields nothing. A file that cannot be found leaves
        /// its entry null.
        /// </summary>
        private void OnActivityResultAboveL(Intent data)
        {//5.0 拍照  选择图片 逻辑处理
            Uri[] results = null;

            try
            {
                if (data != null)
                {
                    // DataString is set for a single pick, or for a camera capture that returns
                    // its file-provider Uri.
                    string dataString = data.DataString;

                    if (dataString != null)
                    {
                        Uri content = Uri.Parse(dataString);

                        // Files shared through the app's own file provider map directly onto the
                        // external storage root by replacing the provider prefix. Other Uris go
                        // through UriUtils to find a real path.
                        if (dataString.Contains("content://com.garvatra.aldero.fileProvider/external_files"))
                        {
                            string thisRealPath = dataString.Replace("content://com.garvatra.aldero.fileProvider/external_files", "/storage/emulated/0");

                            string Sdcard = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                            string path = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                            // A millisecond timestamp in the name keeps each compressed copy apart
                            // from earlier ones in the temp folder.
                            string fileName = "GarvaTraOtherCamera_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            string filePath = path + Java.IO.File.Separator + fileName;

                            FileUtils.SetMkdir(Sdcard);     //为图片闪存新建文件夹和子文件夹
                            FileUtils.SetMkdir(path);       //为图片闪存新建文件夹和子文件夹

                            if (!TextUtils.IsEmpty(thisRealPath))   //判断真实地址是不是为空
                            {
                                Java.IO.File file = new Java.IO.File(thisRealPath);
                                if (file.Exists() && file.IsFile)   //判断此文件是否真实存在且为文件
                                {
                                    Android.Graphics.Bitmap thisRealBitmap = FileUtils.GetCompressBitmap(thisRealPath);

                                    if (thisRealBitmap != null)  //判断是否可以压缩
                                    {
                                        Java.IO.File bitFile = FileUtils.SaveBitmapToFile(thisRealBitmap, filePath);  //存储压缩后的图片文件
                                        results = new Uri[] { Uri.FromFile(bitFile) };
                                    }
                                    else
                                    {
                                        results = new Uri[] { content };
                                    }
                                }
                            }
                        }
                        else
                        {
                            string thisRealPath = UriUtils.GetUriToRealPath(this, content);

                            string Sdcard = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                            string path = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                            string fileName = "GarvaTraBusiness_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            string filePath = path + Java.IO.File.Separator + fileName;

                            FileUtils.SetMkdir(Sdcard);     //为图片闪存新建文件夹和子文件夹
                            FileUtils.SetMkdir(path);       //为图片闪存新建文件夹和子文件夹

                            if (!TextUtils.IsEmpty(thisRealPath))   //判断真实地址是不是为空
                            {
                                Java.IO.File file = new Java.IO.File(thisRealPath);
                                if (file.Exists() && file.IsFile)   //判断此文件是否真实存在且为文件
                                {
                                    Android.Graphics.Bitmap thisRealBitmap = FileUtils.GetCompressBitmap(thisRealPath);

                                    if (thisRealBitmap != null)  //判断是否可以压缩
                                    {
                                        Java.IO.File bitFile = FileUtils.SaveBitmapToFile(thisRealBitmap, filePath);  //存储压缩后的图片文件
                                        results = new Uri[] { Uri.FromFile(bitFile) };
                                    }
                                    else
                                    {
                                        results = new Uri[] { content };
                                    }
                                }
                            }
                        }
                    }

                    // For a multi-select, the ClipData items replace whatever the DataString
                    // branch produced, as long as there are 1 to 6 items.
                    var clipData = data.ClipData;
                    if (clipData != null)
                    {
                        if (clipData.ItemCount < 1)
                        {
                            Toast.MakeText(Application.ApplicationContext, "请上传描述信息的图片", ToastLength.Short).Show();
                        }
                        else
                        {
                            // Over six items, only a toast is shown, and results keeps the value
                            // from the DataString branch, which may be null.
                            if (clipData.ItemCount > 6)
                            {
                                Toast.MakeText(Application.ApplicationContext, "单次最多选择6张图片", ToastLength.Short).Show();
                            }
                            else
                            {
                                // The array is sized to the item count, so an item whose file
                                // cannot be resolved leaves a null at its index.
                                results = new Uri[clipData.ItemCount];

                                for (int localVerInt = 0; localVerInt < clipData.ItemCount; ++localVerInt)
                                {
                                    Uri thisUri = clipData.GetItemAt(localVerInt).Uri;
                                    string thisRealPath = UriUtils.GetUriToRealPath(this, thisUri);

                                    string Sdcard = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                                    string path = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                                    string fileName = "GarvaTraBusiness_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                                    string filePath = path + Java.IO.File.Separator + fileName;

                                    FileUtils.SetMkdir(Sdcard);     //为图片闪存新建文件夹和子文件夹
                                    FileUtils.SetMkdir(path);       //为图片闪存新建文件夹和子文件夹

                                    if (!TextUtils.IsEmpty(thisRealPath))   //判断真实地址是不是为空
                                    {
                                        Java.IO.File file = new Java.IO.File(thisRealPath);
                                        if (file.Exists() && file.IsFile)   //判断此文件是否真实存在且为文件
                                        {
                                            Android.Graphics.Bitmap thisRealBitmap = FileUtils.GetCompressBitmap(thisRealPath);

                                            if (thisRealBitmap != null)  //判断是否可以压缩
                                            {
                                                Java.IO.File bitFile = FileUtils.SaveBitmapToFile(thisRealBitmap, filePath);  //存储压缩后的图片文件
                                                results[localVerInt] = Uri.FromFile(bitFile);
                                            }
                                            else
                                            {
                                                results[localVerInt] = thisUri;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (StaticClass.cameraPhotoUri != null)
                {
                    Uri content = StaticClass.cameraPhotoUri;

                    string thisRealPath;

                    if (content.ToString().Contains("content://com.garvatra.aldero.fileProvider/external_files"))
                    {
                        thisRealPath = content.ToString().Replace("content://com.garvatra.aldero.fileProvider/external_files", "/storage/emulated/0");
                    }
                    else
                    {
                        // The path is rebuilt from the "GarvaTra" segment onward. If that segment
                        // is missing, IndexOf returns -1, Remove throws, and the catch below
                        // delivers whatever was built so far.
                        int lenstrr = content.ToString().IndexOf("GarvaTra");
                        string qq = content.ToString().Remove(0, lenstrr);
                        thisRealPath = "/storage/emulated/0/" + qq;
                    }

                    string Sdcard = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                    string path = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                    string fileName = "GarvaTraCamera_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                    string filePath = path + Java.IO.File.Separator + fileName;

                    FileUtils.SetMkdir(Sdcard);     //为图片闪存新建文件夹和子文件夹
                    FileUtils.SetMkdir(path);       //为图片闪存新建文件夹和子文件夹

                    if (!TextUtils.IsEmpty(thisRealPath))   //判断真实地址是不是为空
                    {
                        Java.IO.File file = new Java.IO.File(thisRealPath);
                        if (file.Exists() && file.IsFile)   //判断此文件是否真实存在且为文件
                        {
                            Android.Graphics.Bitmap thisRealBitmap = FileUtils.GetCompressBitmap(thisRealPath);

                            if (thisRealBitmap != null)  //判断是否可以压缩
                            {
                                Java.IO.File bitFile = FileUtils.SaveBitmapToFile(thisRealBitmap, filePath);  //存储压缩后的图片文件
                                results = new Uri[] { Uri.FromFile(bitFile) };
                            }
                            else
                            {
                                results = new Uri[] { content };
                            }
                        }
                    }
                }
                else if (StaticClass.cameraPhotoPath != null)
                {
                    Uri uri = Uri.Parse(StaticClass.cameraPhotoPath);
                    string thisRealPath = UriUtils.GetUriToRealPath(this, uri);

                    string Sdcard = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                    string path = Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                    string fileName = "GarvaTraCamera_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                    string filePath = path + Java.IO.File.Separator + fileName;

                    FileUtils.SetMkdir(Sdcard);     //为图片闪存新建文件夹和子文件夹
                    FileUtils.SetMkdir(path);       //为图片闪存新建文件夹和子文件夹

                    if (!TextUtils.IsEmpty(thisRealPath))   //判断真实地址是不是为空
                    {
                        Java.IO.File file = new Java.IO.File(thisRealPath);
                        if (file.Exists() && file.IsFile)   //判断此文件是否真实存在且为文件
                        {
                            Android.Graphics.Bitmap thisRealBitmap = FileUtils.GetCompressBitmap(thisRealPath);

                            if (thisRealBitmap != null)  //判断是否可以压缩
                            {
                                Java.IO.File bitFile = FileUtils.SaveBitmapToFile(thisRealBitmap, filePath);  //存储压缩后的图片文件
                                results = new Uri[] { Uri.FromFile(bitFile) };
                            }
                            else
                            {
                                results = new Uri[] { uri };
                            }
                        }
                    }
                }
                // Delivers the result, null if nothing could be resolved, and clears the slot so a
                // later chooser starts fresh.
                StaticClass.systemChooseFileNew.OnReceiveValue(results);
                StaticClass.systemChooseFileNew = null;
            }
            catch
            {
                // Even on an exception the callback gets whatever results held when the failure
                // happened, so the page is not left waiting.
                StaticClass.systemChooseFileNew.OnReceiveValue(results);
                StaticClass.systemChooseFileNew = null;
            }
        }

        /// <summary>
        /// Empties the camera folder under the app's external storage directory after each chooser
        /// result. Any exception is swallowed so the result handling is never interrupted.
        /// </summary>
        public void DelCameraCacheFile()
        {
            try
            {
                FileUtils.DelCameraFileInDirectory(Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Camera");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only registered for the toolbar's navigation arrow. It closes an enlarged image when the
        /// page reports one, and otherwise closes the screen.
        /// </summary>
        public void OnClick(View v)
        {
            if (bigImg == "1")
            {
                wvMoneyPublish.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }

        [JavascriptInterface]
        [Export]
        public void cuiCheckBigImg(string returnMsg)
        {
            this.RunOnUiThread(() =>
            {
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }

        /// <summary>
        /// 重写返回按键
        /// </summary>
        /// <param name="keyCode"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back with an enlarged image open is consumed after hiding it. Otherwise DoFinish
            // runs and the key still goes on to the base handler.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    wvMoneyPublish.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    return true;
                }
                else
                {
                    DoFinish();
                }
            }

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// 关闭页面并销毁 WebView
        /// </summary>
        private void DoFinish()
        {
            // Finish comes before the WebView is destroyed, and the fade transition must follow
            // Finish to take effect.
            this.Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvMoneyPublish);
        }
    }
}
