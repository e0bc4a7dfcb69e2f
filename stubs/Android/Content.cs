// 安卓宿主的替身: Android.Content (Context, Intent, SharedPreferences, BroadcastReceiver, Resources, PM)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Runtime;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000, GrantReadUriPermission = 1
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string DownloadService = "download";

        /// <summary>建立时的启动代 (见 Looper.Generation)</summary>
        internal readonly int Generation = OS.Looper.MainLooper.Generation;
        public virtual Context ApplicationContext => Application.Context;
        public virtual Content.Res.Resources Resources { get; } = new Content.Res.Resources();
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual string PackageName => AndroidHost.PackageName;
        public virtual PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public virtual Java.IO.File FilesDir => new Java.IO.File(AndroidHost.FilesDir);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferencesStore.Get(name);

        public virtual void StartActivity(Intent intent) => ActivityManagerHost.Start(intent, null, -1, Generation);

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            ConnectivityService => new Net.ConnectivityManager(),
            DownloadService => new DownloadManager(),
            _ => null,
        };

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            // Unlike Android, which hands back the last sticky broadcast matching the filter, this
            // stub always returns null after recording the receiver, filter and context.
            BroadcastReceiver.Registered.Add((receiver, filter, this));
            return null;
        }

        /// <summary>
        /// Android throws IllegalArgumentException for a receiver that was never registered, but
        /// here RemoveAll just removes nothing.
        /// </summary>
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) =>
            BroadcastReceiver.Registered.RemoveAll(r => r.receiver == receiver);

        public virtual void SendBroadcast(Intent intent) => BroadcastReceiver.Broadcast(intent);
    }

    public class ContextWrapper : Context
    {
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public Type ComponentType { get; set; }
        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string Type { get; set; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; set; }
        public ClipData ClipData { get; set; }

        public Intent()
        {
        }
        public Intent(Context context, Type type)
        {
            ComponentType = type;
        }
        public Intent(string action)
        {
            Action = action;
        }
        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }
        public Intent PutExtra(string name, int value)
        {
            extras[name] = value;
            return this;
        }
        public Intent PutExtra(string name, long value)
        {
            extras[name] = value;
            return this;
        }
        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            extras[name] = value;
            return this;
        }
        /// <summary>
        /// Android's Bundle gives null for an extra that is not a string, but this stub returns
        /// ToString of any stored value, so an int extra of 5 reads back as "5".
        /// </summary>
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v?.ToString() : null;
        public int GetIntExtra(string name, int def) => extras.TryGetValue(name, out var v) && v is int i ? i : def;
        public long GetLongExtra(string name, long def) => extras.TryGetValue(name, out var v) && v is long l ? l : def;
        public object GetExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;
        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }
        public Intent SetData(Net.Uri uri)
        {
            Data = uri;
            return this;
        }
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }
        public Intent SetDataAndType(Net.Uri uri, string type)
        {
            Data = uri;
            Type = type;
            return this;
        }
        public Intent SetPackage(string package)
        {
            Package = package;
            return this;
        }
        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
        public string DataString => Data?.ToString();
        public string ClassName { get; private set; }
        public Intent SetClassName(string packageName, string className)
        {
            Package = packageName;
            ClassName = className;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public override string ToString() =>
            ComponentType != null ? ComponentType.Name : $"{Action} {Data}{(Type != null ? " " + Type : "")}".Trim();
    }

    public class ClipData : Java.Lang.Object
    {
        public class Item
        {
            public Net.Uri Uri { get; set; }
        }
        public List<Item> Items { get; } = new List<Item>();
        public int ItemCount => Items.Count;
        public Item GetItemAt(int index) => Items[index];
    }

    public class IntentFilter : Java.Lang.Object
    {
        public List<string> Actions { get; } = new List<string>();
        public IntentFilter(string action)
        {
            Actions.Add(action);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        internal static readonly List<(BroadcastReceiver receiver, IntentFilter filter, Context context)> Registered = new List<(BroadcastReceiver, IntentFilter, Context)>();
        public abstract void OnReceive(Context context, Intent intent);

        internal static void Broadcast(Intent intent)
        {
            // Only the action list is matched, so the categories, data and MIME types that Android
            // would also check are ignored; each matching receiver is queued on the main looper.
            foreach (var r in Registered.Where(r => r.filter.Actions.Contains(intent.Action)).ToList())
            {
                OS.Looper.MainLooper.Post(() => r.receiver.OnReceive(r.context, intent));
            }
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
    }

    /// <summary>按名称保存在内存里, 并写入 App 文件夹, 下次启动可见</summary>
    public class SharedPreferencesStore : ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferencesStore> all = new Dictionary<string, SharedPreferencesStore>();
        readonly string path;
        internal readonly Dictionary<string, object> Values;

        SharedPreferencesStore(string name)
        {
            path = Path.Combine(AndroidHost.FilesDir, "shared_prefs", name + ".json");
            Values = File.Exists(path)
                ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                : new Dictionary<string, object>();
        }

        internal static void Reset()
        {
            lock (all)
            {
                all.Clear();
            }
        }
        public static SharedPreferencesStore Get(string name)
        {
            lock (all)
            {
                return all.TryGetValue(name, out var p) ? p : all[name] = new SharedPreferencesStore(name);
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (Values)
            {
                return Values.TryGetValue(key, out var v) && v is string s ? s : defValue;
            }
        }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            lock (Values)
            {
                File.WriteAllText(path, Newtonsoft.Json.JsonConvert.SerializeObject(Values));
            }
        }

        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferencesStore store;
            readonly List<Action<Dictionary<string, object>>> changes = new List<Action<Dictionary<string, object>>>();
            public Editor(SharedPreferencesStore store)
            {
                this.store = store;
            }
            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes.Add(d => d[key] = value);
                return this;
            }
            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Add(d => d.Remove(key));
                return this;
            }
            public void Apply()
            {
                // Android's apply writes to disk in the background, but here Save runs
                // synchronously before Apply returns, so the JSON file is current as soon as the
                // call ends.
                lock (store.Values)
                {
                    foreach (var c in changes)
                    {
                        c(store.Values);
                    }
                }
                changes.Clear();
                store.Save();
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
        public string GetString(int id) => AndroidHost.GetString(id);
        /// <summary>宿主报告一台固定的设备的屏幕</summary>
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 2340 };
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, KeyboardHidden = 0x20, Keyboard = 0x10, ScreenSize = 0x400, SmallestScreenSize = 0x800, HardKeyboardHidden = 0x20, Density = 0x1000
    }
    public enum Permission
    {
        Granted = 0, Denied = -1
    }
    public enum LaunchMode
    {
        SingleTop = 1
    }

    /// <summary>
    /// GetLaunchIntentForPackage returns null even for the app's own package, for which Android
    /// would give the intent of its launcher activity.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>宿主里没有安装别的 App</summary>
        public Intent GetLaunchIntentForPackage(string packageName) => null;
    }
}
