/*
 * An Android activity that hosts a bundled HTML form in a WebView for publishing goods or
 * transport entries, and exposes itself to the page's script as "cui". On start it loads the page
 * and then runs a delayed runtime-permission check for storage and camera; that check can retry,
 * open the system settings screen or close the activity. The page calls back in to prefill the
 * form from saved preferences, to submit it, to show toasts and to report whether an enlarged
 * image is open. Submission is validated, partly saved, checked against the user account and
 * inserted through CuiCar. File-chooser and camera results are compressed into a Temp folder and
 * handed to the pending callback held on StaticClass, which is then cleared.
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
using AndroidX.AppCompat.Widget;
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
using AWebView = Android.Webkit.WebView;

namespace AldeRo
{
    /// <summary>
    /// ConfigurationChanges makes the activity handle keyboard, orientation and screen-size changes
    /// itself, so rotating the device does not recreate it or reload the WebView page.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class CarFindPublishActivity : AppCompatActivity, View.IOnClickListener
    {
        /// <summary>
        /// The three runtime permissions the image handling needs; GetPermission checks each one
        /// and, when any is missing, requests the whole array together under permissionRequestCode.
        /// </summary>
        private readonly string[] permissions = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera };
        /// <summary>
        /// Cleared at the start of every GetPermission call, so it holds only the permissions
        /// missing at the latest check; only its count decides whether a request is made.
        /// </summary>
        private readonly List<string> permissionList = new List<string>();
        /// <summary>
        /// Android echoes this back in OnRequestPermissionsResult; denials are only inspected when
        /// the result carries this same code.
        /// </summary>
        private static readonly int permissionRequestCode = 100;
        private AWebView wvCarFindPublish;
        private string cwCode = "";

        readonly SystemSet systemSet = new SystemSet();
        readonly CuiWebView cuiWebView = new CuiWebView();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate, so whatever it prepares is in place before the activity's
            // own creation and layout inflation.
            systemSet.CreatSetMain(this);

            base.OnCreate(savedInstanceState);

            // Xamarin.Essentials has to be initialized with the activity before its APIs are used;
            // its permission handling is also fed from OnRequestPermissionsResult.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_carfindpublish);

            //显示标题信息
            AndroidX.AppCompat.Widget.Toolbar xToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.cuitoolbar);
            // Both toolbar titles are blanked; the visible heading is written into tvRequestUrl
            // further down.
            xToolbar.Title = "";//显示主标题
            xToolbar.Subtitle = "";//显示副标题
            SetSupportActionBar(xToolbar);
            // A navigation-icon tap goes to OnClick, which closes an enlarged image first and only
            // otherwise leaves the activity.
            xToolbar.SetNavigationOnClickListener(this);

            string cuiRequestUrl = "";

            wvCarFindPublish = FindViewById<AWebView>(Resource.Id.cuiwebview);
            ISharedPreferences saveAldeRoInfo = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
            // A missing key yields "", which falls through to the else branch below.
            string cuiUserType = saveAldeRoInfo.GetString("cuiUserType", "");

            string cuiUrlSub = "";
            // Types "0", "1" and "2" get the same heading and the same bundled asset page. Any
            // other value, including "", finishes the activity.
            if (cuiUserType == "0" || cuiUserType == "1")
            {
                cuiRequestUrl = "发布物流";
                cuiUrlSub = "file:///android_asset/carfindpublish.html";
            }
            else if (cuiUserType == "2")
            {
                cuiRequestUrl = "发布物流";
                cuiUrlSub = "file:///android_asset/carfindpublish.html";
            }
            else
            {
                DoFinish();
            }

            // The page is loaded first, and then the activity itself is exposed to its script
            // under the name "cui". Every [Export][JavascriptInterface] method below becomes
            // callable from the page as cui.methodName(...).
            cuiWebView.SetWebView(this, wvCarFindPublish, cuiUrlSub);
            wvCarFindPublish.AddJavascriptInterface(this, "cui");

            TextView tvRequestUrl = FindViewById<TextView>(Resource.Id.tvRequestUrl);
            tvRequestUrl.Text = cuiRequestUrl;

            // Starts the permission check through CuiActivityLoad, so it runs after OnCreate has
            // returned.
            CuiActivityLoad();
        }

        /// <summary>
        /// Posts GetPermission 100 ms later on a Handler bound to the creating thread. When called
        /// from OnCreate that is the UI thread, so the permission request is made after the
        /// activity has finished creating.
        /// </summary>
        void CuiActivityLoad()
        {
            Handler cuiDelayHandler = new Handler();
            cuiDelayHandler!.PostDelayed(delegate
            {
                GetPermission();
            }, 100);
        }

        /// <summary>
        /// Runtime permissions exist from API 23 (M); below that this method does nothing. Example:
        /// if only Camera is ungranted, permissionList holds one entry and the request is still
        /// made for all three entries of permissions. Any exception shows a toast and closes the
        /// activity.
        /// </summary>
        void GetPermission()
        {
            try
            {
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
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
                        // The user's answer arrives in OnRequestPermissionsResult with this
                        // request code.
                        ActivityCompat.RequestPermissions(this, permissions, permissionRequestCode);
                    }
                }
            }
            catch
            {
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short)!.Show();
                DoFinish();
            }
        }

        /// <summary>
        /// Decides what to do after the system dialog. When any entry is denied, each permission is
        /// classed as still askable or already granted; false for both means the user chose not to
        /// be asked again. If read and write are both blocked, or else if camera is blocked, the
        /// app's settings page opens and the activity finishes; otherwise the request is retried in
        /// 2 s. Example: storage granted and camera denied once without "don't ask again" makes
        /// cuiPermiCamera true through the rationale, so the retry branch runs.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                // Forwarded to Xamarin.Essentials first so its own pending permission requests
                // complete, then to the base class.
                Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

                bool hasPermissionDismiss = false;
                if (permissionRequestCode == requestCode)
                {
                    for (int i = 0; i < grantResults.Length; i++)
                    {
                        // One denied entry is enough to take the handling path below.
                        if (grantResults[i] == Permission.Denied)
                        {
                            hasPermissionDismiss = true;
                            break;
                        }
                    }
                }

                if (hasPermissionDismiss)
                {
                    // ShouldShowRequestPermissionRationale is false after a permanent denial.
                    // OR-ing it with a granted check keeps a granted permission from being counted
                    // as blocked.
                    bool cuiPermiRead = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted;//false：被禁止；true：再次询问
                    bool cuiPermiWrite = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;//false：被禁止；true：再次询问
                    bool cuiPermiCamera = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;//false：被禁止，true：再次询问
                    // Both storage permissions must be blocked for this branch. If only one of
                    // them is blocked and camera is not, control reaches the retry branch.
                    if (!cuiPermiRead && !cuiPermiWrite)
                    {
                        Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”权限\r\n以便进行物流图片处理操作", ToastLength.Long)!.Show();

                        Intent intent = new Intent();
                        intent.AddFlags(ActivityFlags.NewTask);
                        // Opens this app's detail page in system settings so the user can grant
                        // the permission by hand. The activity then finishes, and the check runs
                        // again on the next visit.
                        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Gingerbread)
                        {
                            // The details screen is reached through the settings action with a
                            // "package:" URI built from this package name.
                            intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
                        }
                        else if (Android.OS.Build.VERSION.SdkInt <= Android.OS.BuildVersionCodes.Froyo)
                        {
                            // For very old platform versions the legacy InstalledAppDetails
                            // component is targeted instead, with the package name passed as an
                            // extra.
                            intent.SetAction(Intent.ActionView);
                            intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            intent.PutExtra("com.android.settings.ApplicationPkgName", PackageName);
                        }
                        StartActivity(intent);
                        DoFinish();
                    }
                    else if (!cuiPermiCamera)
                    {
                        Toast.MakeText(ApplicationContext, "请手动授权“相机”权限\r\n以便进行物流图片选择操作", ToastLength.Long)!.Show();

                        Intent intent = new Intent();
                        intent.AddFlags(ActivityFlags.NewTask);
                        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Gingerbread)
                        {
                            intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                            intent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
                        }
                        else if (Android.OS.Build.VERSION.SdkInt <= Android.OS.BuildVersionCodes.Froyo)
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
                        Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”和“相机”权限\r\n以便操作物流图片", ToastLength.Long)!.Show();

                        // Re-runs GetPermission after 2000 ms. No permission is permanently
                        // blocked in this branch, so the system dialog can appear again; this
                        // repeats until all are granted or one becomes blocked.
                        Handler cuiDelayHandler = new Handler();
                        cuiDelayHandler!.PostDelayed(delegate
                        {
                            GetPermission();
                        }, 2000);
                    }
                }
            }
            catch
            {
                Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", ToastLength.Short)!.Show();
                DoFinish();
            }
        }

        /// <summary>
        /// Called by the page when its form loads, to prefill it from the values
        /// cuiDoCarFindPublish stored. Script calls arrive on the WebView's background bridge
        /// thread, so the work is moved to the UI thread before the WebView is touched.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiCarFindPublishLoadHtml()
        {
            RunOnUiThread(() =>
            {
                ISharedPreferences saveAldeRoInfo = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string cuiPublishFromA = saveAldeRoInfo.GetString("cuiCarFindPublishFromA", "");
                string cuiPublishFromB = saveAldeRoInfo.GetString("cuiCarFindPublishFromB", "");
                string cuiPublishFromC = saveAldeRoInfo.GetString("cuiCarFindPublishFromC", "");
                string cuiPublishCallName = saveAldeRoInfo.GetString("cuiCarFindPublishCallName", "");
                // From C is optional. A, B and the contact name must all be non-blank; otherwise
                // the page gets a placeholder message instead.
                if (!string.IsNullOrWhiteSpace(cuiPublishFromA) && !string.IsNullOrWhiteSpace(cuiPublishFromB) && !string.IsNullOrWhiteSpace(cuiPublishCallName))
                {
                    // Example: A "X", B "Y", C "" and name "Z" give "X,Y,,Z", so the page can
                    // split on commas into four positions with C empty.
                    string cuiMsgInfo = cuiPublishFromA + "," + cuiPublishFromB + "," + cuiPublishFromC + "," + cuiPublishCallName;
                    wvCarFindPublish.EvaluateJavascript("showCarFindPublishMsg('" + cuiMsgInfo + "')", null);
                }
                else
                {
                    wvCarFindPublish.EvaluateJavascript("showCarFindPublishMsg('暂无记录')", null);
                }
            });
        }

        /// <summary>
        /// Receives the whole form as one '&amp;'-separated string. It checks the stored login
        /// name, validates the fields, saves the prefill values and confirms the user through
        /// CuiUser. It then inserts the entry through CuiCar and reports the outcome, closing the
        /// activity only on success.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiDoCarFindPublish(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                ISharedPreferences saveAldeRoInfo = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                string cuiUserName = saveAldeRoInfo.GetString("cuiUserName", "");

                // Every field has all spaces, CR, LF and tabs removed rather than just trimmed, so
                // "a b" becomes "ab". Fields are taken by index out of order: 6 is the name, 7 the
                // order, 8 car type, 9 car length, 10 price, 11 and 13 payments, 12 count. A
                // string with fewer than 14 parts makes one of these indexes throw
                // IndexOutOfRangeException.
                string cuiPublishFromA = returnMsg.Split(new char[] { '&' })[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishFromB = returnMsg.Split(new char[] { '&' })[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishFromC = returnMsg.Split(new char[] { '&' })[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishFormat = returnMsg.Split(new char[] { '&' })[3].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishWeight = returnMsg.Split(new char[] { '&' })[4].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishVolume = returnMsg.Split(new char[] { '&' })[5].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishCarLong = returnMsg.Split(new char[] { '&' })[9].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishCarType = returnMsg.Split(new char[] { '&' })[8].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishCallName = returnMsg.Split(new char[] { '&' })[6].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishCallOrder = returnMsg.Split(new char[] { '&' })[7].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishCallPrice = returnMsg.Split(new char[] { '&' })[10].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiDepPayment = returnMsg.Split(new char[] { '&' })[11].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPayment = returnMsg.Split(new char[] { '&' })[13].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                string cuiPublishCount = returnMsg.Split(new char[] { '&' })[12].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");

                // The stored user name must be 11 characters matching the pattern: '1', one
                // character from the bracket class, then nine digits. A blank or non-matching name
                // sends the user to login.
                if (!string.IsNullOrWhiteSpace(cuiUserName) && Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    // The text checks come first and && short-circuits, so Convert.ToInt32 is only
                    // reached when they pass. Non-numeric text in the numeric fields, including
                    // "", then throws FormatException. Accepted ranges are car type 0..2, car
                    // length 0..5, price 0..4 and count 0..4, with the name 1..11 and the order
                    // 1..10 characters. Volume, From C and both payment fields are not checked.
                    if (cuiPublishFromA != "" && cuiPublishFromB != "" && cuiPublishFormat != "" && cuiPublishWeight != "" && cuiPublishCallName.Length >= 1 && cuiPublishCallName.Length <= 11 && cuiPublishCallOrder.Length >= 1 && cuiPublishCallOrder.Length <= 10 && Convert.ToInt32(cuiPublishCarType) >= 0 && Convert.ToInt32(cuiPublishCarType) <= 2 && Convert.ToInt32(cuiPublishCarLong) >= 0 && Convert.ToInt32(cuiPublishCarLong) <= 5 && Convert.ToInt32(cuiPublishCallPrice) >= 0 && Convert.ToInt32(cuiPublishCallPrice) <= 4 && Convert.ToInt32(cuiPublishCount) >= 0 && Convert.ToInt32(cuiPublishCount) <= 4)
                    {
                        // Saved as soon as validation passes and before the user check and the
                        // insert, so cuiCarFindPublishLoadHtml prefills them even if publishing
                        // then fails.
                        ISharedPreferencesEditor cuiEditor = saveAldeRoInfo.Edit();
                        cuiEditor.PutString("cuiCarFindPublishFromA", cuiPublishFromA);
                        cuiEditor.PutString("cuiCarFindPublishFromB", cuiPublishFromB);
                        cuiEditor.PutString("cuiCarFindPublishFromC", cuiPublishFromC);
                        cuiEditor.PutString("cuiCarFindPublishCallName", cuiPublishCallName);
                        cuiEditor.Apply();

                        CuiUser cuiUser = new CuiUser();
                        // Only "cuiokuser" proceeds; any other result clears the login and opens
                        // the login screen.
                        string cuiCheckResult = cuiUser.CheckUserName(cuiUserName);
                        if (cuiCheckResult == "cuiokuser")
                        {
                            Random cuiRandom = new Random();
                            // The ID is the user name, then the local time to the second, then a
                            // six-digit random part. Random.Next(999999) yields 0..999998,
                            // zero-padded, so 42 becomes "000042". With an 11-character user name
                            // the ID is 11 + 14 + 6 = 31 characters.
                            string cuiGoodsID = string.Format("{0}{1}{2:000000}", cuiUserName, DateTime.Now.ToString("yyyyMMddHHmmss"), cuiRandom.Next(999999));
                            // The array order differs from the incoming field order: car type
                            // comes before car length, and count moves to the end after both
                            // payment fields. InsertOrderGoods receives this positional layout.
                            string[] cuiPublishCarMsg = { cuiGoodsID, cuiUserName, cuiPublishFromA, cuiPublishFromB, cuiPublishFromC, cuiPublishFormat, cuiPublishWeight, cuiPublishVolume, cuiPublishCallName, cuiPublishCallOrder, cuiPublishCarType, cuiPublishCarLong, cuiPublishCallPrice, cuiDepPayment, cuiPayment, cuiPublishCount };

                            CuiCar cuiCar = new CuiCar();
                            // "cuiok" means success, "cuino" shows a failure toast and anything
                            // else an error toast. On both failures the activity stays open with
                            // the form filled in, so the user can retry.
                            string cuiHandelResult = cuiCar.InsertOrderGoods(cuiPublishCarMsg);
                            if (cuiHandelResult == "cuiok")
                            {
                                // The shown count is the field plus one, so "0" reports 1 entry
                                // and "4" reports 5.
                                Toast.MakeText(ApplicationContext, "发布货运信息" + (Convert.ToInt32(cuiPublishCount) + 1).ToString() + "条成功，祝生意兴隆...", ToastLength.Short)!.Show();
                                // Removes the compressed image copies that OnActivityResultAboveL
                                // wrote into the Temp folder.
                                FileUtils.DelFileInDirectory(Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp");
                                // Called here on the UI thread, where RunOnUiThread runs its
                                // action at once. The OK result is therefore set before DoFinish
                                // finishes the activity, so the caller receives it.
                                cuiReturnWithDoThing("carfindpublish");
                                DoFinish();
                            }
                            else if (cuiHandelResult == "cuino")
                            {
                                Toast.MakeText(ApplicationContext, "发布货运信息失败，请重试...", ToastLength.Short)!.Show();
                            }
                            else
                            {
                                Toast.MakeText(ApplicationContext, "发布货运信息出错，请重试...", ToastLength.Short)!.Show();
                            }
                        }
                        else if (cuiCheckResult == "cuinouser")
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
                        Toast.MakeText(ApplicationContext, "请补充发布的货运信息", ToastLength.Short)!.Show();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }

        /// <summary>
        /// Lets the page show a native toast. All whitespace is stripped, including inner spaces,
        /// so "Saved ok" shows as "Savedok".
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                string cuiShowMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Toast.MakeText(ApplicationContext, cuiShowMsg, ToastLength.Short)!.Show();
            });
        }

        /// <summary>
        /// Shared by all three failed-login paths in cuiDoCarFindPublish: stored user info is
        /// cleared through systemSet, LoginActivity opens and this activity closes.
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
        /// Sets the result the calling activity receives: Result.Ok with returnMsg under
        /// "cuiCarFindPublishValue". It does not finish the activity; the caller does that.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                Intent cuiIntent = new Intent();
                cuiIntent.PutExtra("cuiCarFindPublishValue", returnMsg);
                SetResult(Result.Ok, cuiIntent);
            });
        }

        /// <summary>
        /// Handles returns from the page's file chooser. The pending callbacks live on StaticClass:
        /// systemChooseFileNew (Lollipop and later, takes a Uri array) and systemChooseFile (older,
        /// takes one Uri). A delivered callback is nulled afterwards because a WebView chooser
        /// callback is answered once.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                if (requestCode == StaticClass.systemChooseFileResultCode)
                {
                    // With neither callback pending there is nothing to answer, so the method
                    // returns early and leaves the camera folder untouched.
                    if (StaticClass.systemChooseFile == null && StaticClass.systemChooseFileNew == null)
                    {
                        return;
                    }
                    Android.Net.Uri cuiResult = data == null ? null : data.Data;
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                    {
                        if (StaticClass.systemChooseFileNew != null)
                        {
                            //适配 5.0+
                            OnActivityResultAboveL(data);//得到Result
                            // The camera folder is emptied after the result is delivered; any
                            // compressed copy already lives in Temp.
                            DelCameraCacheFile();
                        }
                        else
                        {
                            DelCameraCacheFile();
                        }
                    }
                    else
                    {
                        if (StaticClass.systemChooseFile != null)
                        {
                            StaticClass.systemChooseFile.OnReceiveValue(cuiResult);
                            StaticClass.systemChooseFile = null;
                            DelCameraCacheFile();
                        }
                        else
                        {
                            DelCameraCacheFile();
                        }
                    }
                }
                else
                {
                    DelCameraCacheFile();
                }
            }
            else//否则回调给 Android 5.0+ 相应的方法告诉 Web 页面操作取消
            {
                // A result other than OK, such as a dismissed chooser, hands null to the pending
                // callback, which the WebView treats as a cancel. The callback is then cleared so
                // the page can open the chooser again.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                {
                    if (StaticClass.systemChooseFileNew != null)
                    {
                        //适配 5.0+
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
        /// Turns a chooser or camera return into the Uri array for systemChooseFileNew. Gallery
        /// picks come in data; a camera capture leaves data null, with its location in
        /// StaticClass.cameraPhotoUri or cameraPhotoPath. Each readable image is compressed with
        /// FileUtils.GetCompressBitmap and saved as a new JPEG in Temp named with a prefix and Unix
        /// milliseconds; if compression yields null, the original URI is passed instead. An image
        /// whose path is empty or not an existing file leaves its slot null.
        /// </summary>
        void OnActivityResultAboveL(Android.Content.Intent data)
        {
            Android.Net.Uri[] cuiResult = null;
            try
            {
                if (data != null)
                {
                    string cuiUriChooseA = data.DataString;
                    if (cuiUriChooseA != null)
                    {
                        Android.Net.Uri cuiUriChooseFile = Android.Net.Uri.Parse(cuiUriChooseA);
                        string cuiRealPath;
                        string cuiFilePathTemp;
                        // URIs from the app's own file provider are turned back into a file path
                        // by swapping the provider prefix for "/storage/emulated/0". For example,
                        // "<prefix>/DCIM/a.jpg" becomes "/storage/emulated/0/DCIM/a.jpg". Other
                        // URIs are resolved through UriUtils.GetUriToRealPath.
                        if (cuiUriChooseA.Contains("content://com.garvatra.aldero.fileProvider/external_files"))
                        {
                            cuiRealPath = cuiUriChooseA.Replace("content://com.garvatra.aldero.fileProvider/external_files", "/storage/emulated/0");
                            string cuiPath = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra";
                            string cuiPathTemp = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                            string cuiFileNameTemp = "GarvaTraOtherCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            cuiFilePathTemp = cuiPathTemp + Java.IO.File.Separator + cuiFileNameTemp;
                            //中图
                            FileUtils.SetMkdir(cuiPath);
                            FileUtils.SetMkdir(cuiPathTemp);
                        }
                        else
                        {
                            cuiRealPath = UriUtils.GetUriToRealPath(this, cuiUriChooseFile);
                            string cuiPath = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra";
                            string cuiPathTemp = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                            string cuiFileNameTemp = "GarvaTraGoods_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            cuiFilePathTemp = cuiPathTemp + Java.IO.File.Separator + cuiFileNameTemp;
                            //中图
                            FileUtils.SetMkdir(cuiPath);
                            FileUtils.SetMkdir(cuiPathTemp);
                        }

                        if (!TextUtils.IsEmpty(cuiRealPath))
                        {
                            Java.IO.File cuiFile = new Java.IO.File(cuiRealPath);
                            if (cuiFile.Exists() && cuiFile.IsFile)
                            {
                                Android.Graphics.Bitmap cuiBitMapDispose = FileUtils.GetCompressBitmap(cuiRealPath);
                                if (cuiBitMapDispose != null)
                                {
                                    Java.IO.File cuiFileNewTemp = FileUtils.SaveBitmapToFile(cuiBitMapDispose, cuiFilePathTemp);
                                    cuiResult = new[] { Android.Net.Uri.FromFile(cuiFileNewTemp) };
                                }
                                else
                                {
                                    cuiResult = new[] { cuiUriChooseFile };
                                }
                            }
                        }
                    }

                    // Multi-select results arrive as ClipData and are handled after DataString.
                    // With 1 to 3 items, the array built here replaces any single result from
                    // above.
                    Android.Content.ClipData cuiClipData = data.ClipData;
                    if (cuiClipData != null)
                    {
                        if (cuiClipData.ItemCount < 1)
                        {
                            Toast.MakeText(ApplicationContext, "请上传描述信息的图片", ToastLength.Short)!.Show();
                        }
                        else if (cuiClipData.ItemCount > 3)
                        {
                            // With more than three items only the toast is shown; cuiResult keeps
                            // whatever the DataString step produced, possibly null.
                            Toast.MakeText(ApplicationContext, "最多选择3张图片", ToastLength.Short)!.Show();
                        }
                        else
                        {
                            // The array length equals the item count, and a slot whose file cannot
                            // be found stays null. Example: three picks where the second path
                            // resolves empty give [uri0, null, uri2].
                            cuiResult = new Android.Net.Uri[cuiClipData.ItemCount];
                            for (int i = 0; i < cuiClipData.ItemCount; i++)
                            {
                                Android.Net.Uri cuiUriChooseFile = cuiClipData.GetItemAt(i).Uri;
                                string cuiRealPath = UriUtils.GetUriToRealPath(this, cuiUriChooseFile);

                                string cuiPath = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra";
                                string cuiPathTemp = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                                string cuiFileNameTemp = "GarvaTraGoods_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                                string cuiFilePathTemp = cuiPathTemp + Java.IO.File.Separator + cuiFileNameTemp;
                                //中图
                                FileUtils.SetMkdir(cuiPath);
                                FileUtils.SetMkdir(cuiPathTemp);

                                if (!TextUtils.IsEmpty(cuiRealPath))
                                {
                                    Java.IO.File cuiFile = new Java.IO.File(cuiRealPath);
                                    if (cuiFile.Exists() && cuiFile.IsFile)
                                    {
                                        Android.Graphics.Bitmap cuiBitMapDispose = FileUtils.GetCompressBitmap(cuiRealPath);
                                        if (cuiBitMapDispose != null)
                                        {
                                            Java.IO.File cuiFileNewTemp = FileUtils.SaveBitmapToFile(cuiBitMapDispose, cuiFilePathTemp);
                                            cuiResult[i] = Android.Net.Uri.FromFile(cuiFileNewTemp);
                                        }
                                        else
                                        {
                                            cuiResult[i] = cuiUriChooseFile;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null data means a camera capture; cameraPhotoUri is tried before
                    // cameraPhotoPath.
                    if (StaticClass.cameraPhotoUri != null)
                    {
                        //全局摄像头获取图（拍照）
                        Android.Net.Uri cuiChooseFile = StaticClass.cameraPhotoUri;
                        string cuiRealPath;
                        if (cuiChooseFile.ToString().Contains("content://com.garvatra.aldero.fileProvider/external_files"))
                        {
                            cuiRealPath = cuiChooseFile.ToString().Replace("content://com.garvatra.aldero.fileProvider/external_files", "/storage/emulated/0");
                        }
                        else
                        {
                            // Everything from "GarvaTra" onward is kept and placed under the
                            // primary storage root.
                            int cuiCodeIndex = cuiChooseFile.ToString().IndexOf("GarvaTra");
                            // When the URI has no such folder segment, IndexOf returns -1 and
                            // Remove(0, -1) throws. The catch below then delivers the still-null
                            // result.
                            string cuiNotFlag = cuiChooseFile.ToString().Remove(0, cuiCodeIndex);
                            cuiRealPath = "/storage/emulated/0/" + cuiNotFlag;
                        }
                        string cuiPath = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra";
                        string cuiPathTemp = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                        string cuiFileNameTemp = "GarvaTraCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        string cuiFilePathTemp = cuiPathTemp + Java.IO.File.Separator + cuiFileNameTemp;
                        //中图
                        FileUtils.SetMkdir(cuiPath);
                        FileUtils.SetMkdir(cuiPathTemp);

                        if (!TextUtils.IsEmpty(cuiRealPath))
                        {
                            Java.IO.File cuiFile = new Java.IO.File(cuiRealPath);
                            if (cuiFile.Exists() && cuiFile.IsFile)
                            {
                                Android.Graphics.Bitmap cuiBitMapDispose = FileUtils.GetCompressBitmap(cuiRealPath);
                                if (cuiBitMapDispose != null)
                                {
                                    Java.IO.File cuiFileNewTemp = FileUtils.SaveBitmapToFile(cuiBitMapDispose, cuiFilePathTemp);
                                    cuiResult = new[] { Android.Net.Uri.FromFile(cuiFileNewTemp) };
                                }
                                else
                                {
                                    cuiResult = new[] { cuiChooseFile };
                                }
                            }
                        }
                    }
                    else if (StaticClass.cameraPhotoPath != null)
                    {
                        //全局摄像头获取图（拍照）
                        Android.Net.Uri cuiUriChooseFile = Android.Net.Uri.Parse(StaticClass.cameraPhotoPath);
                        string cuiRealPath = UriUtils.GetUriToRealPath(this, cuiUriChooseFile);

                        string cuiPath = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra";
                        string cuiPathTemp = Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Temp";
                        string cuiFileNameTemp = "GarvaTraCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        string cuiFilePathTemp = cuiPathTemp + Java.IO.File.Separator + cuiFileNameTemp;
                        //中图
                        FileUtils.SetMkdir(cuiPath);
                        FileUtils.SetMkdir(cuiPathTemp);

                        if (!TextUtils.IsEmpty(cuiRealPath))
                        {
                            Java.IO.File cuiFile = new Java.IO.File(cuiRealPath);
                            if (cuiFile.Exists() && cuiFile.IsFile)
                            {
                                Android.Graphics.Bitmap cuiBitMapDispose = FileUtils.GetCompressBitmap(cuiRealPath);
                                if (cuiBitMapDispose != null)
                                {
                                    Java.IO.File cuiFileNewTemp = FileUtils.SaveBitmapToFile(cuiBitMapDispose, cuiFilePathTemp);
                                    cuiResult = new[] { Android.Net.Uri.FromFile(cuiFileNewTemp) };
                                }
                                else
                                {
                                    cuiResult = new[] { cuiUriChooseFile };
                                }
                            }
                        }
                    }
                }
                // The callback is answered and nulled on the normal path and again in the catch. A
                // failure part-way still answers the page's pending request with what was built so
                // far.
                StaticClass.systemChooseFileNew.OnReceiveValue(cuiResult);
                StaticClass.systemChooseFileNew = null;
            }
            catch
            {
                StaticClass.systemChooseFileNew.OnReceiveValue(cuiResult);
                StaticClass.systemChooseFileNew = null;
            }
        }

        /// <summary>
        /// Empties the Camera subfolder through FileUtils.DelCameraFileInDirectory. Any exception
        /// is swallowed so cleanup cannot interrupt result handling.
        /// </summary>
        public void DelCameraCacheFile()
        {
            try
            {
                //删除缓存 相机临时拍摄图片
                FileUtils.DelCameraFileInDirectory(Android.OS.Environment.ExternalStorageDirectory!.Path + Java.IO.File.Separator + "GarvaTra" + Java.IO.File.Separator + "Camera");
            }
            catch
            { }
        }

        /// <summary>
        /// Each instance has its own. "1" means the page is showing an enlarged image.
        /// </summary>
        public string bigImg = "0";

        /// <summary>
        /// Handles the toolbar navigation click. While the page shows an enlarged image ("1"), it
        /// calls the page's showHiddenBigImg() and resets the flag; otherwise the activity closes.
        /// </summary>
        public void OnClick(View v)
        {
            if (bigImg == "1")
            {
                wvCarFindPublish.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }

        [Export]
        [JavascriptInterface]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }

        /// <summary>
        /// For Back with an enlarged image open, the event is consumed (returns true) and the
        /// activity stays. Otherwise DoFinish runs and the event is still passed to the base class.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    wvCarFindPublish.EvaluateJavascript("showHiddenBigImg()", null);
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
        /// Finishes with a fade transition and then hands the WebView to systemSet.DestroyWebView.
        /// Every exit from this activity in this class goes through here.
        /// </summary>
        private void DoFinish()
        {
            Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);

            systemSet.DestroyWebView(wvCarFindPublish);
        }
    }
}
