// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace AldeRo.Server
{
    /// <summary>
    /// .asmx 方法: 键是 "类.方法", 参数是表单的 values 字段; 回答是 App 检查的代码或 JSON 数组
    /// </summary>
    public partial class Services
    {
        readonly Store store;
        public Dictionary<string, Func<string[], string>> Methods { get; } = new Dictionary<string, Func<string[], string>>();

        static bool IsPhone(string value) => value != null && Regex.IsMatch(value, @"^1[3-9]\d{9}$");

        public Services(Store store)
        {
            this.store = store;
            Methods["CuiSystem.GetSystemSet"] = GetSystemSet;
            Methods["CuiUser.CheckUserName"] = CheckUserName;
            Methods["CuiUser.GetUserInfo"] = GetUserInfo;
            Methods["CuiUser.UpdateNewUsedTime"] = UpdateNewUsedTime;
            Methods["CuiUser.InsertLogUsed"] = InsertLogUsed;
            Methods["CuiUser.UserLogin"] = UserLogin;
            Methods["CuiUser.Register"] = Register;
            RegisterCar();
            RegisterSupply();
            RegisterChat();
            RegisterMine();
            RegisterMoney();
        }

        /// <summary>记录列表的回答: JSON 数组, 空则 "cuinothing"</summary>
        static string List(IEnumerable<JsonObject> rows)
        {
            var array = new JsonArray(rows.Select(r => (JsonNode)r.DeepClone()).ToArray());
            return array.Count == 0 ? "cuinothing" : Json(array);
        }

        static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>中文原样输出 (不转成 \u 序列)</summary>
        static string Json(JsonNode node) => node.ToJsonString(plain);

        /// <summary>[企业代码, 手机号, …]: 第二个值是已注册的用户</summary>
        bool KnownUser(string[] v, int count) => v.Length >= count && store.User(v[1]) != null;

        //[企业代码] → 设置 (加服务器当前日期 ShortTime)
        string GetSystemSet(string[] v)
        {
            if (v.Length < 1)
            {
                return "cuivalueerror";
            }
            var set = store.SystemSet(v[0]);
            if (set == null)
            {
                return "cuinothing";
            }
            var copy = set.DeepClone().AsObject();
            copy["ShortTime"] = DateTime.Now.ToString("yyyy-MM-dd");
            return Json(new JsonArray(copy));
        }

        //手机号 → "cuiokuser" 存在且可用, "cuinouser" 不存在, "cuivalueerror" 号码不合法
        string CheckUserName(string[] v)
        {
            if (v.Length < 1 || !IsPhone(v[0]))
            {
                return "cuivalueerror";
            }
            return store.User(v[0]) != null ? "cuiokuser" : "cuinouser";
        }

        //[企业代码, 手机号] → 用户资料
        string GetUserInfo(string[] v)
        {
            if (v.Length < 2 || !IsPhone(v[1]))
            {
                return "cuivalueerror";
            }
            var user = store.User(v[1]);
            return user == null ? "cuinothing" : Json(new JsonArray(Store.Public(user)));
        }

        //手机号 → 更新最近使用时间
        string UpdateNewUsedTime(string[] v)
        {
            var user = v.Length > 0 ? store.User(v[0]) : null;
            if (user == null)
            {
                return "cuinouser";
            }
            user["NewUsedTime"] = Store.Now();
            return "cuiok";
        }

        //[手机号, 设备码, 登录标记, 引导标记, 安卓版本, 屏幕] → 记录一次使用
        string InsertLogUsed(string[] v)
        {
            if (v.Length < 6 || store.User(v[0]) == null)
            {
                return "cuivalueerror";
            }
            store.UsedLogs.Add(new JsonObject
            {
                ["UserName"] = v[0],
                ["PhoneCode"] = v[1],
                ["InLogged"] = v[2],
                ["ShowGuide"] = v[3],
                ["AndroidVersion"] = v[4],
                ["Screen"] = v[5],
                ["LogTime"] = Store.Now(),
            });
            return "cuiok";
        }

        //[企业代码, 手机号, 密码] → "cuiok" 并记录登录时间, "cuino" 密码错误, "cuinouser" 不存在
        string UserLogin(string[] v)
        {
            if (v.Length < 3 || !IsPhone(v[1]))
            {
                return "cuivalueerror";
            }
            var user = store.User(v[1]);
            if (user == null)
            {
                return "cuinouser";
            }
            if ((string)user["Password"] != Store.Hash(v[2]))
            {
                return "cuino";
            }
            user["NewLoginTime"] = Store.Now();
            return "cuiok";
        }

        //[手机号, 密码, 微信, 定位标记, 城市, 运营商] → "cuiok" (新用户类型 "0"); 已存在 "cuino"
        string Register(string[] v)
        {
            if (v.Length < 6 || !IsPhone(v[0]) || v[1].Length < 6 || v[1].Length > 18)
            {
                return "cuivalueerror";
            }
            if (store.User(v[0]) != null)
            {
                return "cuino";
            }
            store.AddUser(store.SystemSets[0]["CwCode"].ToString(), v[0], v[1], "0", (v[4] + " " + v[5]).Trim());
            return "cuiok";
        }
    }
}
