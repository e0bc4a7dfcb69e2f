// 安卓宿主的替身: Android.OS (主线程队列 Looper/Handler, Bundle, Build, Environment, Process)
using System;
using System.Collections.Generic;
using System.Diagnostics;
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

        /// <summary>后台线程的网络请求: 进行中的个数和最后一个结束的时刻 (经 HttpClient 的诊断事件)</summary>
        static int httpInFlight;
        static long httpLastStop;

        static Looper()
        {
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                        {
                            Interlocked.Increment(ref httpInFlight);
                        }
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                        {
                            Interlocked.Exchange(ref httpLastStop, Stopwatch.GetTimestamp());
                            Interlocked.Decrement(ref httpInFlight);
                        }
                    }));
                }
            }));
        }

        /// <summary>有网络请求在进行, 或刚结束不到 60 ms (线程可能还要把结果交回主线程或再发一个)</summary>
        static bool NetworkBusy => httpInFlight > 0 || Stopwatch.GetElapsedTime(Interlocked.Read(ref httpLastStop)).TotalMilliseconds < 60;

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next)
            {
                this.next = next;
            }
            public void OnNext(T value) => next(value);
            public void OnError(Exception error)
            {
            }
            public void OnCompleted()
            {
            }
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
            long limit = Now + maxMillis;
            while (!Runtime.AndroidHost.Exited)
            {
                Action next = null;
                lock (gate)
                {
                    var ready = queue.Where(q => q.due <= Now).OrderBy(q => q.due).ThenBy(q => q.seq).FirstOrDefault();
                    if (ready.action == null)
                    {
                        // 给后台线程一点时间把工作交回主线程; 它们的网络请求还在进行时, 等下去 (最多 15 s)
                        var waited = Stopwatch.StartNew();
                        do
                        {
                            Monitor.Wait(gate, 60);
                            ready = queue.Where(q => q.due <= Now).OrderBy(q => q.due).ThenBy(q => q.seq).FirstOrDefault();
                        }
                        while (ready.action == null && NetworkBusy && waited.ElapsedMilliseconds < 15000);
                    }
                    if (ready.action == null)
                    {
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
                        continue;
                    }
                    queue.Remove(ready);
                    next = ready.action;
                }
                next();
            }
        }
    }

    public class Handler
    {
        readonly int generation = Looper.MainLooper.Generation;
        public Handler()
        {
        }
        public Handler(Looper looper)
        {
        }
        public bool PostDelayed(Action action, long delayMillis)
        {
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
        public static void KillProcess(int pid) => Runtime.AndroidHost.Exit();
    }
}
