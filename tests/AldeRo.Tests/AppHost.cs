/*
 * Gives each xUnit test a fresh setup: the AldeRo.Server web services running in-process on a
 * loopback port, backed by a Store loaded from seed.json, and the app booted in AndroidHost with
 * its string resources pointed at that server and its files in a new temporary folder. AppTests
 * owns one AppHost per test instance, so InitializeAsync and DisposeAsync bracket every test. The
 * helpers drive the app as a user or a page script would, through bridge calls, taps, Back and
 * saved preferences. They read back what it did through AndroidHost events, toasts, preferences
 * and the Store. AndroidHost, the environment and the app's statics are shared by the whole
 * process, so parallel test runs are switched off for the assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AldeRo.Server;
using Android.OS;
using Android.Runtime;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AldeRo.Tests
{
    /// <summary>测试类的基类: 每个测试一个新的宿主和服务</summary>
    public abstract class AppTests : IAsyncLifetime
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets its own AppHost,
        /// server and folder.
        /// </summary>
        protected readonly AppHost host = new AppHost();

        public virtual Task InitializeAsync() => host.InitializeAsync();

        public virtual Task DisposeAsync() => host.DisposeAsync();
    }

    /// <summary>每个测试: 服务在回环地址上 (进程内), 宿主替身装载 App, 文件夹是新的</summary>
    public sealed class AppHost : IAsyncLifetime
    {
        public Store Store { get; private set; }
        /// <summary>
        /// Boot passes this path in ALIYUN_SMS_OUTBOX. LastSmsCode reads the file's last line and
        /// takes its fourth tab-separated field, so it throws if the file is missing or empty.
        /// </summary>
        public string Outbox => Path.Combine(FilesDir, "sms-outbox.txt");

        /// <summary>阿里云替身发件箱里最后一条短信的验证码</summary>
        public string LastSmsCode => File.ReadAllLines(Outbox).Last().Split('\t')[3];
        public string Url { get; private set; }
        /// <summary>
        /// A new GUID-named folder for each AppHost. Boot reuses it, so preferences written during
        /// one boot are seen by the next.
        /// </summary>
        public string FilesDir { get; } = Path.Combine(Path.GetTempPath(), "aldero-test-" + Guid.NewGuid().ToString("N"));
        WebApplication server;

        public async Task InitializeAsync()
        {
            Store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            // Port 0 lets the OS pick a free port. The real address is known only after
            // StartAsync, which is why Url is read from server.Urls afterwards and Boot runs last.
            server = ServerHost.Build(new[] { "--urls", "http://127.0.0.1:0" }, Store);
            await server.StartAsync();
            // The trailing slash lets Boot append endpoint names, e.g. Url + "phoneinfo".
            Url = server.Urls.First() + "/";
            Boot();
        }

        /// <summary>一次新的启动 (同一文件夹: 保存的偏好设置还在)</summary>
        public void Boot()
        {
            AndroidHost.Init(typeof(SplashActivity).Assembly, FilesDir);
            // The overrides are cleared and rewritten on every boot, so strings set by an earlier
            // test or boot don't carry over.
            AndroidHost.StringOverrides.Clear();
            AndroidHost.StringOverrides["my_weburl"] = Url;
            AndroidHost.StringOverrides["phone_info_url"] = Url + "phoneinfo";
            AndroidHost.StringOverrides["wechatpay_url"] = Url + "wechatpay";
            System.Environment.SetEnvironmentVariable("ALIYUN_SMS_OUTBOX", Outbox);
        }

        public Android.App.Activity Launch(long maxMillis = 20000) => AndroidHost.Launch(maxMillis);

        public string Pref(string key) =>
            Android.Content.SharedPreferencesStore.Get("AldeRoInfo").GetString(key, null);

        public void Call(string method, string arg = null)
        {
            AndroidHost.CallBridge(method, arg);
            // Running the main looper until idle lets the work the bridge method posted finish
            // before the test checks Screen, events or the Store.
            Looper.MainLooper.RunUntilIdle();
        }

        public string Screen => AndroidHost.Current?.GetType().Name;

        /// <summary>
        /// Takes the probation days from the "aldero" settings row. If no such row exists, AddUser
        /// falls back to 0 days.
        /// </summary>
        public System.Text.Json.Nodes.JsonObject RegisterUser(string phone, string password, string userType = "0") =>
            Store.AddUser("aldero", phone, password, userType, "");

        public System.Text.Json.Nodes.JsonObject Settings => Store.SystemSets[0];

        /// <summary>用户 (没有就注册) 登录后停在主页</summary>
        public void LogIn(string phone, string userType = "0")
        {
            // An existing user keeps its password and type, so userType only matters the first
            // time a phone is seen.
            if (Store.User(phone) == null)
            {
                RegisterUser(phone, "secret1", userType);
            }
            // Boot runs first so the preferences written next and the launch belong to one new
            // start. The assert fails the test if the launch doesn't end on the main page.
            Boot();
            SavedUser(phone);
            Launch();
            Assert.Equal("MainActivity", Screen);
        }

        /// <summary>App 最后一次交给页面这个函数的脚本</summary>
        public static string LastJs(string function) => AndroidHost.Events.Last(e => e.StartsWith("js: " + function + "("));

        /// <summary>脚本是 function('…') 一个完整的单引号字符串参数 (里面的单引号都已转义)</summary>
        public static void AssertOneStringArgument(string function) =>
            Assert.Matches(@"^js: " + function + @"\('(?:[^'\\]|\\.)*'\)$", LastJs(function));

        /// <summary>像看过引导、保存了账号的手机那样 (phone 为 null: 只看过引导)</summary>
        public void SavedUser(string phone)
        {
            var edit = Android.Content.SharedPreferencesStore.Get("AldeRoInfo").Edit();
            // guide1 marks the guide as seen. With a null phone no account is stored, so only the
            // guide is skipped.
            edit.PutString("cuiShowGuide", "guide1");
            if (phone != null)
            {
                edit.PutString("cuiUserName", phone);
            }
            edit.Apply();
        }

        /// <summary>
        /// First throws if the current screen has no view with that id name, which fails the test.
        /// </summary>
        public void Tap(string idName) =>
            AndroidHost.Current.AllViews().First(v => v.IdName == idName).PerformClick();

        public void Back()
        {
            AndroidHost.KeyDown(Android.Views.Keycode.Back);
            // Drains the main looper, like Call, so the effects of Back are done before the next
            // check.
            Looper.MainLooper.RunUntilIdle();
        }

        /// <summary>在子进程里运行启动命令 (App 以 Environment.Exit 结束时用), 返回它打印的内容</summary>
        public string RunExample(string input, string serviceUrl = null, string network = null)
        {
            var start = new System.Diagnostics.ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // The child takes its settings from environment variables instead of Boot: the web URL
            // (this server unless serviceUrl is given), its own files folder ending in -example,
            // and a network state when one is given.
            start.Environment["ANDROID_STRING_my_weburl"] = serviceUrl ?? Url;
            start.Environment["ANDROID_FILES_DIR"] = FilesDir + "-example";
            if (network != null)
            {
                start.Environment["ANDROID_NETWORK"] = network;
            }
            using var process = System.Diagnostics.Process.Start(start);
            process.StandardInput.Write(input);
            // Output is read asynchronously so a child that fills the stdout pipe can't block
            // WaitForExit. A child still running after 60 seconds fails the assert.
            var output = process.StandardOutput.ReadToEndAsync();
            Assert.True(process.WaitForExit(60000));
            return output.Result;
        }

        public async Task DisposeAsync()
        {
            // 每个页面都有 App 调用的函数, 每个加载的页面都存在
            var errors = AndroidHost.Events.Where(e => e.StartsWith("js error") || e.StartsWith("page error")).ToList();
            // Errors are collected first but asserted only after the server is stopped and the
            // folder removed, so a failing test still releases its port and files.
            await server.StopAsync();
            await server.DisposeAsync();
            try
            {
                // A folder that can't be deleted is left behind rather than failing the test.
                Directory.Delete(FilesDir, true);
            }
            catch (IOException)
            {
            }
            Assert.Empty(errors);
        }
    }
}
