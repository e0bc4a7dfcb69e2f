/*
 * Shows another user's profile in a WebView loaded from a bundled HTML page and answers that
 * page's calls through a JavaScript bridge named cui. OnCreate reads the profile's phone number
 * from the starting Intent, loads the page and records a view. Once the page reports its DOM is
 * ready, the user record is fetched and handed back to the page as a script call. The fetched
 * fields stay in instance fields that the contact and profile-center handlers read later. Each
 * bridge method posts its work to the UI thread, and visits, contact attempts and chat requests
 * are logged through InsertShowUser with a type code and a state code.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Java.Interop;
using Java.Lang;
using AldeRo.CuiClass;
using AldeRo.WeiUser;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Essentials;
using Exception = System.Exception;

namespace AldeRo
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled, so rotating the device keeps
    /// this instance and its WebView instead of recreating the activity.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | 
    global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainMyPageActivity : AppCompatActivity, View.IOnClickListener
    {
        private readonly SystemSet systemSet = new();
        private readonly CuiWebView cuiWebView = new();
        private WebView wvMainMyPage;
        /// <summary>
        /// Code read from the cw_code string resource in OnCreate and sent with the user lookup.
        /// </summary>
        private string cwCode = "";
        /// <summary>
        /// Phone number of the profile being viewed, from the "cuiMainMyPageValue" extra; it keys
        /// the lookup, the visit records, the no-record fallback and the values passed to other
        /// screens.
        /// </summary>
        private string cuiMainMyPagePhoneNum = "";
        private string cuiNickName = "";
        private string cuiAvatar = "";
        /// <summary>
        /// Number dialled by cuiMainMyPageCallPhone; it stays empty until cuiMainMyPageLoadHtml has
        /// filled it, so a tap before loading opens the dialer with "tel:" and no number.
        /// </summary>
        private string cuiCallPhone = "";
        /// <summary>
        /// Viewed user's type from the lookup, or "0" when no record exists; sent to the
        /// profile-center screen.
        /// </summary>
        private string cuiUserType = "";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_mainmypage);
            global::AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<global::AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            // The toolbar navigation icon routes to OnClick, which closes the screen.
            toolbar.SetNavigationOnClickListener(this);

            string cuiMainMyPagePhoneNumValue = "";
            cuiMainMyPagePhoneNumValue = Intent.GetStringExtra("cuiMainMyPageValue");

            cuiMainMyPagePhoneNum = cuiMainMyPagePhoneNumValue;

            wvMainMyPage = FindViewById<WebView>(Resource.Id.wvMainMyPage);
            string cuiIndexUrl = "file:///android_asset/mainmypage.html";
            cuiWebView.SetWebView(this, wvMainMyPage, cuiIndexUrl);
            // Exposes this activity's methods marked Export and JavascriptInterface to page script
            // as the object cui, e.g. cui.cuiMainMyPageLoadHtml().
            wvMainMyPage.AddJavascriptInterface(this, "cui");
            FindViewById<global::Android.Widget.TextView>(Resource.Id.title).Text = "用户主页";
            cwCode = Resources.GetString(Resource.String.cw_code);
            // The visit is recorded here, before the page has loaded or the profile has been
            // fetched.
            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {
            InsertShowUser("0","0");//查看
        }

        /// <summary>
        /// Records an action by the signed-in user (cuiUserName in the AldeRoInfo preferences) on
        /// the viewed profile. Codes used in this file: showType 0 view, 1 contact, 2 private
        /// message; showState 0 when the action went ahead and 1 when the contact quota blocked it.
        /// </summary>
        public void InsertShowUser(string showType, string showState)
        {
            RunOnUiThread(() =>
            {
                string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                //将他人关于我的查看保存到数据库(2021-12-04)
                CuiUser cuiUser = new();
                string[] cuiArr = { cuiUserName, cuiMainMyPagePhoneNum, showType, showState };//查看|联系
                cuiUser.InsertShowUser(cuiArr);
            });
        }

        /// <summary>
        /// Called by the page once its DOM is ready. Bridge calls arrive on a WebView background
        /// thread, so the lookup and the script call are posted to the UI thread, where
        /// EvaluateJavascript must run.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMainMyPageLoadHtml()//加载dom完成
        {
            RunOnUiThread(() =>
            {
                string cuiLoginUserType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
                string cuiUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
                string[] cuiArr = { cwCode, cuiMainMyPagePhoneNum };
                CuiUser cuiUser = new();
                string returnMsg = cuiUser.GetUserInfo(cuiArr);
                // Any non-blank reply other than the three marker strings is parsed as a JSON
                // array; only its first element is read, and it must hold NickName, Avatar,
                // CallPhone and UserType.
                if (!string.IsNullOrWhiteSpace(returnMsg) && returnMsg != "cuinothing" && returnMsg != "cuivalueerror" && returnMsg != "cuierror")
                {
                    JArray cuiMsgArray = (JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(returnMsg);
                    cuiNickName = cuiMsgArray[0]["NickName"].ToString().Trim();
                    cuiAvatar = cuiMsgArray[0]["Avatar"].ToString().Trim();
                    cuiCallPhone = cuiMsgArray[0]["CallPhone"].ToString().Trim();
                    cuiUserType = cuiMsgArray[0]["UserType"].ToString().Trim();

                    if (!string.IsNullOrWhiteSpace(returnMsg))
                    {
                        // The page gets the signed-in user's type and the raw reply joined by
                        // "##", e.g. "2##[{...}]", quoted by ToJsString so quotes or line breaks
                        // in the data cannot end the script string.
                        wvMainMyPage.EvaluateJavascript("showMainMyPageMsg(" + ToJsString(cuiLoginUserType + "##" + returnMsg) + ")", null);
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "获取该用户信息失败...", ToastLength.Short).Show();
                    }
                }
                else if (returnMsg == "cuinothing")
                {
                    // No record for this number: the number itself serves as nickname and dial
                    // target, with a default avatar and user type "0".
                    cuiNickName = cuiMainMyPagePhoneNum;
                    cuiAvatar = "GangDefault.jpg";
                    cuiCallPhone = cuiMainMyPagePhoneNum;
                    cuiUserType = "0";
                    if (!string.IsNullOrWhiteSpace(returnMsg))
                    {
                        // The page then receives "<type>##cuinothing,<phone>,GangDefault.jpg".
                        wvMainMyPage.EvaluateJavascript("showMainMyPageMsg(" + ToJsString(cuiLoginUserType + "##cuinothing," + cuiNickName + "," + cuiAvatar) + ")", null);
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "获取该用户信息失败...", ToastLength.Short).Show();
                    }
                }
                else
                {
                    // cuivalueerror, cuierror or a blank reply leave the fields unchanged and only
                    // show a failure toast.
                    Toast.MakeText(ApplicationContext, "获取该用户信息失败...", ToastLength.Short).Show();
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiMainMyPageToMoneyPublish()
        {
            RunOnUiThread(() =>
            {
                //发布
                Intent intent = new(this, typeof(MoneyPublishActivity));
                intent.PutExtra("cuiMoneyPublish", cuiMainMyPagePhoneNum);
                StartActivity(intent);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            });
        }

        /// <summary>
        /// Tiers come from cuiIsAccount in the preferences: "4" dials with no quota, "2" and "3"
        /// share one quota path, and any other value, including empty, takes the free path.
        /// Dialling opens the dialer with the number filled in rather than placing the call.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiMainMyPageCallPhone()
        {
            RunOnUiThread(() =>
            {
                string cuiIsAccount = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiIsAccount", "");
                if (cuiIsAccount == "4")
                {//超级会员
                    Toast.MakeText(ApplicationContext, "此用户标注联系时请告知\r\n通过“钢上好”获得联系...", ToastLength.Long).Show();
                    Intent intent = new(Intent.ActionDial);
                    Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + cuiCallPhone);
                    intent.SetData(uri);
                    StartActivity(intent);
                    InsertShowUser("1", "0");//联系
                    return;
                }

                //会员|大会员
                if (cuiIsAccount == "2" || cuiIsAccount == "3")
                {
                    string cuiCallPhoneCount = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiCallPhoneCount", "");
                    _ = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");

                    // The quota is a decimal string in cuiCallPhoneCount; a blank or non-positive
                    // value means none is left. Each allowed call lowers it by one, e.g. "3" is
                    // saved as "2", and Apply writes it in the background.
                    if (!string.IsNullOrWhiteSpace(cuiCallPhoneCount) && Convert.ToInt32(cuiCallPhoneCount) > 0)
                    {
                        string cuiNumEd = Convert.ToString(Convert.ToInt32(cuiCallPhoneCount) - 1);
                        ISharedPreferencesEditor cuiUserInfoEditor = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).Edit();
                        cuiUserInfoEditor.PutString("cuiCallPhoneCount", cuiNumEd);
                        cuiUserInfoEditor.Apply();                              
                        Toast.MakeText(ApplicationContext, "此用户标注联系时请告知\r\n通过“钢上好”获得联系...", ToastLength.Long).Show();
                        Intent intent = new(Intent.ActionDial);
                        Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + cuiCallPhone);
                        intent.SetData(uri);
                        StartActivity(intent);
                        InsertShowUser("1", "0");//联系
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "今日联系次数已用完\r\n可联系客服升级为超级会员无限制使用平台\r\n也可发布信息来获取额外次数...", ToastLength.Long).Show();
                        InsertShowUser("1", "1");//联系
                    }

                    // Returns here so member tiers never fall through to the free path.
                    return;
                }

                //免费
                string cuiCallPhoneCountB = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiCallPhoneCount", "");
                // This is the signed-in user's own type, used only to pick which hint toast to
                // show once the quota is spent.
                string cuiUserTypeB = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");

                if (!string.IsNullOrWhiteSpace(cuiCallPhoneCountB) && Convert.ToInt32(cuiCallPhoneCountB) > 0)
                {
                    string cuiNumEdB = Convert.ToString(Convert.ToInt32(cuiCallPhoneCountB) - 1);
                    ISharedPreferencesEditor cuiUserInfoEditor = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).Edit();
                    cuiUserInfoEditor.PutString("cuiCallPhoneCount", cuiNumEdB);
                    cuiUserInfoEditor.Apply();
                    Toast.MakeText(ApplicationContext, "此用户标注联系时请告知\r\n通过“钢上好”获得联系...", ToastLength.Long).Show();
                    Intent intent = new(Intent.ActionDial);
                    Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + cuiCallPhone);
                    intent.SetData(uri);
                    StartActivity(intent);
                    InsertShowUser("1", "0");//联系
                }
                else
                {
                    // This short toast is shown first, followed by one of the longer hints chosen
                    // below.
                    Toast.MakeText(ApplicationContext, "今日免费联系次数已用完\r\n成为会员即可获得更多联系用户特权\r\n限时也可发布商圈来获取额外次数...", ToastLength.Short).Show();
                    if (cuiUserTypeB == "0")
                        Toast.MakeText(ApplicationContext, "今日免费联系次数已用完\r\n成为会员即可联系该用户\r\nTips:限时可发布商圈来获取额外次数哦...", ToastLength.Long).Show();
                    else if (cuiUserTypeB == "1")//料型
                        Toast.MakeText(ApplicationContext, "今日免费联系次数已用完\r\n成为会员即可联系该用户\r\nTips:限时可发布料型来获取额外次数哦...", ToastLength.Long).Show();
                    else
                        Toast.MakeText(ApplicationContext, "今日免费联系次数已用完\r\n成为会员即可联系该用户\r\nTips:限时可发布信息来获取额外次数哦...", ToastLength.Long).Show();
                    wvMainMyPage.EvaluateJavascript("mainmypageOverCount()", null);//重置页面可联系次数
                    InsertShowUser("1", "1");//联系
                }
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiDoMainMyPageToVIP()
        {
            RunOnUiThread(() =>
            {
                Intent intent = new(this, typeof(OpenVipActivity));
                StartActivity(intent);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiMainMyPageChat()
        {
            RunOnUiThread(() =>
            {
                // Only a toast is shown and the private-message request logged; no chat screen is
                // opened here.
                Toast.MakeText(ApplicationContext, "发起应用内部聊天功能...", ToastLength.Short).Show();
                InsertShowUser("2", "0");//私信
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiMainMyPageReturn()
        {
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }

        [JavascriptInterface]
        [Export]
        public void toMainMyPageCenter()
        {
            RunOnUiThread(() =>
            {
                // Sends the number and the viewed user's type as one comma-joined value, e.g.
                // "<phone>,1"; the type part is empty if the profile has not loaded yet.
                string cuiMainMyPageCenterValue = cuiMainMyPagePhoneNum + "," + cuiUserType;
                Intent intent = new(this, typeof(MainMyPageCenterActivity));
                intent.PutExtra("cuiMainMyPageCenterValue", cuiMainMyPageCenterValue);
                StartActivity(intent);
                OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Spaces, carriage returns, line feeds and tabs are removed, so "a b\r\nc" shows
                // as "abc".
                string msg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                //跳出消息提示窗信息                
                Toast.MakeText(ApplicationContext, msg, ToastLength.Short).Show();
            });
        }

        private static string ToJsString(string value)
        {
            // Produces a single-quoted JavaScript string literal with JSON escaping; null becomes
            // ''.
            return Newtonsoft.Json.JsonConvert.ToString(value ?? "", '\'');
        }

        private void ToLoginActivity()
        {
            // Stored sign-in data is cleared before the login screen opens and this one closes.
            systemSet.ClearUserInfo(this);

            Intent intent = new(this, typeof(LoginActivity));
            StartActivity(intent);
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            DoFinish();
        }

        public void OnClick(global::Android.Views.View v)
        {
            DoFinish();
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // The back key's down event closes the screen through DoFinish, and the event still
            // goes on to the base handler.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                DoFinish();
            }
            return base.OnKeyDown(keyCode, e);
        }

        private void DoFinish()
        {
            // OverridePendingTransition must follow Finish for the fade to apply to this exit; the
            // WebView is then released through SystemSet.
            Finish();
            OverridePendingTransition(global::Android.Resource.Animation.FadeIn, global::Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvMainMyPage);
        }
    }
}
