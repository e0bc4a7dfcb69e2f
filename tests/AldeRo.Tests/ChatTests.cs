/*
 * Drives the chat screens through the same bridge calls the pages make, with two users: a buyer of
 * type 0 and an agent of type 1 who owns the circle 日照钢铁. Most tests start from BuyerFollowsAgent,
 * which logs the buyer in and follows that circle through the app's own CuiChat code. Tests then
 * switch users with LogIn, which reboots the app in the same folder. Results are checked three
 * ways: the screen's class name, the script text the app last handed to a page function (LastJs),
 * and rows in the Store's tables.
 */
using System.Linq;
using AldeRo.WeiChat;
using AldeRo.WeiUserSupplier;
using Android.Runtime;
using Xunit;

namespace AldeRo.Tests
{
    /// <summary>聊天: 群聊列表, 会话, 群友, 官方消息; 用户页</summary>
    public class ChatTests : AppTests
    {
        const string Buyer = "13800000001", Agent = "13800000005";

        /// <summary>买家关注了户头在日照钢铁的圈</summary>
        void BuyerFollowsAgent()
        {
            // Both users are registered before LogIn, so LogIn doesn't register the buyer itself.
            // DoLikeUser is then called directly with the follower, the circle owner and the
            // circle name while the buyer is logged in.
            host.RegisterUser(Buyer, "secret1", "0");
            host.RegisterUser(Agent, "secret1", "1");
            host.LogIn(Buyer);
            new CuiChat().DoLikeUser(new[] { Buyer, Agent, "日照钢铁" });
        }

        [Fact]
        public void AMessageSentByOneUserShowsInTheOthersListAndConversationUntilRead()
        {
            BuyerFollowsAgent();
            host.Call("cuiMainChatLoadHtml");
            Assert.Contains("日照钢铁", AppHost.LastJs("showMainChatMsg"));
            // mainChatQuan takes the owner and the circle name joined by a comma, the same pair
            // DoLikeUser was given.
            host.Call("mainChatQuan", Agent + ",日照钢铁");
            Assert.Equal("MainChatCenterActivity", host.Screen);
            host.Call("mainchatMsgSend", "今天螺纹钢什么价");
            Assert.Contains("js: showEndSend()", AndroidHost.Events);
            host.Back();

            // LogIn reboots in the same folder with the agent saved as the account, so the chat
            // list below is the agent's view.
            host.LogIn(Agent);
            host.Call("cuiMainChatLoadHtml");
            var list = AppHost.LastJs("showMainChatMsg");
            Assert.Contains("今天螺纹钢什么价", list);
            // The list reaches the script as escaped JSON text, so backslashes are stripped before
            // looking for NoLook. It is 1 here, and 0 once the conversation has been opened and
            // left.
            Assert.Contains("\"NoLook\":\"1\"", list.Replace("\\", ""));
            host.Call("mainChatQuan", Agent + ",日照钢铁");
            Assert.Contains("今天螺纹钢什么价", AppHost.LastJs("showMainCenterMsg"));
            host.Back();
            host.Call("cuiMainChatLoadHtml");
            Assert.Contains("\"NoLook\":\"0\"", AppHost.LastJs("showMainChatMsg").Replace("\\", ""));
        }

        [Fact]
        public void AConversationThatSendsToLoginStopsItsPoll()
        {
            BuyerFollowsAgent();
            host.Call("mainChatQuan", Agent + ",日照钢铁");
            // A process-wide static flag, which the test reads to see whether the conversation's
            // poll is running.
            Assert.True(AldeRo.CuiClass.StaticClass.isDoMainChatCenterWhile);
            // 服务不认识保存的账号: 发言转到登录, 轮询停止
            Android.Content.SharedPreferencesStore.Get("AldeRoInfo").Edit().PutString("cuiUserName", "13900009999").Apply();
            host.Call("mainchatMsgSend", "在吗");
            Assert.Equal("LoginActivity", host.Screen);
            Assert.False(AldeRo.CuiClass.StaticClass.isDoMainChatCenterWhile);

            // 没有保存的账号时打开会话: 转到登录, 不开始轮询
            host.LogIn(Buyer);
            // LogIn first puts the buyer back on the main page, then the saved name is blanked
            // without a reboot.
            Android.Content.SharedPreferencesStore.Get("AldeRoInfo").Edit().PutString("cuiUserName", "").Apply();
            host.Call("mainChatQuan", Agent + ",日照钢铁");
            Assert.Equal("LoginActivity", host.Screen);
            Assert.False(AldeRo.CuiClass.StaticClass.isDoMainChatCenterWhile);
        }

        [Fact]
        public void AQuotePublishedInTheCircleShowsInTheConversationAndOpensItsRecord()
        {
            BuyerFollowsAgent();
            // InsertBusiness takes ten positional strings, the publisher first and then the
            // quote's fields. InsertChatBusinessMsg then puts that publisher's quote into the
            // chat.
            new CuiUserSupplier().InsertBusiness(new[] { Buyer, "1", "求购螺纹钢", "螺纹钢", "山东", "临沂", "", "山东-临沂", "临沂", "临沂" });
            new CuiUserSupplier().InsertChatBusinessMsg(Buyer);
            host.Call("mainChatQuan", Agent + ",日照钢铁");
            Assert.Contains("business", AppHost.LastJs("showMainCenterMsg"));
            // Single also proves exactly one Businesses row was written. Its Guid is the key the
            // record lookup below is given.
            var guid = (string)host.Store.Table("Businesses").Single()["Guid"];
            Assert.Contains("求购螺纹钢", (string)AndroidHost.CallBridge("cuiDoChatGetBusinessInfo", guid));
            // An empty guid gives the string cuierror rather than an exception.
            Assert.Equal("cuierror", (string)AndroidHost.CallBridge("cuiDoChatGetBusinessInfo", ""));
        }

        [Fact]
        public void TheConversationMenuOpensTheContactPageWhereAMemberLeavesButTheOwnerCannot()
        {
            BuyerFollowsAgent();
            host.Call("mainChatQuan", Agent + ",日照钢铁");
            AndroidHost.Current.SelectMenuItem("chatactivity_menu_message_set");
            // A menu selection isn't made through Call, so the looper is drained by hand.
            Android.OS.Looper.MainLooper.RunUntilIdle();
            Assert.Equal("MainChatCenterUserActivity", host.Screen);
            Assert.Contains(Buyer, AppHost.LastJs("showMainChatCenterUserMsg"));
            host.Call("cuiMainChatUserExit");
            Assert.Equal("您已退出“日照钢铁”群聊！", AndroidHost.Toasts.Last());
            // The member's exit removes the only Follows row, the one BuyerFollowsAgent created.
            Assert.Empty(host.Store.Table("Follows"));

            // The buyer follows again so the owner has a member to open. This runs while the buyer
            // is still the saved account.
            new CuiChat().DoLikeUser(new[] { Buyer, Agent, "日照钢铁" });
            host.LogIn(Agent);
            host.Call("mainChatQuan", Agent + ",日照钢铁");
            AndroidHost.Current.SelectMenuItem("chatactivity_menu_message_set");
            Android.OS.Looper.MainLooper.RunUntilIdle();
            host.Call("cuiToMainMyPage", Buyer);
            // Opening a member's page from the contact page sets IsCall to 1 on that follow row.
            Assert.Equal("1", (string)host.Store.Table("Follows").Single()["IsCall"]);
            Assert.Equal("MainMyPageActivity", host.Screen);
            host.Back();
            host.Call("cuiMainChatUserExit");
            Assert.Equal("您是本圈群主，禁止退出本群聊", AndroidHost.Toasts.Last());
        }

        [Fact]
        public void OfficialMessagesAreTheSeedsForTheUsersType()
        {
            // Registered first with type 1. LogIn then finds the user and doesn't register it
            // again with type 0.
            host.RegisterUser(Agent, "secret1", "1");
            host.LogIn(Agent);
            host.Call("mainChatOfficial");
            Assert.Equal("MainChatOfficialActivity", host.Screen);
            var shown = AppHost.LastJs("showMainOfficialMsg");
            Assert.Contains("户头须知", shown);
            // Only the seed messages for the agent's type reach the page, so the 车主须知 entry is
            // absent.
            Assert.DoesNotContain("车主须知", shown);
        }

        [Fact]
        public void AUsersPageRecordsTheVisitShowsTheProfileAndListsTheirQuotesToLike()
        {
            BuyerFollowsAgent();
            new CuiUserSupplier().InsertBusiness(new[] { Buyer, "1", "求购螺纹钢", "螺纹钢", "山东", "临沂", "", "山东-临沂", "临沂", "临沂" });
            host.LogIn(Agent);
            host.Call("cuiToMainMyPage", Buyer);
            Assert.Equal("MainMyPageActivity", host.Screen);
            // The visit is stored in ShowUsers under the visited phone.
            Assert.Equal(Buyer, (string)host.Store.Table("ShowUsers").Single()["ShowUserName"]);
            // 用户0001 is the nickname AddUser derived from the buyer's last four characters:
            // 13800000001 gives 0001.
            Assert.Contains("用户0001", AppHost.LastJs("showMainMyPageMsg"));

            host.Call("toMainMyPageCenter");
            Assert.Equal("MainMyPageCenterActivity", host.Screen);
            // Regex.Unescape turns the script's escaped text back into plain characters before
            // matching the Chinese title.
            Assert.Contains("求购螺纹钢", System.Text.RegularExpressions.Regex.Unescape(AppHost.LastJs("showMainMyPageCenterAMsg")));
            host.Call("cuiUpdateBusinessLike", (string)host.Store.Table("Businesses").Single()["Guid"]);
            // One like leaves Like at 1 on the single Businesses row.
            Assert.Equal("1", (string)host.Store.Table("Businesses").Single()["Like"]);
        }

        [Fact]
        public void CallingFromAUsersPageNeedsACallLeftOfTheDay()
        {
            BuyerFollowsAgent();
            // The buyer, still logged in from BuyerFollowsAgent, opens the agent's page. With no
            // cuiCallPhoneCount saved, the call is refused and no dial intent is sent.
            host.Call("cuiToMainMyPage", Agent);
            host.Call("cuiMainMyPageCallPhone");
            Assert.StartsWith("今日联系次数已用完", AndroidHost.Toasts.Last());
            Assert.Empty(AndroidHost.OutsideIntents);

            var edit = Android.Content.SharedPreferencesStore.Get("AldeRoInfo").Edit();
            edit.PutString("cuiCallPhoneCount", "1");
            edit.Apply();
            // With one call left, the dial intent is sent and the saved count drops by one: 1
            // gives 0.
            host.Call("cuiMainMyPageCallPhone");
            Assert.Equal("android.intent.action.DIAL tel:" + Agent, AndroidHost.OutsideIntents.Last().ToString());
            Assert.Equal("0", host.Pref("cuiCallPhoneCount"));
        }
    }
}
