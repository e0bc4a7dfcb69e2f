// 安卓宿主的替身: Android.Views 与 Android.Widget (视图由布局 XML 建立, 菜单由菜单 XML 建立)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public enum Keycode
    {
        Back = 4
    }
    public enum KeyEventActions
    {
        Down = 0
    }
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400, TranslucentStatus = 0x4000000, DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }
    }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener
        {
            void OnClick(View v);
        }
        public int Id { get; set; }
        public string IdName { get; internal set; }
        public ViewGroup ParentView { get; internal set; }
        public Context Context { get; internal set; }
        public event EventHandler Click;
        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            // This returns true even when no Click handler is attached. Android's performClick
            // returns true only if a click listener was called.
            return true;
        }
        public virtual View FindViewById(int id) => Id == id ? this : null;
        public virtual IEnumerable<View> Descendants()
        {
            yield return this;
        }
    }

    public class ViewGroup : View
    {
        public List<View> Children { get; } = new List<View>();
        public void AddView(View child)
        {
            // There is no check for a child that already has a parent. Android's addView throws
            // IllegalStateException in that case.
            Children.Add(child);
            child.ParentView = this;
        }
        /// <summary>
        /// Removed children keep their ParentView here. Android detaches them, so their parent
        /// becomes null.
        /// </summary>
        public void RemoveAllViews() => Children.Clear();
        public override View FindViewById(int id) => id == Id ? this : Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
        public override IEnumerable<View> Descendants() => new View[] { this }.Concat(Children.SelectMany(c => c.Descendants()));
    }

    public class Window : Java.Lang.Object
    {
        public ViewGroup DecorView { get; } = new ViewGroup();
        public WindowManagerFlags Flags { get; private set; }
        public Graphics.Color StatusBarColor { get; set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        /// <summary>读 Resources/layout/&lt;名称&gt;.xml, 为每个元素建立视图</summary>
        internal void SetContentView(Activity activity, int layoutId)
        {
            var name = AndroidHost.ResourceName("Layout", layoutId) ?? throw new Content.Res.Resources.NotFoundException("Layout resource ID #0x" + layoutId.ToString("x"));
            var doc = AndroidHost.LoadXml("layout", name) ?? throw new Content.Res.Resources.NotFoundException("layout/" + name + ".xml");
            DecorView.RemoveAllViews();
            DecorView.AddView(Inflate(activity, doc.Root));
        }

        static View Inflate(Activity activity, XElement el)
        {
            var tag = el.Name.LocalName;
            // An unknown tag falls back to a plain ViewGroup, where Android's LayoutInflater
            // throws InflateException. A Button tag becomes a TextView instance, and only
            // android:id and android:text are read.
            View view = tag.Split('.').Last() switch
            {
                "WebView" => new Webkit.WebView(activity),
                "TextView" or "Button" => new Widget.TextView(activity),
                "ImageView" => new Widget.ImageView(activity),
                "Toolbar" => new AndroidX.AppCompat.Widget.Toolbar(activity),
                "ViewPager" => new AndroidX.ViewPager.Widget.ViewPager(activity),
                "BottomNavigationView" => new Google.Android.Material.BottomNavigation.BottomNavigationView(activity),
                _ => new ViewGroup(),
            };
            view.Context = activity;
            var id = (string)el.Attribute(AndroidHost.AndroidNs + "id");
            if (id != null)
            {
                view.IdName = id.Substring(id.IndexOf('/') + 1);
                view.Id = AndroidHost.ResourceId("Id", view.IdName);
            }
            if (view is Widget.TextView tv)
            {
                tv.Text = (string)el.Attribute(AndroidHost.AndroidNs + "text") ?? "";
            }
            if (view is ViewGroup group)
            {
                foreach (var child in el.Elements())
                {
                    group.AddView(Inflate(activity, child));
                }
            }
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string IdName { get; }
        string TitleFormatted { get; }
    }

    public interface IMenu
    {
        List<IMenuItem> Items { get; }
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public string IdName { get; set; }
        public string TitleFormatted { get; set; }
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        public List<IMenuItem> Items { get; } = new List<IMenuItem>();
    }

    public class MenuInflater : Java.Lang.Object
    {
        /// <summary>读 Resources/menu/&lt;名称&gt;.xml</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            var name = AndroidHost.ResourceName("Menu", menuRes) ?? throw new Content.Res.Resources.NotFoundException("Menu resource ID #0x" + menuRes.ToString("x"));
            var doc = AndroidHost.LoadXml("menu", name) ?? throw new Content.Res.Resources.NotFoundException("menu/" + name + ".xml");
            foreach (var item in doc.Descendants("item"))
            {
                var id = (string)item.Attribute(AndroidHost.AndroidNs + "id") ?? "";
                var idName = id.Substring(id.IndexOf('/') + 1);
                var title = (string)item.Attribute(AndroidHost.AndroidNs + "title") ?? "";
                if (title.StartsWith("@string/"))
                {
                    title = AndroidHost.GetString(AndroidHost.ResourceId("String", title.Substring(8)));
                }
                menu.Items.Add(new MenuItem { ItemId = AndroidHost.ResourceId("Id", idName), IdName = idName, TitleFormatted = title });
            }
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0, Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text)
        {
            this.text = text;
        }
        /// <summary>
        /// The context and duration are ignored. Show only records the text with the host and never
        /// displays anything, unlike Android's Toast.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show()
        {
            lock (AndroidHost.Toasts)
            {
                AndroidHost.Toasts.Add(text);
            }
            AndroidHost.Report("toast: " + text);
        }
    }

    public class TextView : Views.View
    {
        public TextView(Context context)
        {
            Context = context;
        }
        public string Text { get; set; } = "";
    }

    public class ImageView : Views.View
    {
        public ImageView(Context context)
        {
            Context = context;
        }
        public object Image { get; private set; }
        public void SetImageResource(int resId) => Image = resId;
        public void SetImageBitmap(Graphics.Bitmap bm) => Image = bm;
        public void SetImageDrawable(Graphics.Drawables.Drawable drawable) => Image = drawable;
    }
}
