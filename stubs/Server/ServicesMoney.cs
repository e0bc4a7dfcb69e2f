// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace AldeRo.Server
{
    /// <summary>
    /// CuiMoney.asmx (货款单), CuiWechatPay.asmx (会员价格, 开通会员), CuiUser.GetUserBankInfo / SelectInviter
    /// </summary>
    public partial class Services
    {
        List<JsonObject> MoneyOrders => store.Table("MoneyOrders");

        void RegisterMoney()
        {
            Methods["CuiMoney.InsertOrderMoneyOne"] = InsertOrderMoneyOne;
            Methods["CuiMoney.UpdateUserSomeInfo"] = UpdateUserSomeInfo;
            Methods["CuiMoney.SelectMoneyOrder"] = v => KnownUser(v, 2) ? List(MoneyOrders.Where(o => (string)o["FromUser"] == v[1] || (string)o["ToUser"] == v[1])) : "cuivalueerror";
            Methods["CuiMoney.SelectMoneyOrderAllInfo"] = v => v.Length < 4 ? "cuivalueerror" : List(MoneyOrders.Where(o => Is(o, v[1], v[2], v[3])));
            Methods["CuiMoney.CloseMoneyOrder"] = v => v.Length < 3 ? "cuivalueerror" : SetOrder(v, o => o["State"] = "2");
            Methods["CuiMoney.UpdateOrderMoneyTwo"] = UpdateOrderMoneyTwo;
            Methods["CuiUser.GetUserBankInfo"] = GetUserBankInfo;
            Methods["CuiUser.SelectInviter"] = SelectInviter;
            Methods["CuiWechatPay.CheckPayPrice"] = CheckPayPrice;
            Methods["CuiWechatPay.DoAccount"] = DoAccount;
        }

        static bool Is(JsonObject order, string id, string from, string to) =>
            (string)order["MoneyOrder"] == id && (string)order["FromUser"] == from && (string)order["ToUser"] == to;

        string SetOrder(string[] v, Action<JsonObject> change)
        {
            var order = MoneyOrders.FirstOrDefault(o => Is(o, v[0], v[1], v[2]));
            if (order == null || (string)order["State"] == "2")
            {
                return "cuino";
            }
            change(order);
            return "cuiok";
        }

        //[单号, 发单人, 收单人, 司机, 开户行, 账号, 户名, 司机电话, 装货地, 起运地] → 第一步
        string InsertOrderMoneyOne(string[] v)
        {
            if (v.Length < 10 || store.User(v[1]) == null || store.User(v[2]) == null)
            {
                return "cuivalueerror";
            }
            var row = Row(new[] { "MoneyOrder", "FromUser", "ToUser", "Trucker", "Bank", "BankMan", "BankNum", "TruckerContact", "Location", "StartPlace" }, v);
            row["State"] = "0";
            MoneyOrders.Add(row);
            return "cuiok";
        }

        //[单号, 发单人, 收单人, 总数, 剩余袋数, 图片, 备注] → 第二步: 完成
        string UpdateOrderMoneyTwo(string[] v)
        {
            if (v.Length < 7)
            {
                return "cuivalueerror";
            }
            return SetOrder(v, o =>
            {
                o["TotalNumber"] = v[3];
                o["RemainingBag"] = v[4];
                o["Images"] = v[5];
                o["Remind"] = v[6];
                o["State"] = "1";
            });
        }

        //[手机号, 司机, 开户行, 账号] → 记住收款信息, 下次发单带出
        string UpdateUserSomeInfo(string[] v)
        {
            var user = v.Length >= 4 ? store.User(v[0]) : null;
            if (user == null)
            {
                return "cuivalueerror";
            }
            user["BankNum"] = v[1];
            user["BankName"] = v[2];
            user["UserBank"] = v[3];
            return "cuiok";
        }

        string GetUserBankInfo(string[] v)
        {
            if (!KnownUser(v, 2))
            {
                return "cuivalueerror";
            }
            var user = store.User(v[1]);
            if (string.IsNullOrEmpty((string)user["BankName"]))
            {
                return "cuinothing";
            }
            return Json(new JsonArray(new JsonObject { ["BankName"] = (string)user["BankName"], ["UserBank"] = (string)user["UserBank"], ["BankNum"] = (string)user["BankNum"] }));
        }

        //[企业代码, 手机号] → 会员价格 (设置里的)
        string CheckPayPrice(string[] v)
        {
            if (!KnownUser(v, 2))
            {
                return "cuivalueerror";
            }
            var set = store.SystemSet(v[0]);
            if (set == null)
            {
                return "cuinothing";
            }
            return Json(new JsonArray(new JsonObject
            {
                ["AccountPrice"] = (string)set["AccountPrice"],
                ["AccountSuperPrice"] = (string)set["AccountSuperPrice"],
                ["AccountPriceHalf"] = (string)set["AccountPriceHalf"],
                ["AccountSuperPriceHalf"] = (string)set["AccountSuperPriceHalf"],
            }));
        }

        //[企业代码, 手机号, 邀请人, 价格类型, 价格, 商户订单号, 结果("0" 支付成功, "1" 取消, "2" 出错)]
        //记一笔; 只有微信支付替身里这笔订单确实已支付, 金额相符, 才开通一年会员
        string DoAccount(string[] v)
        {
            if (!KnownUser(v, 7))
            {
                return "cuivalueerror";
            }
            store.Table("Accounts").Add(Row(new[] { "UserName", "Inviter", "TypePrice", "Price", "OutTradeNo", "Result" }, v, 1));
            if (v[6] != "0")
            {
                return "cuiok";
            }
            var order = store.PayOrders.FirstOrDefault(o => (string)o["out_trade_no"] == v[5]);
            if (order == null || (string)order["trade_state"] != "SUCCESS" || (string)order["total_fee"] != v[4] || (string)order["vip_granted"] == "1")
            {
                return "cuino";
            }
            order["vip_granted"] = "1";
            var user = store.User(v[1]);
            var from = DateTime.Parse((string)user["VipTime"]) > DateTime.Now ? DateTime.Parse((string)user["VipTime"]) : DateTime.Now;
            user["VipTime"] = from.AddYears(1).ToString("yyyy-MM-dd HH:mm:ss");
            user["VipType"] = v[3] == "1" || v[3] == "3" ? "1" : "0";
            return "cuiok";
        }

        //[企业代码, 手机号] → 邀请人, 没有则 "noInviter"
        string SelectInviter(string[] v)
        {
            if (!KnownUser(v, 2))
            {
                return "cuivalueerror";
            }
            var inviter = (string)store.User(v[1])["Inviter"];
            return inviter != "" ? inviter : "noInviter";
        }
    }
}
