/*
 * Hosts one WebView page chosen from bundled HTML assets for the personal-center screens and
 * exposes this activity to that page's script as the object "cui". OnCreate picks the page and
 * title from a "type,section" intent extra. The page then calls the exported methods, which read
 * the stored account from the "AldeRoInfo" preferences, validate input, call the CuiUser,
 * CuiUserSupplier, CuiMaterial or CuiSystem helpers, and answer through EvaluateJavascript. SMS
 * codes live in smsCode and smsPhone until a password or phone change checks them. Image results
 * return through OnActivityResult to a callback held in StaticClass.
 */
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AldeRo.CuiClass;
using AldeRo.WeiMaterial;
using AldeRo.WeiSystem;
using AldeRo.WeiUser;
using AldeRo.WeiUserSupplier;
using Java.Interop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace AldeRo
{
    /// <summary>
    /// The activity handles keyboard, orientation and screen-size changes itself, so rotating does
    /// not recreate it. The loaded WebView page, smsCode and smsPhone therefore survive a rotation
    /// instead of being lost with a new instance.
    /// </summary>
    [Android.App.Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MainMineCenterActivity : AppCompatActivity, Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// These are the three runtime permissions checked for the avatar page: storage read,
        /// storage write and camera. OnRequestPermissionsResult inspects the same three by name, so
        /// adding one here also needs handling there.
        /// </summary>
        readonly string[] permissions = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera };
        /// <summary>
        /// Rebuilt on each GetPermission call to hold only the permissions not yet granted. Its
        /// count alone decides whether a request dialog is opened.
        /// </summary>
        List<string> permissionList = new List<string>();
        /// <summary>
        /// Request code matched in OnRequestPermissionsResult. A result arriving with any other
        /// code is never treated as a refusal.
        /// </summary>
        private static readonly int permissionRequestCode = 100;
        /// <summary>
        /// Loaded from the cw_code string resource at the end of OnCreate. It is sent as the first
        /// element to GetSubordinateInfo and CheckUpdate, and stays empty until that line runs.
        /// </summary>
        string cwCode = "";
        /// <summary>
        /// Shared helper used at creation, at logout (ClearUserInfo) and in DoFinish
        /// (DestroyWebView).
        /// </summary>
        SystemSet systemSet = new SystemSet();
        CuiWebView cuiWebView = new CuiWebView();
        /// <summary>
        /// First part of the intent extra. "0", "1" or "2" chooses which section numbering applies,
        /// and any other value finishes the activity.
        /// </summary>
        string cuiMainMineCenterType = "0";
        /// <summary>
        /// Set to "avatarPage" only for the avatar section of each type. CuiActivityLoad uses it to
        /// decide whether to start the permission check.
        /// </summary>
        string thePage = "";
        string haveFans = "0";
        /// <summary>
        /// Public and static, so one flag is shared by every instance of this activity. "1" means
        /// the page reported an enlarged image is open, and both back handlers then close the image
        /// instead of the activity.
        /// </summary>
        public static string bigImg = "0";
        /// <summary>
        /// Holds the last code generated by either cuiSendSMS overload. It stays null until one of
        /// them runs, so cuiDoUpdatePwd and cuiDoUpdateUserCallPhone reject every code before then.
        /// </summary>
        string smsCode;
        /// <summary>
        /// Number the last code was sent to. cuiDoUpdateUserCallPhone requires the new contact
        /// number to equal it, which ties the code to that number.
        /// </summary>
        string smsPhone;
        Android.Webkit.WebView wvMainMineCenter;
        /// <summary>
        /// Reads "cuiMainMineCenterValue" as "type,section", maps it to an asset page and a toolbar
        /// title, loads the page, and registers this object as the script bridge. Example: "1,9"
        /// selects the demand-side branch and section 9, giving the factory page. "0,9" gives the
        /// report page and "2,9" gives the suggestion page, because each type numbers its sections
        /// differently.
        /// </summary>
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials needs this initialisation for each activity.
            // OnRequestPermissionsResult also forwards its results there.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainminecenter);
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbarCuiMainMineCenter);
            // Clearing the built-in title and subtitle leaves the TextView tV_cuiMainMineCenter,
            // filled at the end of OnCreate, as the only visible title.
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // The navigation icon routes to OnClick, which either hides an enlarged image or
            // finishes the activity.
            toolbar.SetNavigationOnClickListener(this);

            // The extra must be non-null and contain a comma. Otherwise Split or the read of index
            // 1 throws before any page is chosen.
            var msg = this.Intent.GetStringExtra("cuiMainMineCenterValue");
            cuiMainMineCenterType = msg.Split(',')[0];
            var cuiMainMineCenter = msg.Split(',')[1];
            var cuiMainMineCenterTitle = "";
            var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
            var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");

            // Kept in a field because every bridge method replies through EvaluateJavascript on
            // this view, and DoFinish hands it to DestroyWebView.
            wvMainMineCenter = FindViewById<Android.Webkit.WebView>(Resource.Id.webviewCuiMainMineCenter);
            string toMainMineCenter = "";
            // Supply side ("0") uses sections 2 to 14. Its listing page at 6 is the "a" variant,
            // and it has no factory page.
            if (cuiMainMineCenterType == "0")//供应端
            {
                if (cuiMainMineCenter == "2")
                {
                    cuiMainMineCenterTitle = "修改昵称";
                    toMainMineCenter = "file:///android_asset/mainminenickname.html";
                }
                else if (cuiMainMineCenter == "3")
                {
                    cuiMainMineCenterTitle = "修改密码";
                    toMainMineCenter = "file:///android_asset/mainminepwd.html";
                }
                else if (cuiMainMineCenter == "4")
                {
                    cuiMainMineCenterTitle = "修改头像";
                    toMainMineCenter = "file:///android_asset/mainmineavatar.html";
                    // Only the avatar sections set thePage; CuiActivityLoad checks it to trigger
                    // the camera and storage permission flow.
                    thePage = "avatarPage";
                }
                else if (cuiMainMineCenter == "5")
                {
                    cuiMainMineCenterTitle = "预留联系";
                    toMainMineCenter = "file:///android_asset/mainminecallphone.html";
                }
                else if (cuiMainMineCenter == "6")
                {
                    cuiMainMineCenterTitle = "我的发布";
                    // The supply side gets the "a" listing page; the demand side uses the "b" page
                    // at the same section number.
                    toMainMineCenter = "file:///android_asset/mainminepublisheda.html";
                }
                else if (cuiMainMineCenter == "7")
                {
                    cuiMainMineCenterTitle = "分享邀请";
                    toMainMineCenter = "file:///android_asset/mainmineshare.html";
                }
                else if (cuiMainMineCenter == "8")
                {
                    cuiMainMineCenterTitle = "我的朋友";
                    toMainMineCenter = "file:///android_asset/mainminesubordinate.html";
                }
                else if (cuiMainMineCenter == "9")
                {
                    cuiMainMineCenterTitle = "举报维权";
                    toMainMineCenter = "file:///android_asset/mainminereport.html";
                }
                else if (cuiMainMineCenter == "10")
                {
                    cuiMainMineCenterTitle = "建设提议";
                    toMainMineCenter = "file:///android_asset/mainminepropose.html";
                }
                else if (cuiMainMineCenter == "11")
                {
                    cuiMainMineCenterTitle = "关于我们";
                    toMainMineCenter = "file:///android_asset/mainmineabout.html";
                }
                else if (cuiMainMineCenter == "12")
                {
                    cuiMainMineCenterTitle = "检查更新";
                    toMainMineCenter = "file:///android_asset/mainminecheckupdate.html";
                }
                else if (cuiMainMineCenter == "13")
                {
                    cuiMainMineCenterTitle = "用户协议";
                    toMainMineCenter = "file:///android_asset/mainmineagreement.html";
                }
                else if (cuiMainMineCenter == "14")
                {
                    cuiMainMineCenterTitle = "隐私政策";
                    toMainMineCenter = "file:///android_asset/mainmineprivacy.html";
                }
                else
                {
                    // Any supply-side section number outside 2 to 14 closes the activity.
                    DoFinish();
                }
            }
            else if (cuiMainMineCenterType == "1")//需求端
            {
                if (cuiMainMineCenter == "2")
                {
                    cuiMainMineCenterTitle = "修改昵称";
                    toMainMineCenter = "file:///android_asset/mainminenickname.html";
                }
                else if (cuiMainMineCenter == "3")
                {
                    cuiMainMineCenterTitle = "修改密码";
                    toMainMineCenter = "file:///android_asset/mainminepwd.html";
                }
                else if (cuiMainMineCenter == "4")
                {
                    cuiMainMineCenterTitle = "修改头像";
                    toMainMineCenter = "file:///android_asset/mainmineavatar.html";
                    thePage = "avatarPage";
                }
                else if (cuiMainMineCenter == "5")
                {
                    cuiMainMineCenterTitle = "预留联系";
                    toMainMineCenter = "file:///android_asset/mainminecallphone.html";
                }
                else if (cuiMainMineCenter == "6")
                {
                    cuiMainMineCenterTitle = "我的发布";
                    toMainMineCenter = "file:///android_asset/mainminepublishedb.html";
                }
                else if (cuiMainMineCenter == "7")
                {
                    cuiMainMineCenterTitle = "分享邀请";
                    toMainMineCenter = "file:///android_asset/mainmineshare.html";
                }
                else if (cuiMainMineCenter == "8")
                {
                    cuiMainMineCenterTitle = "我的朋友";
                    toMainMineCenter = "file:///android_asset/mainminesubordinate.html";
                }
                else if (cuiMainMineCenter == "9")
                {
                    // Section 9 maps to the factory page only on the demand side; the other two
                    // types use 9 for a different page.
                    cuiMainMineCenterTitle = "提交钢厂";
                    toMainMineCenter = "file:///android_asset/mainminefactory.html";
                }
                else if (cuiMainMineCenter == "10")
                {
                    cuiMainMineCenterTitle = "举报维权";
                    toMainMineCenter = "file:///android_asset/mainminereport.html";
                }
                else if (cuiMainMineCenter == "11")
                {
                    cuiMainMineCenterTitle = "建设提议";
                    toMainMineCenter = "file:///android_asset/mainminepropose.html";
                }
                else if (cuiMainMineCenter == "12")
                {
                    cuiMainMineCenterTitle = "关于我们";
                    toMainMineCenter = "file:///android_asset/mainmineabout.html";
                }
                else if (cuiMainMineCenter == "13")
                {
                    cuiMainMineCenterTitle = "检查更新";
                    toMainMineCenter = "file:///android_asset/mainminecheckupdate.html";
                }
                else if (cuiMainMineCenter == "14")
                {
                    cuiMainMineCenterTitle = "用户协议";
                    toMainMineCenter = "file:///android_asset/mainmineagreement.html";
                }
                else if (cuiMainMineCenter == "15")
                {
                    cuiMainMineCenterTitle = "隐私政策";
                    toMainMineCenter = "file:///android_asset/mainmineprivacy.html";
                }
                else
                {
                    DoFinish();
                }
            }
            else if (cuiMainMineCenterType == "2")//待认证
            {
                if (cuiMainMineCenter == "2")
                {
                    cuiMainMineCenterTitle = "修改昵称";
                    toMainMineCenter = "file:///android_asset/mainminenickname.html";
                }
                else if (cuiMainMineCenter == "3")
                {
                    cuiMainMineCenterTitle = "修改密码";
                    toMainMineCenter = "file:///android_asset/mainminepwd.html";
                }
                else if (cuiMainMineCenter == "4")
                {
                    cuiMainMineCenterTitle = "修改头像";
                    toMainMineCenter = "file:///android_asset/mainmineavatar.html";
                    thePage = "avatarPage";
                }
                else if (cuiMainMineCenter == "5")
                {
                    cuiMainMineCenterTitle = "预留联系";
                    toMainMineCenter = "file:///android_asset/mainminecallphone.html";
                }
                else if (cuiMainMineCenter == "6")
                {
                    cuiMainMineCenterTitle = "分享邀请";
                    toMainMineCenter = "file:///android_asset/mainmineshare.html";
                }
                else if (cuiMainMineCenter == "7")
                {
                    cuiMainMineCenterTitle = "我的朋友";
                    toMainMineCenter = "file:///android_asset/mainminesubordinate.html";
                }
                else if (cuiMainMineCenter == "8")
                {
                    cuiMainMineCenterTitle = "举报维权";
                    toMainMineCenter = "file:///android_asset/mainminereport.html";
                }
                else if (cuiMainMineCenter == "9")
                {
                    cuiMainMineCenterTitle = "建设提议";
                    toMainMineCenter = "file:///android_asset/mainminepropose.html";
                }
                else if (cuiMainMineCenter == "10")
                {
                    cuiMainMineCenterTitle = "关于我们";
                    toMainMineCenter = "file:///android_asset/mainmineabout.html";
                }
                else if (cuiMainMineCenter == "11")
                {
                    cuiMainMineCenterTitle = "检查更新";
                    toMainMineCenter = "file:///android_asset/mainminecheckupdate.html";
                }
                else if (cuiMainMineCenter == "12")
                {
                    cuiMainMineCenterTitle = "用户协议";
                    toMainMineCenter = "file:///android_asset/mainmineagreement.html";
                }
                else if (cuiMainMineCenter == "13")
                {
                    cuiMainMineCenterTitle = "隐私政策";
                    toMainMineCenter = "file:///android_asset/mainmineprivacy.html";
                }
                else
                {
                    DoFinish();
                }
            }
            else
            {
                // Any type other than "0", "1" or "2" closes the activity.
                DoFinish();
            }
            cuiWebView.SetWebView(this, wvMainMineCenter, toMainMineCenter);
            // Exposes this activity to the page under the name "cui". Only members marked
            // JavascriptInterface and Export can be called from script.
            wvMainMineCenter.AddJavascriptInterface(this, "cui");
            // The title computed above is shown here, so an unknown section leaves this TextView
            // empty.
            FindViewById<Android.Widget.TextView>(Resource.Id.tV_cuiMainMineCenter).Text = cuiMainMineCenterTitle;

            cwCode = Resources.GetString(Resource.String.cw_code);
            CuiActivityLoad();
        }
        /// <summary>
        /// Starts the permission check only on the avatar page. The check is posted 100 ms later
        /// through a Handler on the current UI thread, so it runs after OnCreate has returned.
        /// </summary>
        private void CuiActivityLoad()
        {
            if (thePage == "avatarPage")
            {
                Android.OS.Handler mHandler = new Android.OS.Handler();
                mHandler.PostDelayed(() =>
                {
                    GetPermission();
                }, 100);
            }
        }
        /// <summary>
        /// On Android 6.0 and later, collects the permissions not yet granted and, if any are
        /// missing, opens the system request dialog with code 100. Earlier versions grant
        /// permissions at install, so nothing is asked there. Any exception shows a toast and
        /// closes the activity.
        /// </summary>
        private void GetPermission()
        {
            try
            {
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
                {
                    // Clearing first matters because this method can run again from the 2000 ms
                    // retry in OnRequestPermissionsResult.
                    permissionList.Clear();

                    for (int i = 0; i < permissions.Length; i++)
                    {
                        if (ContextCompat.CheckSelfPermission(this, permissions[i]) != Android.Content.PM.Permission.Granted)
                        {
                            // Example: storage is granted but the camera is not, so the list holds
                            // only Camera, Count is 1, and the request is made.
                            permissionList.Add(permissions[i]);
                        }
                    }

                    if (permissionList.Count > 0)
                    {
                        // The user's answer arrives asynchronously in OnRequestPermissionsResult.
                        ActivityCompat.RequestPermissions(this, permissions, permissionRequestCode);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Android.Widget.Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", Android.Widget.ToastLength.Short).Show();
                DoFinish();
            }
        }
        /// <summary>
        /// Forwards the result to Xamarin.Essentials and to the base class. For code 100 it flags a
        /// refusal if any entry is Denied. A refusal is then split into permanent and retryable
        /// cases using ShouldShowRequestPermissionRationale, which returns false once the user has
        /// chosen not to be asked again.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                // Stays false for other request codes and when every entry is Granted, so nothing
                // more happens in those cases.
                bool isRefuse = false;
                if (permissionRequestCode == requestCode)
                {
                    for (int i = 0; i < grantResults.Length; i++)
                    {
                        // The first Denied entry is enough. The loop stops there, because the
                        // branches below re-check each permission by name anyway.
                        if (grantResults[i] == Android.Content.PM.Permission.Denied)
                        {
                            isRefuse = true;
                            break;
                        }
                    }
                }

                if (isRefuse)
                {
                    //android.permission.READ_EXTERNAL_STORAGE
                    //android.permission.WRITE_EXTERNAL_STORAGE
                    //android.permission.CAMERA

                    bool Is_readext = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted;
                    // Each flag is true when its permission is granted or the system would still
                    // show a rationale. False means it is denied with no rationale, which after a
                    // refusal indicates the dialog will not appear again.
                    bool Is_readext1 = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
                    bool Is_readext2 = ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;

                    // Both storage permissions are permanently refused. The user is told in a
                    // toast, this app's system settings page is opened, and the activity closes.
                    if ((!Is_readext) && (!Is_readext1))
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”权限\r\n以便进行头像处理操作", Android.Widget.ToastLength.Long).Show();
                        Android.Content.Intent appDetail = new Android.Content.Intent();
                        appDetail.AddFlags(Android.Content.ActivityFlags.NewTask);
                        // From Gingerbread up, the intent is replaced by the application-details
                        // settings action for this package. The Eclair branch builds the older
                        // explicit settings-screen intent.
                        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Gingerbread)
                        {
                            appDetail = new Android.Content.Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                            appDetail.SetData(Android.Net.Uri.FromParts("package", ApplicationContext.PackageName, null));
                        }
                        else if (Android.OS.Build.VERSION.SdkInt <= Android.OS.BuildVersionCodes.Eclair)
                        {
                            appDetail.SetAction(Android.Content.Intent.ActionView);
                            appDetail.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            appDetail.PutExtra("com.android.settings.ApplicationPkgName", ApplicationContext.PackageName);
                        }
                        StartActivity(appDetail);

                        DoFinish();
                    }
                    else if (!Is_readext2)
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "请手动授权“相机”权限\r\n以便进行头像选择操作", Android.Widget.ToastLength.Long).Show();
                        Android.Content.Intent appDetail = new Android.Content.Intent();
                        appDetail.AddFlags(Android.Content.ActivityFlags.NewTask);
                        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Gingerbread)
                        {
                            appDetail = new Android.Content.Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                            appDetail.SetData(Android.Net.Uri.FromParts("package", ApplicationContext.PackageName, null));
                        }
                        else if (Android.OS.Build.VERSION.SdkInt <= Android.OS.BuildVersionCodes.Eclair)
                        {
                            appDetail.SetAction(Android.Content.Intent.ActionView);
                            appDetail.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                            appDetail.PutExtra("com.android.settings.ApplicationPkgName", ApplicationContext.PackageName);
                        }
                        StartActivity(appDetail);

                        DoFinish();
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "请手动授权“读写手机存储”和“相机”权限\r\n以便进行头像操作", Android.Widget.ToastLength.Long).Show();
                        Android.OS.Handler mHandler = new Android.OS.Handler();
                        // Asks again after 2000 ms, repeating the GetPermission cycle until
                        // everything is granted or a permission is permanently refused.
                        mHandler.PostDelayed(() =>
                        {
                            GetPermission();
                        }, 2000);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while handling the result closes the activity after a short toast.
                Android.Widget.Toast.MakeText(ApplicationContext, "需要授权后才可进行发布操作", Android.Widget.ToastLength.Short).Show();
                DoFinish();
            }
        }
        #region 修改昵称
        /// <summary>
        /// Called by the nickname page to fill its field. It shows the stored nickname, or the
        /// username when no nickname is stored, and sends nothing when no username is stored.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineNickNameLoadHtml()
        {
            // Bridge methods are invoked on a WebView background thread, while EvaluateJavascript
            // and toasts need the UI thread. So each bridge method that touches the view wraps its
            // work in RunOnUiThread.
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiUserNickName = cuiMyClassPrefer.GetString("cuiUserNickName", "");
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    if (!string.IsNullOrWhiteSpace(cuiUserNickName))
                    {
                        // JsonConvert.ToString turns the value into a quoted, escaped JavaScript
                        // string literal, so quotes or backslashes in the nickname cannot break
                        // the generated call.
                        wvMainMineCenter.EvaluateJavascript("showMainMineNickNameMsg(" + JsonConvert.ToString(cuiUserNickName) + ")", null);
                    }
                    else
                    {
                        // The username is used as the displayed fallback.
                        wvMainMineCenter.EvaluateJavascript("showMainMineNickNameMsg(" + JsonConvert.ToString(cuiUserName) + ")", null);
                    }
                }
            });
        }
        /// <summary>
        /// Validates and saves a nickname sent by the page. The checks run in order: stored
        /// username present, username phone-shaped, nickname 2 to 11 characters after whitespace
        /// removal, nickname changed, account exists on the server, nickname not taken. Only then
        /// is UpdateNickName called. On success the nickname is stored locally, "mainminenickname"
        /// becomes the activity result, and the activity closes.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiDoUpdateUserNickName(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiUserNickNameOldMsg = cuiMyClassPrefer.GetString("cuiUserNickName", "");
                // Removes every space, CR, LF and tab, not just those at the ends. Example: " Bo
                // b\n" becomes "Bob", which has length 3 and passes the 2 to 11 rule.
                var cuiUserNickName = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    //检查手机号格式
                    if (Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        // The phone pattern above accepts exactly eleven characters: a leading 1,
                        // one character from the bracketed set, then nine digits. Example:
                        // 13812345678 passes, while 12812345678 fails and leads to
                        // ToLoginActivity.
                        if (cuiUserNickName.Length >= 2 && cuiUserNickName.Length <= 11)
                        {
                            // The new value is compared with the locally stored nickname, not the
                            // server's copy. An unchanged value only shows a toast.
                            if (cuiUserNickName != cuiUserNickNameOldMsg)
                            {
                                // A fresh CuiUser helper is created for each request; no helper
                                // instance is kept between bridge calls.
                                CuiUser cuiUser = new CuiUser();
                                var cuiCheckResult1 = cuiUser.CheckUserName(cuiUserName);
                                // CheckUserName returns "cuiokuser" for an existing account.
                                // "cuinouser" and any other answer both log the user out through
                                // ToLoginActivity.
                                if (cuiCheckResult1 == "cuiokuser")
                                {
                                    var cuiCheckResult2 = cuiUser.CheckNickName(cuiUserNickName);
                                    // "cuinonickname" here means no account uses the name yet, so
                                    // the update may proceed. "cuioknickname" means the name is
                                    // taken.
                                    if (cuiCheckResult2 == "cuinonickname")
                                    {
                                        var cuiDatas = new string[] { cuiUserName, cuiUserNickName };
                                        var cuiResult = cuiUser.UpdateNickName(cuiDatas);
                                        // UpdateNickName answers "cuiok" on success and "cuino"
                                        // for a rejected update. Anything else is shown as an
                                        // error, and the page stays open for a retry.
                                        if (cuiResult == "cuiok")
                                        {
                                            Android.Widget.Toast.MakeText(ApplicationContext, "修改昵称成功", Android.Widget.ToastLength.Short).Show();
                                            // Apply updates the in-memory preferences at once and
                                            // writes to disk later, so other screens read the new
                                            // nickname immediately.
                                            var cuiEdit = cuiMyClassPrefer.Edit();
                                            cuiEdit.PutString("cuiUserNickName", cuiUserNickName);
                                            cuiEdit.Apply();
                                            // The activity result is set before DoFinish so the
                                            // launching activity receives the section tag when
                                            // this one closes.
                                            cuiReturnWithDoThing("mainminenickname");
                                            DoFinish();
                                        }
                                        else if (cuiResult == "cuino")
                                        {
                                            Android.Widget.Toast.MakeText(ApplicationContext, "修改昵称失败，请重试...", Android.Widget.ToastLength.Short).Show();
                                        }
                                        else
                                        {
                                            Android.Widget.Toast.MakeText(ApplicationContext, "修改昵称出错，请重试...", Android.Widget.ToastLength.Short).Show();
                                        }
                                    }
                                    else if (cuiCheckResult2 == "cuioknickname")
                                    {
                                        Android.Widget.Toast.MakeText(ApplicationContext, "该昵称已被占用，请重新修改...", Android.Widget.ToastLength.Short).Show();
                                    }
                                    else
                                    {
                                        Android.Widget.Toast.MakeText(ApplicationContext, "修改昵称出错，请重试...", Android.Widget.ToastLength.Short).Show();
                                    }
                                }
                                else if (cuiCheckResult1 == "cuinouser")
                                {
                                    // A missing account and an unexpected answer are handled
                                    // alike: both clear the session and return to login.
                                    ToLoginActivity();
                                }
                                else
                                {
                                    ToLoginActivity();
                                }
                            }
                            else
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "您修改的用户名与原来一致，无需修改...", Android.Widget.ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "昵称需要2-11位...", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        #endregion 修改昵称
        #region 修改密码
        /// <summary>
        /// Changes the password from the comma-separated message "new,confirm,code". Both passwords
        /// must match and be 6 to 18 characters after whitespace removal. The code must equal
        /// smsCode from the last cuiSendSMS call. On success the user is logged out and must sign
        /// in again with the new password.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiDoUpdatePwd(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiUserPwdOne = returnMsg.Split(',')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiUserPwdTwo = returnMsg.Split(',')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                // The message needs at least three comma-separated parts. A password containing a
                // comma is split into extra parts, which shifts the fields.
                var cuiuserDongTaiPwd = returnMsg.Split(',')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    //检查手机号格式
                    if (Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        // Example: "abc123,abc123,4821" with smsCode "4821" passes.
                        // "abc12,abc12,4821" fails the 6-character minimum and shows the
                        // unqualified-password toast.
                        if (cuiUserPwdOne == cuiUserPwdTwo && cuiUserPwdOne.Length >= 6 && cuiUserPwdOne.Length <= 18)
                        {
                            // No submitted string equals a null smsCode, so this check fails until
                            // a code has been sent from this activity instance.
                            if (cuiuserDongTaiPwd == smsCode)
                            {
                                CuiUser cuiUser = new CuiUser();
                                var cuiCheckResult = cuiUser.CheckUserName(cuiUserName);
                                if (cuiCheckResult == "cuiokuser")
                                {
                                    var cuiDatas = new string[] { cuiUserName, cuiUserPwdOne };
                                    // The account is re-confirmed on the server just before the
                                    // update; only "cuiokuser" reaches UpdatePwd.
                                    var cuiResult = cuiUser.UpdatePwd(cuiDatas);
                                    if (cuiResult == "cuiok")
                                    {
                                        Android.Widget.Toast.MakeText(ApplicationContext, "重置密码成功，请重新登录...", Android.Widget.ToastLength.Short).Show();
                                        // ToLoginActivity clears the stored user info first, so
                                        // the old session is dropped once the password changes.
                                        ToLoginActivity();
                                    }
                                    else if (cuiResult == "cuino")
                                    {
                                        Android.Widget.Toast.MakeText(ApplicationContext, "重置密码失败，请重试...", Android.Widget.ToastLength.Short).Show();
                                    }
                                    else
                                    {
                                        Android.Widget.Toast.MakeText(ApplicationContext, "重置密码出错，请重试...", Android.Widget.ToastLength.Short).Show();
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
                                Android.Widget.Toast.MakeText(ApplicationContext, "您输入的手机短信验证码错误...", Android.Widget.ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "输入的密码不合格，请重新确认...", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        #endregion 修改密码
        #region 修改头像
        /// <summary>
        /// Gives the avatar page the stored username, encoded as a script string literal.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineAvatarLoadHtml()
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                wvMainMineCenter.EvaluateJavascript("showAvatarMsg(" + JsonConvert.ToString(cuiUserName) + ")", null);
            });
        }
        /// <summary>
        /// Saves an avatar chosen on the page. The page sends a path or URL, and only the part
        /// after the last '/' is sent to UpdateAvatar and stored as cuiUserAvatar. On success
        /// "mainmineavatar" becomes the result and the activity closes.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiDoUpdateAvatar(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiUserAvatar = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var lastIndex = cuiUserAvatar.LastIndexOf("/"); 
                // Example: "x/y/pic.jpeg" gives lastIndex 3 and avatarName "pic.jpeg". With no
                // '/', lastIndex is -1, so Remove(0, 0) keeps the whole string.
                var avatarName = cuiUserAvatar.Remove(0, lastIndex + 1);
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    //检查手机号格式
                    if (Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        // Unlike the nickname and password flows, there is no CheckUserName call
                        // here. The locally stored username goes straight to UpdateAvatar.
                        CuiUser cuiUser = new CuiUser();
                        var cuiDatas = new string[] { cuiUserName, avatarName };
                        var cuiResult = cuiUser.UpdateAvatar(cuiDatas);
                        if (cuiResult == "cuiok")
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "头像更新成功", Android.Widget.ToastLength.Short).Show();
                            var cuiEdit = cuiMyClassPrefer.Edit();
                            // The stored file name is what cuiMainMineShareLoadHtml later sends to
                            // the share page.
                            cuiEdit.PutString("cuiUserAvatar", avatarName);
                            cuiEdit.Apply();
                            cuiReturnWithDoThing("mainmineavatar");
                            DoFinish();
                        }
                        else if (cuiResult == "cuino")
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "头像更新失败，请重试...", Android.Widget.ToastLength.Short).Show();
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "头像更新出错，请重试...", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        #endregion 修改头像
        #region 设置预留联系电话
        /// <summary>
        /// Shows the stored contact phone when it is present and phone-shaped. Otherwise it falls
        /// back to the username, which has already passed the same phone check. Nothing is shown
        /// when the username fails that check.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineCallPhoneLoadHtml()
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiUserCallPhone = cuiMyClassPrefer.GetString("cuiUserCallPhone", "");
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    //检查手机号格式
                    if (Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        // Both conditions are needed: a blank or malformed stored value falls back
                        // to the username.
                        if (!string.IsNullOrWhiteSpace(cuiUserCallPhone) && Regex.IsMatch(cuiUserCallPhone.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                        {
                            wvMainMineCenter.EvaluateJavascript("showMainMineCallPhoneMsg(" + JsonConvert.ToString(cuiUserCallPhone) + ")", null);
                        }
                        else
                        {
                            wvMainMineCenter.EvaluateJavascript("showMainMineCallPhoneMsg(" + JsonConvert.ToString(cuiUserName) + ")", null);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Changes the contact phone from "newPhone,code". The checks run in order: stored username
        /// valid, new number phone-shaped, new number different from the stored one, code equals
        /// smsCode, number equals smsPhone, account exists. Only then does UpdateCallPhone run, and
        /// the new value is stored locally.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiDoUpdateUserCallPhone(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiUserCallPhoneOld = cuiMyClassPrefer.GetString("cuiUserCallPhone", "");
                // The message needs at least two comma-separated parts, or the index read throws.
                var cuiUserCallPhonesMsg = returnMsg.Split(',')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiuserDongTaiPwd = returnMsg.Split(',')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    //检查手机号格式
                    if (Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        if (!string.IsNullOrWhiteSpace(cuiUserCallPhonesMsg) && Regex.IsMatch(cuiUserCallPhonesMsg.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                        {
                            // The comparison is with the locally stored contact phone. An empty
                            // stored value means any valid number counts as a change.
                            if (cuiUserCallPhonesMsg != cuiUserCallPhoneOld)
                            {
                                // A null smsCode never matches, so a code must have been sent in
                                // this activity instance first.
                                if (cuiuserDongTaiPwd == smsCode)
                                {
                                    // This ties the code to the number it was sent to. A code sent
                                    // to number A cannot confirm number B, even when the code
                                    // itself is right.
                                    if (cuiUserCallPhonesMsg == smsPhone)
                                    {
                                        CuiUser cuiUser = new CuiUser();
                                        var cuiCheckResult = cuiUser.CheckUserName(cuiUserName);
                                        if (cuiCheckResult == "cuiokuser")
                                        {
                                            var cuiDatas = new string[] { cuiUserName, cuiUserCallPhonesMsg };
                                            var cuiResult = cuiUser.UpdateCallPhone(cuiDatas);
                                            if (cuiResult == "cuiok")
                                            {
                                                Android.Widget.Toast.MakeText(ApplicationContext, "预留手机号设置成功...", Android.Widget.ToastLength.Short).Show();
                                                var cuiEdit = cuiMyClassPrefer.Edit();
                                                cuiEdit.PutString("cuiUserCallPhone", cuiUserCallPhonesMsg);
                                                cuiEdit.Apply();
                                                // Unlike the nickname and avatar flows, no activity
                                                // result is set before closing.
                                                DoFinish();
                                            }
                                            else if (cuiResult == "cuino")
                                            {
                                                Android.Widget.Toast.MakeText(ApplicationContext, "预留手机号设置失败，请重试...", Android.Widget.ToastLength.Short).Show();
                                            }
                                            else
                                            {
                                                Android.Widget.Toast.MakeText(ApplicationContext, "预留手机号设置出错，请重试...", Android.Widget.ToastLength.Short).Show();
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
                                        Android.Widget.Toast.MakeText(ApplicationContext, "请用您获取短信验证码的手机号来注册...", Android.Widget.ToastLength.Short).Show();
                                    }
                                }
                                else
                                {
                                    Android.Widget.Toast.MakeText(ApplicationContext, "您输入的手机短信验证码错误...", Android.Widget.ToastLength.Short).Show();
                                }
                            }
                            else
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "您修改的预留手机号码与原来一致，无需修改...", Android.Widget.ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "请输入正确的预留手机号码...", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        #endregion 设置预留联系电话
        #region 我的供应
        /// <summary>
        /// Loads the supply-side listings for the stored username and hands them to the page. The
        /// helper signals an empty or failed query with blank text or one of "cuinothing",
        /// "cuivalueerror" and "cuierror". In those cases the page receives a fixed "no
        /// information" text through the same script function instead.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMinePublishedA()
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");

                CuiUserSupplier cuiBusiness = new CuiUserSupplier();
                var datesArray = new string[] { cuiUserName };
                var cuiResult = cuiBusiness.SelectMyBusinessList(datesArray);
                if (!string.IsNullOrWhiteSpace(cuiResult) && cuiResult != "cuinothing" && cuiResult != "cuivalueerror" && cuiResult != "cuierror")
                {
                    wvMainMineCenter.EvaluateJavascript("showMainMinePublishedAMsg(" + JsonConvert.ToString(cuiResult) + ")", null);
                }
                else
                {
                    // The placeholder goes through the same script function as real data, so the
                    // page must tell the two apart by content.
                    cuiResult = "无商圈信息";
                    wvMainMineCenter.EvaluateJavascript("showMainMinePublishedAMsg(" + JsonConvert.ToString(cuiResult) + ")", null);
                }
            });
        }
        //商圈信息获取
        [Android.Webkit.JavascriptInterface]
        [Export]
        public string cuiDoBusinessGetPriceUserInfo(string returnMsg)
        {
            // This method returns its value straight to the calling script. So it runs on the
            // bridge thread without RunOnUiThread, and the script waits until
            // BusinessGetPriceUserInfo answers. Whitespace is stripped first, and an empty guid
            // returns "cuierror" without calling the helper.
            var cuiBusinessGuid = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            if (!string.IsNullOrWhiteSpace(cuiBusinessGuid))
            {
                CuiUserSupplier cuiBusiness = new CuiUserSupplier();
                return cuiBusiness.BusinessGetPriceUserInfo(cuiBusinessGuid);
            }
            else
            {
                return "cuierror";
            }
        }
        //删除商圈
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMinePublishedADel(string btnGuid)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                // The page passes the delete button's id, built as "btnDel" followed by the
                // listing guid. Stripping the prefix yields the guid, e.g. "btnDelA1B2" becomes
                // "A1B2". Replace removes every occurrence of the prefix, not only the leading
                // one.
                var cuiBusinessGuid = btnGuid.Replace("btnDel", "");

                CuiUserSupplier cuiBusiness = new CuiUserSupplier();
                var datesArray = new string[] { cuiUserName, cuiBusinessGuid };
                var cuiResult = cuiBusiness.DelMyBusiness(datesArray);
                // Only "cuiok" tells the page which guid to remove from view. Any other answer
                // leaves the list unchanged and shows a failure toast.
                if (cuiResult == "cuiok")
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "删除成功...", Android.Widget.ToastLength.Short).Show();
                    wvMainMineCenter.EvaluateJavascript("showDelEndAMsg(" + JsonConvert.ToString(cuiBusinessGuid) + ")", null);
                }
                else
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "删除失败，请重试...", Android.Widget.ToastLength.Short).Show();
                }
            });
        }
        //刷新商圈
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMinePublishedARef(string btnGuid)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                // The guid is taken the same way with the "btnRef" prefix. On success
                // showRefEndAMsg is called with no argument.
                var cuiBusinessGuid = btnGuid.Replace("btnRef", "");

                CuiUserSupplier cuiBusiness = new CuiUserSupplier();
                var datesArray = new string[] { cuiUserName, cuiBusinessGuid };
                var cuiResult = cuiBusiness.RefMyBusiness(datesArray);
                if (cuiResult == "cuiok")
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "刷新成功...", Android.Widget.ToastLength.Short).Show();
                    wvMainMineCenter.EvaluateJavascript("showRefEndAMsg()", null);
                }
                else
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "刷新失败，请重试...", Android.Widget.ToastLength.Short).Show();
                }
            });
        }
        #endregion 我的供应
        #region 我的需求
        /// <summary>
        /// Demand-side listings. It works like cuiMainMinePublishedA but uses CuiMaterial, and it
        /// forwards pageType from the page as the second element after the username.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMinePublishedB(string pageType)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");

                CuiMaterial cuiMaterial = new CuiMaterial();
                var datesArray = new string[] { cuiUserName, pageType };
                var cuiResult = cuiMaterial.SelectMyMaterialList(datesArray);
                // It uses the same sentinel set as the supply list, with a different fixed
                // placeholder text.
                if (!string.IsNullOrWhiteSpace(cuiResult) && cuiResult != "cuinothing" && cuiResult != "cuivalueerror" && cuiResult != "cuierror")
                {
                    wvMainMineCenter.EvaluateJavascript("showMainMinePublishedBMsg(" + JsonConvert.ToString(cuiResult) + ")", null);
                }
                else
                {
                    cuiResult = "无料型信息";
                    wvMainMineCenter.EvaluateJavascript("showMainMinePublishedBMsg(" + JsonConvert.ToString(cuiResult) + ")", null);
                }
            });
        }
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMinePublishedBDel(string btnGuid)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                // The "btnDel" prefix is stripped the same way, and the guid is passed to
                // DelMyMaterial together with the username.
                var cuiBusinessGuid = btnGuid.Replace("btnDel", "");

                CuiMaterial cuiMaterial = new CuiMaterial();
                var datesArray = new string[] { cuiUserName, cuiBusinessGuid };
                var cuiResult = cuiMaterial.DelMyMaterial(datesArray);
                if (cuiResult == "cuiok")
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "删除成功...", Android.Widget.ToastLength.Short).Show();
                    wvMainMineCenter.EvaluateJavascript("showDelEndBMsg(" + JsonConvert.ToString(cuiBusinessGuid) + ")", null);
                }
                else
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "删除失败，请重试...", Android.Widget.ToastLength.Short).Show();
                }
            });
        }
        #endregion 我的需求
        #region 分享邀请
        /// <summary>
        /// Sends "username,avatar" as one string, and the page must split it at the comma. An empty
        /// stored avatar yields a trailing comma, e.g. "name,".
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineShareLoadHtml()
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiUserAvatar = cuiMyClassPrefer.GetString("cuiUserAvatar", "");
                wvMainMineCenter.EvaluateJavascript("showMainMineShareMsg(" + JsonConvert.ToString(cuiUserName + "," + cuiUserAvatar) + ")", null);
            });
        }
        /// <summary>
        /// Lets the page close the activity. cuiMainMineSubordinate, cuiMainMineAbout,
        /// cuiMainMineAgreement and cuiMainMinePrivacy do the same thing through DoFinish on the UI
        /// thread.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineShare()
        {
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }
        #endregion 分享邀请
        #region 我的朋友
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineSubordinate()
        {
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }
        /// <summary>
        /// Fetches the friend list, sending cwCode first and the username second. Sentinel or blank
        /// answers are replaced by a fixed "no friends yet" text passed to the same script
        /// function.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineSubordinateLoadHtml()
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");

                CuiUser cuiUser = new CuiUser();
                var datesArray = new string[] { cwCode, cuiUserName };
                var cuiResult = cuiUser.GetSubordinateInfo(datesArray);
                if (!string.IsNullOrWhiteSpace(cuiResult) && cuiResult != "cuinothing" && cuiResult != "cuivalueerror" && cuiResult != "cuierror")
                {
                    wvMainMineCenter.EvaluateJavascript("showSubordinateMsg(" + JsonConvert.ToString(cuiResult) + ")", null);
                }
                else
                {
                    cuiResult = "暂无朋友信息";
                    wvMainMineCenter.EvaluateJavascript("showSubordinateMsg(" + JsonConvert.ToString(cuiResult) + ")", null);
                }
            });
        }
        #endregion 我的朋友
        #region 提交钢厂
        /// <summary>
        /// Submits a factory from "name,nickname,address". The name must be 2 to 30 characters and
        /// the address 5 to 100 after whitespace removal. Neither name nor nickname may be exactly
        /// one of the listed generic words. After DoNewFactory succeeds, the generic words are
        /// stripped from both values and CheckFactory looks for similar entries, which only changes
        /// the success message.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineFactory(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                // The message needs at least three comma-separated parts. The nickname has no
                // length rule, so an empty nickname passes every check.
                var cuiFactoryName = returnMsg.Split(',')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiFactoryNickName = returnMsg.Split(',')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiFactoryAddress = returnMsg.Split(',')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    //检查手机号格式
                    if (Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        // The name is checked before the address, so a message with both fields
                        // bad only reports the name.
                        if (cuiFactoryName.Length >= 2 && cuiFactoryName.Length <= 30)
                        {
                            if (cuiFactoryAddress.Length >= 5 && cuiFactoryAddress.Length <= 100)
                            {
                                // This is an exact-match test. A longer name that merely contains
                                // one of these words is accepted.
                                if (cuiFactoryName != "钢" && cuiFactoryName != "铁" && cuiFactoryName != "钢铁" && cuiFactoryName != "公司" && cuiFactoryName != "有限责任公司" && cuiFactoryName != "集团")
                                {
                                    if (cuiFactoryNickName != "钢" && cuiFactoryNickName != "铁" && cuiFactoryNickName != "钢铁" && cuiFactoryNickName != "公司" && cuiFactoryNickName != "有限责任公司" && cuiFactoryNickName != "集团")
                                    {
                                        CuiUser cuiUserSelect = new CuiUser();
                                        var cuiCheckResult = cuiUserSelect.CheckUserName(cuiUserName);
                                        if (cuiCheckResult == "cuiokuser")
                                        {
                                            var cuiDatasArr = new string[] { cuiUserName, cuiFactoryName, cuiFactoryNickName, cuiFactoryAddress };
                                            var cuiResult = cuiUserSelect.DoNewFactory(cuiDatasArr);
                                            if (cuiResult == "cuiok")
                                            {
                                                // Each Replace removes every occurrence, in the
                                                // listed order. The stripped values are only used
                                                // for the similarity lookup and are never stored.
                                                var cuiFactoryName1 = cuiFactoryName.Replace("钢铁", "").Replace("公司", "").Replace("有限责任公司", "").Replace("集团", "");
                                                var cuiFactoryName2 = cuiFactoryNickName.Replace("钢铁", "").Replace("公司", "").Replace("有限责任公司", "").Replace("集团", "");
                                                var cuiDatasArr2 = new string[] { cuiFactoryName1, cuiFactoryName2 };
                                                var cuiResult2 = cuiUserSelect.CheckFactory(cuiDatasArr2);
                                                // "cuiokfactoryname" means a similar name exists,
                                                // and the longer toast invites the user to search
                                                // for it. Either way the submission has already
                                                // succeeded, and the activity closes after the
                                                // toast.
                                                if (cuiResult2 == "cuiokfactoryname")
                                                {
                                                    Android.Widget.Toast.MakeText(ApplicationContext, "提交成功，发现您提交的钢厂名在平台中有类似，可于钢厂界面尝试搜索添加...", Android.Widget.ToastLength.Long).Show();
                                                }
                                                else
                                                {
                                                    Android.Widget.Toast.MakeText(ApplicationContext, "提交成功，我们将尽快进行完善...", Android.Widget.ToastLength.Short).Show();
                                                }
                                                DoFinish();
                                            }
                                            else if (cuiResult == "cuino")
                                            {
                                                Android.Widget.Toast.MakeText(ApplicationContext, "提交失败，请重试...", Android.Widget.ToastLength.Short).Show();
                                            }
                                            else
                                            {
                                                Android.Widget.Toast.MakeText(ApplicationContext, "提交出错，请重试...", Android.Widget.ToastLength.Short).Show();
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
                                        Android.Widget.Toast.MakeText(ApplicationContext, "请输入正确的钢厂昵称...", Android.Widget.ToastLength.Long).Show();
                                    }
                                }
                                else
                                {
                                    Android.Widget.Toast.MakeText(ApplicationContext, "请输入正确的钢厂名称...", Android.Widget.ToastLength.Long).Show();
                                }
                            }
                            else
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "请输入5-100字以内的钢厂详细地址", Android.Widget.ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "请输入2-30字以内钢厂详细名称", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        #endregion 提交钢厂
        #region 举报维权
        /// <summary>
        /// Files a report from "target#type#reason". '#' separates the fields, so commas may appear
        /// in the reason, but a '#' typed in the reason shifts the fields. The checks are: target 2
        /// to 11 characters, reason 5 to 200, target not the stored username, and both accounts
        /// known to the server. The type is passed through unchecked.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiDoReport(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiReportName = returnMsg.Split('#')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiReportType = returnMsg.Split('#')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiReport = returnMsg.Split('#')[2].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    //检查手机号格式
                    if (Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        // A target outside 2 to 11 characters gets the same "account does not
                        // exist" toast as an unknown account.
                        if (cuiReportName.Length >= 2 && cuiReportName.Length <= 11)
                        {
                            if (cuiReport.Length >= 5 && cuiReport.Length <= 200)
                            {
                                // The target is compared with the stored username exactly as
                                // entered, after whitespace removal.
                                if (cuiUserName != cuiReportName)
                                {
                                    CuiUser cuiUser = new CuiUser();
                                    var cuiCheckResult1 = cuiUser.CheckUserName(cuiUserName);
                                    if (cuiCheckResult1 == "cuiokuser")
                                    {
                                        // CheckUserNameOrNickName must answer "cuiokuser". Any
                                        // other value is reported as a missing account, not as an
                                        // error.
                                        var cuiCheckResult2 = cuiUser.CheckUserNameOrNickName(cuiReportName);
                                        if (cuiCheckResult2 == "cuiokuser")
                                        {
                                            var cuiDatas = new string[] { cuiUserName, cuiReportName, cuiReportType, cuiReport };
                                            var cuiResult = cuiUser.DoReport(cuiDatas);
                                            if (cuiResult == "cuiok")
                                            {
                                                Android.Widget.Toast.MakeText(ApplicationContext, "举报成功，我们将尽快进行处理...", Android.Widget.ToastLength.Short).Show();
                                                DoFinish();
                                            }
                                            else if (cuiResult == "cuino")
                                            {
                                                Android.Widget.Toast.MakeText(ApplicationContext, "举报失败，请重试...", Android.Widget.ToastLength.Short).Show();
                                            }
                                            else
                                            {
                                                Android.Widget.Toast.MakeText(ApplicationContext, "举报出错，请重试...", Android.Widget.ToastLength.Short).Show();
                                            }
                                        }
                                        else
                                        {
                                            Android.Widget.Toast.MakeText(ApplicationContext, "被举报的账号不存在，请核对后重试...", Android.Widget.ToastLength.Short).Show();
                                        }
                                    }
                                    else if (cuiCheckResult1 == "cuinouser")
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
                                    Android.Widget.Toast.MakeText(ApplicationContext, "请勿举报自己", Android.Widget.ToastLength.Short).Show();
                                }
                            }
                            else
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "请输入5-200字以内举报理由", Android.Widget.ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "被举报的账号不存在，请核对后重试...", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        #endregion 举报维权
        #region 建设提议
        /// <summary>
        /// Files a suggestion from "title#body": the title must be 5 to 20 characters and the body
        /// 5 to 200 after whitespace removal. DoPropose then receives the username, title and body
        /// once the account is confirmed on the server.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiDoPropose(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer.GetString("cuiUserName", "");
                var cuiProposeTitle = returnMsg.Split('#')[0].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var cuiPropose = returnMsg.Split('#')[1].Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                //检查本地记录
                if (!string.IsNullOrWhiteSpace(cuiUserName))
                {
                    //检查手机号格式
                    if (Regex.IsMatch(cuiUserName.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                    {
                        // Example: a 4-character title is rejected with the topic-length toast
                        // even when the body is valid, because the title is checked first.
                        if (cuiProposeTitle.Length >= 5 && cuiProposeTitle.Length <= 20)
                        {
                            if (cuiPropose.Length >= 5 && cuiPropose.Length <= 200)
                            {
                                CuiUser cuiUser = new CuiUser();
                                var cuiCheckResult = cuiUser.CheckUserName(cuiUserName);
                                if (cuiCheckResult == "cuiokuser")
                                {
                                    var cuiDatas = new string[] { cuiUserName, cuiProposeTitle, cuiPropose };
                                    var cuiResult = cuiUser.DoPropose(cuiDatas);
                                    if (cuiResult == "cuiok")
                                    {
                                        Android.Widget.Toast.MakeText(ApplicationContext, "建议成功，我们将尽快进行处理...", Android.Widget.ToastLength.Short).Show();
                                        DoFinish();
                                    }
                                    else if (cuiResult == "cuino")
                                    {
                                        Android.Widget.Toast.MakeText(ApplicationContext, "建议失败，请重试...", Android.Widget.ToastLength.Short).Show();
                                    }
                                    else
                                    {
                                        Android.Widget.Toast.MakeText(ApplicationContext, "建议出错，请重试...", Android.Widget.ToastLength.Short).Show();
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
                                Android.Widget.Toast.MakeText(ApplicationContext, "请输入5-200字以内建议详细说明", Android.Widget.ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "请输入5-20字以内建议主题", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ToLoginActivity();
                    }
                }
                else
                {
                    ToLoginActivity();
                }
            });
        }
        #endregion 建设提议
        #region 关于我们、用户协议、隐私协议
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineAbout()
        {
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }
        /// <summary>
        /// Fills the update page from values saved by an earlier cuiMainMineCheckUpdate. The
        /// payload is the built-in version name, the stored server version name, and "1" when the
        /// stored version number is greater than the built-in one, otherwise "0". Example: stored
        /// "12" and built-in "10" give "builtinName,serverName,1".
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineCheckUpdateLoadHtml()
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiNowVersionName = cuiMyClassPrefer.GetString("cuiNowVersionName", "");
                var cuiNowVersion = cuiMyClassPrefer.GetString("cuiNowVersion", "");

                // my_versionname and my_version are resources compiled into the app, so they
                // describe the installed build.
                var cuiVersionName = Resources.GetString(Resource.String.my_versionname);
                var cuiVersion = Resources.GetString(Resource.String.my_version);

                var cuiUpdateType = "0";
                if (Convert.ToInt32(cuiNowVersion) > Convert.ToInt32(cuiVersion))
                {
                    cuiUpdateType = "1";
                }
                wvMainMineCenter.EvaluateJavascript("showMainMineCheckUpdateMsg(" + JsonConvert.ToString(cuiVersionName + "," + cuiNowVersionName + "," + cuiUpdateType) + ")", null);
            });
        }
        /// <summary>
        /// Asks the server for the latest version, sending cwCode. When the server version is
        /// newer, it saves the server URL, version name and number, used version, tips and download
        /// URL, then tells the page to offer the update. Otherwise it shows an up-to-date toast and
        /// closes. A blank or sentinel reply only shows a retry toast.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineCheckUpdate()
        {
            RunOnUiThread(() =>
            {
                CuiSystem cuiSystem = new CuiSystem();
                var datesArray = new string[] { cwCode };
                var cuiResult = cuiSystem.CheckUpdate(datesArray);
                if (!string.IsNullOrWhiteSpace(cuiResult) && cuiResult != "cuinothing" && cuiResult != "cuierror")
                {
                    var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                    var cuiMyClassInfo = cuiMyClassPrefer.Edit();

                    // The reply must be a JSON array whose first object carries NowVersionName,
                    // NowVersion, ServerUrl, UsedVersion, VersionTips and DownloadUrl.
                    JArray cuiMsg = (JArray)JsonConvert.DeserializeObject(cuiResult);
                    var cuiNowVersionName = cuiMsg[0]["NowVersionName"].ToString().Trim();
                    var cuiNowVersion = cuiMsg[0]["NowVersion"].ToString().Trim();

                    var cuiVersionName = Resources.GetString(Resource.String.my_versionname);
                    var cuiVersion = Resources.GetString(Resource.String.my_version);

                    var cuiUpdateType = "0";
                    // The version numbers are compared as integers. Example: server "11" and
                    // built-in "10" give 11 > 10, so the update type is "1".
                    if (Convert.ToInt32(cuiNowVersion) > Convert.ToInt32(cuiVersion))
                    {
                        cuiUpdateType = "1";
                        cuiMyClassInfo.PutString("cuiServerUrl", cuiMsg[0]["ServerUrl"].ToString().Trim());
                        cuiMyClassInfo.PutString("cuiNowVersionName", cuiMsg[0]["NowVersionName"].ToString().Trim());
                        cuiMyClassInfo.PutString("cuiNowVersion", cuiMsg[0]["NowVersion"].ToString().Trim());
                        cuiMyClassInfo.PutString("cuiUsedVersion", cuiMsg[0]["UsedVersion"].ToString().Trim());
                        cuiMyClassInfo.PutString("cuiVersionTips", cuiMsg[0]["VersionTips"].ToString().Trim());
                        cuiMyClassInfo.PutString("cuiDownloadUrl", cuiMsg[0]["DownloadUrl"].ToString().Trim());
                        // Apply runs only when an update is found. An up-to-date result leaves
                        // earlier saved values in place.
                        cuiMyClassInfo.Apply();
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "您安装的平台为最新版本", Android.Widget.ToastLength.Short).Show();
                        DoFinish();
                    }
                    // The page receives "builtinName,serverName,type", the same format
                    // cuiMainMineCheckUpdateLoadHtml sends.
                    wvMainMineCenter.EvaluateJavascript("showMainMineCheckUpdateMsg(" + JsonConvert.ToString(cuiVersionName + "," + cuiNowVersionName + "," + cuiUpdateType) + ")", null);
                }
                else
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "未能获取到版本信息，请重试...", Android.Widget.ToastLength.Short).Show();
                }
            });
        }
        /// <summary>
        /// Starts the update the page chose. "0" opens an app store, "1" downloads the package with
        /// DownloadManager and then calls downloadroof() on the page, and anything else opens the
        /// download URL in a browser. The URL comes from the saved cuiDownloadUrl, or from the
        /// my_url resource when none is saved.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiUpdate(string returnMsg)
        {
            // The new thread immediately posts its work back to the UI thread, so everything
            // inside runs there.
            new Thread(new ThreadStart(delegate
            {
                RunOnUiThread(() =>
                {
                    var cuiMyClassPrefer = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                    var cuiDownloadUrl = cuiMyClassPrefer.GetString("cuiDownloadUrl", "");
                    if (string.IsNullOrWhiteSpace(cuiDownloadUrl))
                    {
                        cuiDownloadUrl = Resources.GetString(Resource.String.my_url);
                    }
                    var cuiType = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                    if (cuiType == "0")
                    {
                        var cuiPackageName = Resources.GetString(Resource.String.my_package);
                        DoMarketUpdateFile(cuiPackageName, cuiDownloadUrl);
                    }
                    else if (cuiType == "1")
                    {
                        DoDownloadUpdateFile(cuiDownloadUrl);
                        wvMainMineCenter.EvaluateJavascript("downloadroof()", null);
                    }
                    else if (cuiType == "2")
                    {
                        DoBrowserUpdateFile(cuiDownloadUrl);
                    }
                    else
                    {
                        DoBrowserUpdateFile(cuiDownloadUrl);
                    }
                });
            })).Start();
        }
        private void DoMarketUpdateFile(string packageName, string downloadUrl)
        {
            new Thread(new ThreadStart(delegate
            {
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrWhiteSpace(packageName))
                    {
                        var cuiMarkets = new List<string>{
                            "com.huawei.appmarket",
                            "com.xiaomi.market",
                            "com.oppo.market",
                            "com.heytap.market",
                            "com.bbk.appstore",
                            "com.meizu.mstore",
                            "com.tencent.android.qqdownloader",
                            "com.qihoo.appstore",
                            "NoFind"
                        };
                        //获取应用商店
                        Android.Content.Intent cuiIntent = new Android.Content.Intent("android.intent.action.VIEW", Android.Net.Uri.Parse("market://details?id=" + packageName));
                        // The break after a match ensures only one store intent is started.
                        foreach (string cuiStr in cuiMarkets)
                        {
                            if (cuiStr != "NoFind")
                            {
                                //获得安装应用商店包名 
                                if (ApplicationContext.PackageManager.GetLaunchIntentForPackage(cuiStr) != null)
                                {
                                    // Restricting the intent with SetPackage sends it to that
                                    // store instead of showing a chooser.
                                    cuiIntent.SetPackage(cuiStr);
                                    StartActivity(cuiIntent);
                                    break;
                                }
                            }
                            else
                            {
                                try
                                {
                                    string marketPkg = "market://details?id=" + packageName;
                                    Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
                                    intent.SetData(Android.Net.Uri.Parse(marketPkg));
                                    StartActivity(intent);
                                }
                                catch
                                {
                                    Android.Widget.Toast.MakeText(ApplicationContext, "打开应用商店失败", Android.Widget.ToastLength.Short).Show();
                                    DoBrowserUpdateFile(downloadUrl);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        DoBrowserUpdateFile(Resources.GetString(Resource.String.my_url));
                    }
                });
            })).Start();
        }
        /// <summary>
        /// Queues the package download in DownloadManager. The request allows Wi-Fi or mobile data,
        /// roaming and metered networks, shows a notification while running and on completion, and
        /// saves the file under the fixed name in this app's external Downloads directory. A
        /// CuiBroadcastReceiver built with the download id is registered for DOWNLOAD_COMPLETE. Any
        /// exception falls back to the browser.
        /// </summary>
        private void DoDownloadUpdateFile(string downloadUrl)
        {
            try
            {
                var titleCN = "钢上好.apk";
                var contentCN = "钢上好应用更新";
                // Uri.Parse accepts the saved or resource URL as given; a malformed one surfaces
                // as an exception at Enqueue and takes the browser fallback.
                var requestCN = new Android.App.DownloadManager.Request(Android.Net.Uri.Parse(downloadUrl));
                // 下载允许的网络类型  KeyType:完整性 : IntDefType  ValueGroup: DownloadNetwork  Type:int  
                requestCN.SetAllowedNetworkTypes(Android.App.DownloadNetwork.Wifi | Android.App.DownloadNetwork.Mobile);
                // 设置是否允许漫游网络 　KeyType : 完整性 : BooleanType
                requestCN.SetAllowedOverRoaming(true);
                // 设置文件的标题如果不指定使用文件的名字  String 
                requestCN.SetTitle(titleCN);
                // 设置文件的描述（文件描述显示在通知栏中）String
                requestCN.SetDescription(contentCN);
                // 设置下载文件类型及MIME String
                requestCN.SetMimeType("application/vnd.android.package-archive");
                // 设置在通知栏是否显示下载通知 KeyType:完整性 IntDescription 　　取值： # VISIBILITY_VISIBLE:正在下载和下载完成都会显示通知 # VISIBILITY_VISIBLE_NOTIFY_COMPLETED:只有在下载的时候显示通知，完成后不会显示　　# VISIBILITY_HIDDEN:不显示通知 # VISIBILITY_VISIBLE_NOTIFY_ONLY_COMPLETION:下载完成后才显示通知，下载过程中不会显示 ValueGroup:DownloadVisibility Type:IntDefType
                requestCN.SetNotificationVisibility(Android.App.DownloadVisibility.VisibleNotifyCompleted);
                // 设置文件的保存路径，此方法保证只有应用程序内部才有读写权限 指定下载路径和下载文件名(本应用下载的路径下)
                requestCN.SetDestinationInExternalFilesDir(ApplicationContext, Android.OS.Environment.DirectoryDownloads, titleCN);
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
                {
                    //允许媒体扫描，根据下载的文件类型被加入相册、音乐等媒体库
                    requestCN.AllowScanningByMediaScanner();
                }

                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
                {
                    //android版本>=7.0
                    requestCN.SetRequiresDeviceIdle(false);
                    requestCN.SetRequiresCharging(false);
                    requestCN.SetAllowedOverMetered(true);
                }
                // 　显示在下载界面Boolean
                requestCN.SetShowRunningNotification(true);
                requestCN.SetVisibleInDownloadsUi(true);
                //将下载请求加入下载队列，加入下载队列后会给该下载任务分配一个id，通过这个id可以获取该下载任务，可以通过downloadManager.remove(id)移除指定下载任务.
                var downloadIdLong = ((Android.App.DownloadManager)this.GetSystemService("download")).Enqueue(requestCN);
                //监听下载结果
                Android.Content.IntentFilter filterCN = new Android.Content.IntentFilter("android.intent.action.DOWNLOAD_COMPLETE");
                // The id returned by Enqueue identifies this download, and it is the only value
                // handed to the receiver.
                CuiBroadcastReceiver cuiBroadcastReceiver = new CuiBroadcastReceiver(downloadIdLong);
                this.RegisterReceiver(cuiBroadcastReceiver, filterCN);
            }
            catch
            {
                // The same URL is opened in a browser when the download manager route throws.
                Android.Widget.Toast.MakeText(ApplicationContext, "下载器未能成功下载，将使用浏览器下载功能", Android.Widget.ToastLength.Short).Show();
                DoBrowserUpdateFile(downloadUrl);
            }
        }
        /// <summary>
        /// Opens a URL in a browser. It tries a fixed list of browser packages in order and targets
        /// the first installed one, with a toast naming that package. The "NoFind" sentinel at the
        /// end sends the intent untargeted so the system picks a handler. An empty URL makes the
        /// method call itself with the my_url resource.
        /// </summary>
        private void DoBrowserUpdateFile(string openUrl)
        {
            new Thread(new ThreadStart(delegate
            {
                RunOnUiThread(() =>
                {
                    if (!string.IsNullOrWhiteSpace(openUrl))
                    {
                        var cuiLauchers = new List<string>{
                            "com.tencent.mtt",
                            "com.UCMobile",
                            "com.qihoo.browser",
                            "com.baidu.browser.apps",
                            "sogou.mobile.explorer",
                            "com.baidu.searchbox",
                            "com.android.browser",
                            "NoFind"
                        };
                        //获取浏览器
                        Android.Content.Intent cuiIntent = new Android.Content.Intent("android.intent.action.VIEW", Android.Net.Uri.Parse(openUrl));
                        // Only the first installed browser is used; the break stops the loop once
                        // an intent has started.
                        foreach (string cuiStr in cuiLauchers)
                        {
                            if (cuiStr != "NoFind")
                            {
                                //获得安装浏览器包名 
                                if (ApplicationContext.PackageManager.GetLaunchIntentForPackage(cuiStr) != null)
                                {
                                    Android.Widget.Toast.MakeText(ApplicationContext, cuiStr + "已安装并设置默认浏览器...", Android.Widget.ToastLength.Short).Show();

                                    cuiIntent.SetPackage(cuiStr);
                                    StartActivity(cuiIntent);
                                    break;
                                }
                            }
                            else
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "均未安装或未设置默认浏览器，请自己选择...", Android.Widget.ToastLength.Short).Show();

                                StartActivity(cuiIntent);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The method calls itself with my_url, and the recursion ends once it is
                        // given a non-blank URL.
                        DoBrowserUpdateFile(Resources.GetString(Resource.String.my_url));
                    }
                });
            })).Start();
        }
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMineAgreement()
        {
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiMainMinePrivacy()
        {
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }
        #endregion 关于我们、用户协议、隐私协议
        #region 公共方法
        /// <summary>
        /// Shows page text as a short toast after removing every space, CR, LF and tab. Example:
        /// "Saved ok" appears as "Savedok".
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiToastText = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                Android.Widget.Toast.MakeText(ApplicationContext, cuiToastText, Android.Widget.ToastLength.Short).Show();
            });
        }
        /// <summary>
        /// ACTION_DIAL only opens the dialer with the number filled in, and the user places the
        /// call, so no call permission is needed. The number is used as given, without validation.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCallPhone(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                Android.Content.Intent dialIntent = new Android.Content.Intent(Android.Content.Intent.ActionDial);
                Android.Net.Uri data = Android.Net.Uri.Parse("tel:" + phoneNum);
                dialIntent.SetData(data);
                this.StartActivity(dialIntent);
            });
        }
        /// <summary>
        /// Opens MainMyPageActivity with the given value under "cuiMainMyPageValue", using a fade
        /// transition. This activity stays open underneath.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiToMainMyPage(string phoneNum)
        {
            RunOnUiThread(() =>
            {
                var cuiName = phoneNum;
                Android.Content.Intent intent = new Android.Content.Intent(this, typeof(MainMyPageActivity));
                intent.PutExtra("cuiMainMyPageValue", cuiName);
                StartActivity(intent);
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            });
        }
        /// <summary>
        /// Returns a four-digit code drawn from 4 bytes of cryptographic randomness. The unsigned
        /// value modulo 8999 is 0 to 8998, and adding 1000 gives 1000 to 9998. Example: a value of
        /// 9000 gives 9000 % 8999 = 1, so the code is "1001".
        /// </summary>
        private static string NewSmsCode()
        {
            var cuiBytes = new byte[4];
            using (var cuiRng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                cuiRng.GetBytes(cuiBytes);
            }
            return Convert.ToString(1000 + (int)(BitConverter.ToUInt32(cuiBytes, 0) % 8999));
        }
        /// <summary>
        /// Sends a code to the stored username. smsCode and smsPhone are replaced before any check,
        /// so an earlier code stops matching even if this send fails. The account must exist on the
        /// server ("cuiokuser"), and "cuinouser" or any other answer logs the user out.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiSendSMS()//用户获取短信验证码
        {
            RunOnUiThread(() =>
            {
                var cuiMyClassPrefer2 = GetSharedPreferences("AldeRoInfo", Android.Content.FileCreationMode.Private);
                var cuiUserName = cuiMyClassPrefer2.GetString("cuiUserName", "");

                // Generating a new code here is what invalidates any earlier code held in smsCode.
                smsCode = NewSmsCode();
                smsPhone = cuiUserName;

                //判断号码格式正确性
                if (!string.IsNullOrWhiteSpace(smsPhone) && Regex.IsMatch(smsPhone.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    CuiUser cuiUser = new CuiUser();
                    var cuiCheckResult = cuiUser.CheckUserName(smsPhone);
                    if (cuiCheckResult == "cuinouser")
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "该账号不存在，请重新核对...", Android.Widget.ToastLength.Short).Show();
                        ToLoginActivity();
                    }
                    else if (cuiCheckResult == "cuiokuser")
                    {
                        // Builds a SendSms request for the SMS API domain using POST. It carries
                        // the phone number, sign name, template code and a JSON template parameter
                        // holding the code, e.g. {"code":"4821"}.
                        IClientProfile profile = DefaultProfile.GetProfile("cn-hangzhou", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");
                        DefaultAcsClient client = new DefaultAcsClient(profile);
                        CommonRequest request = new CommonRequest();
                        request.Method = MethodType.POST;
                        request.Domain = "dysmsapi.aliyuncs.com";
                        request.Version = "2017-05-25";
                        request.Action = "SendSms";
                        request.AddQueryParameters("PhoneNumbers", smsPhone);
                        request.AddQueryParameters("SignName", "钢上好");
                        request.AddQueryParameters("TemplateCode", "YOUR_SMS_TEMPLATE_CODE");
                        request.AddQueryParameters("TemplateParam", "{\"code\":\"" + smsCode + "\"}");
                        try
                        {
                            // The response body is decoded with Encoding.Default, parsed as a JSON
                            // object, and its "Message" field compared with "OK" or "ok". A
                            // failure in the call, in parsing, or a missing field lands in the
                            // catch and shows the same failure toast.
                            var cuiMsg = (JObject)JsonConvert.DeserializeObject(Encoding.Default.GetString(client.GetCommonResponse(request).HttpResponse.Content));
                            var cuiResult = cuiMsg["Message"].ToString();
                            if (cuiResult == "OK" || cuiResult == "ok")
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "请及时查收短信验证码...", Android.Widget.ToastLength.Short).Show();
                                // The page's yanzhengmaroof() is called only after a confirmed
                                // send.
                                wvMainMineCenter.EvaluateJavascript("yanzhengmaroof()", null);
                            }
                            else
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "短信验证码发送失败...", Android.Widget.ToastLength.Short).Show();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "短信验证码发送失败...", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "您输入账号有问题，请输入正确的账号...", Android.Widget.ToastLength.Short).Show();
                        ToLoginActivity();
                    }
                }
                else
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "请输入正确的手机号码...", Android.Widget.ToastLength.Short).Show();
                }
            });
        }
        /// <summary>
        /// Sends a code to a number supplied by the page, which must also belong to an existing
        /// account. Unlike the parameterless overload, "cuinouser" only shows a toast and does not
        /// log out. Both overloads share smsCode and smsPhone, so whichever ran last decides which
        /// code and number are accepted.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiSendSMS(string phonenum)//发送短信验证码给别人
        {
            RunOnUiThread(() =>
            {
                smsCode = NewSmsCode();
                // The page's number is stored before validation. A malformed number still replaces
                // smsPhone, and the code then cannot match any later submission.
                smsPhone = phonenum;
                //判断号码格式正确性
                if (!string.IsNullOrWhiteSpace(smsPhone) && Regex.IsMatch(smsPhone.Trim(), @"^[1][3,4,5,6,7,8,9][0-9]{9}$"))
                {
                    CuiUser cuiUser = new CuiUser();
                    var cuiCheckResult = cuiUser.CheckUserName(smsPhone);
                    // Here a missing account only gets a toast and keeps the current session,
                    // since the number is not the logged-in user's.
                    if (cuiCheckResult == "cuinouser")
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "该账号不存在，请重新核对...", Android.Widget.ToastLength.Short).Show();
                    }
                    else if (cuiCheckResult == "cuiokuser")
                    {
                        IClientProfile profile = DefaultProfile.GetProfile("cn-hangzhou", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");
                        DefaultAcsClient client = new DefaultAcsClient(profile);
                        CommonRequest request = new CommonRequest();
                        request.Method = MethodType.POST;
                        request.Domain = "dysmsapi.aliyuncs.com";
                        request.Version = "2017-05-25";
                        request.Action = "SendSms";
                        request.AddQueryParameters("PhoneNumbers", smsPhone);
                        request.AddQueryParameters("SignName", "钢上好");
                        request.AddQueryParameters("TemplateCode", "YOUR_SMS_TEMPLATE_CODE");
                        request.AddQueryParameters("TemplateParam", "{\"code\":\"" + smsCode + "\"}");
                        try
                        {
                            var cuiMsg = (JObject)JsonConvert.DeserializeObject(Encoding.Default.GetString(client.GetCommonResponse(request).HttpResponse.Content));
                            var cuiResult = cuiMsg["Message"].ToString();
                            if (cuiResult == "OK" || cuiResult == "ok")
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "请及时查收短信验证码...", Android.Widget.ToastLength.Short).Show();
                                wvMainMineCenter.EvaluateJavascript("yanzhengmaroof()", null);
                            }
                            else
                            {
                                Android.Widget.Toast.MakeText(ApplicationContext, "短信验证码发送失败...", Android.Widget.ToastLength.Short).Show();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "短信验证码发送失败...", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "您输入账号有问题，请输入正确的账号...", Android.Widget.ToastLength.Short).Show();
                        ToLoginActivity();
                    }
                }
                else
                {
                    Android.Widget.Toast.MakeText(ApplicationContext, "请输入正确的手机号码...", Android.Widget.ToastLength.Short).Show();
                }
            });
        }
        /// <summary>
        /// Logs the user out: clears the stored user info through SystemSet, opens LoginActivity
        /// with a fade, and finishes this activity.
        /// </summary>
        private void ToLoginActivity()
        {
            systemSet.ClearUserInfo(this);
            Android.Content.Intent intent = new Android.Content.Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            DoFinish();
        }
        /// <summary>
        /// Sets RESULT_OK with the given tag under "cuiMainMineValue". The page may also call it
        /// directly. The result reaches the launching activity only when this one finishes.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiReturnWithDoThing(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                var cuiReturnValue = new Android.Content.Intent();
                cuiReturnValue.PutExtra("cuiMainMineValue", returnMsg);
                this.SetResult(Android.App.Result.Ok, cuiReturnValue);
            });
        }
        /// <summary>
        /// Receives picker or camera results. For the file-choose request code with RESULT_OK,
        /// Android 5.0 and later go through OnActivityResultAboveL, while older versions pass the
        /// single data URI to the older callback. A cancelled or failed result answers whichever
        /// callback is pending with null and clears it. Camera cache files are deleted on most
        /// paths.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Android.App.Result.Ok)
            {
                // Only StaticClass.systemChooseFileResultCode is routed to a callback. Other OK
                // results just clear the camera cache.
                if (requestCode == StaticClass.systemChooseFileResultCode)
                {
                    // With no pending callback, nothing is waiting for a file, so the result is
                    // dropped without the cache cleanup.
                    if (StaticClass.systemChooseFile == null && StaticClass.systemChooseFileNew == null)
                    {
                        return;
                    }
                    Android.Net.Uri result = data == null ? null : data.Data;
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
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
                            // Clearing the field after answering ensures the same callback is
                            // never answered twice.
                            StaticClass.systemChooseFile.OnReceiveValue(result);
                            StaticClass.systemChooseFile = null;
                            DelCameraCacheFile();
                            return;
                        }
                    }
                    DelCameraCacheFile();
                    return;
                }
                DelCameraCacheFile();
                return;
            }
            else
            {
                // Answering null on cancel and then clearing the field lets a later chooser
                // request register a fresh callback.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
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
        /// Builds the URI array for the callback from the data string, a single ClipData item, or,
        /// with no data, the camera URI or path saved in StaticClass. Each image found is
        /// compressed into GangShangHao/Temp under a timestamped .jpeg name. When compression
        /// returns null, the original URI is passed on instead.
        /// </summary>
        private void OnActivityResultAboveL(Android.Content.Intent data)
        {
            Android.Net.Uri[] results = null;
            try
            {
                if (data != null)
                {
                    var dataString = data.DataString;
                    if (dataString != null)
                    {
                        var results_uri = Android.Net.Uri.Parse(dataString);
                        if (dataString.Contains("content://com.gangshanghao.aldero.fileProvider/external_files"))
                        {
                            // The provider prefix is swapped for /storage/emulated/0, so a
                            // provider URI ending in /GangShangHao/Camera/a.jpeg maps to
                            // /storage/emulated/0/GangShangHao/Camera/a.jpeg.
                            var cuiTempPath = dataString.Replace("content://com.gangshanghao.aldero.fileProvider/external_files", "/storage/emulated/0");
                            var cuiDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao";
                            var cuiTempDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                            // Millisecond timestamps give each saved copy a distinct name for
                            // picks made at different moments.
                            var otherCameraPhotoName = "GangShangHaoOtherCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            var cuiWantPath = cuiTempDirectory + Java.IO.File.Separator + otherCameraPhotoName;

                            FileUtils.SetMkdir(cuiDirectory);
                            FileUtils.SetMkdir(cuiTempDirectory);
                            if (!Android.Text.TextUtils.IsEmpty(cuiTempPath))
                            {
                                Java.IO.File imageFile = new Java.IO.File(cuiTempPath);
                                // A path that does not exist, or that is a directory, leaves
                                // results unchanged, so the callback may receive null.
                                if (imageFile.Exists() && imageFile.IsFile)
                                {
                                    Android.Graphics.Bitmap orgBmp = FileUtils.GetCompressBitmap(cuiTempPath);
                                    if (orgBmp != null)
                                    {
                                        Java.IO.File cuiImageFile = FileUtils.SaveBitmapToFile(orgBmp, cuiWantPath);
                                        results = new Android.Net.Uri[] { Android.Net.Uri.FromFile(cuiImageFile) };
                                    }
                                    else
                                    {
                                        results = new Android.Net.Uri[] { results_uri };
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other URI, such as a gallery content URI, is resolved to a file
                            // path through UriUtils before compression.
                            var cuiTempPath = UriUtils.GetUriToRealPath(this, results_uri);
                            var cuiDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao";
                            var cuiTempDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                            var cuiNewName = "GangShangHaoAvatar_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            var cuiWantPath = cuiTempDirectory + Java.IO.File.Separator + cuiNewName;

                            FileUtils.SetMkdir(cuiDirectory);
                            FileUtils.SetMkdir(cuiTempDirectory);
                            if (!Android.Text.TextUtils.IsEmpty(cuiTempPath))
                            {
                                Java.IO.File imageFile = new Java.IO.File(cuiTempPath);
                                if (imageFile.Exists() && imageFile.IsFile)
                                {
                                    Android.Graphics.Bitmap orgBmp = FileUtils.GetCompressBitmap(cuiTempPath);
                                    if (orgBmp != null)
                                    {
                                        Java.IO.File cuiImageFile = FileUtils.SaveBitmapToFile(orgBmp, cuiWantPath);
                                        results = new Android.Net.Uri[] { Android.Net.Uri.FromFile(cuiImageFile) };
                                    }
                                    else
                                    {
                                        results = new Android.Net.Uri[] { results_uri };
                                    }
                                }
                            }
                        }
                    }

                    // ClipData is checked after the data string, so a single clip item replaces
                    // whatever the data string produced.
                    var clipData = data.ClipData;
                    if (clipData != null)
                    {
                        // Only one ClipData item is accepted. With more, a toast asks for a single
                        // image, and results keep whatever the data string produced.
                        if (clipData.ItemCount == 1)
                        {
                            results = new Android.Net.Uri[clipData.ItemCount];
                            for (int i = 0; i < clipData.ItemCount; i++)
                            {
                                var results_uri = clipData.GetItemAt(i).Uri;
                                var cuiTempPath = UriUtils.GetUriToRealPath(this, results_uri);
                                var cuiDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao";
                                var cuiTempDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                                var cuiNewName = "GangShangHaoAvatar_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                                var cuiWantPath = cuiTempDirectory + Java.IO.File.Separator + cuiNewName;

                                FileUtils.SetMkdir(cuiDirectory);
                                FileUtils.SetMkdir(cuiTempDirectory);
                                if (!Android.Text.TextUtils.IsEmpty(cuiTempPath))
                                {
                                    Java.IO.File imageFile = new Java.IO.File(cuiTempPath);
                                    if (imageFile.Exists() && imageFile.IsFile)
                                    {
                                        Android.Graphics.Bitmap orgBmp = FileUtils.GetCompressBitmap(cuiTempPath);
                                        if (orgBmp != null)
                                        {
                                            Java.IO.File cuiImageFile = FileUtils.SaveBitmapToFile(orgBmp, cuiWantPath);
                                            results[i] = Android.Net.Uri.FromFile(cuiImageFile);
                                        }
                                        else
                                        {
                                            results[i] = results_uri;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(ApplicationContext, "只能选择1张图片来设置头像", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                }
                else
                {
                    // With no data intent, the photo comes from the camera. The URI saved in
                    // StaticClass is preferred over the saved path.
                    if (StaticClass.cameraPhotoUri != null)
                    {
                        var cuiCameraPhotoUri = StaticClass.cameraPhotoUri;
                        string cuiImageFilePathFromURI;
                        if (cuiCameraPhotoUri.ToString().Contains("content://com.gangshanghao.aldero.fileProvider/external_files"))
                        {
                            cuiImageFilePathFromURI = cuiCameraPhotoUri.ToString().Replace("content://com.gangshanghao.aldero.fileProvider/external_files", "/storage/emulated/0");
                        }
                        else
                        {
                            // Example: for a URI ending in
                            // .../storage/emulated/0/GangShangHao/Camera/b.jpeg, IndexOf finds the
                            // folder name and Remove keeps "GangShangHao/Camera/b.jpeg". The
                            // prefix then restores /storage/emulated/0/GangShangHao/Camera/b.jpeg.
                            // If the folder name is absent, IndexOf gives -1 and Remove throws,
                            // and the catch delivers null results.
                            var cuiUriIn = cuiCameraPhotoUri.ToString().IndexOf("GangShangHao");
                            var cuiCameraPhotoUriString = cuiCameraPhotoUri.ToString().Remove(0, cuiUriIn);
                            cuiImageFilePathFromURI = "/storage/emulated/0/" + cuiCameraPhotoUriString;
                        }
                        var cuiDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao";
                        var cuiTempDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                        var originalCameraPhotoName = "GangShangHaoCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                        var cuiWantPath = cuiTempDirectory + Java.IO.File.Separator + originalCameraPhotoName;

                        FileUtils.SetMkdir(cuiDirectory);
                        FileUtils.SetMkdir(cuiTempDirectory);
                        if (!Android.Text.TextUtils.IsEmpty(cuiImageFilePathFromURI))
                        {
                            Java.IO.File imageFile = new Java.IO.File(cuiImageFilePathFromURI);
                            if (imageFile.Exists() && imageFile.IsFile)
                            {
                                Android.Graphics.Bitmap orgBmp = FileUtils.GetCompressBitmap(cuiImageFilePathFromURI);
                                if (orgBmp != null)
                                {
                                    Java.IO.File cuiImageFile = FileUtils.SaveBitmapToFile(orgBmp, cuiWantPath);
                                    results = new Android.Net.Uri[] { Android.Net.Uri.FromFile(cuiImageFile) };
                                }
                                else
                                {
                                    results = new Android.Net.Uri[] { cuiCameraPhotoUri };
                                }
                            }
                        }
                    }
                    else
                    {
                        if (StaticClass.cameraPhotoPath != null)
                        {
                            // The saved camera path is parsed as a URI and resolved through
                            // UriUtils, the same way picked images are.
                            var results_uri = Android.Net.Uri.Parse(StaticClass.cameraPhotoPath);
                            var cuiTempPath = UriUtils.GetUriToRealPath(this, results_uri);
                            var cuiDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao";
                            var cuiTempDirectory = Android.OS.Environment.ExternalStorageDirectory.Path + Java.IO.File.Separator + "GangShangHao" + Java.IO.File.Separator + "Temp";
                            var originalCameraPhotoName = "GangShangHaoCamera_" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + ".jpeg";
                            var cuiWantPath = cuiTempDirectory + Java.IO.File.Separator + originalCameraPhotoName;

                            FileUtils.SetMkdir(cuiDirectory);
                            FileUtils.SetMkdir(cuiTempDirectory);
                            if (!Android.Text.TextUtils.IsEmpty(cuiTempPath))
                            {
                                Java.IO.File imageFile = new Java.IO.File(cuiTempPath);
                                if (imageFile.Exists() && imageFile.IsFile)
                                {
                                    Android.Graphics.Bitmap orgBmp = FileUtils.GetCompressBitmap(cuiTempPath);
                                    if (orgBmp != null)
                                    {
                                        Java.IO.File cuiImageFile = FileUtils.SaveBitmapToFile(orgBmp, cuiWantPath);
                                        results = new Android.Net.Uri[] { Android.Net.Uri.FromFile(cuiImageFile) };
                                    }
                                    else
                                    {
                                        results = new Android.Net.Uri[] { results_uri };
                                    }
                                }
                            }
                        }
                    }
                }

                // The callback must be answered once and then cleared. The catch repeats these two
                // steps so an exception still delivers whatever results were built so far.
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
        /// Deletes camera files under GangShangHao/Camera through FileUtils. Exceptions are
        /// swallowed so cleanup cannot interrupt result handling.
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
        #endregion 公共方法
        /// <summary>
        /// Handles the toolbar navigation icon. If the page reported an enlarged image, it hides
        /// the image and resets the flag; otherwise it closes the activity.
        /// </summary>
        public void OnClick(Android.Views.View v)
        {
            if (bigImg == "1")
            {
                wvMainMineCenter.EvaluateJavascript("showHiddenBigImg()", null);
                bigImg = "0";
            }
            else
            {
                DoFinish();
            }
        }
        [Android.Webkit.JavascriptInterface]
        [Export]
        public void cuiCheckBigImg(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Whitespace-stripped page text is stored as-is, and only "1" counts as an open
                // image. Because the field is static, the value is visible to any other instance.
                bigImg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            });
        }
        /// <summary>
        /// Back-key handling mirrors OnClick. With an enlarged image open, the key is consumed by
        /// returning true after hiding the image. Otherwise the activity finishes and the event
        /// still goes to the base class.
        /// </summary>
        public override bool OnKeyDown(Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            //返回处理//按返回键执行事件
            if (keyCode == Android.Views.Keycode.Back && e.Action == Android.Views.KeyEventActions.Down)
            {
                if (bigImg == "1")
                {
                    wvMainMineCenter.EvaluateJavascript("showHiddenBigImg()", null);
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
        /// Common exit path: finishes with a fade, then passes the WebView to
        /// SystemSet.DestroyWebView.
        /// </summary>
        private void DoFinish()
        {
            Finish();
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvMainMineCenter);
        }
    }
}
