/*
 * Hosts a WebView form for publishing a business-circle listing. OnCreate loads a local HTML asset
 * only when the intent type is "0", registers this activity as the page's JavaScript object "cui",
 * and schedules a storage and camera permission check. The page then calls back in several ways.
 * It asks for the last saved region, submits the '&'-joined form, shows toasts, reports whether an
 * enlarged picture is open, and sets a result. Submission validates the fields and the stored
 * login, calls CuiUser and CuiUserSupplier, and on success clears temp pictures, updates a counter
 * in shared preferences and closes. Picture picks answer the WebView file-chooser callbacks held
 * in StaticClass, compressing each picture into a temp folder first. The static bigImg flag lets
 * Back or the toolbar close an enlarged picture before leaving, and DoFinish, which also destroys
 * the WebView, handles each close shown here.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AldeRo.CuiClass;
using AldeRo.WeiUser;
using AldeRo.WeiUserSupplier;
using Java.IO;
using Xamarin.Essentials;
using static Android.Views.View;
using Environment = Android.OS.Environment;

namespace AldeRo
{
    /// <summary>
    /// Listing these configuration changes means rotation, screen-size and keyboard changes do not
    /// recreate the activity, so the WebView keeps its loaded page and form contents across them.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.SmallestScreenSize | ConfigChanges.KeyboardHidden)]
    public class MainBusinessCenterActivity : AppCompatActivity, IOnClickListener
    {
        /// <summary>
        /// The same three-entry array is both checked one by one and passed whole to the permission
        /// request.
        /// </summary>
        private readonly string[] permissions = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage, Manifest.Permission.Camera };//添加授权读写/相机权限
        /// <summary>
        /// Holds only the permissions found not granted; GetPermission clears it before each check
        /// so repeated checks do not pile up entries.
        /// </summary>
        private readonly List<string> permissionList = new List<string>();//请求授权权限
        /// <summary>
        /// Results are matched against this code; a result with any other code never sets the
        /// denied flag.
        /// </summary>
        private static readonly int permissionRequestCode = 100;//请求权限码
        /// <summary>
        /// Used before base.OnCreate, to clear login data in ToLoginActivity, and to destroy the
        /// WebView in DoFinish.
        /// </summary>
        private readonly SystemSet systemSet = new SystemSet();
        /// <summary>
        /// Configures the WebView with the asset URL once in OnCreate.
        /// </summary>
        private readonly CuiWebView cuiWebView = new CuiWebView();
        private WebView wvMainBusinessCenter;
        /// <summary>
        /// Static, so every instance of this activity sees the same value; "1" means an enlarged
        /// picture is open, written by cuiCheckBigImg and reset to "0" by OnClick and OnKeyDown.
        /// </summary>
        public static string bigImg = "0";
        private string cuiMainBusinessCenterMsg = "";
        /// <summary>
        /// Replaced in OnCreate by the intent extra; a missing extra gives null, which does not
        /// equal "0", so the screen closes.
        /// </summary>
        private string cuiMainBusinessCenterType = "0";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials is initialised with this activity; OnRequestPermissionsResult
            // forwards results to Platform to match this call.
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainbusinesscenter);
            //标题栏
            var cuiToolBar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.cuiToolBar);
            // Title and subtitle are blanked so the toolbar text does not compete with the
            // TextView label set further down.
            cuiToolBar.Title = "";
            cuiToolBar.Subtitle = "";
            SetSupportActionBar(cuiToolBar);
            // The navigation icon is routed to this class's OnClick, which shares the
            // enlarged-picture handling with the Back key.
            cuiToolBar.SetNavigationOnClickListener(this);
            //type
            var type = Intent.GetStringExtra("cuiMainBusinessCenterValue");
            // The type read from the intent decides which page loads; only "0" is accepted below.
            cuiMainBusinessCenterType = type;
            var cuiBtnMsg = "";
            wvMainBusinessCenter = FindViewById<WebView>(Resource.Id.wvMainBusinessCenter);
            // Stays empty unless the type is "0", and the WebView is never given it in that case
            // because the method returns first.
            var cuiLoadFileName = "";
            // Only type "0" loads the publish form. Any other value closes the screen.
            if (cuiMainBusinessCenterType == "0")
            {
                // This label is written to the cuiMainBusinessCenterType TextView once the WebView
                // is set up.
                cuiBtnMsg = "发布商圈";
                cuiLoadFileName = "file:///android_asset/mainbusinesscentera.html";
            }
            else
            {
                // Closing here happens before the WebView is configured or bound to "cui", and the
                // return skips the rest of the setup.
                DoFinish();
                return;
            }
            //设置WebView
            cuiWebView.SetWebView(this, wvMainBusinessCenter, cuiLoadFileName);
            // The page calls the methods marked JavascriptInterface through the name "cui". They
            // run on a WebView thread, which is why each one moves its work to the UI thread.
            wvMainBusinessCenter.AddJavascriptInterface(this, "cui");//绑定
            // Reached only for type "0", so the label always reads the publish text shown above.
            FindViewById<TextView>(Resource.Id.cuiMainBusinessCenterType).Text = cuiBtnMsg;
            // The permission check is started last, after the page has begun loading.
            CuiActivityLoad();
        }
        private void CuiActivityLoad()
        {
            // The permission check waits 0.1 seconds after OnCreate.
            new Handler().PostDelayed(() => { GetPermission(); }, 100);//延迟0.1秒执行
        }
        /// <summary>
        /// Collects the permissions not yet granted and asks for them; below Android 6.0 runtime
        /// permissions do not exist, so nothing happens there. Any exception shows a toast and
        /// closes the screen.
        /// </summary>
        private void GetPermission()
        {
            try
            {
                // Runtime permission checks apply from Android 6.0 (M) onward.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    permissionList.Clear();
                    for (int i = 0; i < permissions.Length; i++)
                    {
                        if (ContextCompat.CheckSelfPermission(this, permissions[i]) != Permission.Granted)
                        {
                            permissionList.Add(permissions[i]);
                        }
                    }
                    // The request is made only when at least one of the three permissions is
                    // missing.
                    if (permissionList.Count > 0)
                    {
                        // The full three-entry array is requested, not just the missing entries,
                        // so OnRequestPermissionsResult receives one result for each of the three.
                        ActivityCompat.RequestPermissions(this, permissions, permissionRequestCode);
                    }
                }
            }
            catch
            {
                // A toast saying authorisation is needed before publishing, followed by closing
                // the screen.
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }
        //接收授权
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                // Xamarin.Essentials is given the result first so any permission request it made
                // itself can complete.
                Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                // Stays false for other request codes and when every entry was granted, in which
                // case the method does nothing further.
                bool hasPermissionDismiss = false;
                if (permissionRequestCode == requestCode)
                {
                    for (int i = 0; i < grantResults.Length; i++)
                    {
                        // The first denied entry found stops the scan.
                        if (grantResults[i] == Permission.Denied)
                        {
                            hasPermissionDismiss = true;
                            break;
                        }
                    }
                }
                // Each flag below is true when the permission is already granted or the system
                // would still show a rationale, meaning it can be asked again; false means denied
                // with no further prompt.
                if (hasPermissionDismiss)                {
                    // Read-storage state: granted, or still askable.
                    bool cuiReadExternalStorage = ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.ReadExternalStorage) || ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted;
                    // Write-storage state: granted, or still askable.
                    bool cuiWriteExternalStorage = ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.WriteExternalStorage) || ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
                    // Despite its name, this flag holds the camera state only.
                    bool cuiWriteExternalStorageAndReadExternalStorage = ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera) || ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
                    // ShouldShowRequestPermissionRationale returning false after a denial means
                    // the system will not ask again, so the user is sent to the app's settings
                    // page and this screen closes.
                    if (!cuiReadExternalStorage && !cuiWriteExternalStorage)
                    {
                        // Reached only when both read and write storage are past asking; if only
                        // one of the two is, control moves to the camera check or the retry branch
                        // instead.
                        Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”权限\r\n以便进行商圈图片处理操作", ToastLength.Long).Show();
                        Intent intent = new Intent();
                        // On Gingerbread and later the intent is replaced on the next branch, so
                        // this flag travels only with the Froyo-era intent.
                        intent.AddFlags(ActivityFlags.NewTask);
                        // From Gingerbread on, the app-details settings screen is opened for this
                        // package through a "package:" URI built from PackageName.
                        if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
                        }
                        else if (Android.OS.Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
                        {
                            intent.SetAction(Intent.ActionView);
                            intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            intent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }
                        // The settings screen opens and this screen closes; the user must reopen
                        // publishing after changing permissions.
                        StartActivity(intent);
                        DoFinish();
                    }
                    else if (!cuiWriteExternalStorageAndReadExternalStorage)
                    {
                        // Storage is granted or still askable, but the camera is past asking, so
                        // only the camera is sent to settings.
                        Toast.MakeText(ApplicationContext, "请手动授权“相机”权限\r\n以便进行商圈图片选择操作", ToastLength.Long).Show();
                        Intent intent = new Intent();
                        intent.AddFlags(ActivityFlags.NewTask);
                        if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                        {
                            intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
                        }
                        else if (Android.OS.Build.VERSION.SdkInt <= BuildVersionCodes.Froyo)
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
                        // Every denied permission can still be asked, so the request is repeated
                        // after 2 seconds; this repeats for as long as the user keeps denying
                        // without choosing not to be asked again.
                        Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”和“相机”权限\r\n以便操作商圈图片", ToastLength.Long).Show();
                        new Handler().PostDelayed(() => { GetPermission(); }, 2000);//延迟2秒执行
                    }
                }
            }
            catch
            {
                // Any exception while handling the result shows the same authorisation toast and
                // closes the screen.
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short).Show();
                DoFinish();
            }
        }
        //加载商圈A
        [Java.Interop.Export]
        [JavascriptInterface]
        public void cuiMainBusinessCenterALoadHtml()
        {
            // WebView methods such as EvaluateJavascript must run on the UI thread, which is why
            // the work is posted there.
            RunOnUiThread(() =>
            {
                // The "AldeRoInfo" preferences hold the login number and the three address keys
                // that cuiDoMainBusinessCentera saves after a valid form.
                ISharedPreferences preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiAddressA = preferences.GetString("cuiMainBusinessCenterAddressA", "");
                var cuiAddressB = preferences.GetString("cuiMainBusinessCenterAddressB", "");
                var cuiAddressC = preferences.GetString("cuiMainBusinessCenterAddressC", "");
                // Province and city must both be stored before the saved address is shown. The
                // district may be empty, which gives "province,city,".
                if (!string.IsNullOrWhiteSpace(cuiAddressA) && !string.IsNullOrWhiteSpace(cuiAddressB))
                {
                    // Backslashes are escaped first and single quotes second, so the text can sit
                    // inside the single-quoted JavaScript argument. Doing it the other way round
                    // would double the backslashes added for the quotes.
                    var cuiAddressMsg = (cuiAddressA + "," + cuiAddressB + "," + cuiAddressC).Replace("\\", "\\\\").Replace("'", "\\'");
                    // For example, stored values "P", "Q" and "" produce the call
                    // showMainBusinessCenterAMsg('P,Q,').
                    wvMainBusinessCenter.EvaluateJavascript("showMainBusinessCenterAMsg('" + cuiAddressMsg + "')", null);
                }
                else
                {
                    // A fixed placeholder is sent when no complete saved address exists, so the
                    // page always gets a reply.
                    wvMainBusinessCenter.EvaluateJavascript("showMainBusinessCenterAMsg('暂无记录')", null);
                }
            });
        }
        //处理提交商圈信息
        [Java.Interop.Export]
        [JavascriptInterface]
        public void cuiDoMainBusinessCentera(string returnMsg)
        {
            // All reading, validation, saving and network calls below run on the UI thread inside
            // this one posted action.
            RunOnUiThread(() =>
            {
                ISharedPreferences preferences = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                // An empty default means no stored login, which fails the phone-number check and
                // leads to the login screen.
                var cuiUserName = preferences.GetString("cuiUserName", "");//手机号
                // The form posts eight fields joined by '&' in a fixed order: status, business
                // name, product name, province, city, district, full address, short address. Every
                // field has spaces, tabs and line breaks removed, so "Guang dong" is stored as
                // "Guangdong".
                var cuiBusinessStatus = returnMsg.Split('&')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiBusinessName = returnMsg.Split('&')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiProdName = returnMsg.Split('&')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiProvince = returnMsg.Split('&')[3].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiCity = returnMsg.Split('&')[4].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The district is optional; an empty value still passes validation because only
                // its length, up to 20, is checked.
                var cuiDistrict = returnMsg.Split('&')[5].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The region text is "province-city", or "province-city-district" when a district
                // is given. The check below needs 5 to 40 characters for it, so "AB-CD" (5) passes
                // and "A-B" (3) is refused.
                var cuiBusinessMsg = cuiProvince + "-" + cuiCity;
                // The district has already lost its whitespace, so this test is true exactly when
                // it is non-empty.
                if (!string.IsNullOrWhiteSpace(cuiDistrict))
                {
                    cuiBusinessMsg = cuiProvince + "-" + cuiCity + "-" + cuiDistrict;
                }
                // The full address must be non-empty; it is sent as a separate field from the
                // region text.
                var cuiBusinessAddress = returnMsg.Split('&')[6].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The short address is also required and is sent last in the array below.
                var cuiBusinessSimpleAddress = returnMsg.Split('&')[7].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // Only a mobile number of 11 digits that starts with 1 and then 3 to 9 counts as a
                // logged-in user. An empty or malformed stored number sends the user to login
                // before anything is checked or saved.
                if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), "^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    //检测信息正确性
                    if (cuiBusinessStatus != "" && Convert.ToInt32(cuiBusinessStatus) >= 0 && Convert.ToInt32(cuiBusinessStatus) <= 6 && cuiBusinessName != "" && cuiProdName != "" && cuiBusinessSimpleAddress != "" && cuiProvince != "" && cuiCity != "" && cuiDistrict.Length <= 20 && cuiBusinessMsg.Length >= 5 && cuiBusinessMsg.Length <= 40 && cuiBusinessAddress != "")
                    {
                        //保存商圈地址
                        ISharedPreferencesEditor cuiEditor = preferences.Edit();
                        // The region is saved before the server is contacted, so it prefills the
                        // form next time even when publishing later fails or the login check
                        // rejects the user.
                        cuiEditor.PutString("cuiMainBusinessCenterAddressA", cuiProvince);
                        cuiEditor.PutString("cuiMainBusinessCenterAddressB", cuiCity);
                        cuiEditor.PutString("cuiMainBusinessCenterAddressC", cuiDistrict);
                        // Apply writes the edits in the background without blocking the UI thread.
                        cuiEditor.Apply();
                        //发布商圈
                        CuiUser cuiUser = new CuiUser();
                        // The stored number is checked with the server side through CuiUser; the
                        // returned string decides the branch below.
                        var cuiLoginStatus = cuiUser.CheckUserName(cuiUserName);
                        // Only "cuiokuser" allows publishing. "cuinouser" and any other reply both
                        // clear the login and go to the login screen.
                        if (cuiLoginStatus == "cuiokuser")
                        {
                            CuiUserSupplier cuiUserSupplier = new CuiUserSupplier();
                            // Ten values in a fixed order: the phone number, the eight cleaned
                            // form fields, and the built region text placed between the district
                            // and the full address.
                            string[] cuiBusinessInfo = { cuiUserName, cuiBusinessStatus, cuiBusinessName, cuiProdName, cuiProvince, cuiCity, cuiDistrict, cuiBusinessMsg, cuiBusinessAddress, cuiBusinessSimpleAddress };
                            // The reply string "cuiok" or "cuino" selects the branch; any other
                            // value is treated as an error.
                            var cuiBusinessResult = cuiUserSupplier.InsertBusiness(cuiBusinessInfo);
                            // Temp files, the group-chat share, the counter update and closing the
                            // screen all happen only after "cuiok". After "cuino" or any other
                            // reply the screen stays open with the form intact so the user can
                            // retry.
                            if (cuiBusinessResult == "cuiok")
                            {
                                //删除临时文件
                                FileUtils.DelFileInDirectory(Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao" + File.Separator + "Temp");
                                //发送群聊信息
                                var cuiChat = cuiUserSupplier.InsertChatBusinessMsg(cuiUserName);
                                // A failed chat share does not undo the listing. It only changes
                                // the wording of the success toast.
                                if (cuiChat == "cuiok")
                                {
                                    // Success toast for a listing that was also shared to the
                                    // followed group chats.
                                    Toast.MakeText(ApplicationContext, "发布成功，已为您同步至您关注的群聊，祝生意兴隆！\r\n快去联系户头供货吧...", ToastLength.Short).Show();
                                }
                                else
                                {
                                    // Success toast for a listing whose group-chat share did not
                                    // return "cuiok".
                                    Toast.MakeText(ApplicationContext, "发布成功，未能同到至您关注的群聊，祝生意兴隆！\r\n快去联系户头供货吧...", ToastLength.Short).Show();
                                }
                                //升级权限
                                var cuiCallPhoneCountTemp = preferences.GetString("cuiCallPhoneCount", "");
                                // An existing non-negative count goes up by one, for example "3"
                                // becomes "4". A missing count starts at "1", and the current
                                // cuiShortTime is recorded as cuiCallPhoneTime.
                                if (!string.IsNullOrWhiteSpace(cuiCallPhoneCountTemp) && Convert.ToInt32(cuiCallPhoneCountTemp) >= 0)
                                {
                                    // The editor created for the address is reused, so this Apply
                                    // also writes any of its earlier edits that are still pending.
                                    cuiEditor.PutString("cuiCallPhoneCount", Convert.ToString(Convert.ToInt32(cuiCallPhoneCountTemp) + 1));
                                    cuiEditor.Apply();
                                }
                                else
                                {
                                    // cuiShortTime comes from the same preferences and may be
                                    // empty if it was never stored.
                                    string cuiShortTime = preferences.GetString("cuiShortTime", "");
                                    cuiEditor.PutString("cuiCallPhoneCount", "1");
                                    cuiEditor.PutString("cuiCallPhoneTime", cuiShortTime);
                                    cuiEditor.Apply();
                                }
                                // The screen closes only after the counter has been updated.
                                DoFinish();
                            }
                            else if (cuiBusinessResult == "cuino")
                            {
                                // Publishing returned "cuino": the toast asks the user to retry
                                // and the form stays on screen.
                                Toast.MakeText(ApplicationContext, "发布失败，请重试...", ToastLength.Short).Show();
                            }
                            else
                            {
                                // Any other reply gets a different retry toast; the form also
                                // stays.
                                Toast.MakeText(ApplicationContext, "发布出错，请重试...", ToastLength.Short).Show();
                            }
                        }
                        else if (cuiLoginStatus == "cuinouser")
                        {
                            // A "cuinouser" reply means the stored number is not accepted, so the
                            // login is cleared.
                            ToLoginActivity();
                        }
                        else
                        {
                            // Unknown replies are handled the same way as "cuinouser".
                            ToLoginActivity();
                        }
                    }
                    else
                    {
                        // Any failed field check lands here without saving anything or calling the
                        // server.
                        Toast.MakeText(ApplicationContext, "请补充提交的商圈信息", ToastLength.Short).Show();
                    }
                }
                else
                {
                    // A missing or malformed stored phone number goes to login without validating
                    // the form.
                    ToLoginActivity();
                }
            });
        }
        //显示Toast
        [Java.Interop.Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Spaces, tabs and line breaks are removed from the page's message, so "a b" is
                // shown as "ab".
                var cuiReturnMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, cuiReturnMsg, ToastLength.Short).Show();//短时间
            });
        }
        //转Login页面
        private void ToLoginActivity()
        {
            // The login is cleared before switching so the login screen does not start with the
            // rejected number.
            systemSet.ClearUserInfo(this);//清除登录信息
            Intent intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            // The fade transition has to follow StartActivity to apply to this switch.
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // DoFinish also destroys this WebView, so the page is gone once the login screen
            // opens.
            DoFinish();
        }
        //带值1返回： 
        [Java.Interop.Export]
        [JavascriptInterface]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // This sets the result with the page's message without closing the screen, so the
                // caller receives it whenever the screen finishes.
                Intent intent = new Intent();
                // The caller reads the page's message under the key "cuiMainBusinessValue".
                intent.PutExtra("cuiMainBusinessValue", returnMsg);
                // Each call replaces any earlier result; only the last one set before the screen
                // finishes is delivered.
                SetResult(Result.Ok, intent);
            });
        }
        //接收图片
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                // Only the file-chooser request code is handled; any other successful result just
                // clears the camera cache at the end.
                if (requestCode == StaticClass.systemChooseFileResultCode)
                {
                    // If neither file callback is pending, no chooser from this page is waiting,
                    // so the result is ignored and the camera cache is left alone.
                    if (StaticClass.systemChooseFile == null && StaticClass.systemChooseFileNew == null)
                    {
                        return;
                    }
                    // Camera captures can return no intent data, so result is null then.
                    Android.Net.Uri result = (data == null) ? null : data.Data;
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                    {
                        // From Lollipop on, the array callback systemChooseFileNew is used, and
                        // older versions use the single-URI systemChooseFile. Each callback is
                        // cleared once it has been answered, so a later result cannot reuse it.
                        if (StaticClass.systemChooseFileNew != null)
                        {
                            // OnActivityResultAboveL answers and clears systemChooseFileNew
                            // itself; the return skips the cache cleanup at the end, which has
                            // already run here.
                            this.OnActivityResultAboveL(data);
                            this.DelCameraCacheFile();
                            return;
                        }
                    }
                    else
                    {
                        // Before Lollipop the single-URI callback receives the picked URI
                        // directly, with no compression step.
                        if (StaticClass.systemChooseFile != null)
                        {
                            StaticClass.systemChooseFile.OnReceiveValue(result);
                            StaticClass.systemChooseFile = null;
                            this.DelCameraCacheFile();
                            return;
                        }
                    }
                }
                // Reached when the request code differs or when the callback matching this SDK
                // level is null.
                this.DelCameraCacheFile();
            }
            else
            {
                // On cancel, the pending callback still receives null so the WebView can open the
                // chooser again.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                {
                    if (StaticClass.systemChooseFileNew != null)
                    {
                        // Null tells the WebView no file was chosen and frees the chooser for
                        // another use.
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
                // The camera cache is cleared on cancel as well, so an unused capture does not
                // stay behind.
                this.DelCameraCacheFile();
            }
        }
        /// <summary>
        /// This builds the URI array for the WebView file chooser from one of four sources: a
        /// single picked file, a multi-select ClipData, the camera URI, or the camera path. Each
        /// picture is compressed into GangShangHao/Temp when possible, and the original URI is kept
        /// when compression returns null.
        /// </summary>
        private void OnActivityResultAboveL(Intent data)
        {
            // Stays null when nothing could be resolved; the WebView takes null as no file chosen.
            Android.Net.Uri[] uriArray = null;//多选
            //uri---文件管理
            try
            {
                if (data != null)
                {
                    //data不空
                    string uriString = data.DataString;//选取返回
                    // A single pick arrives as DataString; a multi-pick arrives as ClipData and is
                    // handled further down.
                    if (uriString != null)
                    {
                        //uri不空
                        var cuiUriPath = "";
                        var cuiNewFileHead = "GangShangHaoBusiness_";
                        Android.Net.Uri uri = Android.Net.Uri.Parse(uriString);
                        //获取实际路径
                        if (uriString.Contains("content://com.gangshanghao.aldero.fileProvider/external_files"))
                        {
                            cuiUriPath = uriString.Replace("content://com.gangshanghao.aldero.fileProvider/external_files", "/storage/emulated/0");//替换
                            // Files that come through the file provider get a different name
                            // prefix from album picks.
                            cuiNewFileHead = "GangShangHaoOtherCamera_";
                        }
                        else
                        {
                            // Other URIs are resolved to a file path by UriUtils; an empty result
                            // skips this pick.
                            cuiUriPath = UriUtils.GetUriToRealPath(this, uri);
                        }
                        string cuiUploadPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao";
                        string cuiTempUploadPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao" + File.Separator + "Temp";
                        // File names carry the current Unix time in milliseconds, for example
                        // GangShangHaoBusiness_1700000000000.jpeg.
                        string cuiNewFileName = cuiNewFileHead + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        string cuiNewfilePath = cuiTempUploadPath + File.Separator + cuiNewFileName;
                        // Both folders are created before the compressed copy is written into the
                        // temp folder.
                        FileUtils.SetMkdir(cuiUploadPath);//主目录
                        FileUtils.SetMkdir(cuiTempUploadPath);//临时目录
                        // An unresolved path or a missing file leaves uriArray null for the
                        // single-pick case.
                        if (!Android.Text.TextUtils.IsEmpty(cuiUriPath))
                        {
                            File fileAlbum = new File(cuiUriPath);
                            if (fileAlbum.Exists() && fileAlbum.IsFile)
                            {
                                // GetCompressBitmap returns null when compression fails; the
                                // original URI is then used instead.
                                Bitmap bmpAlbum = FileUtils.GetCompressBitmap(cuiUriPath);//压缩选择图片
                                if (bmpAlbum != null)
                                {
                                    File cuiSaveFileAlbum = FileUtils.SaveBitmapToFile(bmpAlbum, cuiNewfilePath);//保存压缩后图片
                                    // The compressed copy in the temp folder is what the page
                                    // uploads; it is deleted after a successful publish.
                                    uriArray = new[] { Android.Net.Uri.FromFile(cuiSaveFileAlbum) };
                                }
                                else
                                {
                                    uriArray = new[] { uri };
                                }
                            }
                        }
                    }
                    //clip多选---相册
                    ClipData uriClipData = data.ClipData;
                    // ClipData is checked after the single pick; when both are present and the
                    // count is 1 to 6, the clip array replaces the single result.
                    if (uriClipData != null)
                    {
                        //clip不空
                        if (uriClipData.ItemCount < 1)
                        {
                            // A clip with no items keeps whatever the single-pick branch produced.
                            Toast.MakeText(ApplicationContext, "请上传描述信息的图片", ToastLength.Short).Show();
                        }
                        else if (uriClipData.ItemCount > 6)
                        {
                            // More than six pictures are refused as a whole, with no partial
                            // selection kept from the clip.
                            Toast.MakeText(ApplicationContext, "单次最多选择6张图片", ToastLength.Short).Show();
                        }
                        else
                        {
                            // A slot stays null when its path cannot be resolved or the file is
                            // missing.
                            uriArray = new Android.Net.Uri[uriClipData.ItemCount];
                            // Each item is resolved, compressed and stored at the same index, so
                            // the array keeps the order the items were picked in.
                            for (var i = 0; i < uriClipData.ItemCount; i++)
                            {
                                var childUri = uriClipData.GetItemAt(i).Uri;
                                //获取实际路径
                                var cuiChildUriPath = UriUtils.GetUriToRealPath(this, childUri);
                                string cuiUploadPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao";
                                string cuiTempUploadPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao" + File.Separator + "Temp";
                                string cuiNewFileName = "GangShangHaoBusiness_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                                string cuiNewfilePath = cuiTempUploadPath + File.Separator + cuiNewFileName;
                                FileUtils.SetMkdir(cuiUploadPath);//主目录
                                FileUtils.SetMkdir(cuiTempUploadPath);//临时目录
                                if (!Android.Text.TextUtils.IsEmpty(cuiChildUriPath))
                                {
                                    File fileAlbum = new File(cuiChildUriPath);
                                    if (fileAlbum.Exists() && fileAlbum.IsFile)
                                    {
                                        Bitmap bmpAlbum = FileUtils.GetCompressBitmap(cuiChildUriPath);//压缩选择图片
                                        if (bmpAlbum != null)
                                        {
                                            File cuiSaveFileAlbum = FileUtils.SaveBitmapToFile(bmpAlbum, cuiNewfilePath);//保存压缩后图片
                                            // The compressed copy's file URI fills this slot.
                                            uriArray[i] = Android.Net.Uri.FromFile(cuiSaveFileAlbum);
                                        }
                                        else
                                        {
                                            // Compression failed for this item, so its original
                                            // URI is kept.
                                            uriArray[i] = childUri;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no intent data the result came from the camera; the stored URI is used
                    // first, then the stored path.
                    if (StaticClass.cameraPhotoUri != null)
                    {
                        Android.Net.Uri uri = StaticClass.cameraPhotoUri;
                        var cuiUriPath = "";
                        if (uri.ToString().Contains("content://com.gangshanghao.aldero.fileProvider/external_files"))
                        {
                            // The same prefix swap as for single picks turns the file-provider URI
                            // into a path.
                            cuiUriPath = uri.ToString().Replace("content://com.gangshanghao.aldero.fileProvider/external_files", "/storage/emulated/0");//替换
                        }
                        else
                        {
                            // The path is rebuilt from the "GangShangHao" part of the URI onward,
                            // placed under /storage/emulated/0/.
                            var cuiStartNum = uri.ToString().IndexOf("GangShangHao");
                            // If the URI does not contain that text, IndexOf gives -1 and Remove
                            // throws, and the catch then answers the callback with the still-null
                            // array.
                            var cuiMsgEnd = uri.ToString().Remove(0, cuiStartNum);
                            // For example a URI ending in "GangShangHao/Camera/x.jpg" becomes
                            // "/storage/emulated/0/GangShangHao/Camera/x.jpg".
                            cuiUriPath = "/storage/emulated/0/" + cuiMsgEnd;
                        }
                        string cuiUploadPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao";
                        string cuiTempUploadPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao" + File.Separator + "Temp";
                        // Camera pictures use their own name prefix so they can be told apart from
                        // album picks in the temp folder.
                        string cuiNewFileName = "GangShangHaoCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        string cuiNewfilePath = cuiTempUploadPath + File.Separator + cuiNewFileName;
                        FileUtils.SetMkdir(cuiUploadPath);//主目录
                        FileUtils.SetMkdir(cuiTempUploadPath);//临时目录
                        if (!Android.Text.TextUtils.IsEmpty(cuiUriPath))
                        {
                            File cameraFile = new File(cuiUriPath);
                            if (cameraFile.Exists() && cameraFile.IsFile)
                            {
                                Bitmap bmp = FileUtils.GetCompressBitmap(cuiUriPath);//压缩选择图片
                                if (bmp != null)
                                {
                                    File cuiSaveFile = FileUtils.SaveBitmapToFile(bmp, cuiNewfilePath);//保存压缩后图片
                                    uriArray = new[] { Android.Net.Uri.FromFile(cuiSaveFile) };
                                }
                                else
                                {
                                    uriArray = new[] { uri };
                                }
                            }
                        }
                    }
                    else if (StaticClass.cameraPhotoPath != null)
                    {
                        // The stored camera path is parsed as a URI and then resolved to a real
                        // path the same way album picks are.
                        Android.Net.Uri uri = Android.Net.Uri.Parse(StaticClass.cameraPhotoPath);
                        string filePath = UriUtils.GetUriToRealPath(this, uri);//获取实际路径
                        string cuiUploadPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao";
                        string cuiTempUploadPath = Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao" + File.Separator + "Temp";
                        string cuiNewFileName = "GangShangHaoCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        string cuiNewfilePath = cuiTempUploadPath + File.Separator + cuiNewFileName;
                        FileUtils.SetMkdir(cuiUploadPath);//主目录
                        FileUtils.SetMkdir(cuiTempUploadPath);//临时目录
                        // An empty resolved path leaves uriArray null, so the page receives no
                        // file.
                        if (!Android.Text.TextUtils.IsEmpty(filePath))
                        {
                            File cameraFile = new File(filePath);
                            if (cameraFile.Exists() && cameraFile.IsFile)
                            {
                                Bitmap bmp = FileUtils.GetCompressBitmap(filePath);//压缩选择图片
                                if (bmp != null)
                                {
                                    File cuiSaveFile = FileUtils.SaveBitmapToFile(bmp, cuiNewfilePath);//保存压缩后图片
                                    uriArray = new[] { Android.Net.Uri.FromFile(cuiSaveFile) };
                                }
                                else
                                {
                                    uriArray = new[] { uri };
                                }
                            }
                        }
                    }
                }
                // The callback is always answered, in the catch block too, and then cleared. If it
                // were left pending, the WebView would not open another chooser.
                StaticClass.systemChooseFileNew.OnReceiveValue(uriArray);
                // Clearing the callback marks the chooser as answered; OnActivityResult's null
                // checks depend on this.
                StaticClass.systemChooseFileNew = null;
            }
            catch
            {
                // On an exception the callback gets whatever uriArray held at that moment: null,
                // or a clip array that may be only partly filled.
                StaticClass.systemChooseFileNew.OnReceiveValue(uriArray);
                StaticClass.systemChooseFileNew = null;
            }
        }
        //清除缓存目录文件
        public void DelCameraCacheFile()
        {
            try
            {
                // Only the Camera subfolder is cleared; the compressed copies in Temp are kept for
                // upload, and errors are swallowed so cleanup never breaks result handling.
                FileUtils.DelCameraFileInDirectory(Environment.ExternalStorageDirectory.Path + File.Separator + "GangShangHao" + File.Separator + "Camera");
            }
            catch
            {

            }
        }
        /// <summary>
        /// Handles the toolbar navigation icon, which is the only listener this class registers.
        /// </summary>
        public void OnClick(View v)
        {
            // bigImg is "1" while the page shows an enlarged picture. Back or the toolbar first
            // closes that picture instead of leaving the screen.
            if (bigImg == "1")
            {
                // The page hides the picture, and the flag is reset here without waiting for the
                // page to report back.
                wvMainBusinessCenter.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }
        /// <summary>
        /// Called by the page whenever its enlarged-picture state changes.
        /// </summary>
        [Java.Interop.Export]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // The page reports its enlarged-picture state here, as "1" for shown.
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }
        //返回键
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            //返回键
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                // True is returned so the Back press only closes the picture and goes no further.
                if (bigImg == "1")
                {
                    wvMainBusinessCenter.EvaluateJavascript("showHiddenBigImg()", null);
                    bigImg = "0";
                    return true;
                }
                else
                {
                    // After DoFinish the key still falls through to base.OnKeyDown, which handles
                    // Back as well.
                    DoFinish();
                }
            }
            // Non-Back keys and key-up events go straight to the default handling.
            return base.OnKeyDown(keyCode, e);
        }
        /// <summary>
        /// The WebView is destroyed after Finish, so pending JavaScript calls no longer reach this
        /// activity.
        /// </summary>
        private void DoFinish()
        {
            this.Finish();
            // The transition call directly follows Finish so the fade applies to this close.
            this.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // The WebView is destroyed last, after the activity is already finishing.
            systemSet.DestroyWebView(wvMainBusinessCenter);
        }
    }
}
