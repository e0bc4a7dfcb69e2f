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
    /// <summary>每个测试: 服务在回环地址上 (进程内), 宿主替身装载 App, 文件夹是新的</summary>
    public sealed class AppHost : IAsyncLifetime
    {
        public Store Store { get; private set; }
        public string Url { get; private set; }
        public string FilesDir { get; } = Path.Combine(Path.GetTempPath(), "aldero-test-" + Guid.NewGuid().ToString("N"));
        WebApplication server;

        public async Task InitializeAsync()
        {
            Store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            server = ServerHost.Build(new[] { "--urls", "http://127.0.0.1:0" }, Store);
            await server.StartAsync();
            Url = server.Urls.First() + "/";
            Boot();
        }

        /// <summary>一次新的启动 (同一文件夹: 保存的偏好设置还在)</summary>
        public void Boot()
        {
            AndroidHost.Init(typeof(SplashActivity).Assembly, FilesDir);
            AndroidHost.StringOverrides["my_weburl"] = Url;
        }

        public Android.App.Activity Launch() => AndroidHost.Launch();

        public string Pref(string key) =>
            Android.Content.SharedPreferencesStore.Get("AldeRoInfo").GetString(key, null);

        public void Call(string method, string arg = null)
        {
            AndroidHost.CallBridge(method, arg);
            Looper.MainLooper.RunUntilIdle();
        }

        public string Screen => AndroidHost.Current?.GetType().Name;

        public void RegisterUser(string phone, string password, string userType = "0") =>
            Store.AddUser("aldero", phone, password, userType, "");

        public async Task DisposeAsync()
        {
            await server.StopAsync();
            try { Directory.Delete(FilesDir, true); } catch (IOException) { }
        }
    }
}
