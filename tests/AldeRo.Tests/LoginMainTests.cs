/*
 * Covers logging in from the login page and the main screen each user type gets. Accounts come
 * from RegisterUser or from data the store already seeds, and SavedUser(null) makes the launch
 * stop at the login page. cuiLogin takes "phone,password". The main screen loads one asset page
 * per tab, chosen by user type, and the tests check those pages and how Back goes through the
 * shown tab. They also check that a result from a tab's child activity returns through
 * MainActivity to that tab.
 */
using System.Linq;
using Android.Runtime;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomNavigation;
using Xunit;

namespace AldeRo.Tests
{
    /// <summary>登录, 和按用户类型放置标签页的主页</summary>
    public class LoginMainTests : AppTests
    {
        [Fact]
        public void ARegisteredUserLogsInAndEndsOnMainWithTheProfile()
        {
            host.RegisterUser("13800000001", "secret1");
            // Clearing the saved user makes the launch stop at the login page; with a saved
            // number, as in the tab test, the launch goes straight to MainActivity.
            host.SavedUser(null);
            host.Launch();
            host.Call("cuiLogin", "13800000001,secret1");
            Assert.Equal("MainActivity", host.Screen);
            Assert.Equal("13800000001", host.Pref("cuiUserName"));
            Assert.Equal("用户0001", host.Pref("cuiUserNickName"));
            Assert.Equal("2", host.Pref("cuiIsAccount"));
        }

        [Fact]
        public void TheSeededAgentAndTruckOwnerLogInWithTheirOwnTabs()
        {
            host.SavedUser(null);
            host.Launch();
            // These two accounts are never registered in this test, so they come from the store's
            // seeded data; the agent gets the b-set of business tabs and its salesman in the
            // profile message.
            host.Call("cuiLogin", "13700000001,agent123");
            Assert.Contains("page: file:///android_asset/mainbusinessb.html", AndroidHost.Events);
            Assert.Contains("13700000009,王经理", AppHost.LastJs("showMainMineMsg"));
            // loginOut returns to the login page in the same run, so the second account logs in
            // without a relaunch.
            host.Call("loginOut");
            host.Call("cuiLogin", "13700000002,truck123");
            Assert.Equal("MainActivity", host.Screen);
            Assert.Contains("page: file:///android_asset/maincarlist.html", AndroidHost.Events);
        }

        [Theory]
        [InlineData("13800000001,wrongpw", "密码错误，请重新输入...")]
        [InlineData("13900000009,secret1", "该账号不存在，请先注册...")]
        [InlineData(",secret1", "请输入正确的手机号码...")]
        [InlineData("13800000001,", "请输入6-18位密码...")]
        public void ALoginThatFailsGetsTheMessageAndStays(string input, string message)
        {
            host.RegisterUser("13800000001", "secret1");
            host.SavedUser(null);
            host.Launch();
            // Each case gives its own toast: wrong password, unknown phone, empty phone, empty
            // password; in every case the screen stays on LoginActivity.
            host.Call("cuiLogin", input);
            Assert.Equal(message, AndroidHost.Toasts.Last());
            Assert.Equal("LoginActivity", host.Screen);
        }

        [Theory]
        [InlineData("0", "mainbusinessa.html,mainmateriala.html,mainfactorya.html,mainchat.html,mainminea.html")]
        [InlineData("1", "mainbusinessb.html,mainmaterialb.html,mainfactoryb.html,mainchat.html,mainmineb.html")]
        [InlineData("2", "maincarlist.html,maincarorder.html,maincarget.html,mainminec.html")]
        public void MainHasTheTabsOfTheUserTypeAndEachOpensWithoutAnError(string userType, string pages)
        {
            host.RegisterUser("13800000001", "secret1", userType);
            host.SavedUser("13800000001");
            host.Launch();
            Assert.Equal("MainActivity", host.Screen);
            // Only main* asset pages are compared, and in order, so the tabs must load in menu
            // order; type 2 yields four pages while types 0 and 1 yield five.
            Assert.Equal(pages.Split(',').Select(p => "page: file:///android_asset/" + p), AndroidHost.Events.Where(e => e.StartsWith("page: file:///android_asset/main")));
            Assert.DoesNotContain(AndroidHost.Events, e => e.StartsWith("js error") || e.StartsWith("page error"));

            var views = AndroidHost.Current.AllViews().ToList();
            var navigation = views.OfType<BottomNavigationView>().Single();
            // Selecting the last menu item by its id name must move the ViewPager to index Count -
            // 1, so tabs map to pager pages by position.
            navigation.Select(navigation.Menu.Items.Last().IdName);
            Assert.Equal(navigation.Menu.Items.Count - 1, views.OfType<ViewPager>().Single().CurrentItem);
        }

        [Fact]
        public void BackGoesToTheShownTabFirstWhichHidesItsBigImageThenMainCloses()
        {
            host.LogIn("13800000001");
            // With "1" the shown tab is told a big image is open, so the first Back goes to the
            // page as showHiddenBigImg and MainActivity stays; the second Back finishes it.
            host.Call("cuiCheckBigImg", "1");
            host.Back();
            Assert.Equal("js: showHiddenBigImg()", AndroidHost.Events.Last(e => e.StartsWith("js: ")));
            Assert.Equal("MainActivity", host.Screen);
            host.Back();
            Assert.Contains("finish: MainActivity", AndroidHost.Events);
        }

        [Fact]
        public void AResultATabsChildReturnsThroughParentReachesThatTab()
        {
            host.RegisterUser("13800000001", "secret1");
            host.SavedUser("13800000001");
            host.Launch();
            // The reload count is taken before opening the account page, so the final check proves
            // exactly one extra showMainMineMsg arrives with the result.
            int shown = AndroidHost.Events.Count(e => e.StartsWith("js: showMainMineMsg"));
            host.Call("mainMineA", "1");
            Assert.Equal("MainMineAccountActivity", host.Screen);
            // The result carries the page name mainmineaccount; Back then delivers it through
            // MainActivity to the mine tab, which reloads once.
            host.Call("cuiReturnWithDoThing", "mainmineaccount");
            host.Back();
            Assert.Equal("MainActivity", host.Screen);
            Assert.Equal(shown + 1, AndroidHost.Events.Count(e => e.StartsWith("js: showMainMineMsg")));
        }
    }
}
