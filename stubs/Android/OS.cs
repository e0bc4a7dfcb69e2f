// 安卓宿主的替身: Android.OS (主线程队列 Looper/Handler, Bundle, Build, Environment, Process)
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    /// <summary>主线程队列; 延时按虚拟时钟计算, 宿主或测试来运行它, 不必真的等待</summary>
    public class Looper
    {
        public static Looper MainLooper { get; } = new Looper();

        readonly object gate = new object();
        readonly List<(long due, long seq, Action action, int generation)> queue = new List<(long, long, Action, int)>();
        long seq;
        Thread uiThread;
        public long Now { get; private set; }
        /// <summary>每次启动 (进程) 一代; 旧一代的线程交来的工作被丢弃, 像进程被结束了一样</summary>
        public int Generation { get; private set; }

        internal void Reset()
        {
            lock (gate)
            {
                queue.Clear();
                Now = 0;
                Generation++;
                uiThread = Thread.CurrentThread;
            }
        }

        public bool IsUiThread => Thread.CurrentThread == uiThread;

        /// <summary>进行中的网络请求个数: HttpClient 的 System.Net.Http 事件, 从 RequestStart 到读完回答后的 RequestStop</summary>
        static int httpInFlight;
        static readonly HttpEvents httpEvents = new HttpEvents();

        sealed class HttpEvents : EventListener
        {
            protected override void OnEventSourceCreated(EventSource eventSource)
            {
                if (eventSource.Name == "System.Net.Http")
                {
                    EnableEvents(eventSource, EventLevel.Informational);
                }
            }

            protected override void OnEventWritten(EventWrittenEventArgs eventData)
            {
                if (eventData.EventName == "RequestStart")
                {
                    Interlocked.Increment(ref httpInFlight);
                }
                else if (eventData.EventName == "RequestStop")
                {
                    Interlocked.Decrement(ref httpInFlight);
                }
            }
        }

        /// <summary>当前线程在 Linux 上的线程号 (/proc/thread-self 指向 "进程号/task/线程号"); 没有 /proc 时为 null</summary>
        static string OsThreadId() => Path.GetFileName(new FileInfo("/proc/thread-self").LinkTarget);

        /// <summary>本进程除主线程外每个线程的状态和运行统计 (/proc 的 stat 状态字母, schedstat 的运行时间和次数)</summary>
        static Dictionary<string, string> ThreadSnapshot(string uiThreadId)
        {
            var snapshot = new Dictionary<string, string>();
            foreach (var task in Directory.EnumerateDirectories("/proc/self/task"))
            {
                var id = Path.GetFileName(task);
                if (id == uiThreadId)
                {
                    continue;
                }
                try
                {
                    var stat = File.ReadAllText(Path.Combine(task, "stat"));
                    snapshot[id] = stat[stat.LastIndexOf(')') + 2] + " " + File.ReadAllText(Path.Combine(task, "schedstat"));
                }
                catch (IOException)
                {
                    // 线程刚结束
                }
            }
            return snapshot;
        }

        /// <summary>
        /// App 启动的线程是否还在为主线程干活: 本进程除主线程外有线程在运行、等着 CPU 或等着磁盘 (状态 R 或 D),
        /// 或在先后两次查看之间运行过、出现或结束了。两次都只在睡眠或等待 (如页面的轮询) 才算空闲;
        /// 等网络回答的线程由 httpInFlight 算
        /// </summary>
        static bool OtherThreadWorking(string uiThreadId)
        {
            if (uiThreadId == null)
            {
                return false;
            }
            var first = ThreadSnapshot(uiThreadId);
            var second = ThreadSnapshot(uiThreadId);
            return first.Count != second.Count
                || first.Any(t => t.Value[0] == 'R' || t.Value[0] == 'D' || !second.TryGetValue(t.Key, out var again) || again != t.Value);
        }

        public void Post(Action action, long delayMillis = 0) => Post(action, delayMillis, Generation);

        public void Post(Action action, long delayMillis, int generation)
        {
            lock (gate)
            {
                if (generation != Generation)
                {
                    return;
                }
                queue.Add((Now + Math.Max(0, delayMillis), seq++, action, generation));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>运行队列直到空闲, 虚拟时间最多前进 maxMillis</summary>
        public void RunUntilIdle(long maxMillis = 20000)
        {
            uiThread = Thread.CurrentThread;
            var uiThreadId = OsThreadId();
            long limit = Now + maxMillis;
            var waited = Stopwatch.StartNew();
            while (!Runtime.AndroidHost.Exited)
            {
                Action next = null;
                lock (gate)
                {
                    var ready = Ready();
                    if (ready.action != null)
                    {
                        queue.Remove(ready);
                        next = ready.action;
                    }
                }
                if (next != null)
                {
                    next();
                    waited.Restart();
                    continue;
                }
                // 在锁外看: 要交回工作的线程可能正等着这把锁。先看线程, 后看网络请求:
                // 在两次查看之间发出请求再去等回答的线程, 查看后的计数里有它的请求
                bool working = OtherThreadWorking(uiThreadId) || httpInFlight > 0;
                lock (gate)
                {
                    if (Ready().action != null)
                    {
                        continue;
                    }
                    // 其他线程还在运行, 或网络请求还在进行: 等它们把工作交回主线程 (最多 15 s)
                    if (working && waited.ElapsedMilliseconds < 15000)
                    {
                        Monitor.Wait(gate, 5);
                        continue;
                    }
                    if (queue.Count == 0)
                    {
                        return;
                    }
                    long due = queue.Min(q => q.due);
                    if (due > limit)
                    {
                        Now = limit;
                        return;
                    }
                    Now = due;
                }
            }
        }

        (long due, long seq, Action action, int generation) Ready() =>
            queue.Where(q => q.due <= Now).OrderBy(q => q.due).ThenBy(q => q.seq).FirstOrDefault();
    }

    public class Handler
    {
        readonly int generation = Looper.MainLooper.Generation;
        /// <summary>
        /// Both constructors post to the main looper, and the Looper argument is ignored. Android's
        /// parameterless Handler instead uses the calling thread's looper.
        /// </summary>
        public Handler()
        {
        }
        public Handler(Looper looper)
        {
        }
        public bool PostDelayed(Action action, long delayMillis)
        {
            // This always returns true, even when Post drops the work because this handler's
            // generation is older than the looper's current one. Android's Handler returns false
            // when the message cannot be queued because its looper is quitting.
            Looper.MainLooper.Post(action, delayMillis, generation);
            return true;
        }
    }

    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Eclair = 5, Froyo = 8, Gingerbread = 9, Honeycomb = 11, Lollipop = 21, M = 23, N = 24, R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This is fixed at R (30), with release "11", whatever the host runs. On Android these
            /// fields report the device's own version.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
            public static string Release => "11";
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                // This is a folder named sdcard under the host's FilesDir, and it is created on
                // every read. Android returns the device's shared storage path and does not create
                // it.
                var f = new Java.IO.File(System.IO.Path.Combine(Runtime.AndroidHost.FilesDir, "sdcard"));
                f.Mkdirs();
                return f;
            }
        }
        public static string DirectoryDownloads => "Download";
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        /// <summary>
        /// The pid is ignored, so any value ends the whole host. Android's Process.killProcess
        /// kills only the process with the given pid.
        /// </summary>
        public static void KillProcess(int pid) => Runtime.AndroidHost.Exit();
    }
}
