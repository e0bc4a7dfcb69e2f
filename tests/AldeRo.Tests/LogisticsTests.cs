/*
 * Tests the freight flow between a goods owner and a trucker, who log in on the same host in turn,
 * both as user type 2. One helper publishes goods through the publish page with an
 * ampersand-separated form. Another orders a truck on the same route from the car-list centre. The
 * tests check the GoodsOrders and CarOrders tables, the toasts and the JavaScript calls each page
 * receives. A truck order is accepted only once goods exist on its route, so the helpers must run
 * in that order.
 */
using System;
using System.IO;
using System.Linq;
using AldeRo.WeiCar;
using Android.Runtime;
using AndroidX.ViewPager.Widget;
using Xunit;

namespace AldeRo.Tests
{
    /// <summary>物流: 找车, 下车单, 车单, 货单, 车辆详情和确认, 发布货运</summary>
    public class LogisticsTests : AppTests
    {
        /// <summary>
        /// The owner publishes goods and the trucker orders trucks; LogIn switches the host between
        /// them.
        /// </summary>
        const string Owner = "13800000001", Trucker = "13800000002";

        /// <summary>货主发布一条 山东临沂 → 江苏南京 的货运 (经发布页)</summary>
        string PublishGoods(string count = "0")
        {
            host.Call("cuiCarFindPublish");
            Assert.Equal("CarFindPublishActivity", host.Screen);
            // The thirteenth &-field is the extra count: the form adds one order plus that many,
            // so a count of 2 gives three rows.
            host.Call("cuiDoCarFindPublish", "山东临沂&江苏南京&兰山区&螺纹钢&30&10&张三&1&1&2&1&0&" + count + "&0");
            // The newest GoodsOrders row is taken as the one just published; when several rows are
            // added only the last id comes back.
            return (string)host.Store.Table("GoodsOrders").Last()["GoodsId"];
        }

        /// <summary>车主在找车页按线路下车单</summary>
        void OrderTruck(string truck)
        {
            // The route's provinces and cities match the published goods, which is what lets the
            // truck order be accepted.
            host.Call("cuiToMainCarListCenter", "2,山东,临沂,江苏,南京,30");
            Assert.Equal("MainCarListCenterActivity", host.Screen);
            host.Call("cuiDoMainCarListCentera", truck);
        }

        /// <summary>
        /// The second &amp;-field is the plate; the refusal cases shorten the plate or blank the
        /// fifth field.
        /// </summary>
        const string Truck = "李四&鲁Q12345&重型货车&13800000002&1&2&13&3000&备注";

        /// <summary>货主发布一条货运, 车主在这条线路上下车单; 返回货单号</summary>
        string OwnerPublishesAndTruckerOrders()
        {
            // Goods must be published as the owner before the trucker orders, or the order is
            // refused for lack of goods on the route.
            host.LogIn(Owner, "2");
            var goodsId = PublishGoods();
            host.LogIn(Trucker, "2");
            OrderTruck(Truck);
            return goodsId;
        }

        [Fact]
        public void PublishingGoodsAddsAsManyOrdersAsTheCountAndRefusesMissingFields()
        {
            host.LogIn(Owner, "2");
            host.Call("cuiCarFindPublish");
            // The fifth field is empty, so publishing is refused and no row is written.
            host.Call("cuiDoCarFindPublish", "山东临沂&江苏南京&兰山区&螺纹钢&&10&张三&1&1&2&1&0&0&0");
            Assert.Equal("请补充发布的货运信息", AndroidHost.Toasts.Last());
            Assert.Empty(host.Store.Table("GoodsOrders"));

            // An extra count of 2 gives three orders in total, matching the 3 in the toast.
            host.Call("cuiDoCarFindPublish", "山东临沂&江苏南京&兰山区&螺纹钢&30&10&张三&1&1&2&1&0&2&0");
            Assert.Equal("发布货运信息3条成功，祝生意兴隆...", AndroidHost.Toasts.Last());
            Assert.Equal("MainActivity", host.Screen);
            // 返回的结果经主页到货单页, 货单页重新加载
            Assert.Contains("螺纹钢", AppHost.LastJs("showMainCarGetMsg"));
            Assert.Equal(3, host.Store.Table("GoodsOrders").Count);
        }

        [Fact]
        public void PickingAPhotoGoesThroughTheChooserAndThePageGetsAJpegCopyInTheTempFolder()
        {
            host.LogIn(Owner, "2");
            host.Call("cuiCarFindPublish");
            var photo = Path.Combine(host.FilesDir, "photo.png");
            // A small image file is written into the files folder and handed to the chooser.
            File.WriteAllBytes(photo, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0x0a, 0, 0, 0, 0x07, 0x80, 8, 2, 0, 0, 0 });
            AndroidHost.ChooseFile(photo);
            var got = AndroidHost.Events.Last(e => e.StartsWith("page file: "));
            // The page receives a file URI under GarvaTra/Temp named GarvaTraGoods_ plus digits
            // with a .jpeg extension; stripping the scheme must give a path that exists.
            Assert.Matches(@"page file: file://.*/GarvaTra/Temp/GarvaTraGoods_\d+\.jpeg$", got);
            Assert.True(File.Exists(got.Substring("page file: file://".Length)));
        }

        [Fact]
        public void OrderingATruckOnARouteWithGoodsTurnsThePagerToTheTruckOrders()
        {
            OwnerPublishesAndTruckerOrders();
            Assert.Equal("发布成功，祝生意兴隆...", AndroidHost.Toasts.Last());
            Assert.Equal("MainActivity", host.Screen);
            // After the order the pager sits on index 1, the truck-order tab, whose reload lists
            // the new plate.
            Assert.Equal(1, AndroidHost.Current.AllViews().OfType<ViewPager>().Single().CurrentItem);
            Assert.Contains("鲁Q12345", AppHost.LastJs("showMainCarOrderMsg"));
        }

        [Theory]
        [InlineData(false, Truck, "此物流暂无找车需求，请重新搜索后下单...")]
        [InlineData(true, "李四&鲁Q1&重型货车&13800000002&1&2&13&3000&备注", "请补充提交的车辆信息")]
        [InlineData(true, "李四&鲁Q12345&重型货车&13800000002&&2&13&3000&备注", "请补充提交的车辆信息")]
        public void ATruckOrderIsRefusedWithoutGoodsOnTheRouteOrWithABadField(bool goods, string truck, string message)
        {
            // Without goods even a valid truck is refused for the route; with goods the refusal
            // can only come from the short plate or the blank field.
            if (goods)
            {
                host.LogIn(Owner, "2");
                PublishGoods();
            }
            host.LogIn(Trucker, "2");
            OrderTruck(truck);
            Assert.Equal(message, AndroidHost.Toasts.Last());
            // Each refusal leaves CarOrders empty.
            Assert.Empty(host.Store.Table("CarOrders"));
        }

        [Fact]
        public void TheTruckerSeesTheGoodsOfAnOrderAndCanEndAndDeleteIt()
        {
            var goodsId = OwnerPublishesAndTruckerOrders();
            var carId = (string)host.Store.Table("CarOrders").Single()["CarOrderId"];

            host.Call("cuiShowGoodsList", carId);
            Assert.Contains(goodsId, AppHost.LastJs("shoGoodsListMsg"));
            // Ending takes "carId,trucker" and sets the order's State to 2; deleting it then
            // empties the table, and the tab shows its empty-list message.
            host.Call("cuiOrderDoEnd", carId + "," + Trucker);
            Assert.Equal("2", (string)host.Store.Table("CarOrders").Single()["State"]);
            host.Call("cuiOrderDoDel", carId);
            Assert.Empty(host.Store.Table("CarOrders"));
            Assert.Equal("js: showMainCarOrderMsg('暂无信息')", AppHost.LastJs("showMainCarOrderMsg"));
        }

        [Fact]
        public void TheOwnerSeesTheTrucksOfAGoodsOrderConfirmsOneOnceAndDeletesTheOrder()
        {
            var goodsId = OwnerPublishesAndTruckerOrders();
            var carId = (string)host.Store.Table("CarOrders").Single()["CarOrderId"];
            host.LogIn(Owner, "2");

            host.Call("cuiShowCarList", goodsId);
            Assert.Contains(carId, AppHost.LastJs("shoCarListMsg"));
            // The input is "flag&goodsId&carId"; confirming the trucker writes the car order id
            // onto the single goods order.
            host.Call("cuiCarFindMsg", "0&" + goodsId + "&" + carId);
            Assert.Equal("CarFindMsgActivity", host.Screen);
            Assert.Contains("鲁Q12345", AppHost.LastJs("showCarFindMsgMsg"));
            host.Call("cuiCarFindCarSure", Trucker);
            Assert.Equal("MainActivity", host.Screen);
            Assert.Equal(carId, (string)host.Store.Table("GoodsOrders").Single()["CarOrderId"]);

            host.Call("cuiCarFindMsg", "1&" + goodsId + "&" + carId);
            // The truck already has an order, so a second confirm is refused with the too-late
            // toast.
            host.Call("cuiCarFindCarSure", Trucker);
            Assert.Equal("您手慢啦，此车已出单，请联系其他配货人员...", AndroidHost.Toasts.Last());
            host.Back();

            // Switching to the carget tab first makes the delete below act on the goods order.
            AndroidHost.Current.AllViews().OfType<Google.Android.Material.BottomNavigation.BottomNavigationView>().Single().Select("navigation_carget");
            host.Call("cuiOrderDoDel", goodsId);
            Assert.Empty(host.Store.Table("GoodsOrders"));
        }

        [Fact]
        public void TheTruckListSearchesAndPromptsSharingOnceADayAfterTheShareDays()
        {
            // RegisterUser returns the stored row, so the registration time is set ten days back;
            // the first load then reports 1 in getMyUserNameMsg, and a reload on the same day
            // reports 0.
            host.RegisterUser(Owner, "secret1", "2")["UserTime"] = DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd HH:mm:ss");
            host.LogIn(Owner, "2");
            Assert.Equal("js: getMyUserNameMsg('1," + Owner + "')", AppHost.LastJs("getMyUserNameMsg"));
            OwnerPublishesAndTruckerOrders();
            host.LogIn(Owner, "2");
            Assert.Contains("鲁Q12345", AppHost.LastJs("showMainCarListMsg"));

            // The search takes six comma-separated fields: a destination of Nanjing keeps the
            // truck, while one with no trucks gives "1&暂无信息".
            host.Call("cuiMainCarListSearch", "1,南京,,,,");
            Assert.Contains("鲁Q12345", AppHost.LastJs("showMainCarListMsg"));
            host.Call("cuiMainCarListSearch", "1,广州,,,,");
            Assert.Equal("js: showMainCarListMsg('1&暂无信息')", AppHost.LastJs("showMainCarListMsg"));
            host.Call("cuiMainCarListLoadHtml");
            Assert.Equal("js: getMyUserNameMsg('0," + Owner + "')", AppHost.LastJs("getMyUserNameMsg"));
        }

        [Fact]
        public void FindingCarsFromTheSupplyTabsListsTrucksAndItsMenuLeadsToMyGoodsOrders()
        {
            var goodsId = OwnerPublishesAndTruckerOrders();
            // The owner's type is changed to 0 in the store before logging in, so the supply tabs
            // load and mainBusinessB opens CarFindActivity.
            host.Store.User(Owner)["UserType"] = "0";
            host.LogIn(Owner, "0");

            host.Call("mainBusinessB");
            Assert.Equal("CarFindActivity", host.Screen);
            Assert.Contains("鲁Q12345", AppHost.LastJs("showCarFindMsg"));
            AndroidHost.Current.SelectMenuItem("action_carfind_to_order");
            // RunUntilIdle lets queued main-thread work run before the screen is checked.
            Android.OS.Looper.MainLooper.RunUntilIdle();
            Assert.Equal("CarFindOrderActivity", host.Screen);
            Assert.Contains(goodsId, AppHost.LastJs("showCarFindOrderMsg"));
            host.Call("cuiCarFindOrderCarUser");
            // 这个页面把字母数字以外的字符都写成 \u 序列
            Assert.Contains("Q12345", AppHost.LastJs("showCarFindOrderCarUser"));
            host.Call("cuiShowCarList", goodsId);
            Assert.Contains("Q12345", AppHost.LastJs("showCarListMsg"));
            // After the delete, the reloaded order list must no longer hold the goods id.
            host.Call("cuiOrderDoDel", goodsId);
            Assert.DoesNotContain(goodsId, AppHost.LastJs("showCarFindOrderMsg"));
        }
    }
}
