/*
 * Builds the main screen from the stored user type: it chooses a bottom-navigation menu and a
 * matching list of tab activities, starts each tab inside a LocalActivityManager, and adds each
 * tab's window to the ViewPager as one page. Tapping a navigation item shows the page with the
 * same index, so menu order must match the order of the tab types. Tabs start child screens
 * through Parent, so those results arrive here and are forwarded to every tab.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomNavigation;
using AldeRo.CuiClass;

namespace AldeRo
{
    /// <summary>
    /// 主页: 按用户类型放置各个标签页 (子活动的 Parent 是本页), 并把子页返回的结果转给各标签页
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MainActivity : AppCompatActivity
    {
        public static ViewPager cuiViewPager;
        private readonly SystemSet systemSet = new SystemSet();
        /// <summary>
        /// Created with single mode on, so only one embedded tab activity is resumed at a time.
        /// </summary>
        private LocalActivityManager cuiActivityManager;
        private BottomNavigationView navigation;
        /// <summary>
        /// Holds the tab activity instances in page order. It is used only to forward activity
        /// results.
        /// </summary>
        private readonly List<Activity> cuiTabs = new List<Activity>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            systemSet.CreatSetMain(this);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            cuiActivityManager = new LocalActivityManager(this, true);
            // Must run before any StartActivity call so that embedded tabs can restore their state
            // from savedInstanceState.
            cuiActivityManager.DispatchCreate(savedInstanceState);
            cuiViewPager = FindViewById<ViewPager>(Resource.Id.cuiViewPager);
            navigation = FindViewById<BottomNavigationView>(Resource.Id.navigation);

            //车主用户 "2" 使用车辆标签, 其他用户使用供应标签
            string cuiUserType = GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).GetString("cuiUserType", "");
            Type[] cuiTabTypes;
            // Any other value, including the empty default when nothing is stored, gives the five
            // supplier tabs.
            if (cuiUserType == "2")
            {
                navigation.InflateMenu(Resource.Menu.navigationcar);
                cuiTabTypes = new[] { typeof(MainCarListActivity), typeof(MainCarOrderActivity), typeof(MainCarGetActivity), typeof(MainMineActivity) };
            }
            else
            {
                navigation.InflateMenu(Resource.Menu.navigation);
                cuiTabTypes = new[] { typeof(MainBusinessActivity), typeof(MainMaterialActivity), typeof(MainFactoryActivity), typeof(MainChatActivity), typeof(MainMineActivity) };
            }

            foreach (var cuiTabType in cuiTabTypes)
            {
                // The type name is the embedded activity's id, and GetActivity below looks the tab
                // up by the same id. Each array lists distinct types, so the ids do not collide.
                var window = cuiActivityManager.StartActivity(cuiTabType.Name, new Intent(this, cuiTabType));
                // Pages are appended in loop order, so a page's index equals its position in
                // cuiTabTypes.
                cuiViewPager.AddView(window.DecorView);
                cuiTabs.Add(cuiActivityManager.GetActivity(cuiTabType.Name));
            }

            navigation.NavigationItemSelected += (sender, item) =>
            {
                // For example, the third car menu item has index 2 and shows the
                // MainCarGetActivity page. Passing false switches pages without the scroll
                // animation.
                cuiViewPager.SetCurrentItem(navigation.Menu.Items.IndexOf(item), false);
            };
        }

        //主页结束时停止消息页的刷新循环
        protected override void OnDestroy()
        {
            StaticClass.isDoMainChatWhile = false;
            base.OnDestroy();
        }

        //子页通过 Parent 启动的返回结果, 转给每个标签页
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every tab receives every result, so each tab filters for itself. MainMineActivity,
            // for instance, acts only on request code 555 with an Ok result.
            foreach (var cuiTab in cuiTabs)
            {
                // Each tab class is matched separately to reach its own HandleActivityResult, and
                // a tab of any unlisted type is skipped.
                switch (cuiTab)
                {
                    case MainCarListActivity tab:
                        tab.HandleActivityResult(requestCode, resultCode, data);
                        break;
                    case MainCarOrderActivity tab:
                        tab.HandleActivityResult(requestCode, resultCode, data);
                        break;
                    case MainCarGetActivity tab:
                        tab.HandleActivityResult(requestCode, resultCode, data);
                        break;
                    case MainBusinessActivity tab:
                        tab.HandleActivityResult(requestCode, resultCode, data);
                        break;
                    case MainMaterialActivity tab:
                        tab.HandleActivityResult(requestCode, resultCode, data);
                        break;
                    case MainFactoryActivity tab:
                        tab.HandleActivityResult(requestCode, resultCode, data);
                        break;
                    case MainChatActivity tab:
                        tab.HandleActivityResult(requestCode, resultCode, data);
                        break;
                    case MainMineActivity tab:
                        tab.HandleActivityResult(requestCode, resultCode, data);
                        break;
                }
            }
        }
    }
}
