/*
 * Hosts a local HTML form in a WebView where the user completes an order by entering totals,
 * picking or shooting images and adding a note, then saves the result through the app's backend
 * helpers. OnCreate reads the order and the two user ids from the launching intent, loads the page
 * and exposes this activity to its scripts under the name "cui". Shortly after start it checks the
 * storage and camera permissions and, on refusal, either asks again or sends the user to the
 * system settings. The page's file chooser returns through OnActivityResult, which compresses
 * picked or captured images into a temp folder before handing their URIs back. The page also
 * reports whether a large image is open, and both back paths use that flag to close it first.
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
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AldeRo.CuiClass;
using AldeRo.WeiMoney;
using AldeRo.WeiUser;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace AldeRo
{
    /// <summary>
    /// Declaring these configuration changes keeps rotation and keyboard changes from recreating
    /// the activity, so the WebView and its page state survive them.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class MoneyShowPublishActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// Created in OnCreate and used by the back handlers to run page scripts; DoFinish passes
        /// it to systemSet.DestroyWebView.
        /// </summary>
        private WebView wvMoneyShowPublish;

        /// <summary>
        /// The order of steps matters: the layout must be set before any FindViewById, and the
        /// JavaScript interface is added right after the WebView is configured.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate, so anything it applies is in place before the activity is
            // built.
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials needs this Init call for its permission helpers, which
            // OnRequestPermissionsResult forwards results to.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_moneyshowpublish);

            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // The toolbar's navigation icon is the only view wired to OnClick here.
            toolbar.SetNavigationOnClickListener(this);

            // The extra is a comma-joined triple, for example "A100,u1,u2" gives moneyOrder
            // "A100", fromUser "u1" and toUser "u2"; a missing extra or fewer than three parts
            // makes these lines throw.
            var info = Intent.GetStringExtra("cuiMoneyShowPublish");
            moneyOrder = info.Split(',')[0];
            fromUser = info.Split(',')[1];
            toUser = info.Split(',')[2];

            wvMoneyShowPublish = FindViewById<WebView>(Resource.Id.wv_no_head_content);
            string titleStr = "完成收单";
            string url = "file:///android_asset/moneyshowpublish.html";
            cuiWebView.SetWebView(this, wvMoneyShowPublish, url);

            // Every method marked JavascriptInterface and Export below becomes callable from the
            // page as cui.methodName.
            wvMoneyShowPublish.AddJavascriptInterface(this, "cui");

            FindViewById<TextView>(Resource.Id.tv_no_head_title).Text = titleStr;


            cwCode = Resources.GetString(Resource.String.cw_code);

            // Starts the permission check after the first layout pass instead of inside OnCreate.
            CuiActivityLoad();
        }
        /// <summary>
        /// Posts GetPermission 100 ms later on the main thread's looper.
        /// </summary>
        private void CuiActivityLoad()
        {
            new Handler().PostDelayed(() => {
                GetPermission();
            }, 100);
        }
        /// <summary>
        /// The three runtime permissions the image picking and caching code needs: read storage,
        /// write storage and camera.
        /// </summary>
        private readonly string[] permissions = new string[]
        {
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.Camera,
        };

        /// <summary>
        /// Scratch list rebuilt on each GetPermission call; it only decides whether a request is
        /// needed.
        /// </summary>
        private readonly List<string> permissionList = new List<string>();

        /// <summary>
        /// Matched in OnRequestPermissionsResult so results of other requests are not treated as
        /// refusals here.
        /// </summary>
        private static readonly int permissionRequestCode = 100;

        /// <summary>
        /// On API 23 and above, asks for permissions only when at least one is missing; older
        /// versions grant them at install time, so nothing happens there.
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
                        // Requests the full permissions array, not only the missing ones, whenever
                        // any one is missing.
                        ActivityCompat.RequestPermissions(this, permissions, permissionRequestCode);
                    }
                }
            }
            catch
            {
                // Any exception while checking or requesting ends the activity with a short toast.
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }
        /// <summary>
        /// Decides what to do after the system permission dialog: nothing if all were granted, a
        /// settings redirect if the user can no longer be asked, otherwise a new request after two
        /// seconds.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                // Forwarded first so Xamarin.Essentials permission requests made elsewhere still
                // complete.
                Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                // Becomes true only when this activity's own request came back with at least one
                // denial.
                bool result = false;
                if (permissionRequestCode == requestCode)
                {
                    for (int i = 0; i < grantResults.Length; i++)
                    {
                        if (grantResults[i] == Permission.Denied)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                if (result == true)
                {
                    // Each flag is true when the permission is granted or the system would still
                    // show a rationale. It is false only when denied without a rationale, which
                    // after a denial means the dialog will not appear again.
                    bool storageShow = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted;
                    bool storageShow2 = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
                    bool camerashow = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
                    // Storage is checked first: when both read and write can no longer be
                    // requested, the user is sent to this app's detail page in the system settings
                    // and the activity closes.
                    if (storageShow == false && storageShow2 == false)
                    {
                        Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”权限\r\n以便进行物流图片处理操作", ToastLength.Long).Show();
                        var intent = new Android.Content.Intent();
                        intent.AddFlags(ActivityFlags.NewTask);
                        // Requests are only made on API 23 and above, so a device reaching this
                        // point always takes the first branch with the app-details settings
                        // action.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            intent = new Android.Content.Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
                        }
                        else if (Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                        {
                            intent.SetAction("android.intent.action.VIEW");
                            intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            intent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }
                        StartActivity(intent);
                        DoFinish();
                    }
                    else if (camerashow == false)
                    {
                        Toast.MakeText(ApplicationContext, "请手动授权“相机”权限\r\n以便进行物流图片选择操作", ToastLength.Long).Show();
                        var intent = new Android.Content.Intent();
                        intent.AddFlags(ActivityFlags.NewTask);
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            intent = new Android.Content.Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
                        }
                        else if (Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                        {
                            intent.SetAction("android.intent.action.VIEW");
                            intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            intent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }
                        StartActivity(intent);
                        DoFinish();
                    }
                    else
                    {
                        // Every denied permission can still be requested, so after a toast
                        // GetPermission runs again two seconds later; this repeats after each
                        // refusal.
                        Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”和“相机”权限\r\n以便操作物流图片", ToastLength.Long).Show();
                        new Handler().PostDelayed(() => {
                            GetPermission();
                        }, 2000);
                    }
                }
            }
            catch
            {
                // Any exception while handling the result closes the activity, as in
                // GetPermission.
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }
        /// <summary>
        /// Called by the page's script off the UI thread, so all work is posted with RunOnUiThread.
        /// </summary>
        [JavascriptInterface]
        [Java.Interop.Export()]
        public void cuiDoMoneyShowPublish(string returnMsg)
        {
            RunOnUiThread(() => {
                ISharedPreferences sp = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                // The saved user name defaults to an empty string, which fails the check below and
                // leads to the login screen.
                string userName = sp.GetString("cuiUserName", "");

                // Every space, tab and line break is removed from each field, including spaces
                // inside the note text.
                string orderTotalNumber = returnMsg.Split('&')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string remainingBagNumber = returnMsg.Split('&')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string publishImagesListString = returnMsg.Split('&')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string messageRemind = returnMsg.Split('&')[3].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");

                // The name must match an 11-character pattern: a '1', one character from the
                // listed set, then nine digits.
                if (string.IsNullOrWhiteSpace(userName) == false && Regex.IsMatch(userName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    // Total, remaining count and image list are required; the note may be empty.
                    if (orderTotalNumber != "" && remainingBagNumber != "" && publishImagesListString != "")
                    {
                        CuiUser cuiUser = new CuiUser();
                        var checkResult = cuiUser.CheckUserName(userName);
                        // Only "cuiokuser" lets the update go ahead; any other answer, including
                        // "cuinouser", clears the session and opens login.
                        if (checkResult == "cuiokuser")
                        {
                            // Field order in this array is what UpdateOrderMoneyTwo receives:
                            // order, from user, to user, total, remaining count, image list, note.
                            string[] updateOrderMoneyList = new string[] { moneyOrder, fromUser, toUser, orderTotalNumber, remainingBagNumber,
                                publishImagesListString, messageRemind};
                            CuiMoney cuiMoney = new CuiMoney();
                            var updateOrderMoneyResult = cuiMoney.UpdateOrderMoneyTwo(updateOrderMoneyList);
                            // Only "cuiok" counts as success; on success the compressed image
                            // copies in the Temp folder are deleted and the activity closes. Any
                            // other answer shows the same retry toast and keeps the page open.
                            if (updateOrderMoneyResult == "cuiok")
                            {
                                Toast.MakeText(ApplicationContext, "订单已完成，尽快给货主通知下吧！祝生意兴隆...", ToastLength.Short).Show();
                                FileUtils.DelFileInDirectory(Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp");
                                DoFinish();
                            }
                            else if (updateOrderMoneyResult == "cuino")
                            {
                                Toast.MakeText(ApplicationContext, "订单未能成功完成，请重试...", ToastLength.Short).Show();
                            }
                            else
                            {
                                Toast.MakeText(ApplicationContext, "订单未能成功完成，请重试...", ToastLength.Short).Show();
                            }
                        }
                        else if (checkResult == "cuinouser")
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
                        Toast.MakeText(ApplicationContext, "请补充完成订单的信息", ToastLength.Short).Show();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        [JavascriptInterface]
        [Java.Interop.Export()]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() => {
                string returnMsgNew = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, returnMsgNew, ToastLength.Short).Show();
            });
        }
        [JavascriptInterface]
        [Java.Interop.Export()]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            RunOnUiThread(() => {
                Intent intent = new Intent();
                intent.PutExtra("cuiMoneyShowPublishValue", returnMsg);
                SetResult(Result.Ok, intent);
            });
        }
        /// <summary>
        /// Clears the saved user data, opens the login screen with a slide animation and closes
        /// this activity.
        /// </summary>
        private void ToLoginActivity()
        {
            systemSet.ClearUserInfo(this);
            Intent intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            DoFinish();
        }

        /// <summary>
        /// Returns the file chooser result to the WebView callback kept in StaticClass. Lollipop
        /// and above use the multi-URI callback through OnActivityResultAboveL; older versions pass
        /// the single data URI. When neither callback is set, the method returns before clearing
        /// the camera cache.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                if (requestCode == StaticClass.systemChooseFileResultCode)
                {
                    if (StaticClass.systemChooseFile == null && StaticClass.systemChooseFileNew == null)
                    {
                        return;
                    }
                    // The intent can be null, for example after a camera capture, so the URI falls
                    // back to null.
                    var result = data == null ? null : data.Data;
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
                // Reached on an OK result with another request code, or when the callback for this
                // API level is not set.
                DelCameraCacheFile();
            }
            else
            {
                // On cancel or failure, the pending callback receives null so the WebView learns
                // nothing was chosen, and it is cleared so a later chooser can set a new one.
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
        /// Builds the URI array for the Lollipop and newer chooser callback. A single pick comes in
        /// DataString, a multi-pick in ClipData and a camera shot in no intent at all. Each found
        /// image is compressed and saved as a new timestamped JPEG in the Temp folder; if
        /// compression gives null, the original URI is used instead.
        /// </summary>
        private void OnActivityResultAboveL(Intent data)
        {
            // Stays null when no usable file is found, and null is what the callback then
            // receives.
            Android.Net.Uri[] results = null;
            try
            {
                if (data != null)
                {
                    string dataString = data.DataString;
                    if (dataString != null)
                    {
                        Android.Net.Uri pathUri = Android.Net.Uri.Parse(dataString);
                        string pathReal;
                        var fileFolder = Android.OS.Environment.ExternalStorageDirectory.Path +
                            Java.IO.File.Separator + "GangShangHao";
                        var filePath = Android.OS.Environment.ExternalStorageDirectory.Path +
                            Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                        string fileName;
                        // A URI under this app's own file provider path is turned into a direct
                        // storage path by text replacement, for example
                        // ".../external_files/Pictures/x.jpg" becomes
                        // "/storage/emulated/0/Pictures/x.jpg". Other URIs are resolved through
                        // UriUtils.
                        if (dataString.Contains("content://com.gangshanghao.aldero.fileProvider/external_files") == true)
                        {
                            pathReal = dataString.Replace("content://com.gangshanghao.aldero.fileProvider/external_files", "/storage/emulated/0");
                            // The file name is the current Unix time in milliseconds, for example
                            // a prefix, "_1700000000000" and ".jpeg".
                            fileName = "GangShangHaoOtherCamera_" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ToString() + ".jpeg";
                        }
                        else
                        {
                            pathReal = UriUtils.GetUriToRealPath(this, pathUri);
                            fileName = "GangShangHaoBusiness_" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ToString() + ".jpeg";
                        }
                        var fileCache = filePath + Java.IO.File.Separator + fileName;
                        // The parent folder is created before Temp so the save below has a target
                        // directory.
                        FileUtils.SetMkdir(fileFolder);
                        FileUtils.SetMkdir(filePath);
                        if (string.IsNullOrEmpty(pathReal) == false)
                        {
                            Java.IO.File file = new Java.IO.File(pathReal);
                            // A path that does not exist or is a directory leaves results
                            // unchanged.
                            if (file.Exists() && file.IsFile)
                            {
                                Android.Graphics.Bitmap bmp = FileUtils.GetCompressBitmap(pathReal);
                                if (bmp != null)
                                {
                                    Java.IO.File file2 = FileUtils.SaveBitmapToFile(bmp, fileCache);
                                    results = new Android.Net.Uri[] { Android.Net.Uri.FromFile(file2) };
                                }
                                else
                                {
                                    results = new Android.Net.Uri[] { pathUri };
                                }
                            }
                        }
                    }
                    // Checked after DataString, so a valid multi-selection replaces any
                    // single-pick result. With zero or more than six items only a toast is shown
                    // and the earlier result stays.
                    var clipData = data.ClipData;
                    if (clipData != null)
                    {
                        if (clipData.ItemCount < 1)
                        {
                            Toast.MakeText(ApplicationContext, "请上传描述信息的图片", ToastLength.Short).Show();
                        }
                        else if (clipData.ItemCount > 6)
                        {
                            Toast.MakeText(ApplicationContext, "单次最多选择6张图片", ToastLength.Short).Show();
                        }
                        else
                        {
                            // One slot for each clip item; slots whose path is empty or whose file
                            // is missing stay null in the array that is returned.
                            results = new Android.Net.Uri[clipData.ItemCount];
                            for (int i = 0; i < clipData.ItemCount; i++)
                            {
                                Android.Net.Uri uri = clipData.GetItemAt(i).Uri;
                                string inputRealPath = UriUtils.GetUriToRealPath(this, uri);
                                var fileFolder = Android.OS.Environment.ExternalStorageDirectory.Path +
                            Java.IO.File.Separator + "GangShangHao";
                                var filePath = Android.OS.Environment.ExternalStorageDirectory.Path +
                            Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                                var fileName = "GangShangHaoBusiness_" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ToString() + ".jpeg";
                                var fileCache = filePath + Java.IO.File.Separator + fileName;
                                FileUtils.SetMkdir(fileFolder);
                                FileUtils.SetMkdir(filePath);
                                if (string.IsNullOrEmpty(inputRealPath) == false)
                                {
                                    Java.IO.File file = new Java.IO.File(inputRealPath);
                                    if (file.Exists() && file.IsFile)
                                    {
                                        Android.Graphics.Bitmap bmp = FileUtils.GetCompressBitmap(inputRealPath);
                                        if (bmp != null)
                                        {
                                            Java.IO.File file2 = FileUtils.SaveBitmapToFile(bmp, fileCache);
                                            results[i] = Android.Net.Uri.FromFile(file2);
                                        }
                                        else
                                        {
                                            results[i] = uri;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (StaticClass.cameraPhotoUri != null)
                    {
                        Android.Net.Uri pathUri = StaticClass.cameraPhotoUri;
                        string pathReal;
                        if (pathUri.ToString().Contains("content://com.gangshanghao.aldero.fileProvider/external_files") == true)
                        {
                            pathReal = pathUri.ToString().Replace("content://com.gangshanghao.aldero.fileProvider/external_files", "/storage/emulated/0");
                        }
                        else
                        {
                            // Keeps the path from the app folder name onward and puts it under
                            // "/storage/emulated/0/". If the name is absent, IndexOf gives -1,
                            // Remove throws, and the catch below returns whatever results holds.
                            int subLength = pathUri.ToString().IndexOf("GangShangHao");
                            string subPath = pathUri.ToString().Remove(0, subLength);
                            pathReal = "/storage/emulated/0/" + subPath;
                        }
                        var fileFolder = Android.OS.Environment.ExternalStorageDirectory.Path +
                        Java.IO.File.Separator + "GangShangHao";
                        var filePath = Android.OS.Environment.ExternalStorageDirectory.Path +
                            Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                        var fileName = "GangShangHaoCamera_" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ToString() + ".jpeg";
                        var fileCache = filePath + Java.IO.File.Separator + fileName;
                        FileUtils.SetMkdir(fileFolder);
                        FileUtils.SetMkdir(filePath);
                        if (string.IsNullOrEmpty(pathReal) == false)
                        {
                            Java.IO.File file = new Java.IO.File(pathReal);
                            if (file.Exists() && file.IsFile)
                            {
                                Android.Graphics.Bitmap bmp = FileUtils.GetCompressBitmap(pathReal);
                                if (bmp != null)
                                {
                                    Java.IO.File file2 = FileUtils.SaveBitmapToFile(bmp, fileCache);
                                    results = new Android.Net.Uri[] { Android.Net.Uri.FromFile(file2) };
                                }
                                else
                                {
                                    results = new Android.Net.Uri[] { pathUri };
                                }
                            }
                        }
                    }
                    else if (StaticClass.cameraPhotoPath != null)
                    {
                        // The stored path string is parsed as a URI and resolved to a real path
                        // the same way gallery picks are.
                        Android.Net.Uri pathUri = Android.Net.Uri.Parse(StaticClass.cameraPhotoPath);
                        string pathReal = UriUtils.GetUriToRealPath(this, pathUri);
                        var fileFolder = Android.OS.Environment.ExternalStorageDirectory.Path +
                                    Java.IO.File.Separator + "GangShangHao";
                        var filePath = Android.OS.Environment.ExternalStorageDirectory.Path +
                            Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                        var fileName = "GangShangHaoCamera_" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ToString() + ".jpeg";
                        var fileCache = filePath + Java.IO.File.Separator + fileName;
                        FileUtils.SetMkdir(fileFolder);
                        FileUtils.SetMkdir(filePath);
                        if (string.IsNullOrEmpty(pathReal) == false)
                        {
                            Java.IO.File file = new Java.IO.File(pathReal);
                            if (file.Exists() && file.IsFile)
                            {
                                Android.Graphics.Bitmap bmp = FileUtils.GetCompressBitmap(pathReal);
                                if (bmp != null)
                                {
                                    Java.IO.File file2 = FileUtils.SaveBitmapToFile(bmp, fileCache);
                                    results = new Android.Net.Uri[] { Android.Net.Uri.FromFile(file2) };
                                }
                                else
                                {
                                    results = new Android.Net.Uri[] { pathUri };
                                }
                            }
                        }
                    }
                }
                // The callback must be called exactly once and then cleared; the catch does the
                // same so a failure still completes the chooser with whatever was built so far.
                StaticClass.systemChooseFileNew.OnReceiveValue(results);
                StaticClass.systemChooseFileNew = null;
            }
            catch
            {
                StaticClass.systemChooseFileNew.OnReceiveValue(results);
                StaticClass.systemChooseFileNew = null;
            }
        }
        /// <summary>
        /// Empties the app's Camera folder through FileUtils and ignores any error, so a cleanup
        /// failure never blocks the chooser result.
        /// </summary>
        public void DelCameraCacheFile()
        {
            try
            {
                FileUtils.DelCameraFileInDirectory(Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Camera");
            }
            catch
            {
            }
        }

        private string cwCode = "";

        /// <summary>
        /// Toolbar navigation click: closes the large-image view on the page if it is open,
        /// otherwise closes the activity.
        /// </summary>
        public void OnClick(View v)
        {
            if (bigImg == "1")
            {
                // Asks the page to hide its large image; the flag is reset here instead of waiting
                // for the page to report it.
                wvMoneyShowPublish.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }
        /// <summary>
        /// Set by the page through cuiCheckBigImg, where "1" means a large image is shown. It is
        /// static, so its value lives past this activity instance and is shared with any other
        /// instance.
        /// </summary>
        public static string bigImg = "0";
        [JavascriptInterface]
        [Java.Interop.Export()]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() => {
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }
        /// <summary>
        /// The back key behaves like the toolbar button. While a large image is open the event is
        /// consumed so only the image closes; otherwise DoFinish runs and the event still goes to
        /// the base handler.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    wvMoneyShowPublish.EvaluateJavascript("showHiddenBigImg()", null);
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
        /// Helpers shared by the lifecycle code: systemSet handles start-up setup, clearing user
        /// data and destroying the WebView, and cuiWebView configures the page view.
        /// </summary>
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        /// <summary>
        /// Taken from the launching intent in OnCreate and sent unchanged as the first three fields
        /// of the order update.
        /// </summary>
        private string moneyOrder = "";
        private string fromUser = "";
        private string toUser = "";

        /// <summary>
        /// Finishes the activity, applies the slide-out animation, then passes the WebView to
        /// systemSet.DestroyWebView; every exit path in this class goes through here.
        /// </summary>
        private void DoFinish()
        {
            Finish();
            OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            systemSet.DestroyWebView(wvMoneyShowPublish);
        }
    }
}
