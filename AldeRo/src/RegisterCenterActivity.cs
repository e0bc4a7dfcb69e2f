/*
 * Shows one of two bundled HTML pages in a WebView, chosen by the "cuiRegisterCenterValue" intent
 * extra, and sets the toolbar title to match. Script on the page can call back through the
 * JavaScript object "cui" to close the screen or show a toast. The toolbar navigation button and
 * the Back key also close it. Every close path goes through DoFinish, which finishes with a fade
 * and then passes the WebView to SystemSet for destruction.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Essentials;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Widget;
using static Android.Views.View;
using Java.Lang;
using Android.Views;
using Android.Webkit;
using Java.Interop;
using Android.Text.Style;
using AldeRo.CuiClass;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", Theme = "@style/CuiToolbarTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class RegisterCenterActivity : AndroidX.AppCompat.App.AppCompatActivity, View.IOnClickListener
    {
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        private WebView wvRegisterCenter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_registercenter);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            toolbar.Subtitle = "";
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationOnClickListener(this);

            string strRegisterCenterValue = Intent.GetStringExtra("cuiRegisterCenterValue");
            string strUserName = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserName", "");
            wvRegisterCenter = FindViewById<WebView>(Resource.Id.wvRegisterCenter);

            string strTitle = "";
            string strUrl = "";
            // "0" selects the agreement page and "1" the privacy page.
            if (strRegisterCenterValue == "0")
            {
                strTitle = "用户协议";
                strUrl = "file:///android_asset/registeragreement.html";
            }
            else if (strRegisterCenterValue == "1")
            {
                strTitle = "隐私政策";
                strUrl = "file:///android_asset/registerprivacy.html";
            }
            else
            {
                // Any other value, including a missing extra (null), closes the screen, but
                // OnCreate keeps running with an empty URL and title.
                DoFinish();
            }

            cuiWebView.SetWebView(this, wvRegisterCenter, strUrl);
            // Exposes this activity to page script under the name "cui"; script can call only the
            // methods marked [JavascriptInterface] and [Export].
            wvRegisterCenter.AddJavascriptInterface(this, "cui");
            FindViewById<TextView>(Resource.Id.tvTitle).Text = strTitle;
            CuiActivityLoad();
        }

        private void CuiActivityLoad() { }

        [JavascriptInterface]
        [Export]
        public void cuiRegisterAgreement()
        {
            // WebView invokes JavaScript interface methods on a background thread, so the UI work
            // is posted to the UI thread.
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiRegisterPrivacy()
        {
            RunOnUiThread(() =>
            {
                DoFinish();
            });
        }

        [JavascriptInterface]
        [Export]
        public void cuiShowToast(string returnMsg)
        {
            RunOnUiThread(() =>
            {
                // Strips every space, CR, LF and tab, so "Saved \n ok" becomes "Savedok".
                string strCuiMsg = returnMsg.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
                var toast = Toast.MakeText(ApplicationContext, strCuiMsg, ToastLength.Short);
                toast.Show();
            });
        }

        public void OnClick(View v)
        {
            DoFinish();
        }

        public override bool OnKeyDown([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only the key-down event closes the screen; base.OnKeyDown still runs afterwards.
            if ((keyCode == Keycode.Back) && (e.Action == KeyEventActions.Down)){
                DoFinish();
            }
            return base.OnKeyDown(keyCode, e);
        }

        private void DoFinish()
        {
            Finish();
            // Called right after Finish so the exit uses a fade instead of the default transition.
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            systemSet.DestroyWebView(wvRegisterCenter);
        }

    }
}
