// 安卓宿主的替身: Android.Webkit.WebView (读 Assets 页面, 运行 onload 的桥调用, 记录脚本)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Content;
using Android.Runtime;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public string DefaultTextEncodingName { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
    }
    public class WebChromeClient : Java.Lang.Object
    {
        public class FileChooserParams : Java.Lang.Object
        {
            public virtual Android.Content.Intent CreateIntent() => new Android.Content.Intent(Android.Content.Intent.ActionGetContent).SetType("image/*");
        }
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
    }

    public class WebView : Views.ViewGroup
    {
        public WebView(Context context)
        {
            Context = context;
        }
        public WebSettings Settings { get; } = new WebSettings();
        public object Bridge { get; private set; }
        public string BridgeName { get; private set; }
        public string Url { get; private set; }
        /// <summary>当前页面定义的函数名</summary>
        public HashSet<string> Functions { get; } = new HashSet<string>();
        public List<string> Scripts { get; } = new List<string>();
        readonly List<string> history = new List<string>();

        /// <summary>
        /// The client is dropped, so its callbacks, such as page-finished, are never called here.
        /// Android calls them as the page loads.
        /// </summary>
        public void SetWebViewClient(WebViewClient client)
        {
        }
        public WebChromeClient ChromeClient { get; private set; }
        public void SetWebChromeClient(WebChromeClient client) => ChromeClient = client;

        /// <summary>宿主: 点页面的文件输入框; 页面得到的文件被记录</summary>
        public void ClickFileInput()
        {
            if (ChromeClient?.OnShowFileChooser(this, new PageFileCallback(), new WebChromeClient.FileChooserParams()) != true)
            {
                AndroidHost.Report("page file: (no chooser)");
            }
        }

        class PageFileCallback : Java.Lang.Object, IValueCallback
        {
            public void OnReceiveValue(Java.Lang.Object value) =>
                AndroidHost.Report("page file: " + (value is Java.Lang.JavaArray a ? string.Join(" ", a.Items.Select(i => i?.ToString())) : value?.ToString() ?? "(none)"));
        }
        public void AddJavascriptInterface(Java.Lang.Object obj, string name)
        {
            Bridge = obj;
            BridgeName = name;
        }

        public void LoadUrl(string url)
        {
            history.Add(url);
            OS.Looper.MainLooper.Post(() => Load(url), 0, Context.Generation);
        }

        void Load(string url)
        {
            Url = url;
            Functions.Clear();
            const string asset = "file:///android_asset/";
            // A URL outside the app's assets is only reported here and never fetched. Android's
            // WebView would load it from the network.
            if (!url.StartsWith(asset))
            {
                AndroidHost.Report("page: " + url);
                return;
            }
            var path = Path.Combine(AndroidHost.AppDir, "Assets", url.Substring(asset.Length));
            if (!File.Exists(path))
            {
                AndroidHost.Report("page error: net::ERR_FILE_NOT_FOUND " + url);
                return;
            }
            var html = File.ReadAllText(path);
            foreach (Match m in Regex.Matches(html, "<script src=\"([^\"]+)\""))
            {
                var js = Path.Combine(Path.GetDirectoryName(path), m.Groups[1].Value);
                if (File.Exists(js))
                {
                    html += File.ReadAllText(js);
                }
            }
            foreach (Match m in Regex.Matches(html, @"function\s+([A-Za-z_$][\w$]*)\s*\("))
            {
                Functions.Add(m.Groups[1].Value);
            }
            AndroidHost.Report("page: " + url);
            // No page script runs here. The only script acted on is a body onload that calls a
            // method on the bridge object under its registered name.
            var onload = Regex.Match(html, "<body[^>]*onload=\"(\\w+)\\.(\\w+)\\(('([^']*)')?\\)\"");
            if (onload.Success && onload.Groups[1].Value == BridgeName)
            {
                CallBridge(onload.Groups[2].Value, onload.Groups[3].Success ? onload.Groups[4].Value : null);
            }
        }

        public bool HasBridgeMethod(string method) => ExportMethod(method, null) != null;

        /// <summary>按名称找 [Export] 方法; 有重载时, 没有参数的调用取无参数的那个</summary>
        MethodInfo ExportMethod(string method, string arg) =>
            Bridge?.GetType().GetMethods().Where(x => x.Name == method && x.GetCustomAttribute<Java.Interop.ExportAttribute>() != null)
                .OrderBy(x => (x.GetParameters().Length == 0) == (arg == null) ? 0 : 1).FirstOrDefault();

        /// <summary>像页面脚本那样在 JavaBridge 线程上调用 [Export] 方法</summary>
        public object CallBridge(string method, string arg)
        {
            var m = ExportMethod(method, arg) ?? throw new MissingMethodException("页面桥没有方法 " + method);
            AndroidHost.Report("bridge: " + method + (arg != null ? "(" + arg + ")" : "()"));
            object result = null;
            Exception error = null;
            // 多个参数的方法: 参数以逗号分开, 最后一个取余下的全部
            int count = m.GetParameters().Length;
            var parts = (arg ?? "").Split(',', Math.Max(1, count));
            // 页面的空输入框交来的是 ""
            var args = Enumerable.Range(0, count).Select(i => (object)(i < parts.Length ? parts[i] : "")).ToArray();
            var t = new Thread(() =>
            {
                try
                {
                    result = m.Invoke(Bridge, args);
                }
                catch (TargetInvocationException e)
                {
                    error = e.InnerException;
                }
            });
            t.Start();
            t.Join();
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            // 页面脚本拿到的返回值
            if (m.ReturnType != typeof(void))
            {
                AndroidHost.Report("returned: " + result);
            }
            return result;
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            lock (Scripts)
            {
                Scripts.Add(script);
            }
            AndroidHost.Report("js: " + script);
            // The script never runs and resultCallback is never called. This only checks that a
            // leading function name was found in the page. Android runs the script and passes its
            // result to the callback.
            var fn = Regex.Match(script, @"^\s*([A-Za-z_$][\w$]*)\s*\(");
            if (fn.Success && !Functions.Contains(fn.Groups[1].Value))
            {
                AndroidHost.Report("js error: Uncaught ReferenceError: " + fn.Groups[1].Value + " is not defined");
            }
        }

        public bool CanGoBack() => history.Count > 1;
        public void GoBack()
        {
            if (CanGoBack())
            {
                history.RemoveAt(history.Count - 1);
                LoadUrl(history[^1]);
                history.RemoveAt(history.Count - 1);
            }
        }
        public void StopLoading()
        {
        }
        public void ClearHistory() => history.Clear();
        public void Destroy()
        {
            Bridge = null;
        }
    }
}
