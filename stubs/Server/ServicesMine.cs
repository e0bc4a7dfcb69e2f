// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分。
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace AldeRo.Server
{
    /// <summary>我的: CuiUser 的资料修改、举报、建议、提交钢厂, 我的发布, CuiSystem.CheckUpdate, CuiCashMoney</summary>
    public partial class Services
    {
        void RegisterMine()
        {
            Methods["CuiUser.CheckNickName"] = v => v.Length < 1 ? "cuivalueerror" : store.Users.Any(u => (string)u["NickName"] == v[0]) ? "cuioknickname" : "cuinonickname";
            Methods["CuiUser.CheckUserNameOrNickName"] = v => v.Length < 1 ? "cuivalueerror" : store.Users.Any(u => (string)u["UserName"] == v[0] || (string)u["NickName"] == v[0]) ? "cuiokuser" : "cuinouser";
            Methods["CuiUser.UpdateNickName"] = v => SetUser(v, "NickName", v.ElementAtOrDefault(1));
            Methods["CuiUser.UpdatePwd"] = v => v.Length < 2 || v[1].Length < 6 || v[1].Length > 18 ? "cuivalueerror" : SetUser(v, "Password", Store.Hash(v[1]));
            Methods["CuiUser.UpdateAvatar"] = v => SetUser(v, "Avatar", v.ElementAtOrDefault(1));
            Methods["CuiUser.UpdateCallPhone"] = v => SetUser(v, "CallPhone", v.ElementAtOrDefault(1));
            Methods["CuiUser.GetSubordinateInfo"] = v => KnownUser(v, 2) ? List(store.Users.Where(u => (string)u["Inviter"] == v[1]).Select(u => UserCard((string)u["UserName"], u))) : "cuivalueerror";
            Methods["CuiUser.GetUserSalemanInfo"] = GetUserSalemanInfo;
            Methods["CuiUser.DoReport"] = v => Record("Reports", v, 4, "UserName", "ReportName", "ReportType", "Report");
            Methods["CuiUser.DoPropose"] = v => Record("Proposes", v, 3, "UserName", "Title", "Propose");
            Methods["CuiUser.DoNewFactory"] = v => Record("NewFactories", v, 4, "UserName", "FactoryName", "FactoryNickName", "Address");
            Methods["CuiUser.CheckFactory"] = v => store.Factories.Any(f => v.Any(n => n != "" && ((string)f["FactoryName"]).Contains(n))) ? "cuiokfactoryname" : "cuinofactoryname";
            Methods["CuiUserSupplier.DelMyBusiness"] = v => v.Length < 2 ? "cuivalueerror" : Remove(Businesses, Mine(Businesses, v[0], v[1]));
            Methods["CuiUserSupplier.RefMyBusiness"] = RefMyBusiness;
            Methods["CuiMaterial.DelMyMaterial"] = v => v.Length < 2 ? "cuivalueerror" : Remove(Materials, Mine(Materials, v[0], v[1]));
            Methods["CuiSystem.CheckUpdate"] = Methods["CuiSystem.GetSystemSet"];
            Methods["CuiCashMoney.CheckMoney"] = v => KnownUser(v, 2) ? (string)store.User(v[1])["MyMoney"] : "cuivalueerror";
            Methods["CuiCashMoney.CashMoney"] = CashMoney;
        }

        static JsonObject Mine(List<JsonObject> table, string user, string guid) =>
            table.FirstOrDefault(r => (string)r["Guid"] == guid && (string)r["UserName"] == user);

        //[手机号, 新值] → 改用户的一个字段
        string SetUser(string[] v, string field, string value)
        {
            var user = v.Length > 0 ? store.User(v[0]) : null;
            if (user == null || string.IsNullOrWhiteSpace(value))
            {
                return "cuivalueerror";
            }
            user[field] = value;
            return "cuiok";
        }

        //[手机号, …] → 记一行到表里
        string Record(string table, string[] v, int count, params string[] names)
        {
            if (v.Length < count || store.User(v[0]) == null)
            {
                return "cuivalueerror";
            }
            store.Table(table).Add(Row(names, v));
            return "cuiok";
        }

        //[企业代码, 手机号] → 用户的专属销售 (没有则 "cuinothing", App 用设置里的)
        string GetUserSalemanInfo(string[] v)
        {
            if (!KnownUser(v, 2))
            {
                return "cuivalueerror";
            }
            var user = store.User(v[1]);
            if (string.IsNullOrEmpty((string)user["Saleman"]))
            {
                return "cuinothing";
            }
            return Json(new JsonArray(new JsonObject { ["Saleman"] = (string)user["Saleman"], ["SalemanName"] = (string)user["SalemanName"] }));
        }

        //[手机号, Guid] → 刷新我的报价 (排到最新)
        string RefMyBusiness(string[] v)
        {
            if (v.Length < 2)
            {
                return "cuivalueerror";
            }
            var row = Mine(Businesses, v[0], v[1]);
            if (row == null)
            {
                return "cuinothing";
            }
            row["Time"] = Store.Now();
            Businesses.Remove(row);
            Businesses.Add(row);
            return "cuiok";
        }

        //[企业代码, 手机号, 方式, 钢镚数] → 提现: 不超过余额, 记一笔, 余额减少
        string CashMoney(string[] v)
        {
            if (!KnownUser(v, 4) || !int.TryParse(v[3], out var amount) || amount <= 0)
            {
                return "cuivalueerror";
            }
            var user = store.User(v[1]);
            var money = int.Parse((string)user["MyMoney"]);
            if (amount > money)
            {
                return "cuino";
            }
            user["MyMoney"] = (money - amount).ToString();
            store.Table("CashOuts").Add(Row(new[] { "UserName", "NumType", "Amount" }, v, 1));
            return "cuiok";
        }
    }
}
