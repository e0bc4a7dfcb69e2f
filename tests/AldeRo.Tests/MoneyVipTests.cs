/*
 * Covers payment orders between two users and opening VIP through the pay SDK. PublishOrder has Me
 * publish an order from Other's user page with an ampersand-separated bank form. The tests then
 * follow that order on the other user's record pages through completion or cancellation. The VIP
 * tests set the price in the service settings and steer the pay result through
 * WXAPIFactory.PayResultForTest. DisposeAsync resets that static value so it does not carry into
 * the next test.
 */
using System;
using System.Linq;
using Android.Runtime;
using Com.Tencent.MM.Opensdk.Openapi;
using Xunit;

namespace AldeRo.Tests
{
    /// <summary>货款单, 和经微信支付开通会员</summary>
    public class MoneyVipTests : AppTests
    {
        const string Me = "13800000001", Other = "13800000002";
        /// <summary>
        /// The &amp;-separated bank details sent as the order form.
        /// </summary>
        const string Bank = "张师傅&中国农业银行&张三丰收款&62284800123456789&13700000000&临沂&日照";
        public override System.Threading.Tasks.Task DisposeAsync()
        {
            // PayResultForTest is static, so it is set back to -2 after every test; the VIP grant
            // test sets it to 0.
            WXAPIFactory.PayResultForTest = -2;
            return base.DisposeAsync();
        }

        /// <summary>我在对方的用户页发一张货款单 (第一步)</summary>
        string PublishOrder()
        {
            host.RegisterUser(Other, "secret1");
            host.LogIn(Me);
            host.Call("cuiToMainMyPage", Other);
            host.Call("cuiMainMyPageToMoneyPublish");
            Assert.Equal("MoneyPublishActivity", host.Screen);
            host.Call("cuiDoMoneyPublish", Bank);
            Assert.Equal("供货订单提交成功，祝生意兴隆...", AndroidHost.Toasts.Last());
            Assert.Equal("MainMyPageActivity", host.Screen);
            host.Back();
            // The order id is read from the only MoneyOrders row, so each test starts from exactly
            // one order.
            return (string)host.Store.Table("MoneyOrders").Single()["MoneyOrder"];
        }

        [Fact]
        public void AnOrderPublishedByOneUserIsSeenByTheOtherWhoCompletesTheSecondStep()
        {
            var order = PublishOrder();
            host.Call("cuiToMainMyPage", Other);
            host.Call("cuiMainMyPageToMoneyPublish");
            // Opening the publish page again for the same user shows the saved bank details.
            Assert.Contains("中国农业银行", AppHost.LastJs("showMoneyPublishMsg"));

            host.LogIn(Other);
            host.Call("mainChatMoneyOrder");
            Assert.Equal("MoneyOrderActivity", host.Screen);
            Assert.Contains(order, AppHost.LastJs("showMoneyOrderMsg"));
            // Counting first lets the test prove the Refresh menu item reloads the list at least
            // once more.
            int shown = AndroidHost.Events.Count(e => e.StartsWith("js: showMoneyOrderMsg("));
            AndroidHost.Current.SelectMenuItem("Refresh");
            Android.OS.Looper.MainLooper.RunUntilIdle();
            Assert.True(AndroidHost.Events.Count(e => e.StartsWith("js: showMoneyOrderMsg(")) > shown);
            // The input is "order,publisher,receiver".
            host.Call("cuiToMoneyShow", order + "," + Me + "," + Other);
            Assert.Equal("MoneyShowActivity", host.Screen);
            Assert.Contains("张师傅", AppHost.LastJs("showMoneyShowMsg"));
            host.Call("cuiToMoneyShowPublish");
            Assert.Equal("MoneyShowPublishActivity", host.Screen);
            // Blank third and fourth &-fields are refused; a full form completes the order and
            // sets its State to 1.
            host.Call("cuiDoMoneyShowPublish", "30&2&&");
            Assert.Equal("请补充完成订单的信息", AndroidHost.Toasts.Last());
            host.Call("cuiDoMoneyShowPublish", "30&2&a.jpg&已装车");
            Assert.Equal("订单已完成，尽快给货主通知下吧！祝生意兴隆...", AndroidHost.Toasts.Last());
            Assert.Equal("1", (string)host.Store.Table("MoneyOrders").Single()["State"]);
        }

        [Fact]
        public void AnOrderIsClosedFromItsRecordAndCannotBeClosedTwice()
        {
            var order = PublishOrder();
            host.Call("mainChatMoneyOrder");
            host.Call("cuiToMoneyShow", order + "," + Me + "," + Other);
            host.Call("cuiMoneyOrderExit");
            Assert.Equal("当前订单已取消", AndroidHost.Toasts.Last());
            host.Call("cuiToMoneyShow", order + "," + Me + "," + Other);
            // The order is already cancelled, so the second cancel fails.
            host.Call("cuiMoneyOrderExit");
            Assert.Equal("取消订单失败，请重试...", AndroidHost.Toasts.Last());
        }

        [Fact]
        public void VipPricesComeFromTheServiceAndAnUnpaidPayRequestGrantsNothing()
        {
            // The price is set in the service settings before cuiOpenVip, which copies it into
            // cuiAccountPrice.
            host.Settings["AccountPrice"] = "30000";
            host.LogIn(Me);
            host.Call("cuiOpenVip");
            Assert.Equal("OpenVipActivity", host.Screen);
            Assert.Equal("30000", host.Pref("cuiAccountPrice"));
            var vipTime = (string)host.Store.User(Me)["VipTime"];

            // With the default result -2 the pay order stays NOTPAY and an Accounts row with
            // Result 1 is written, but VipTime is unchanged.
            host.Call("cuiOpenVipPay", "0");
            Assert.Equal("NOTPAY", (string)host.Store.PayOrders.Single()["trade_state"]);
            Assert.Equal("Sign=WXPay", WXAPIFactory.LastPayReq.PackageValue);
            Assert.Contains("screen: WXPayEntryActivity", AndroidHost.Events);
            Assert.Equal("1", (string)host.Store.Table("Accounts").Single()["Result"]);
            Assert.Equal(vipTime, (string)host.Store.User(Me)["VipTime"]);
        }

        [Fact]
        public void OnlyAnOrderThePayStandInMarksPaidMakesTheUserVipAndSendsThemToLogIn()
        {
            host.RegisterUser(Other, "secret1");
            host.RegisterUser(Me, "secret1")["Inviter"] = Other;
            host.LogIn(Me);
            host.Call("cuiOpenVip");
            // 微信说支付了, 但支付接口的订单没有支付: 不开通
            WXAPIFactory.PayResultForTest = 0;
            host.Call("cuiOpenVipPay", "1");
            Assert.Equal("WXPayEntryActivity", host.Screen);
            // The pay order is still unpaid, so no account row is written and VipType stays 0.
            Assert.Empty(host.Store.Table("Accounts"));
            Assert.Equal("0", (string)host.Store.User(Me)["VipType"]);

            host.Back();
            // Once the pay order is marked paid, a new WXPayEntryActivity with errcode 0 and
            // command type 5 is started by hand, and the looper is drained so it runs.
            host.Store.MarkPaid((string)host.Store.PayOrders.Single()["out_trade_no"]);
            var entry = new Android.Content.Intent(Android.App.Application.Context, typeof(WXPayEntryActivity));
            entry.PutExtra("_wxapi_baseresp_errcode", 0);
            entry.PutExtra("_wxapi_command_type", 5);
            Android.App.Application.Context.StartActivity(entry);
            Android.OS.Looper.MainLooper.RunUntilIdle();

            Assert.Equal("开通会员成功，请重新登录加载会员特权资源...", AndroidHost.Toasts.Last());
            Assert.Equal("LoginActivity", host.Screen);
            Assert.Equal("1", (string)host.Store.User(Me)["VipType"]);
            // VipTime moves more than 300 days ahead, and the new account row records the user's
            // inviter.
            Assert.True(DateTime.Parse((string)host.Store.User(Me)["VipTime"]) > DateTime.Now.AddDays(300));
            Assert.Equal(Other, (string)host.Store.Table("Accounts").Last()["Inviter"]);
        }
    }
}
