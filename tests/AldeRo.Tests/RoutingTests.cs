/*
 * Checks where launch leads after the splash ad, driven by host.Settings and the saved user, and
 * what each of the update screen's three choices produces. Each test writes its settings or user
 * record before Launch or RunExample, because routing reads them at startup. AndroidHost records
 * outside intents, script events and toasts, and the tests inspect those lists afterwards. Some
 * paths post work to the main looper, so the tests drain it before checking the screen.
 */
using System;
using System.Linq;
using Android.Runtime;
using Xunit;

namespace AldeRo.Tests
{
    /// <summary>开屏广告之后的去向: 更新, 维护, 广告, 账号检查; 更新页的三种方式</summary>
    public class RoutingTests : AppTests
    {
        [Fact]
        public void AVersionBelowTheLowestGoesToUpdateWhoseThreeChoicesWork()
        {
            // A UsedVersion of 11 is what sends this launch to the update screen. DownloadUrl
            // points at the host's own server, so the install choice can really fetch a file.
            host.Settings["UsedVersion"] = "11";
            host.Settings["DownloadUrl"] = host.Url + "download/aldero.apk";
            host.SavedUser(null);
            host.Launch();
            Assert.Equal("UpdateActivity", host.Screen);
            Assert.Equal("1", host.Pref("cuiIsNewVersion"));

            // The argument picks the outcome. 0 opens a market VIEW intent, 2 opens the configured
            // download URL, and 1 downloads the file and hands it to the installer.
            host.Call("cuiUpdate", "0");
            Assert.Equal("android.intent.action.VIEW market://details?id=com.gangshanghao.aldero", AndroidHost.OutsideIntents.Last().ToString());

            host.Call("cuiUpdate", "2");
            Assert.Equal("android.intent.action.VIEW " + host.Settings["DownloadUrl"], AndroidHost.OutsideIntents.Last().ToString());

            host.Call("cuiUpdate", "1");
            var install = AndroidHost.OutsideIntents.Last();
            // The install intent carries the package-archive MIME type. Its data path is the
            // downloaded file, whose text is what the host served for aldero.apk.
            Assert.Equal("application/vnd.android.package-archive", install.Type);
            Assert.Equal("apk aldero.apk", System.IO.File.ReadAllText(install.Data.Path));
            Assert.Contains("js: downloadroof()", AndroidHost.Events);
        }

        [Fact]
        public void ANewAdImageThatCannotBeDownloadedLeavesTheBuiltInImage()
        {
            // SplashAdNum 2 together with an image URL the server does not have forces a download
            // attempt that fails.
            host.Settings["SplashAdNum"] = "2";
            host.Settings["SplashAdShow"] = host.Url + "ad/missing.png";
            host.SavedUser(null);
            host.Launch(2000);
            Assert.Equal("SplashAdActivity", host.Screen);
            var image = AndroidHost.Current.AllViews().OfType<Android.Widget.ImageView>().Single(v => v.IdName == "ivSplashADShow");
            // 异步下载和重试都失败: 仍是内置图片
            for (int i = 0; i < 50 && !Equals(image.Image, AldeRo.Resource.Drawable.SplashAd); i++)
            {
                // The loop drains the looper with a zero timeout at most 50 times, so the
                // asynchronous download and retry callbacks get a chance to run. It stops early
                // once the built-in image is showing, and the assertion after it fails if that
                // never happens.
                Android.OS.Looper.MainLooper.RunUntilIdle(0);
            }
            Assert.Equal(AldeRo.Resource.Drawable.SplashAd, image.Image);
        }

        [Fact]
        public void MaintenanceShowsTheEndTimeAndBackTwiceCloses()
        {
            host.Settings["ServerMaintain"] = "1";
            host.Settings["MaintainEndTime"] = "2026-12-31 08:00";
            // RunExample plays a script of one command per line and returns output lines prefixed
            // "screen:", "js:", "toast:" and "finish:".
            var output = host.RunExample("call cuiGuideToSystem\nwait 5000\nback\nback\n");
            Assert.Contains("screen: SystemMaintainActivity", output);
            Assert.Contains("js: showSystemMaintainMsg('2026-12-31 08:00')", output);
            // The first back only shows the exit toast. The second back finishes the maintenance
            // activity.
            Assert.Contains("toast: 再按一次退出", output);
            Assert.Contains("finish: SystemMaintainActivity", output);
        }

        [Fact]
        public void TappingTheAdOpensItsPageWhoseMenuOpensABrowserAndBackGoesOn()
        {
            host.Settings["SplashAdTitle"] = "新品";
            host.Settings["SplashAdUrl"] = "http://localhost/ad";
            host.SavedUser(null);
            host.Launch(100);
            Assert.Equal("SplashAdActivity", host.Screen);
            // After the tap the looper is drained, because the navigation to the ad page is posted
            // rather than run at once.
            host.Tap("ivSplashADShow");
            Android.OS.Looper.MainLooper.RunUntilIdle();

            Assert.Equal("ShowSplashAdActivity", host.Screen);
            Assert.Equal("新品", AndroidHost.Current.AllViews().OfType<Android.Widget.TextView>().Single(v => v.IdName == "evsanoToolBarTitle").Text);
            Assert.Contains("page: http://localhost/ad", AndroidHost.Events);
            // The menu item is chosen by its id name. The looper is drained again before the
            // browser intent is read.
            AndroidHost.Current.SelectMenuItem("nav_idOpenBrowser");
            Android.OS.Looper.MainLooper.RunUntilIdle();
            Assert.Equal("android.intent.action.VIEW http://localhost/ad", AndroidHost.OutsideIntents.Last().ToString());

            // With no saved user, back from the ad page continues to the login screen instead of
            // returning to the splash.
            host.Back();
            Assert.Equal("LoginActivity", host.Screen);
        }

        /// <summary>
        /// The columns are user type, State, probation day offset, VIP day offset, VipType and the
        /// expected cuiIsAccount, where null means the banned path. For example, the row with type
        /// 0, probation -5 and VIP 5 expects "3". The row with both dates in the past expects "0".
        /// </summary>
        [Theory]
        [InlineData("2", "0", 5, 5, "0", "1")]
        [InlineData("0", "0", 5, 5, "0", "2")]
        [InlineData("0", "0", -5, 5, "0", "3")]
        [InlineData("1", "0", -5, 5, "1", "4")]
        [InlineData("0", "0", -5, -3, "0", "0")]
        [InlineData("0", "1", 5, 5, "0", null)]
        public void TheAccountCheckSendsASavedUserToMainWithTheAccountStateOrABannedOneToLogin(string userType, string state, int probationDays, int vipDays, string vipType, string isAccount)
        {
            var user = host.RegisterUser("13800000001", "secret1", userType);
            user["State"] = state;
            // Dates are today's midnight shifted by the given days. An offset of 5 lies five days
            // ahead and -5 lies five days back, formatted as "yyyy-MM-dd HH:mm:ss".
            user["ProbationTime"] = DateTime.Now.Date.AddDays(probationDays).ToString("yyyy-MM-dd HH:mm:ss");
            user["VipTime"] = DateTime.Now.Date.AddDays(vipDays).ToString("yyyy-MM-dd HH:mm:ss");
            user["VipType"] = vipType;
            host.SavedUser("13800000001");
            host.Launch();

            // 启动时取到的资料和访问记录
            Assert.Equal(userType, host.Pref("cuiUserType"));
            // Exactly one access log is written at launch, whether the user ends up on the main
            // screen or on login.
            Assert.Single(host.Store.UsedLogs);
            if (isAccount == null)
            {
                Assert.Equal("LoginActivity", host.Screen);
                // Contains rather than Last is used, so other toasts may follow the banned
                // message.
                Assert.Contains("您的账号已被封，请联系客服解决...", AndroidHost.Toasts);
            }
            else
            {
                Assert.Equal("MainActivity", host.Screen);
                Assert.Equal(isAccount, host.Pref("cuiIsAccount"));
            }
        }
    }
}
