// 安卓宿主的替身 (stand-in for the Android host): 启动活动、主线程队列、资源、WebView 桥。
// 不是真正的 Android; 只做 App 代码调用到的部分, 让项目代码可以运行。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Runtime
{
    /// <summary>宿主: 装载 App 程序集, 保存活动栈和所有可见事件</summary>
    public static class AndroidHost
    {
        public static Assembly AppAssembly { get; private set; }
        public static string AppDir { get; private set; }
        public static string FilesDir { get; private set; }
        /// <summary>Properties/AndroidManifest.xml 的 package</summary>
        public static string PackageName { get; private set; }
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<Intent> OutsideIntents = new List<Intent>();
        public static readonly List<string> Events = new List<string>();
        public static readonly Dictionary<string, string> StringOverrides = new Dictionary<string, string>();
        public static event Action<string> OnEvent;
        public static bool Exited { get; internal set; }
        /// <summary>文件选择器的回答: 选中的文件路径 (测试或示例设置)</summary>
        public static string PickedFile { get; set; }

        public static Activity Current => Stack.LastOrDefault();

        public static void Init(Assembly app, string filesDir = null)
        {
            AppAssembly = app;
            AppDir = Path.GetDirectoryName(app.Location);
            FilesDir = filesDir ?? Path.Combine(Path.GetTempPath(), "android-host-files");
            Directory.CreateDirectory(FilesDir);
            PackageName = (string)XDocument.Load(Path.Combine(AppDir, "Properties", "AndroidManifest.xml")).Root.Attribute("package");
            Stack.Clear();
            Toasts.Clear();
            OutsideIntents.Clear();
            Events.Clear();
            Exited = false;
            OS.Looper.MainLooper.Reset();
            Content.SharedPreferencesStore.Reset();
            Net.ConnectivityState.Network = Environment.GetEnvironmentVariable("ANDROID_NETWORK") ?? "wifi";
            Application.Context = new Application();
            foreach (DictionaryEntry e in Environment.GetEnvironmentVariables())
            {
                if (e.Key.ToString().StartsWith("ANDROID_STRING_"))
                {
                    StringOverrides[e.Key.ToString().Substring(15)] = e.Value.ToString();
                }
            }
        }

        /// <summary>启动标记 MainLauncher 的活动, 运行主线程队列 (虚拟时间最多 maxMillis)</summary>
        public static Activity Launch(long maxMillis = 20000)
        {
            var type = AppAssembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(Application.Context, type);
            Application.Context.StartActivity(intent);
            OS.Looper.MainLooper.RunUntilIdle(maxMillis);
            return Current;
        }

        /// <summary>进程结束 (Environment.Exit 之外的路径)</summary>
        public static void Exit()
        {
            Exited = true;
            Report("exit");
        }

        public static void Report(string line)
        {
            lock (Events)
            {
                Events.Add(line);
            }
            OnEvent?.Invoke(line);
        }

        /// <summary>按键经过有焦点的窗口: 显示着的子活动 (标签页) 先得到它, 不处理时才交给当前活动</summary>
        public static bool KeyDown(Views.Keycode keyCode)
        {
            var e = new Views.KeyEvent(Views.KeyEventActions.Down, keyCode);
            var activity = Current;
            var views = activity.AllViews().ToList();
            var focused = activity.LocalChildren.OrderBy(c => views.IndexOf(c.Window.DecorView)).FirstOrDefault();
            if (focused != null && focused.OnKeyDown(keyCode, e))
            {
                return true;
            }
            return activity.OnKeyDown(keyCode, e);
        }

        /// <summary>按页面脚本的方式调用当前页面的 [Export] 方法 (在非主线程)</summary>
        public static object CallBridge(string method, string arg = null)
        {
            var wv = Current?.AllViews().OfType<Webkit.WebView>().FirstOrDefault(w => w.HasBridgeMethod(method))
                ?? throw new InvalidOperationException("当前页面的桥没有方法 " + method);
            return wv.CallBridge(method, arg);
        }

        /// <summary>在当前页面的文件输入框选一个文件 (文件选择器以它回答; null: 取消)</summary>
        public static void ChooseFile(string path)
        {
            PickedFile = path;
            var wv = Current?.AllViews().OfType<Webkit.WebView>().FirstOrDefault(w => w.Functions.Count > 0 || w.Bridge != null)
                ?? throw new InvalidOperationException("当前页面没有网页");
            wv.ClickFileInput();
            OS.Looper.MainLooper.RunUntilIdle();
        }

        internal static Type ResourceClass(string kind)
        {
            var res = AppAssembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null);
            return res?.GetNestedType(kind);
        }

        /// <summary>资源 id → 名称 (由 App 的 Resource 类给出)</summary>
        public static string ResourceName(string kind, int id)
        {
            var t = ResourceClass(kind);
            return t?.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;
        }

        public static int ResourceId(string kind, string name)
        {
            var f = ResourceClass(kind)?.GetField(name);
            return f == null ? 0 : (int)f.GetRawConstantValue();
        }

        internal static XDocument LoadXml(string folder, string name)
        {
            var path = Path.Combine(AppDir, "Resources", folder, name + ".xml");
            return File.Exists(path) ? XDocument.Load(path) : null;
        }

        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public static string GetString(int id)
        {
            var name = ResourceName("String", id) ?? throw new Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            if (StringOverrides.TryGetValue(name, out var over))
            {
                return over;
            }
            var doc = LoadXml("values", "strings");
            var el = doc?.Root.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == name)
                ?? throw new Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            return el.Value;
        }
    }
}
