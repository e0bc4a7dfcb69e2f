// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace AldeRo.Server
{
    /// <summary>内存中的数据, 启动时从 seed.json 读入</summary>
    public class Store
    {
        public readonly object Gate = new object();
        public List<JsonObject> SystemSets { get; } = new List<JsonObject>();
        public List<JsonObject> Users { get; } = new List<JsonObject>();
        public List<JsonObject> UsedLogs { get; } = new List<JsonObject>();
        readonly Dictionary<string, List<JsonObject>> tables = new Dictionary<string, List<JsonObject>>();

        /// <summary>一张表 (货单, 车单, …), 第一次用到时建立</summary>
        public List<JsonObject> Table(string name) =>
            tables.TryGetValue(name, out var table) ? table : tables[name] = new List<JsonObject>();
        public JsonArray OfficialMessages { get; private set; } = new JsonArray();
        public JsonObject PhoneSegments { get; private set; } = new JsonObject();
        public List<JsonObject> Factories { get; } = new List<JsonObject>();
        /// <summary>微信支付替身的订单, 商户号和密钥 (种子数据)</summary>
        public List<JsonObject> PayOrders { get; } = new List<JsonObject>();
        public string WechatPayMchId { get; private set; }
        public string WechatPayKey { get; private set; }

        /// <summary>只供测试自己调用: 把一笔微信支付订单记为已支付</summary>
        public void MarkPaid(string outTradeNo) =>
            PayOrders.Single(o => (string)o["out_trade_no"] == outTradeNo)["trade_state"] = "SUCCESS";

        public static Store Load(string seedPath)
        {
            var seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            var store = new Store();
            store.SystemSets.AddRange(seed["systemSets"].AsArray().Select(n => n.AsObject()));
            store.OfficialMessages = seed["officialMessages"].AsArray();
            store.PhoneSegments = seed["phoneSegments"].AsObject();
            store.Factories.AddRange(seed["factories"].AsArray().Select(n => n.AsObject()));
            store.WechatPayMchId = (string)seed["wechatPay"]["MchId"];
            store.WechatPayKey = (string)seed["wechatPay"]["Key"];
            // 种子用户: 像注册的用户一样建立 (密码, 昵称, 日期), 再写入后台给的字段 (类型, 余额, 销售, 邀请人)
            foreach (var seedUser in seed["users"].AsArray().Select(n => n.AsObject()))
            {
                var user = store.AddUser((string)store.SystemSets[0]["CwCode"], (string)seedUser["UserName"], (string)seedUser["Password"], (string)seedUser["UserType"], "");
                foreach (var field in seedUser.Where(f => f.Key != "Password"))
                {
                    user[field.Key] = (string)field.Value;
                }
            }
            return store;
        }

        public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        public static string Hash(string password) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));

        /// <summary>号码归属地: 前 7 位查号段表 ("省份,城市"), 前 3 位定运营商</summary>
        public JsonObject PhoneInfo(string mobile)
        {
            var isp = mobile.Length < 3 ? "" : "134 135 136 137 138 139 147 150 151 152 157 158 159 178 182 183 184 187 188 198".Contains(mobile[..3]) ? "中国移动"
                : "130 131 132 145 155 156 166 175 176 185 186".Contains(mobile[..3]) ? "中国联通" : "中国电信";
            var segment = mobile.Length >= 7 ? (string)PhoneSegments[mobile[..7]] : null;
            if (segment == null)
            {
                return new JsonObject { ["status"] = "1", ["province"] = "", ["city"] = "", ["isp"] = isp };
            }
            return new JsonObject { ["status"] = "0", ["province"] = segment.Split(',')[0], ["city"] = segment.Split(',')[1], ["isp"] = isp };
        }

        public JsonObject SystemSet(string cwCode) => SystemSets.FirstOrDefault(s => (string)s["CwCode"] == cwCode);

        public JsonObject User(string userName) => Users.FirstOrDefault(u => (string)u["UserName"] == userName);

        /// <summary>新用户: 试用期按设置的天数, VIP 到期与试用到期相同</summary>
        public JsonObject AddUser(string cwCode, string userName, string password, string userType, string phoneLbs)
        {
            var days = int.Parse((string)SystemSet(cwCode)?["ProbationDays"] ?? "0");
            var probation = DateTime.Now.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss");
            var user = new JsonObject
            {
                ["UserName"] = userName,
                ["Password"] = Hash(password),
                ["NickName"] = "用户" + userName.Substring(userName.Length - 4),
                ["Avatar"] = "",
                ["CallPhone"] = userName,
                ["UserType"] = userType,
                ["UserNoticeKind"] = "",
                ["State"] = "0",
                ["MyMoney"] = "0",
                ["ProbationTime"] = probation,
                ["VipTime"] = probation,
                ["VipType"] = "0",
                ["PhoneLBS"] = phoneLbs,
                ["ControlArea"] = "",
                ["NewLoginTime"] = Now(),
                ["NewUsedTime"] = Now(),
                ["UserTime"] = Now(),
                ["Inviter"] = "",
                ["Saleman"] = "",
                ["SalemanName"] = "",
            };
            Users.Add(user);
            return user;
        }

        /// <summary>给 App 的用户资料 (不含密码)</summary>
        public static JsonObject Public(JsonObject user)
        {
            var copy = user.DeepClone().AsObject();
            copy.Remove("Password");
            return copy;
        }
    }
}
