/*
 * Drives the screen for publishing a material listing. A WebView shows a local HTML page and
 * exchanges data with it through a script bridge named "cui". OnCreate unpacks a comma-separated
 * intent extra into fields and loads the page, then asks for storage and camera permissions after
 * a short delay. The page pulls the type, size and thickness text from this class, then sends back
 * the form fields for checking and inserting through CuiUser and CuiMaterial. Images chosen or
 * shot for the page's file input come back through OnActivityResult, are compressed into a Temp
 * folder, and are handed to the static chooser callbacks held in StaticClass. The static bigImg
 * flag, set from script, decides whether the toolbar button and the Back key close an enlarged
 * image or leave the screen.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Java.Interop;
using Java.Net;
using Java.Util;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Text;
using Android.Graphics;
using Java.IO;
using System;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using AldeRo.CuiClass;
using Xamarin.Essentials;
using AldeRo.WeiMaterial;
using AldeRo.WeiUser;
using Uri = Android.Net.Uri;


namespace AldeRo
{
    /// <summary>
    /// Listing these configuration changes makes rotation, resizing and keyboard changes go to the
    /// running activity instead of recreating it, so the WebView and the parsed fields live on
    /// across them.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.SmallestScreenSize | ConfigChanges.KeyboardHidden)]
    public class MainMaterialCenterPublishActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// These are the permissions GetPermission checks and requests together, and
        /// OnRequestPermissionsResult reads them back by name.
        /// </summary>
        private readonly string[] permissions = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage, Manifest.Permission.Camera };
        /// <summary>
        /// Refilled on each GetPermission call with the entries from permissions not yet granted.
        /// Its count only decides whether a request is made at all.
        /// </summary>
        private readonly List<string> permissionList = new List<string>();
        /// <summary>
        /// The request code ties a permission request to its result. OnRequestPermissionsResult
        /// acts on denials only when the returned code equals this value.
        /// </summary>
        private static readonly int permissionRequestCode = 100;
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        private WebView wvMainMaterialCenterPublish;
        /// <summary>
        /// The six fields below start empty and are filled in OnCreate, in this order, from the
        /// comma-separated extra.
        /// </summary>
        private string cuiMainMaterialCenterPublishAgentKindGuid = "";
        private string cuiMainMaterialCenterPublishFactoryName = "";
        private string cuiMainMaterialCenterPublishAgentKindType = "";
        private string cuiMainMaterialCenterPublishAgentKindSize = "";
        private string cuiMainMaterialCenterPublishAgentKindThickness = "";
        private string cuiMainMaterialCenterPublishAgentKindPrice = "";
        /// <summary>
        /// Static so that it holds one value for the whole process. It is "1" while the page
        /// reports an enlarged image as open, and any other value means none is shown.
        /// </summary>
        public static string bigImg = "0";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            //实现安卓系统状态和导航半透明和隐藏
            systemSet.CreatSetMain(this);
            // Platform.Init comes after base.OnCreate because Xamarin.Essentials needs the live
            // activity to handle permission results.
            base.OnCreate(savedInstanceState);
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainmaterialcenterpublish);
            //工具条
            var cuiMainMaterialCenterPublishToolBar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.cuiMainMaterialCenterPublishToolBar);
            cuiMainMaterialCenterPublishToolBar.Title = "";
            cuiMainMaterialCenterPublishToolBar.Subtitle = "";
            SetSupportActionBar(cuiMainMaterialCenterPublishToolBar);
            // Registering this activity as the navigation listener sends taps on the toolbar's
            // back arrow to OnClick.
            cuiMainMaterialCenterPublishToolBar.SetNavigationOnClickListener(this);
            //接收向导的信息参数
            string cuiMainMaterialCenterPublishValue = Intent.GetStringExtra("cuiMainMaterialCenterPublishValue");
            //接收到的参数是字符串，需要分割提取
            cuiMainMaterialCenterPublishAgentKindGuid = cuiMainMaterialCenterPublishValue.Split(",")[0];
            cuiMainMaterialCenterPublishFactoryName = cuiMainMaterialCenterPublishValue.Split(",")[1];
            cuiMainMaterialCenterPublishAgentKindType = cuiMainMaterialCenterPublishValue.Split(",")[2];
            cuiMainMaterialCenterPublishAgentKindSize = cuiMainMaterialCenterPublishValue.Split(",")[3];
            cuiMainMaterialCenterPublishAgentKindThickness = cuiMainMaterialCenterPublishValue.Split(",")[4];
            cuiMainMaterialCenterPublishAgentKindPrice = cuiMainMaterialCenterPublishValue.Split(",")[5];
            //页面有效载入
            wvMainMaterialCenterPublish = FindViewById<WebView>(Resource.Id.wvMainMaterialCenterPublish);
            string cuiHeadTitle = "发布料型";
            string uri = "file:///android_asset/mainmaterialcenterpublish.html";
            cuiWebView.SetWebView(this, wvMainMaterialCenterPublish, uri);
            // Each method marked [JavascriptInterface] and [Export] becomes callable from page
            // script as cui.methodName. Such calls arrive off the UI thread, so each of them hands
            // its work to RunOnUiThread.
            wvMainMaterialCenterPublish.AddJavascriptInterface(this, "cui");
            FindViewById<TextView>(Resource.Id.cuiMainMaterialCenterPublishTile).Text = cuiHeadTitle;
            // Permission checking is left until the very end, after the layout and the page are
            // set up.
            CuiActivityLoad();
        }

        /// <summary>
        /// The 100 ms delay lets OnCreate return and the screen appear before the permission dialog
        /// shows.
        /// </summary>
        private void CuiActivityLoad()
        {
            new Handler().PostDelayed(delegate ()
            {
                GetPermission();
            }, 100);
        }

        /// <summary>
        /// Checks the three permissions and, if any is missing, asks for all of them in a single
        /// request. On an exception it shows a toast and closes the screen.
        /// </summary>
        private void GetPermission()
        {
            try
            {
                // Runtime permissions exist only from Android 6.0 (M). Below that, install-time
                // grants apply and nothing is asked here.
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
                        // The whole permissions array is passed, so the result holds an entry for
                        // every permission, including those already granted.
                        ActivityCompat.RequestPermissions(this, permissions, permissionRequestCode);
                    }
                }
            }
            catch
            {
                // A failure while checking or requesting is treated as a refusal, so the user is
                // told that authorization is needed and the screen closes.
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }

        /// <summary>
        /// Receives the outcome of the request made in GetPermission. If any permission was denied,
        /// one of three paths follows: send the user to the app settings for storage, send the user
        /// there for the camera, or ask again after a delay. Any exception shows a toast and closes
        /// the screen.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                // Forwarding the result to Xamarin.Essentials first lets its own permission
                // requests finish. The base call follows.
                Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                // This stays false unless the request code matches and at least one grant result
                // is Denied. Otherwise nothing more happens.
                bool needToSetting = false;
                if (permissionRequestCode == requestCode)
                {
                    for (int i = 0; i < grantResults.Length; i++)
                    {
                        if (grantResults[i] == Permission.Denied)
                        {
                            needToSetting = true;
                            break;
                        }
                    }
                }
                if (needToSetting)
                {
                    // After a denial, a flag is false only when the dialog gives no rationale and
                    // the permission is still not granted. The system reports that state once
                    // "don't ask again" has been chosen, so asking again would not show a dialog.
                    bool flagRead = ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.ReadExternalStorage) || ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted;
                    bool flagWrite = ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.WriteExternalStorage) || ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
                    bool flagPhoto = ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera) || ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
                    // If both storage permissions are blocked this way, the settings page is
                    // opened with priority. The camera is checked only when at least one storage
                    // permission can still be obtained.
                    if (flagRead == false && flagWrite == false)
                    {
                        Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”权限\r\n以便进行料型图片处理操作", ToastLength.Long).Show();
                        Intent intent = new Intent();
                        intent.AddFlags(ActivityFlags.NewTask);
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            // APPLICATION_DETAILS_SETTINGS with a "package:" URI opens this app's
                            // own page in the system settings, where the user can grant
                            // permissions by hand.
                            intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Uri.FromParts("package", PackageName, null));
                        }
                        else if (Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                        {
                            intent.SetAction(Intent.ActionView);
                            intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            intent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }
                        StartActivity(intent);
                        DoFinish();
                    }
                    else
                    {
                        // Storage can still be obtained, so a blocked camera permission is the
                        // next reason to send the user to settings.
                        if (flagPhoto == false)
                        {
                            Toast.MakeText(ApplicationContext, "请手动授权“相机”权限\r\n以便进行料型图片选择操作", ToastLength.Long).Show();
                            Intent intent = new Intent();
                            intent.AddFlags(ActivityFlags.NewTask);
                            if (Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                            {
                                intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                                intent.SetData(Uri.FromParts("package", PackageName, null));
                            }
                            else if (Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                            {
                                intent.SetAction(Intent.ActionView);
                                intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                                intent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                            }
                            StartActivity(intent);
                            DoFinish();
                        }
                        else
                        {
                            Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”和“相机”权限\r\n以便操作料型图片", ToastLength.Long).Show();
                            // Every denied permission can still be asked for, so a combined toast
                            // is shown and the request is made again after 2000 ms. This loop goes
                            // on until the user grants everything or picks "don't ask again".
                            new Handler().PostDelayed(delegate ()
                            {
                                GetPermission();
                            }, 2000);
                        }
                    }
                }
            }
            catch
            {
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }

        //======================================================
        [JavascriptInterface]
        [Export]
        public void cuiMainMaterialCenterPublishLoadHtml()
        {
            // Answers the page's load call by pushing the type, size and thickness to its
            // showMainMaterialCenterPublishMsg function, joined with "?". If the type is blank, an
            // empty string is sent. For type "T1", size "S" and thickness "2" the argument is the
            // escaped form of "T1?S?2".
            RunOnUiThread(() =>
            {
                if (!string.IsNullOrWhiteSpace(cuiMainMaterialCenterPublishAgentKindType))
                {
                    // The joined text is escaped before it goes inside the single-quoted script
                    // literal, so a quote or backslash in a field cannot end the literal early.
                    wvMainMaterialCenterPublish.EvaluateJavascript("showMainMaterialCenterPublishMsg('" + ToJsStringContent(cuiMainMaterialCenterPublishAgentKindType + "?" + cuiMainMaterialCenterPublishAgentKindSize + "?" + cuiMainMaterialCenterPublishAgentKindThickness) + "')", null);
                }
                else
                {
                    wvMainMaterialCenterPublish.EvaluateJavascript("showMainMaterialCenterPublishMsg('')", null);
                }
            });
        }

        private static string ToJsStringContent(string value)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in value ?? "")
            {
                // Only plain ASCII letters and digits pass through. Non-ASCII letters such as CJK
                // characters are escaped too, which the script literal decodes back to the same
                // text.
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    sb.Append(c);
                }
                else
                {
                    // A character outside the Basic Multilingual Plane is a surrogate pair in C#,
                    // so it gives two escapes. A JavaScript string joins them back into one
                    // character.
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Called by the page with the form contents as "level&amp;fansCount&amp;store". It checks
        /// the stored login, validates the fields, checks the user through CuiUser and inserts the
        /// listing through CuiMaterial. On success it may also post to group chat, adds one contact
        /// credit and closes the screen.
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiDoMainMaterialCenteraPublish(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The "AldeRoInfo" preferences hold the logged-in phone number, the account kind
                // and the contact counters that are read and updated below.
                ISharedPreferences mySharedPreferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string cuiUserName = mySharedPreferences.GetString("cuiUserName", "");
                string cuiIsAccount = mySharedPreferences.GetString("cuiIsAccount", "");
                // The message must have at least three "&"-separated parts, or indexing throws
                // inside the UI-thread action. Each part has every space, CR, LF and tab removed,
                // including those inside the text, so " a b " becomes "ab".
                string cuiMainMaterialcenterPublishAgentKindLevel = returnMsg.Split("&")[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiMainMaterialCenterPublishAgentKindFansCount = returnMsg.Split("&")[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiMainMaterialCenterPublishAgentKindStore = returnMsg.Split("&")[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The stored user name must be an 11-character string: "1", then one character
                // from the bracket class, then nine digits. Anything else, or a missing name,
                // clears the login and opens the login screen.
                if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    // Fans count and store must be non-empty, and the level must be 5 to 100
                    // characters long after the whitespace is stripped. A 4-character level fails,
                    // and so does a 101-character one.
                    if (cuiMainMaterialCenterPublishAgentKindFansCount != "" && cuiMainMaterialcenterPublishAgentKindLevel.Length >= 5 && cuiMainMaterialcenterPublishAgentKindLevel.Length <= 100 && cuiMainMaterialCenterPublishAgentKindStore != "")
                    {
                        CuiUser cuiUser = new CuiUser();
                        string cuiUserResult = cuiUser.CheckUserName(cuiUserName);
                        // Only "cuiokuser" goes on to the insert. "cuinouser" and any other reply
                        // both lead to ToLoginActivity.
                        if (cuiUserResult == "cuiokuser")
                        {
                            CuiMaterial cuiMaterial = new CuiMaterial();
                            // The order of this array is what InsertMaterial receives: user, guid,
                            // factory name, level, fans count, store.
                            string[] materialArr = { cuiUserName, cuiMainMaterialCenterPublishAgentKindGuid, cuiMainMaterialCenterPublishFactoryName, cuiMainMaterialcenterPublishAgentKindLevel, cuiMainMaterialCenterPublishAgentKindFansCount, cuiMainMaterialCenterPublishAgentKindStore };
                            string cuiMaterialResult = cuiMaterial.InsertMaterial(materialArr);
                            if (cuiMaterialResult == "cuiok")
                            {
                                // The compressed copies in GarvaTra/Temp are cleared only after
                                // the insert succeeds. A failed publish keeps them for a retry.
                                FileUtils.DelFileInDirectory(Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp");
                                // Only account kinds "2", "3" and "4" have the listing copied to
                                // group chat. Whatever the chat insert returns, the publish has
                                // already succeeded, so each branch shows a success toast.
                                if (cuiIsAccount == "2" || cuiIsAccount == "3" || cuiIsAccount == "4")
                                {
                                    string[] chatMaterialArr = { cuiUserName, cuiMainMaterialCenterPublishFactoryName };
                                    string cuiChatMaterialMsgResult = cuiMaterial.InsertChatMaterialMsg(chatMaterialArr);
                                    if (cuiChatMaterialMsgResult == "cuiok")
                                    {
                                        Toast.MakeText(ApplicationContext, "发布成功，已为您同步至群聊，祝生意兴隆！", ToastLength.Short).Show();
                                    }
                                    else
                                    {
                                        //如果插入群聊失败，也没必要返回到主界面了，同步失败
                                        Toast.MakeText(ApplicationContext, "发布成功，未能同到至群聊，祝生意兴隆！", ToastLength.Short).Show();
                                    }
                                }
                                else
                                {
                                    Toast.MakeText(ApplicationContext, "发布成功，祝生意兴隆！\r\n会员特权将会同步此料型至群聊哟！\r\n已为您赠送1次额外联系次数...", ToastLength.Short).Show();
                                }
                                ISharedPreferencesEditor editor = mySharedPreferences.Edit();
                                string cuiCallPhoneCount = mySharedPreferences.GetString("cuiCallPhoneCount", "");
                                // Adds one contact credit after each successful publish. A stored
                                // count of "3" becomes "4". A blank count or a negative one such
                                // as "-1" resets the count to "1" instead. A non-numeric value
                                // makes Convert.ToInt32 throw.
                                if (!string.IsNullOrWhiteSpace(cuiCallPhoneCount) && Convert.ToInt32(cuiCallPhoneCount) >= 0)
                                {
                                    editor.PutString("cuiCallPhoneCount", Convert.ToString(Convert.ToInt32(cuiCallPhoneCount) + 1));
                                    editor.Apply();
                                }
                                else
                                {
                                    string cuiShortTime = mySharedPreferences.GetString("cuiShortTime", "");
                                    // When the counter starts over at "1", cuiCallPhoneTime is set
                                    // to the stored cuiShortTime, which ties the fresh count to
                                    // that value.
                                    editor.PutString("cuiCallPhoneCount", "1");
                                    editor.PutString("cuiCallPhoneTime", cuiShortTime);
                                    editor.Apply();
                                }
                                // The screen closes only after a successful insert. On failure the
                                // page stays open with its data, so the user can retry.
                                DoFinish();
                            }
                            else if (cuiMaterialResult == "cuino")
                            {
                                // "cuino" and any other reply only show a toast. Nothing is
                                // deleted, and the screen stays open.
                                Toast.MakeText(ApplicationContext, "发布失败，请重试...", ToastLength.Short).Show();
                            }
                            else
                            {
                                Toast.MakeText(ApplicationContext, "发布出错，请重试...", ToastLength.Short).Show();
                            }
                        }
                        else if(cuiUserResult == "cuinouser")
                        {
                            //删除无效配置，跳转到登录，注册，忘记密码界面
                            ToLoginActivity();
                        }
                        else
                        {
                            //删除无效配置，跳转到登录，注册，忘记密码界面
                            ToLoginActivity();
                        }
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "请补充提交的料型信息", ToastLength.Short).Show();
                    }
                }
                else
                {
                    //删除无效配置，跳转到登录，注册，忘记密码界面
                    ToLoginActivity();
                }
            });
        }

        /// <summary>
        /// Lets the page show a native toast. The text first has all spaces, CR, LF and tab
        /// characters removed, including those between words.
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                string toastMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, toastMsg, ToastLength.Short).Show();
            });
        }

        private void ToLoginActivity()
        {
            // The stored user data is cleared first so the login screen does not find the rejected
            // account. This activity is then closed with a fade.
            systemSet.ClearUserInfo(this);
            Intent intentLogin = new Intent(this, typeof(LoginActivity));
            StartActivity(intentLogin);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        //======================================================
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Handles the return from the image chooser or camera opened for the page's file
            // input. The WebView waits for its ValueCallback, and a null value reports a cancel.
            // Every path ends by clearing the raw camera folder.
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an OK result with the chooser's request code delivers files. Any other OK
            // result just clears the camera folder.
            if (resultCode == Result.Ok)
            {
                if (requestCode == StaticClass.systemChooseFileResultCode)
                {
                    // With no callback waiting, there is no one to deliver to, so the method
                    // returns before the camera folder is cleared.
                    if (StaticClass.systemChooseFile == null && StaticClass.systemChooseFileNew == null)
                    {
                        return;
                    }
                    // The single result URI is used only by the pre-Lollipop callback. The newer
                    // path reads the whole Intent in OnActivityResultAboveL.
                    var result = data == null ? null : data.Data;
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        if (StaticClass.systemChooseFileNew != null)
                        {
                            // On Lollipop and later the array-based callback is used, filled by
                            // OnActivityResultAboveL, which also clears the callback afterwards.
                            OnActivityResultAboveL(data);
                            //消除拍照的临时文件
                            DelCameraCacheFile();
                        }
                        else
                        {
                            //消除拍照的临时文件
                            DelCameraCacheFile();
                        }
                    }
                    else
                    {
                        if (StaticClass.systemChooseFile != null)
                        {
                            // Before Lollipop the callback takes a single Uri. It is set to null
                            // after use so the next chooser request gets a new one.
                            StaticClass.systemChooseFile.OnReceiveValue(result);
                            StaticClass.systemChooseFile = null;

                            //消除拍照的临时文件
                            DelCameraCacheFile();
                        }
                        else
                        {
                            //消除拍照的临时文件
                            DelCameraCacheFile();
                        }
                    }
                }
                else
                {
                    //消除拍照的临时文件
                    DelCameraCacheFile();
                }
            }
            else
            {
                // A cancel or failure still has to answer the waiting callback with null.
                // Otherwise the page's file input would not hear back for that request.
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
                //消除拍照的临时文件
                DelCameraCacheFile();
            }
        }

        /// <summary>
        /// Builds the Uri array for the Lollipop-and-later callback. Each image that can be
        /// resolved to an existing file is compressed and saved as a new JPEG in the Temp folder
        /// under the app's external storage root. The original URI is used only when compression
        /// returns null. Picks without a data Intent are treated as a camera shot located through
        /// StaticClass. The callback is always invoked and cleared, and in the catch it receives
        /// whatever results were built before the failure.
        /// </summary>
        private void OnActivityResultAboveL(Intent data)
        {
            Uri[] results = null;
            try
            {
                // A non-null Intent means a pick from the gallery or files. A null one is the
                // normal return from a camera capture that wrote to a preset URI.
                if (data != null)
                {
                    string s = data.DataString;
                    if (s != null)
                    {
                        Uri uri = Uri.Parse(s);
                        string myFilePath = "";
                        string cameraRootPath = "";
                        string cameraSavePath = "";
                        string cameraFileName = "";
                        string cameraFileAllName = "";
                        // A URI from this app's FileProvider is mapped back to a file path by
                        // replacing the provider prefix with the primary external storage root.
                        // For example, ".../external_files/GarvaTra/Camera/a.jpg" becomes
                        // "/storage/emulated/0/GarvaTra/Camera/a.jpg".
                        if (s.Contains("content://com.garvatra.aldero.fileProvider/external_files"))
                        {
                            //拍照带回的uri是有无效的路径的，需要分割去除
                            myFilePath = s.Replace("content://com.garvatra.aldero.fileProvider/external_files", "/storage/emulated/0");
                            // The root and Temp folders are created below before saving, so the
                            // first save does not fail for lack of a folder.
                            cameraRootPath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                            cameraSavePath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                            // The file name uses the current Unix time in milliseconds, so each
                            // compressed copy gets its own name inside GarvaTra/Temp.
                            cameraFileName = "GarvaTraOtherCamera_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            cameraFileAllName = cameraSavePath + Java.IO.File.Separator + cameraFileName;
                        }
                        else
                        {
                            //需要对相册带回的文件进行压缩，另存
                            myFilePath = UriUtils.GetUriToRealPath(this, uri);
                            cameraRootPath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                            cameraSavePath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                            cameraFileName = "GarvaTraMaterial_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            cameraFileAllName = cameraSavePath + Java.IO.File.Separator + cameraFileName;
                        }
                        // SetMkdir is called on the root first and then on Temp, since Temp sits
                        // inside the root.
                        FileUtils.SetMkdir(cameraRootPath);
                        FileUtils.SetMkdir(cameraSavePath);
                        // If the path cannot be resolved, or the file is missing or is not a file,
                        // results stays null for this pick, and the callback then receives null.
                        if (!TextUtils.IsEmpty(myFilePath))
                        {
                            Java.IO.File file = new Java.IO.File(myFilePath);
                            if (file.Exists() && file.IsFile)
                            {
                                Bitmap bitm = FileUtils.GetCompressBitmap(myFilePath);
                                if (bitm != null)
                                {
                                    Java.IO.File saveFilePath = FileUtils.SaveBitmapToFile(bitm, cameraFileAllName);
                                    results = new Uri[] { Uri.FromFile(saveFilePath) };
                                }
                                else
                                {
                                    // If compression gives no bitmap, the page gets the source
                                    // content URI as it is.
                                    results = new Uri[] { uri };
                                }
                            }
                        }
                    }
                    //多张
                    ClipData clipData = data.ClipData;
                    // A multi-select fills ClipData. When it is present, it replaces any single
                    // result built from DataString above.
                    if (clipData != null)
                    {
                        if (clipData.ItemCount < 1)
                        {
                            Toast.MakeText(ApplicationContext, "请上传描述信息的图片", ToastLength.Short).Show();
                        }
                        else if (clipData.ItemCount > 6)
                        {
                            Toast.MakeText(ApplicationContext, "最多选择6张图片", ToastLength.Short).Show();
                        }
                        else
                        {
                            // The array has one slot per picked item. An item whose path cannot be
                            // resolved or whose file is missing leaves its slot null.
                            results = new Uri[clipData.ItemCount];
                            for (int i = 0; i < clipData.ItemCount; i++)
                            {
                                Uri uri = clipData.GetItemAt(i).Uri;//获取图片路径
                                string myFilePath = UriUtils.GetUriToRealPath(this, uri);
                                string cameraRootPath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                                string cameraSavePath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                                string cameraFileName = "GarvaTraMaterial_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                                string cameraFileAllName = cameraSavePath + Java.IO.File.Separator + cameraFileName;
                                FileUtils.SetMkdir(cameraRootPath);
                                FileUtils.SetMkdir(cameraSavePath);
                                // Each item is compressed under its own millisecond timestamp.
                                // Items handled within the same millisecond get the same name.
                                if (!TextUtils.IsEmpty(myFilePath))
                                {
                                    Java.IO.File file = new Java.IO.File(myFilePath);
                                    if (file.Exists() && file.IsFile)
                                    {
                                        Bitmap bitm = FileUtils.GetCompressBitmap(myFilePath);
                                        if (bitm != null)
                                        {
                                            Java.IO.File saveFilePath = FileUtils.SaveBitmapToFile(bitm, cameraFileAllName);
                                            results[i] = Uri.FromFile(saveFilePath);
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
                    //拍照单张，直接压缩回调即可
                    if (StaticClass.cameraPhotoUri != null)
                    {
                        // A camera shot from the app's FileProvider is mapped to a path the same
                        // way as the DataString case above.
                        Uri uri = StaticClass.cameraPhotoUri;
                        string myFilePath = "";
                        if (uri.ToString().Contains("content://com.garvatra.aldero.fileProvider/external_files"))
                        {
                            myFilePath = uri.ToString().Replace("content://com.garvatra.aldero.fileProvider/external_files", "/storage/emulated/0");
                        }
                        else
                        {
                            // A URI from outside the provider is cut down to the part starting at
                            // "GarvaTra" and rebased on "/storage/emulated/0/". The URI must
                            // contain "GarvaTra", or Remove throws and the outer catch takes over.
                            int cuiStartIndex = uri.ToString().IndexOf("GarvaTra");
                            string cuiValue = uri.ToString().Remove(0, cuiStartIndex);
                            myFilePath = "/storage/emulated/0/" + cuiValue;
                        }
                        // Camera copies use the "GarvaTraCamera_" prefix in the same Temp folder.
                        // That keeps them apart from gallery picks ("GarvaTraMaterial_") and
                        // provider URIs that arrive with data ("GarvaTraOtherCamera_").
                        string cameraRootPath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                        string cameraSavePath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                        string cameraFileName = "GarvaTraCamera_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        string cameraFileAllName = cameraSavePath + Java.IO.File.Separator + cameraFileName;
                        FileUtils.SetMkdir(cameraRootPath);
                        FileUtils.SetMkdir(cameraSavePath);
                        if (!TextUtils.IsEmpty(myFilePath))
                        {
                            Java.IO.File file = new Java.IO.File(myFilePath);
                            if (file.Exists() && file.IsFile)
                            {
                                Bitmap bitm = FileUtils.GetCompressBitmap(myFilePath);
                                if (bitm != null)
                                {
                                    Java.IO.File saveFilePath = FileUtils.SaveBitmapToFile(bitm, cameraFileAllName);
                                    results = new Uri[] { Uri.FromFile(saveFilePath) };
                                }
                                else
                                {
                                    results = new Uri[] { uri };
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no stored URI, the stored string path is tried. If both are null,
                        // results stays null and the callback receives null.
                        if (StaticClass.cameraPhotoPath != null)
                        {
                            // The saved path string is parsed as a Uri so that UriUtils can
                            // resolve it the same way as a gallery pick.
                            Uri uri = Uri.Parse(StaticClass.cameraPhotoPath);//获取图片路径
                            string myFilePath = UriUtils.GetUriToRealPath(this, uri);
                            string cameraRootPath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra";
                            string cameraSavePath = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                            string cameraFileName = "GarvaTraCamera_" + System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            string cameraFileAllName = cameraSavePath + Java.IO.File.Separator + cameraFileName;
                            FileUtils.SetMkdir(cameraRootPath);
                            FileUtils.SetMkdir(cameraSavePath);
                            if (!TextUtils.IsEmpty(myFilePath))
                            {
                                Java.IO.File file = new Java.IO.File(myFilePath);
                                if (file.Exists() && file.IsFile)
                                {
                                    Bitmap bitm = FileUtils.GetCompressBitmap(myFilePath);
                                    if (bitm != null)
                                    {
                                        Java.IO.File saveFilePath = FileUtils.SaveBitmapToFile(bitm, cameraFileAllName);
                                        results = new Uri[] { Uri.FromFile(saveFilePath) };
                                    }
                                    else
                                    {
                                        results = new Uri[] { uri };
                                    }
                                }
                            }
                        }
                    }
                }
                //最后一定要记得回调
                StaticClass.systemChooseFileNew.OnReceiveValue(results);
                // Clearing the static callback matters, because OnActivityResult uses a null
                // systemChooseFileNew to tell that nothing is waiting.
                StaticClass.systemChooseFileNew = null;
            }
            catch
            {
                //最后一定要记得回调
                StaticClass.systemChooseFileNew.OnReceiveValue(results);
                // The catch repeats the callback so an exception while decoding or saving still
                // answers the page, with any results made so far.
                StaticClass.systemChooseFileNew = null;
            }
        }
        /// <summary>
        /// 删除拍照临时文件夹下的文件夹及文件
        /// </summary>
        public void DelCameraCacheFile()
        {
            try
            {
                // The GarvaTra/Camera folder holds raw camera shots. The compressed copies in Temp
                // are what the page keeps, so the raw folder is emptied after every result.
                FileUtils.DelCameraFileInDirectory(Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Camera");
            }
            catch
            {
                //目的是异常处理
            }
        }


        /// <summary>
        /// Handles the toolbar navigation button. When the page reports an enlarged image, the
        /// button closes that image and leaves the screen open.
        /// </summary>
        public void OnClick(View v)
        {
            // bigImg is compared as the exact string "1" set through cuiCheckBigImg. Any other
            // value counts as no enlarged image.
            if (bigImg == "1")
            {
                wvMainMaterialCenterPublish.EvaluateJavascript("showHiddenBigImg()", null);
                // The flag is reset here as well as in the page, so a second press closes the
                // screen even if the page does not report back.
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }

        /// <summary>
        /// The page reports its enlarged-image state here. The value is stored after all whitespace
        /// is removed, so " 1\n" counts as "1".
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The write happens on the UI thread, where OnClick and OnKeyDown also read the
                // flag.
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }

        //用户Back返回上层时
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only the Down event of the Back key is handled here. Other keys go straight to the
            // base handler.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                // With an enlarged image open, Back closes the image, and returning true stops the
                // system from also finishing the activity.
                if (bigImg == "1")
                {
                    wvMainMaterialCenterPublish.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    return true;
                }
                else
                {
                    // With no enlarged image, the screen is finished here, and the event then also
                    // goes to the base handler.
                    DoFinish();
                }
            }
            // Keys other than Back, and the Back press that already ran DoFinish, fall through to
            // the normal handling.
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Every way out of this screen goes through here, so the fade and the WebView cleanup
        /// happen on each exit.
        /// </summary>
        private void DoFinish()
        {
            // Finish only schedules the activity to close, so the transition and the WebView
            // cleanup that follow still run in this call.
            Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // The WebView is handed to SystemSet for cleanup after Finish, when the page no longer
            // needs to run.
            systemSet.DestroyWebView(wvMainMaterialCenterPublish);
        }
    }
}
