/*
 * Drives the app from the console. It prints host events, initialises the host with the app's
 * assembly and a files directory, launches, then reads one command per line. Each command runs
 * inside Run, so an exception prints a message and the loop goes on. Commands that can change
 * state are followed by running the main Looper until idle, so queued starts, finishes and results
 * settle before the next line is read. The loop ends when the host reports Exited or input runs
 * out.
 */
using System;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;

// 扮演宿主: 启动 App, 每读一行操作就运行主线程队列直到空闲, 打印屏幕变化、页面、脚本、提示和外部 Intent
namespace AldeRo.Example
{
    public static class Program
    {
        const string Help = "commands: call <method> [arg] | tap <id> | menu <id> | pick <file> | back | wait <ms> | screen | quit";

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // ANDROID_FILES_DIR wins when it is set; otherwise a "files" folder beside the
            // executable is used.
            var filesDir = System.Environment.GetEnvironmentVariable("ANDROID_FILES_DIR") ?? Path.Combine(AppContext.BaseDirectory, "files");
            // The handler is attached before Init and Launch, so events reported during those
            // calls already reach the console.
            AndroidHost.OnEvent += line => Console.WriteLine("> " + line);
            AndroidHost.Init(typeof(SplashActivity).Assembly, filesDir);
            Console.WriteLine(Help);
            // 启动只运行 2 秒 (虚拟时间): 开屏广告还在, 可以点它或等待
            Run(() => AndroidHost.Launch(2000));
            string line;
            while (!AndroidHost.Exited && (line = Console.ReadLine()) != null)
            {
                // The line splits into at most two parts: "call Foo a b" gives the command "call"
                // and the argument "Foo a b". A bare word leaves arg null.
                var parts = line.Trim().Split(' ', 2);
                var arg = parts.Length > 1 ? parts[1] : null;
                Run(() =>
                {
                    switch (parts[0])
                    {
                        case "":
                            return;
                        case "quit":
                            System.Environment.Exit(0);
                            return;
                        case "call":
                            Call(arg);
                            break;
                        case "tap":
                            Tap(arg);
                            break;
                        case "menu":
                            AndroidHost.Current.SelectMenuItem(arg);
                            break;
                        case "pick":
                            AndroidHost.ChooseFile(arg);
                            break;
                        case "back":
                            AndroidHost.KeyDown(Keycode.Back);
                            break;
                        case "wait":
                            // With no argument this advances 1000 ms. A non-numeric argument
                            // throws FormatException, which Run prints.
                            Looper.MainLooper.RunUntilIdle(long.Parse(arg ?? "1000"));
                            break;
                        case "screen":
                            Console.WriteLine("screen: " + string.Join(" / ", AndroidHost.Stack.Select(a => a.GetType().Name)));
                            return;
                        default:
                            Console.WriteLine(Help);
                            return;
                    }
                    Looper.MainLooper.RunUntilIdle();
                });
            }
            return 0;
        }

        /// <summary>出错时打印并继续 (EXAMPLE_TRACE 打印堆栈)</summary>
        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // An inner exception's message is preferred, so a wrapped failure shows its cause.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                if (System.Environment.GetEnvironmentVariable("EXAMPLE_TRACE") != null)
                {
                    Console.WriteLine(e);
                }
            }
        }

        static void Call(string text)
        {
            var parts = (text ?? "").Split(' ', 2);
            AndroidHost.CallBridge(parts[0], parts.Length > 1 ? parts[1] : null);
        }

        /// <summary>按 id 名称点一个视图, 或底部导航的一项</summary>
        static void Tap(string idName)
        {
            var views = AndroidHost.Current.AllViews().ToList();
            // Bottom navigation entries are menu items, not views, so they are matched by id name
            // first. The view list is searched only when no navigation item matches.
            var nav = views.OfType<Google.Android.Material.BottomNavigation.BottomNavigationView>().FirstOrDefault(n => n.Menu.Items.Any(i => i.IdName == idName));
            if (nav != null)
            {
                nav.Select(idName);
                return;
            }
            var view = views.FirstOrDefault(v => v.IdName == idName) ?? throw new ArgumentException("no view " + idName);
            // Naming a toolbar fires its navigation listener instead of an ordinary click.
            if (view is AndroidX.AppCompat.Widget.Toolbar toolbar)
            {
                toolbar.PerformNavigationClick();
            }
            else
            {
                view.PerformClick();
            }
        }
    }
}
