// 安卓宿主的替身: Android.App (Activity, Application, 启动与结果, DownloadManager, LocalActivityManager)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0, Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public string Name { get; set; }
        public bool Exported { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; internal set; } = new Application();
        public override Context ApplicationContext => this;
    }

    /// <summary>启动活动和送回结果</summary>
    internal static class ActivityManagerHost
    {
        /// <summary>App 内的活动: 建立、设置 Intent、运行 OnCreate; 其他 Intent 记为"在 App 外启动"</summary>
        public static void Start(Intent intent, Activity resultTo, int requestCode, int generation)
        {
            if (intent.ComponentType == null)
            {
                Looper.MainLooper.Post(() => StartOutside(intent, resultTo, requestCode), 0, generation);
                return;
            }
            Looper.MainLooper.Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
                activity.Intent = intent;
                activity.ResultTo = resultTo;
                activity.RequestCode = requestCode;
                // The activity underneath gets no OnPause or OnStop here, whereas Android pauses,
                // and usually stops, an activity once a new one covers it.
                AndroidHost.Stack.Add(activity);
                AndroidHost.Report("screen: " + activity.GetType().Name);
                activity.PerformCreate();
            }, 0, generation);
        }

        static void StartOutside(Intent intent, Activity resultTo, int requestCode)
        {
            // Nothing throws for an intent that no app handles, while Android would raise
            // ActivityNotFoundException.
            AndroidHost.OutsideIntents.Add(intent);
            AndroidHost.Report("outside: " + intent);
            // 文件选择器: 宿主以选中的文件回答
            var target = intent.Action == Intent.ActionChooser ? intent.GetExtra(Intent.ExtraIntent) as Intent : intent;
            if (resultTo != null && target != null && target.Action == Intent.ActionGetContent)
            {
                var picked = AndroidHost.PickedFile;
                var data = picked == null ? null : new Intent().SetData(Net.Uri.FromFile(new Java.IO.File(picked)));
                resultTo.OnActivityResultInternal(requestCode, picked == null ? Result.Canceled : Result.Ok, data);
            }
        }
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }
        public Activity Parent { get; internal set; }
        internal Activity ResultTo;
        /// <summary>LocalActivityManager 在本活动里运行的子活动</summary>
        internal readonly List<Activity> LocalChildren = new List<Activity>();
        internal int RequestCode = -1;
        Result resultCode = Result.Canceled;
        Intent resultData;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public Window Window { get; } = new Window();
        public virtual MenuInflater MenuInflater { get; } = new MenuInflater();
        public IMenu OptionsMenu { get; private set; }
        public Application Application => (Application)Application.Context;


        internal void PerformCreate()
        {
            OnCreate(null);
            OnStart();
            OnResume();
            var menu = new Menu();
            if (OnCreateOptionsMenu(menu))
            {
                OptionsMenu = menu;
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
        protected virtual void OnStart()
        {
        }
        protected virtual void OnResume()
        {
        }
        protected virtual void OnPause()
        {
        }
        protected virtual void OnStop()
        {
        }
        protected virtual void OnDestroy()
        {
        }
        protected virtual void OnNewIntent(Intent intent)
        {
        }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }
        internal void OnActivityResultInternal(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Content.PM.Permission[] grantResults)
        {
        }
        public void PermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults) => OnRequestPermissionsResult(requestCode, permissions, grantResults);
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => Window.SetContentView(this, layoutResID);
        public T FindViewById<T>(int id) where T : View => (T)Window.DecorView.FindViewById(id);
        public IEnumerable<View> AllViews() => Window.DecorView.Descendants();

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsUiThread && Generation == Looper.MainLooper.Generation)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action, 0, Generation);
            }
        }

        public override void StartActivity(Intent intent) => ActivityManagerHost.Start(intent, null, -1, Generation);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityManagerHost.Start(intent, this, requestCode, Generation);

        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        public virtual void Finish()
        {
            // 子活动结束时, 它的父活动也结束 (finishFromChild)
            if (Parent != null)
            {
                Parent.Finish();
                return;
            }
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            AndroidHost.Stack.Remove(this);
            AndroidHost.Report("finish: " + GetType().Name);
            var to = ResultTo;
            Looper.MainLooper.Post(() =>
            {
                OnPause();
                OnStop();
                IsDestroyed = true;
                OnDestroy();
                // The caller's OnActivityResult runs only after this activity's OnDestroy, and the
                // caller gets no OnResume. On Android the result arrives right after the finishing
                // activity pauses, before it stops or is destroyed.
                if (to != null && !to.IsDestroyed)
                {
                    to.OnActivityResult(RequestCode, resultCode, resultData);
                }
            }, 0, Generation);
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        /// <summary>宿主: 选择菜单项 (按 id 名称)</summary>
        public bool SelectMenuItem(string idName)
        {
            var item = OptionsMenu?.Items.FirstOrDefault(i => i.IdName == idName)
                ?? throw new InvalidOperationException("菜单里没有 " + idName);
            return OnOptionsItemSelected(item);
        }
    }

    /// <summary>在一个活动里运行子活动 (子活动的 Parent 是它)</summary>
    public class LocalActivityManager : Java.Lang.Object
    {
        readonly Activity parent;
        public Dictionary<string, Activity> Activities { get; } = new Dictionary<string, Activity>();
        /// <summary>
        /// singleMode is ignored and every started child stays resumed; the real manager in single
        /// mode keeps only one child active at a time.
        /// </summary>
        public LocalActivityManager(Activity parent, bool singleMode)
        {
            this.parent = parent;
        }
        public void DispatchCreate(Bundle state)
        {
        }
        public Window StartActivity(string id, Intent intent)
        {
            if (!Activities.TryGetValue(id, out var child))
            {
                child = (Activity)Activator.CreateInstance(intent.ComponentType);
                child.Intent = intent;
                child.Parent = parent;
                parent.LocalChildren.Add(child);
                Activities[id] = child;
                child.PerformCreate();
            }
            return child.Window;
        }
        public Activity GetActivity(string id) => Activities.TryGetValue(id, out var a) ? a : null;
    }

    public enum DownloadNetwork
    {
        Mobile = 1, Wifi = 2
    }
    public enum DownloadVisibility
    {
        VisibleNotifyCompleted = 1
    }

    /// <summary>把 URL 下载到文件, 然后广播 DOWNLOAD_COMPLETE</summary>
    public class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";
        static long nextId = 1;
        internal static readonly Dictionary<long, string> Files = new Dictionary<long, string>();

        public class Request : Java.Lang.Object
        {
            internal readonly Net.Uri Uri;
            internal string Destination, MimeType;
            public Request(Net.Uri uri)
            {
                Uri = uri;
            }
            /// <summary>
            /// Apart from SetMimeType and the destination setter, these request settings drop their
            /// arguments. A download here therefore ignores the network, roaming, metered and
            /// charging limits the real request enforces.
            /// </summary>
            public Request SetAllowedNetworkTypes(DownloadNetwork flags) => this;
            public Request SetAllowedOverRoaming(bool allowed) => this;
            public Request SetAllowedOverMetered(bool allowed) => this;
            public Request SetTitle(string title) => this;
            public Request SetDescription(string description) => this;
            public Request SetMimeType(string mimeType)
            {
                MimeType = mimeType;
                return this;
            }
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request SetRequiresDeviceIdle(bool b) => this;
            public Request SetRequiresCharging(bool b) => this;
            public Request SetShowRunningNotification(bool b) => this;
            public Request SetVisibleInDownloadsUi(bool b) => this;
            public void AllowScanningByMediaScanner()
            {
            }
            public Request SetDestinationInExternalFilesDir(Context context, string dirType, string subPath)
            {
                Destination = Path.Combine(AndroidHost.FilesDir, "external", dirType, subPath);
                return this;
            }
        }

        /// <summary>下载在主线程队列里稍后进行, 完成后广播 (像设备上那样在登记接收者之后)</summary>
        public long Enqueue(Request request)
        {
            long id = nextId++;
            var dest = request.Destination ?? Path.Combine(AndroidHost.FilesDir, "external", "Download", Path.GetFileName(request.Uri.Path));
            Looper.MainLooper.Post(() =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                using (var http = new HttpClient())
                {
                    // A failed HTTP request throws out of this posted callback and no broadcast
                    // follows. The real DownloadManager marks the download failed and still
                    // broadcasts completion.
                    File.WriteAllBytes(dest, http.GetByteArrayAsync(request.Uri.ToString()).Result);
                }
                Files[id] = dest;
                AndroidHost.Report("download: " + request.Uri + " -> " + dest);
                Application.Context.SendBroadcast(new Intent(ActionDownloadComplete).PutExtra(ExtraDownloadId, id));
            }, 100);
            return id;
        }

        /// <summary>
        /// This gives a file: Uri of the saved path, whereas the real method returns a content:
        /// Uri.
        /// </summary>
        public Net.Uri GetUriForDownloadedFile(long id) => Files.TryGetValue(id, out var f) ? Net.Uri.FromFile(new Java.IO.File(f)) : null;
    }
}
