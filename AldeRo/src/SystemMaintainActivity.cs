/*
 * Shows a local HTML page in a WebView while the server is flagged as under maintenance, and lets
 * that page call the activity through a JavaScript object named "cui". The page calls
 * cuiSystemMaintainLoadHtml to receive the saved maintenance end time and cuiSystemMaintain to
 * close the app. Pressing Back twice within 2 s also closes it, and closing ends the whole process
 * at once.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AldeRo.CuiClass;
using Java.Interop;
using Xamarin.Essentials;

namespace AldeRo
{
    [Activity(Label = "@string/app_name", 
        Theme = "@style/AppTheme", 
        ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class SystemMaintainActivity : Activity
    {
        private WebView wvSystemMaintain;
        private readonly SystemSet systemSet = new SystemSet();
        private readonly CuiWebView cuiWebView = new CuiWebView();
        DateTime? lastBackKeyDownTime = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.activity_systemmaintain);
            wvSystemMaintain = FindViewById<WebView>(Resource.Id.wvSystemMaintain);
            var cuiUrl = "file:///android_asset/systemmaintain.html";
            cuiWebView.SetWebView(this, wvSystemMaintain, cuiUrl);//设置网页格式
            // The activity itself is registered, so only its members marked [Export] and
            // [JavascriptInterface] can be called from the page.
            wvSystemMaintain.AddJavascriptInterface(this, "cui");//注册JS

            CuiActivityLoad();
        }

        private void CuiActivityLoad()
        {

        }

        /// <summary>
        /// WebView calls interface methods on its own background thread, so the JavaScript call is
        /// posted to the UI thread, where the WebView may be used.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void cuiSystemMaintainLoadHtml()
        {
            RunOnUiThread(() =>
            {
                ISharedPreferences cuiApp = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private);
                var cuiMaintainEndTime = cuiApp.GetString("cuiMaintainEndTime", "");
                // Backslash is escaped first, then quote, CR and LF, so the value fits in a
                // single-quoted JS literal; a'b becomes a\'b, and escaping backslash later would
                // double the backslashes just added.
                var cuiMaintainEndTimeJs = (cuiMaintainEndTime ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");

                wvSystemMaintain.EvaluateJavascript("showSystemMaintainMsg('" + cuiMaintainEndTimeJs + "')", null);//显示维护结束时间
            });
        }

        [Export]
        [JavascriptInterface]
        public void cuiSystemMaintain()
        {
            new Thread(new ThreadStart(delegate
            {
                RunOnUiThread(() =>
                {
                    DoFinish();
                });//开启子线程
            })).Start();
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                // A first press, or one more than 2 s after the last, shows a hint and records the
                // time; a second press within 2 s exits.
                if (lastBackKeyDownTime == null || DateTime.Now - (DateTime)lastBackKeyDownTime > new TimeSpan(0, 0, 2))
                {
                    Toast.MakeText(Application.Context, "再按一次退出", ToastLength.Short).Show();
                    lastBackKeyDownTime = DateTime.Now;
                }
                else
                {
                    DoFinish();
                }
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Unlike the splash screen's version, this one ends the process at once, with no delay.
        /// </summary>
        private void DoFinish()
        {
            GC.Collect();
            Finish();//结束Activity&&Intent
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            System.Environment.Exit(0);
#pragma warning disable CS0618 // 类型或成员已过时
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
#pragma warning restore CS0618 // 类型或成员已过时
        }
    }
}
