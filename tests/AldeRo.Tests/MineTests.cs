/*
 * Exercises the 'mine' centre pages for the three user types. The Center helper opens a page by
 * calling mainMineA, mainMineB or mainMineC with a page number. The tests cover the profile
 * summary and logout, nickname and password changes, and avatar choice. They also cover published
 * quotes, reports, factory and proposal submissions, update checks, and cash-out limits. Results
 * are checked through toasts, screens, store rows and preferences. Each test logs in before
 * opening a centre page.
 */
using System.IO;
using System.Linq;
using AldeRo.WeiUserSupplier;
using Android.Runtime;
using Xunit;

namespace AldeRo.Tests
{
    /// <summary>我的: 资料, 中心各页, 账户和提现</summary>
    public class MineTests : AppTests
    {
        const string Me = "13800000001", Other = "13800000002";

        /// <summary>"我的" 打开中心的一页 (mainMineA 等的参数是页号)</summary>
        void Center(string page, string userType = "0")
        {
            // The user type digit indexes "ABC": type 0 calls mainMineA, 1 mainMineB and 2
            // mainMineC; a digit above 2 throws IndexOutOfRangeException and a non-number throws
            // FormatException.
            host.Call("mainMine" + "ABC"[int.Parse(userType)], page);
            Assert.Equal("MainMineCenterActivity", host.Screen);
        }

        [Theory]
        [InlineData("0", "9", "mainminereport.html")]
        [InlineData("1", "9", "mainminefactory.html")]
        [InlineData("2", "9", "mainminepropose.html")]
        public void EachUserTypesPageNumberOpensItsCentrePage(string userType, string page, string html)
        {
            host.LogIn(Me, userType);
            Center(page, userType);
            // Page 9 opens a different asset page per user type: report, factory or proposal.
            Assert.Equal("page: file:///android_asset/" + html, AndroidHost.Events.Last(e => e.StartsWith("page: ")));
        }

        [Fact]
        public void TheSummaryTakesTheSalesmanFromTheServiceAndLogOutClearsTheUser()
        {
            // The salesman fields are set straight on the stored user row before logging in, and
            // the summary must show them.
            host.RegisterUser(Me, "secret1", "0")["Saleman"] = "13900000000";
            host.Store.User(Me)["SalemanName"] = "王经理";
            host.LogIn(Me);
            Assert.Contains("13900000000,王经理", AppHost.LastJs("showMainMineMsg"));
            // 用户信息被清空 (如在别的页面退出) 后, "我的" 重新加载转到登录, 不崩溃
            Android.Content.SharedPreferencesStore.Get("AldeRoInfo").Edit().PutString("cuiUserName", "").PutString("cuiSalemanInfo", "").Apply();
            host.Call("cuiMainMineLoadHtml");
            Assert.Equal("LoginActivity", host.Screen);
            host.LogIn(Me);
            host.Call("loginOut");
            Assert.Equal("LoginActivity", host.Screen);

            // After loginOut the user name preference is absent, not just empty.
            Assert.Null(host.Pref("cuiUserName"));
        }

        [Fact]
        public void ANicknameIsCheckedForUniquenessAndTheResultReloadsMine()
        {
            // Another user already holds this nickname, so the first change is refused.
            host.RegisterUser(Other, "secret1")["NickName"] = "钢铁侠";
            host.LogIn(Me);
            Center("2");
            host.Call("cuiDoUpdateUserNickName", "钢铁侠");
            Assert.Equal("该昵称已被占用，请重新修改...", AndroidHost.Toasts.Last());
            host.Call("cuiDoUpdateUserNickName", "临沂老王");
            Assert.Equal("修改昵称成功", AndroidHost.Toasts.Last());
            Assert.Equal("临沂老王", (string)host.Store.User(Me)["NickName"]);
            // On success the centre closes back to MainActivity and the mine tab reloads with the
            // new nickname.
            Assert.Equal("MainActivity", host.Screen);
            Assert.Contains("临沂老王", AppHost.LastJs("showMainMineMsg"));
        }

        [Fact]
        public void APasswordChangeNeedsTheSmsCodeThenTheNewPasswordLogsIn()
        {
            host.LogIn(Me);
            Center("3");
            // Sending the SMS calls yanzhengmaroof on the page; the host records the code it sent
            // as LastSmsCode.
            host.Call("cuiSendSMS");
            Assert.Contains("js: yanzhengmaroof()", AndroidHost.Events);
            // The input is "new,repeat,code"; a wrong code is refused with a toast.
            host.Call("cuiDoUpdatePwd", "newpass1,newpass1,0000x");
            Assert.Equal("您输入的手机短信验证码错误...", AndroidHost.Toasts.Last());
            host.Call("cuiDoUpdatePwd", "newpass1,newpass1," + host.LastSmsCode);
            Assert.Equal("重置密码成功，请重新登录...", AndroidHost.Toasts.Last());
            // A successful change sends the user to login, where the new password works.
            Assert.Equal("LoginActivity", host.Screen);
            host.Call("cuiLogin", Me + ",newpass1");
            Assert.Equal("MainActivity", host.Screen);
        }

        [Fact]
        public void AnAvatarPickedThroughTheChooserIsSaved()
        {
            host.LogIn(Me);
            Center("4");
            var photo = Path.Combine(host.FilesDir, "me.png");
            File.WriteAllBytes(photo, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 1, 0, 0, 0, 1, 0, 8, 2, 0, 0, 0 });
            AndroidHost.ChooseFile(photo);
            // The chooser result is a file URI; cuiDoUpdateAvatar stores only its file name in the
            // user's Avatar field.
            var uri = AndroidHost.Events.Last(e => e.StartsWith("page file: ")).Substring("page file: ".Length);
            Assert.StartsWith("file://", uri);
            host.Call("cuiDoUpdateAvatar", uri);
            Assert.Equal("头像更新成功", AndroidHost.Toasts.Last());
            Assert.Equal(Path.GetFileName(uri), (string)host.Store.User(Me)["Avatar"]);
        }

        [Fact]
        public void MyPublishedQuotesAreListedRefreshedToTheNewestShowTheirPricesAndAreDeleted()
        {
            // Two buying requests are inserted for Me while Other is logged in, so Other can then
            // bid on the first.
            var supplier = new CuiUserSupplier();
            host.RegisterUser(Me, "secret1");
            host.LogIn(Other);
            supplier.InsertBusiness(new[] { Me, "1", "求购螺纹钢", "螺纹钢", "山东", "临沂", "", "山东-临沂", "临沂", "临沂" });
            supplier.InsertBusiness(new[] { Me, "1", "求购盘螺", "盘螺", "山东", "临沂", "", "山东-临沂", "临沂", "临沂" });
            var guid = (string)host.Store.Table("Businesses").First()["Guid"];
            // 另一个用户在报价页出价
            host.Call("cuiDoBusinessPayPrice", guid + "??3900");

            host.LogIn(Me);
            Center("6");
            var list = AppHost.LastJs("showMainMinePublishedAMsg");
            // Before the refresh the first inserted request lists first; after
            // cuiMainMinePublishedARef on it and a reload, the order flips.
            Assert.True(list.IndexOf("求购螺纹钢") < list.IndexOf("求购盘螺"));
            host.Call("cuiMainMinePublishedARef", guid);
            host.Call("cuiMainMinePublishedA");
            list = AppHost.LastJs("showMainMinePublishedAMsg");
            Assert.True(list.IndexOf("求购盘螺") < list.IndexOf("求购螺纹钢"));
            // CallBridge returns the bridge method's value directly, here JSON holding each
            // bidder's user name and price.
            var prices = (string)AndroidHost.CallBridge("cuiDoBusinessGetPriceUserInfo", guid);
            Assert.Contains("\"UserName\":\"" + Other + "\"", prices);
            Assert.Contains("\"Price\":\"3900\"", prices);
            host.Call("cuiMainMinePublishedADel", guid);
            Assert.Equal("删除成功...", AndroidHost.Toasts.Last());
            Assert.DoesNotContain(host.Store.Table("Businesses"), b => (string)b["Guid"] == guid);
        }

        [Fact]
        public void AReportNeedsAnotherExistingUserAndAFactoryIsSubmittedWithTheSimilarNameHint()
        {
            host.RegisterUser(Other, "secret1");
            host.LogIn(Me, "1");
            Center("10", "1");
            // The input is "account#type#reason"; reporting one's own account is refused.
            host.Call("cuiDoReport", Me + "#1#虚假报价骗订金");
            Assert.Equal("请勿举报自己", AndroidHost.Toasts.Last());
            // 太短的账号只得到提示, 不退出登录
            host.Call("cuiDoReport", "1#1#虚假报价骗订金");
            Assert.Equal("被举报的账号不存在，请核对后重试...", AndroidHost.Toasts.Last());
            Assert.Equal("MainMineCenterActivity", host.Screen);
            host.Call("cuiDoReport", "13900000009#1#虚假报价骗订金");
            Assert.Equal("被举报的账号不存在，请核对后重试...", AndroidHost.Toasts.Last());
            host.Call("cuiDoReport", Other + "#1#虚假报价骗订金");
            Assert.Equal("举报成功，我们将尽快进行处理...", AndroidHost.Toasts.Last());
            // A valid report closes the centre back to MainActivity.
            Assert.Equal("MainActivity", host.Screen);

            Center("9", "1");
            // The input is "name,city,address"; a name like one already on the platform gives a
            // hint in the toast, but the factory is still stored.
            host.Call("cuiMainMineFactory", "日照钢铁有限公司,日照,山东省日照市岚山区");
            Assert.StartsWith("提交成功，发现您提交的钢厂名在平台中有类似", AndroidHost.Toasts.Last());
            Assert.Single(host.Store.Table("NewFactories"));
        }

        [Fact]
        public void ACodeForAnUnregisteredReserveNumberIsRefusedWithoutLoggingOut()
        {
            host.LogIn(Me);
            Center("5");
            // With a number given, the code is sent only to an existing account; an unknown one
            // gets a toast, the screen stays and the login preference is unchanged.
            host.Call("cuiSendSMS", "13900000009");
            Assert.Equal("该账号不存在，请重新核对...", AndroidHost.Toasts.Last());
            Assert.Equal("MainMineCenterActivity", host.Screen);
            Assert.Equal(Me, host.Pref("cuiUserName"));
        }

        [Fact]
        public void SubordinatesAreTheUsersIInvitedAndAProposalIsRecorded()
        {
            // Setting Inviter to Me makes Other one of my subordinates.
            host.RegisterUser(Other, "secret1")["Inviter"] = Me;
            host.LogIn(Me);
            Center("8");
            Assert.Contains(Other, AppHost.LastJs("showSubordinateMsg"));
            host.Back();
            Center("10");
            // The input is "title#content".
            host.Call("cuiDoPropose", "希望增加线材分类#希望增加线材的报价分类");
            Assert.Equal("建议成功，我们将尽快进行处理...", AndroidHost.Toasts.Last());
            Assert.Single(host.Store.Table("Proposes"));
        }

        [Fact]
        public void CheckingForUpdatesTakesTheServersVersionAndOffersTheDownload()
        {
            host.LogIn(Me);
            Center("12");
            host.Call("cuiMainMineCheckUpdate");
            // With the default settings the server version matches the installed one, so no update
            // is offered.
            Assert.Equal("您安装的平台为最新版本", AndroidHost.Toasts.Last());

            host.Settings["NowVersion"] = "11";
            host.Settings["NowVersionName"] = "1.1.0";
            host.Settings["DownloadUrl"] = host.Url + "download/aldero.apk";
            Center("12");
            host.Call("cuiMainMineCheckUpdate");
            // Raising the server version to 11 offers the update: the page gets the installed
            // name, the new name and 1, and the download URL is saved to preferences.
            Assert.Equal("js: showMainMineCheckUpdateMsg(\"1.0.0,1.1.0,1\")", AppHost.LastJs("showMainMineCheckUpdateMsg"));
            Assert.Equal(host.Settings["DownloadUrl"].ToString(), host.Pref("cuiDownloadUrl"));
            // With 2 the saved download URL is opened outside the app with a VIEW intent.
            host.Call("cuiUpdate", "2");
            Assert.Equal("android.intent.action.VIEW " + host.Settings["DownloadUrl"], AndroidHost.OutsideIntents.Last().ToString());
        }

        [Fact]
        public void TheAccountShowsTheBalanceAndACashOutAboveItIsRefused()
        {
            host.RegisterUser(Me, "secret1")["MyMoney"] = "500";
            host.LogIn(Me);
            host.Call("mainMineA", "1");
            Assert.Equal("MainMineAccountActivity", host.Screen);
            // The account message ends with ? and the balance.
            Assert.EndsWith("?500')", AppHost.LastJs("showMainMineAccountMsg"));
            host.Call("cuiToGetMoney", "500");
            Assert.Equal("MainMineAccountCashActivity", host.Screen);
            // The input is "type&yuan"; the toast shows 500 coins allow at most 5 yuan, so 6 is
            // refused.
            host.Call("cuiDoCashSure", "0&6");
            Assert.Equal("您的账户暂有500钢镚，最多可提现5元", AndroidHost.Toasts.Last());
            // 不是整数的金额, 和换成钢镚超出 Int32 的金额, 同样被拒绝
            host.Call("cuiDoCashSure", "0&2.5");
            Assert.Equal("您的账户暂有500钢镚，最多可提现5元", AndroidHost.Toasts.Last());
            // 42949673 yuan times 100 is 4294967300 coins, above Int32.MaxValue, so it is refused
            // like an amount above the balance.
            host.Call("cuiDoCashSure", "0&42949673");
            Assert.Equal("您的账户暂有500钢镚，最多可提现5元", AndroidHost.Toasts.Last());
            // 3 yuan costs 300 coins, leaving 200 of the 500.
            host.Call("cuiDoCashSure", "0&3");
            Assert.StartsWith("提现记录成功", AndroidHost.Toasts.Last());
            Assert.Equal("200", (string)host.Store.User(Me)["MyMoney"]);
        }
    }
}
