/*
 * Drives the app through its launch sequence and checks the resulting screen, stored preferences
 * and recorded events. On a first launch the service settings are written under cui-prefixed keys
 * and the guide is shown. The splash ad and the login page follow only after cuiGuideToSystem, and
 * a later launch skips the guide. The failure cases check the toast and the finish of
 * SplashActivity that a child process prints.
 */
using System;
using System.Linq;
using Android.Runtime;
using Xunit;

namespace AldeRo.Tests
{
    public class LaunchTests : AppTests
    {
        [Fact]
        public void FirstLaunchGoesThroughGuideAndSplashAdToLogin()
        {
            host.Launch();
            Assert.Equal("GuideActivity", host.Screen);
            // 服务的设置写入 cui 键
            Assert.Equal("0", host.Pref("cuiServerMaintain"));
            Assert.Equal("10", host.Pref("cuiNowVersion"));
            // cuiShortTime holds the launch date in yyyy-MM-dd form, compared here against the
            // local clock.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), host.Pref("cuiShortTime"));
            Assert.Equal("isok", host.Pref("cuiIsConnected"));

            // The guide is left only through this bridge call, which stores guide1 under
            // cuiShowGuide; the second-launch test relies on that value.
            host.Call("cuiGuideToSystem");
            Assert.Equal("guide1", host.Pref("cuiShowGuide"));
            Assert.Contains("screen: SplashAdActivity", AndroidHost.Events);
            Assert.Equal("LoginActivity", host.Screen);
            Assert.Contains("page: file:///android_asset/login.html", AndroidHost.Events);
        }

        [Fact]
        public void SecondLaunchSkipsTheGuide()
        {
            host.Launch();
            host.Call("cuiGuideToSystem");
            // The first launch did show the guide, so the DoesNotContain check below can only pass
            // on events recorded after Boot.
            host.Boot();
            host.Launch();
            Assert.DoesNotContain("screen: GuideActivity", AndroidHost.Events);
            Assert.Equal("LoginActivity", host.Screen);
        }

        [Fact]
        public void ALaunchWithASavedUserLogsTheVisitWithTheDevice()
        {
            // The visit log row for the saved user carries the device's id, Android version and
            // screen size as width*height.
            host.LogIn("13800000001");
            var log = host.Store.UsedLogs.Last();
            Assert.Equal("13800000001", (string)log["UserName"]);
            Assert.Equal("5f2c8a1e9b3d7046", (string)log["PhoneCode"]);
            Assert.Equal("11", (string)log["AndroidVersion"]);
            Assert.Equal("1080*2340", (string)log["Screen"]);
        }

        [Fact]
        public void WithTheServerDownTheLaunchSaysSoAndCloses()
        {
            // 启动失败会结束进程 (Environment.Exit), 所以在子进程里运行启动命令
            var output = host.RunExample("wait 10000\n", "http://127.0.0.1:9/");
            Assert.Contains("toast: 当前网络不稳定，请重试...", output);
            Assert.Contains("finish: SplashActivity", output);
            // The failed launch stops at the splash screen, so the guide must never appear.
            Assert.DoesNotContain("GuideActivity", output);
        }

        [Fact]
        public void WithTheNetworkOffTheLaunchSaysSoAndCloses()
        {
            // No service URL is given and the third argument sets the network state to none.
            var output = host.RunExample("wait 5000\n", null, "none");
            Assert.Contains("toast: 手机网络为关闭状态，请启动后使用...", output);
            Assert.Contains("finish: SplashActivity", output);
        }
    }
}
