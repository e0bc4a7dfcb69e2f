// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分。
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace AldeRo.Server
{
    /// <summary>
    /// CuiChat.asmx: 群聊是圈主 (户头) 在一个钢厂下的圈, 关注者是群友; 消息、已读、官方消息;
    /// 以及用户页: CuiUser.InsertShowUser, CuiUserSupplier 的用户报价, CuiMaterial 的用户材料
    /// </summary>
    public partial class Services
    {
        List<JsonObject> ChatMsgs => store.Table("ChatMsgs");
        List<JsonObject> ShowUsers => store.Table("ShowUsers");
        List<JsonObject> Looks => store.Table("Looks");

        void RegisterChat()
        {
            Methods["CuiChat.ShowChatList"] = ShowChatList;
            Methods["CuiChat.ShowChatMsg"] = ShowChatMsg;
            Methods["CuiChat.InsertChatMsg"] = InsertChatMsg;
            Methods["CuiChat.UpdateIsLook"] = UpdateIsLook;
            Methods["CuiChat.UpdateIsCall"] = UpdateIsCall;
            Methods["CuiChat.GetMainChatCenterUserInfo"] = v => v.Length < 4 ? "cuivalueerror" : List(Circle(v[2], v[3]).Select(f => UserCard((string)f["UserName"], f)));
            Methods["CuiChat.DoExitLikeUser"] = v => v.Length < 3 ? "cuivalueerror" : Remove(Follows, Member(v[0], v[1], v[2]));
            Methods["CuiChat.SelectChatBusinessMsg"] = v => v.Length < 2 ? "cuivalueerror" : List(Businesses.Where(b => (string)b["Guid"] == v[1]));
            Methods["CuiChat.SelectChatMaterialMsg"] = v => v.Length < 2 ? "cuivalueerror" : List(Materials.Where(m => (string)m["Guid"] == v[1]));
            Methods["CuiChat.ShowOfficialMsg"] = v => v.Length < 2 ? "cuivalueerror" : List(store.OfficialMessages.Select(n => n.AsObject()).Where(m => ((string)m["UserType"]).Split(',').Contains(v[1])));
            Methods["CuiUser.InsertShowUser"] = InsertShowUser;
            Methods["CuiUserSupplier.SelectMyBusinessList"] = v => v.Length < 1 ? "cuivalueerror" : List(Businesses.Where(b => (string)b["UserName"] == v[0]));
            Methods["CuiMaterial.SelectMyMaterialList"] = v => v.Length < 1 ? "cuivalueerror" : List(Materials.Where(m => (string)m["UserName"] == v[0]));
        }

        IEnumerable<JsonObject> Circle(string owner, string factory) =>
            Follows.Where(f => (string)f["AgentUserName"] == owner && (string)f["FactoryName"] == factory);

        JsonObject Member(string user, string owner, string factory) =>
            Circle(owner, factory).FirstOrDefault(f => (string)f["UserName"] == user);

        //[企业代码, 群友, 圈主, 钢厂] → 圈主联系过这个群友
        string UpdateIsCall(string[] v)
        {
            if (v.Length < 4)
            {
                return "cuivalueerror";
            }
            var member = Member(v[1], v[2], v[3]);
            if (member == null)
            {
                return "cuinothing";
            }
            member["IsCall"] = "1";
            return "cuiok";
        }

        //[企业代码, 手机号, 圈主, 钢厂] → 我在这个圈里已读到现在
        string UpdateIsLook(string[] v)
        {
            if (!KnownUser(v, 4))
            {
                return "cuivalueerror";
            }
            Looks.RemoveAll(l => (string)l["UserName"] == v[1] && (string)l["Owner"] == v[2] && (string)l["FactoryName"] == v[3]);
            Looks.Add(new JsonObject { ["UserName"] = v[1], ["Owner"] = v[2], ["FactoryName"] = v[3], ["LookTime"] = Store.Now() });
            return "cuiok";
        }

        string LookTime(string user, string owner, string factory) =>
            (string)Looks.FirstOrDefault(l => (string)l["UserName"] == user && (string)l["Owner"] == owner && (string)l["FactoryName"] == factory)?["LookTime"] ?? "";

        JsonObject UserCard(string userName, JsonObject extra)
        {
            var user = store.User(userName);
            var card = new JsonObject { ["UserName"] = userName, ["NickName"] = (string)user?["NickName"], ["Avatar"] = (string)user?["Avatar"], ["CallPhone"] = (string)user?["CallPhone"] };
            foreach (var key in new[] { "IsCall", "Time" })
            {
                if (extra?[key] != null)
                {
                    card[key] = (string)extra[key];
                }
            }
            return card;
        }

        //圈里的消息: 聊天和群友发布的报价、材料 (报价同步到他所在的每个圈)
        IEnumerable<JsonObject> CircleMsgs(string owner, string factory)
        {
            var members = Circle(owner, factory).Select(f => (string)f["UserName"]).Append(owner).ToHashSet();
            var chat = ChatMsgs.Where(m => (string)m["Owner"] == owner && (string)m["FactoryName"] == factory);
            var posts = GroupMsgs.Where(g => members.Contains((string)g["UserName"]) && ((string)g["FactoryName"] == "" || (string)g["FactoryName"] == factory))
                .Select(g => new JsonObject { ["Guid"] = (string)g["Guid"], ["From"] = (string)g["UserName"], ["Kind"] = (string)g["Kind"], ["AboutGuid"] = (string)g["AboutGuid"], ["Time"] = (string)g["Time"] });
            return chat.Concat(posts).OrderBy(m => (string)m["Time"]);
        }

        //[企业代码, 手机号] → 我的圈 (我关注的, 我是圈主的), 带最后一条和未读数
        string ShowChatList(string[] v)
        {
            if (!KnownUser(v, 2))
            {
                return "cuivalueerror";
            }
            var circles = Follows.Where(f => (string)f["UserName"] == v[1] || (string)f["AgentUserName"] == v[1])
                .Select(f => ((string)f["AgentUserName"], (string)f["FactoryName"])).Distinct();
            return List(circles.Select(c =>
            {
                var msgs = CircleMsgs(c.Item1, c.Item2).Where(m => (string)m["From"] != v[1]).ToList();
                var card = UserCard(c.Item1, null);
                card["FactoryName"] = c.Item2;
                card["LastMsg"] = (string)msgs.LastOrDefault()?["Text"] ?? (string)msgs.LastOrDefault()?["Kind"] ?? "";
                var look = LookTime(v[1], c.Item1, c.Item2);
                card["NoLook"] = msgs.Count(m => string.CompareOrdinal((string)m["Time"], look) > 0).ToString();
                return card;
            }));
        }

        //[企业代码, 手机号, 圈主, 钢厂] → 圈里的消息 (只给群友和圈主)
        string ShowChatMsg(string[] v)
        {
            if (!KnownUser(v, 4))
            {
                return "cuivalueerror";
            }
            if (Member(v[1], v[2], v[3]) == null && v[1] != v[2])
            {
                return "cuino";
            }
            return List(CircleMsgs(v[2], v[3]));
        }

        //[企业代码, 手机号, 圈主, 钢厂, 内容(1-300)] → 发到圈里
        string InsertChatMsg(string[] v)
        {
            if (!KnownUser(v, 5) || v[4].Length < 1 || v[4].Length > 300)
            {
                return "cuivalueerror";
            }
            if (Member(v[1], v[2], v[3]) == null && v[1] != v[2])
            {
                return "cuino";
            }
            ChatMsgs.Add(new JsonObject { ["Guid"] = NewGuid(), ["Owner"] = v[2], ["FactoryName"] = v[3], ["From"] = v[1], ["Text"] = v[4], ["Time"] = Store.Now() });
            return "cuiok";
        }

        //[我, 被看的人, 方式(查看|联系), 状态] → 记录一次访问
        string InsertShowUser(string[] v)
        {
            if (v.Length < 4 || store.User(v[0]) == null || store.User(v[1]) == null)
            {
                return "cuivalueerror";
            }
            ShowUsers.Add(new JsonObject { ["UserName"] = v[0], ["ShowUserName"] = v[1], ["ShowType"] = v[2], ["ShowState"] = v[3], ["Time"] = Store.Now() });
            return "cuiok";
        }
    }
}
