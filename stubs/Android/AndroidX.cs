// 安卓宿主的替身: AndroidX (AppCompatActivity, Toolbar, ViewPager, 权限), Material 底部导航, Xamarin.Essentials
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
    }

    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; private set; }
        /// <summary>
        /// Only the toolbar's title at this moment is copied. In AndroidX the support action bar
        /// wraps the toolbar, so later title changes show on both; in this stub they do not.
        /// </summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar { Title = toolbar?.Title };
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context)
        {
            Context = context;
        }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        IOnClickListener navigation;
        public void SetNavigationOnClickListener(IOnClickListener listener) => navigation = listener;
        /// <summary>宿主: 点工具栏的返回按钮</summary>
        public void PerformNavigationClick() => navigation?.OnClick(this);
    }
}

namespace AndroidX.ViewPager.Widget
{
    /// <summary>分页: 子视图就是各页</summary>
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context)
        {
            Context = context;
        }
        public int CurrentItem { get; private set; }
        public event EventHandler<int> PageSelected;
        /// <summary>当前页在前</summary>
        public override IEnumerable<View> Descendants() =>
            new View[] { this }.Concat(Children.Skip(CurrentItem).Concat(Children.Take(CurrentItem)).SelectMany(c => c.Descendants()));
        /// <summary>
        /// smoothScroll is ignored and the index is stored unclamped, whereas the real ViewPager
        /// clamps it to its adapter's page range.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            CurrentItem = item;
            AndroidHost.Report("page selected: " + item);
            PageSelected?.Invoke(this, item);
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    /// <summary>底部导航: 菜单由菜单 XML 建立</summary>
    public class BottomNavigationView : ViewGroup
    {
        public BottomNavigationView(Context context)
        {
            Context = context;
        }
        public IMenu Menu { get; } = new global::Android.Views.Menu();
        public int SelectedItemId { get; private set; }
        public event EventHandler<IMenuItem> NavigationItemSelected;
        public void InflateMenu(int resId)
        {
            Menu.Items.Clear();
            new MenuInflater().Inflate(resId, Menu);
        }
        /// <summary>宿主: 点底部的一项 (按 id 名称)</summary>
        public void Select(string idName)
        {
            var item = Menu.Items.First(i => i.IdName == idName);
            SelectedItemId = item.ItemId;
            NavigationItemSelected?.Invoke(this, item);
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        internal static readonly HashSet<string> Granted = new HashSet<string>();
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    /// <summary>权限: 请求即被授予</summary>
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            foreach (var p in permissions)
            {
                AndroidX.Core.Content.ContextCompat.Granted.Add(p);
            }
            AndroidHost.Report("permissions granted: " + string.Join(",", permissions.Select(p => p.Split('.').Last())));
            global::Android.OS.Looper.MainLooper.Post(() =>
                activity.PermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Android.OS.Bundle bundle)
        {
        }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    // 只被 using 别名引用
    public enum Orientation
    {
    }
}
