/*
 * Shows the first-run guide page from the app assets in full screen and lets that page end the
 * guide through a JavaScript bridge. When the page calls cuiGuideToSystem, the activity stores a
 * guide marker in preferences, moves to the splash-ad activity and releases its WebView. The back
 * key is swallowed, so only the page can end the guide.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.App;
using Java.Interop;
using AldeRo.CuiClass;

namespace AldeRo
{
    /// <summary>
    /// 首次启动的引导页
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/SplashTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class GuideActivity : AppCompatActivity
    {
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        private WebView wvGuide;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate so the fullscreen flag is set before the window content is
            // created; it also records device details.
            systemSet.CreatSetStart(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_guide);

            wvGuide = FindViewById<WebView>(Resource.Id.wvGuide);
            cuiWebView.SetWebView(this, wvGuide, "file:///android_asset/guide.html");
            // Exposes this activity's exported methods to page scripts under the name "cui".
            wvGuide.AddJavascriptInterface(this, "cui");
        }

        /// <summary>
        /// 引导结束: 记录引导标记, 进入开屏广告
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiGuideToSystem()
        {
            // Bridge calls arrive on a background thread, so the work is posted to the UI thread.
            RunOnUiThread(() =>
            {
                var cuiInfoEdit = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).Edit();
                cuiInfoEdit.PutString("cuiShowGuide", Resources.GetString(Resource.String.my_guidetext));
                cuiInfoEdit.Apply();

                Intent cuiIntent = new Intent(this, typeof(SplashAdActivity));
                StartActivity(cuiIntent);
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                Finish();
                systemSet.DestroyWebView(wvGuide);
            });
        }

        //引导中返回键无效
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
