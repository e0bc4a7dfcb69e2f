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
        public JsonArray OfficialMessages { get; private set; } = new JsonArray();
        public JsonArray Kinds { get; private set; } = new JsonArray();

        public static Store Load(string seedPath)
        {
            var seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            var store = new Store();
            store.SystemSets.AddRange(seed["systemSets"].AsArray().Select(n => n.AsObject()));
            store.OfficialMessages = seed["officialMessages"].AsArray();
            store.Kinds = seed["kinds"].AsArray();
            return store;
        }

        public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        public static string Hash(string password) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));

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
