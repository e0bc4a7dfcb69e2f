/*
 * Covers quotes, factory kind maintenance, materials and the factory lists, driven through bridge
 * calls. Direct calls on CuiUserAgent and CuiMaterial seed data without the screens.
 * AgentWithMaterial builds the shared fixture: it registers the agent, logs in the buyer,
 * maintains two kinds for one factory and publishes one material. It returns the guids read back
 * from the store. Results are checked in the store tables and in the argument of the latest script
 * call, read through AppHost.LastJs.
 */
using System.Linq;
using AldeRo.WeiMaterial;
using AldeRo.WeiUserAgent;
using Android.Runtime;
using Xunit;

namespace AldeRo.Tests
{
    /// <summary>供应: 报价, 材料, 钢厂和户头, 我的钢厂</summary>
    public class SupplyTests : AppTests
    {
        /// <summary>
        /// The buyer logs in with type 0 and the agent with type 1. The agent account is registered
        /// by the tests that need it.
        /// </summary>
        const string Buyer = "13800000001", Agent = "13800000005";
        /// <summary>
        /// This flat list has 15 comma fields. It yields two kind rows: the tests later find both
        /// kinds in the output, and deleting one row leaves a single row.
        /// </summary>
        const string Kinds = "螺纹钢,HRB400,20,12,3900,0,0,1#盘螺,HRB400,8,0,4000,0,0,0";

        /// <summary>户头维护了日照钢铁的两个料型, 发布了一条螺纹钢材料 (经服务)</summary>
        (string kindGuid, string materialGuid) AgentWithMaterial()
        {
            // The agent is registered before the buyer logs in, so the buyer's screens can show
            // the agent's data. The direct calls pass the agent's number explicitly as the first
            // element instead of relying on the logged-in user.
            host.RegisterUser(Agent, "secret1", "1");
            host.LogIn(Buyer, "0");
            new CuiUserAgent().DoFactoryCenterB(new[] { Agent, "日照钢铁", "2026-12-14", Kinds, "0", "1" });
            // The kind used is the first AgentKinds row in store order.
            var kindGuid = (string)host.Store.Table("AgentKinds").First()["Guid"];
            new CuiMaterial().InsertMaterial(new[] { Agent, kindGuid, "日照钢铁", "HRB400现货二十吨", "10", "临沂仓" });
            // Single also asserts that exactly one material was published.
            return (kindGuid, (string)host.Store.Table("Materials").Single()["Guid"]);
        }

        [Fact]
        public void AQuoteIsPublishedWithItsChatMessageThenLikedPricedAndItsPriceUsersShown()
        {
            host.LogIn(Buyer, "0");
            host.Call("mainBusinessA");
            Assert.Equal("MainBusinessCenterActivity", host.Screen);
            // The publish input has eight '&'-separated fields. A leading 7 is refused with the
            // "supplement" toast, while a leading 1 publishes and returns to the main screen.
            host.Call("cuiDoMainBusinessCentera", "7&求购螺纹钢&螺纹钢&山东&临沂&兰山区&临沂市兰山区&兰山");
            Assert.Equal("请补充提交的商圈信息", AndroidHost.Toasts.Last());
            host.Call("cuiDoMainBusinessCentera", "1&求购螺纹钢&螺纹钢&山东&临沂&兰山区&临沂市兰山区&兰山");
            Assert.StartsWith("发布成功，已为您同步至您关注的群聊", AndroidHost.Toasts.Last());
            // Publishing also writes exactly one chat message, of kind "business".
            Assert.Equal("business", (string)host.Store.Table("GroupMsgs").Single()["Kind"]);
            Assert.Equal("MainActivity", host.Screen);

            var guid = (string)host.Store.Table("Businesses").Single()["Guid"];
            host.Call("cuiUpdateBusinessLike", guid);
            // The like counter is stored as the string "1".
            Assert.Equal("1", (string)host.Store.Table("Businesses").Single()["Like"]);
            // 不是数字的报价被拒绝, 不崩溃
            host.Call("cuiDoBusinessPayPrice", guid + "??三千九");
            Assert.NotEqual("报价成功", AndroidHost.Toasts.Last());
            host.Call("cuiDoBusinessPayPrice", guid + "??3900");
            Assert.Equal("报价成功", AndroidHost.Toasts.Last());
            // CallBridge returns the price-user JSON directly, and it contains the accepted price
            // as a string.
            Assert.Contains("\"Price\":\"3900\"", (string)AndroidHost.CallBridge("cuiDoBusinessGetPriceUserInfo", guid));
        }

        [Fact]
        public void AnAgentMaintainsAFactorysKindsWhichMarksItUpdatedAndCanDeleteOnlyAnUncertifiedOne()
        {
            host.LogIn(Agent, "1");
            host.Call("mainFactoryMine");
            Assert.Equal("MainFactoryMineActivity", host.Screen);
            host.Call("cuiSearchFactory", "日照");
            Assert.Contains("日照钢铁", AppHost.LastJs("showSearchFactoryMsg"));

            // This argument opens the factory center, which starts with no maintained kinds.
            host.Call("mainFactoryMine", "0,日照钢铁");
            Assert.Equal("MainFactoryCenterActivity", host.Screen);
            Assert.Contains("暂无维护料型", AppHost.LastJs("showMainFactoryCenterBMsg"));
            // The maintenance input is 0, an empty field, the factory name, a date in Chinese
            // form, and then the Kinds fields.
            host.Call("cuiMainFactoryCenterB", "0,,日照钢铁,2026年12月14日," + Kinds);
            Assert.Equal("发布成功，您可发布该钢厂物料的料型信息", AndroidHost.Toasts.Last());
            Assert.Equal("MainFactoryMineActivity", host.Screen);
            // The argument of the "mine" list is '#'-separated, and its last piece shows the
            // maintained factory flagged IsUpdate 1.
            Assert.Contains("\"IsUpdate\":\"1\"", AppHost.LastJs("showMainFactoryMineMsg").Split('#').Last());

            // 料型 B 列表: 删除一行
            host.Call("mainFactoryMine", "0,日照钢铁");
            var row = (string)host.Store.Table("AgentKinds").First()["Guid"];
            // A row is deleted by its guid plus the factory name, leaving one of the two kinds.
            host.Call("cuiDelAgentKindList", row + ",日照钢铁");
            Assert.Single(host.Store.Table("AgentKinds"));
            host.Back();
            // Two backs return to the "my factories" screen before the factory itself is deleted.
            host.Back();

            var factory = (string)host.Store.Table("AgentFactories").Single()["Guid"];
            // A third field of 1 is refused with the certified-factory toast. The same factory is
            // deleted when that field is 0.
            host.Call("cuiDelAgentFactory", factory + ",日照钢铁,1");
            Assert.Equal("认证钢厂如需删除或更换请联系客服", AndroidHost.Toasts.Last());
            host.Call("cuiDelAgentFactory", factory + ",日照钢铁,0");
            Assert.Equal("删除成功", AndroidHost.Toasts.Last());
            Assert.Empty(host.Store.Table("AgentFactories"));
        }

        [Fact]
        public void AFactoryNameWithAQuoteStaysInsideTheScriptStringOfMyFactories()
        {
            host.LogIn(Agent, "1");
            // The factory with an apostrophe is added to the store directly, so both the list and
            // the search results contain it.
            host.Store.Factories.Add(new System.Text.Json.Nodes.JsonObject { ["Guid"] = "f9", ["FactoryName"] = "O'Neal钢铁", ["Area"] = "山东临沂" });
            new CuiUserAgent().DoFactoryCenterB(new[] { Agent, "O'Neal钢铁", "2026-12-14", Kinds, "0", "1" });
            host.Call("mainFactoryMine");
            // The script call must parse as a single string argument, so the apostrophe has to be
            // escaped, which the next assertion checks as \'.
            AppHost.AssertOneStringArgument("showMainFactoryMineMsg");
            Assert.Contains("O\\'Neal钢铁", AppHost.LastJs("showMainFactoryMineMsg"));
            host.Call("cuiSearchFactory", "Neal");
            AppHost.AssertOneStringArgument("showSearchFactoryMsg");
        }

        [Fact]
        public void AnAgentPublishesMaterialOfAMaintainedKindWithItsChatMessageAfterTheChecks()
        {
            host.RegisterUser(Agent, "secret1", "1");
            host.LogIn(Agent, "1");
            // The kinds are maintained directly, so the material center lists the factory when it
            // opens.
            new CuiUserAgent().DoFactoryCenterB(new[] { Agent, "日照钢铁", "2026-12-14", Kinds, "0", "1" });
            host.Call("mainMaterialB");
            Assert.Equal("MainMaterialCenterActivity", host.Screen);
            Assert.Contains("日照钢铁", AppHost.LastJs("showMainMaterialBMsg"));
            host.Call("cuiGetAgentKind", "x,日照钢铁");
            Assert.Contains("盘螺", AppHost.LastJs("showAgentKindMsg"));

            var kindGuid = (string)host.Store.Table("AgentKinds").First()["Guid"];
            // The argument is the kind guid, the factory name, and the first kind's fields taken
            // from Kinds.
            host.Call("cuiToMaterialPublish", kindGuid + ",日照钢铁,螺纹钢,20,12,3900");
            Assert.Equal("MainMaterialCenterPublishActivity", host.Screen);
            host.Call("cuiDoMainMaterialCenteraPublish", "现货&10&临沂仓");
            Assert.Equal("请补充提交的料型信息", AndroidHost.Toasts.Last());
            // The first level text is refused with the "supplement" toast, while this one
            // publishes. The spaces are removed in the stored Level.
            host.Call("cuiDoMainMaterialCenteraPublish", "HRB400 现货 二十吨&10&临沂仓");
            Assert.Equal("发布成功，已为您同步至群聊，祝生意兴隆！", AndroidHost.Toasts.Last());
            Assert.Equal("HRB400现货二十吨", (string)host.Store.Table("Materials").Single()["Level"]);
            // Publishing the material also writes exactly one chat message, of kind "material".
            Assert.Equal("material", (string)host.Store.Table("GroupMsgs").Single()["Kind"]);
        }

        [Fact]
        public void ABuyerFindsFactoriesByAreaTheirAgentsKindsAndMaterialsLikesAndFollows()
        {
            var (kindGuid, materialGuid) = AgentWithMaterial();
            // The area filter excludes the factory for one province and includes it for the other.
            host.Call("cuiMainFactoryALoadHtmlAndSearch", "江苏");
            Assert.DoesNotContain("日照钢铁", AppHost.LastJs("showMainFactoryAMsg"));
            host.Call("cuiMainFactoryALoadHtmlAndSearch", "山东");
            Assert.Contains("日照钢铁", AppHost.LastJs("showMainFactoryAMsg"));
            host.Call("cuiGetSupplierAgent", "f1,日照钢铁");
            Assert.Contains(Agent, AppHost.LastJs("showAgentMsg"));

            host.Call("mainFactoryA", Agent + ",日照钢铁,,户头," + Agent + ",2026-12-14,0,1");
            Assert.Equal("MainFactoryCenterActivity", host.Screen);
            // The "?0?1?[" marker changes to "?1?1?[" after cuiLikeMe, so its first flag tracks
            // whether the buyer follows this agent.
            Assert.Contains("?0?1?[", AppHost.LastJs("showMainFactoryCenterAMsg"));
            Assert.Contains("螺纹钢", AppHost.LastJs("showMainFactoryCenterAMsg"));
            host.Call("cuiGetSupplierMaterial", "0," + kindGuid);
            Assert.Contains("临沂仓", AppHost.LastJs("showSupplierMaterialMsg"));
            host.Call("cuiUpdateMaterialLike", materialGuid);
            Assert.Equal("1", (string)host.Store.Table("Materials").Single()["Like"]);
            // With no argument, cuiLikeMe acts on the agent page that is currently open and raises
            // showNowFans.
            host.Call("cuiLikeMe");
            Assert.Contains("js: showNowFans()", AndroidHost.Events);
            host.Call("cuiMainFactoryCenterALoadHtml");
            Assert.Contains("?1?1?[", AppHost.LastJs("showMainFactoryCenterAMsg"));
        }

        [Fact]
        public void BackFromMyFactoriesReloadsTheFactoryTabWithEveryArea()
        {
            host.LogIn(Agent, "1");
            host.Call("mainFactoryMine");
            // Prior events are counted, so the check proves that back triggers exactly one new
            // reload of the factory tab. The result holds factories from more than one area, so no
            // area filter is applied.
            int shown = AndroidHost.Events.Count(e => e.StartsWith("js: showMainFactoryAMsg"));
            host.Back();
            Assert.Equal("MainActivity", host.Screen);
            Assert.Equal(shown + 1, AndroidHost.Events.Count(e => e.StartsWith("js: showMainFactoryAMsg")));
            var factories = AppHost.LastJs("showMainFactoryAMsg");
            Assert.Contains("日照钢铁", factories);
            Assert.Contains("沙钢", factories);
        }

        [Fact]
        public void WithoutVipTheAgentsKindsAreHidden()
        {
            AgentWithMaterial();
            // Both dates are set in the past before logging in again, so the buyer has neither
            // probation nor VIP.
            host.Store.User(Buyer)["ProbationTime"] = "2020-01-01 00:00:00";
            host.Store.User(Buyer)["VipTime"] = "2020-01-01 00:00:00";
            host.LogIn(Buyer, "0");
            host.Call("mainFactoryA", Agent + ",日照钢铁,,户头," + Agent + ",2026-12-14,0,1");
            // Instead of the kinds list, the script argument ends with the non-member marker.
            Assert.EndsWith("?非会员不可见')", AppHost.LastJs("showMainFactoryCenterAMsg"));
        }

        [Fact]
        public void TheMaterialTabLikesAMaterialAndFollowsItsAgent()
        {
            var (kindGuid, materialGuid) = AgentWithMaterial();
            host.Call("cuiUpdateMaterialLike", materialGuid);
            // Following from the material tab adds exactly one Follows row.
            host.Call("cuiMaterialLikeMe", Agent + ",日照钢铁");
            Assert.Single(host.Store.Table("Follows"));
            host.Back();
            host.Call("mainFactoryA", Agent + ",日照钢铁,,户头," + Agent + ",2026-12-14,0,1");
            host.Call("cuiGetSupplierMaterial", "0," + kindGuid);
            // 材料列表显示一个赞
            Assert.Contains("\\u0022Like\\u0022:\\u00221\\u0022", AppHost.LastJs("showSupplierMaterialMsg"));
        }
    }
}
