// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace AldeRo.Server
{
    /// <summary>CuiCar.asmx: 货单 (货主发布的找车需求) 和车单 (车主按线路下的单)</summary>
    public partial class Services
    {
        List<JsonObject> Goods => store.Table("GoodsOrders");
        List<JsonObject> Cars => store.Table("CarOrders");

        void RegisterCar()
        {
            Methods["CuiCar.InsertOrderGoods"] = InsertOrderGoods;
            Methods["CuiCar.InsertOrderCar"] = InsertOrderCar;
            Methods["CuiCar.SelectCarList"] = SelectCarList;
            Methods["CuiCar.SelectOrderCar"] = v => KnownUser(v, 2) ? List(Cars.Where(c => (string)c["UserName"] == v[1])) : "cuivalueerror";
            Methods["CuiCar.SelectOrderCarGetGoodsList"] = v => KnownUser(v, 3) ? List(LinkedGoods(MyCar(v[1], v[2]))) : "cuivalueerror";
            Methods["CuiCar.DoOrderCarDel"] = v => KnownUser(v, 3) ? Remove(Cars, MyCar(v[1], v[2])) : "cuivalueerror";
            Methods["CuiCar.DoOrderCarEnd"] = DoOrderCarEnd;
            Methods["CuiCar.SelectOrderGoods"] = v => KnownUser(v, 2) ? List(Goods.Where(g => (string)g["UserName"] == v[1])) : "cuivalueerror";
            Methods["CuiCar.SelectOrderGoodsNoMsg"] = SelectOrderGoodsNoMsg;
            Methods["CuiCar.SelectOrderGoodsGetCarList"] = v => KnownUser(v, 3) ? List(LinkedCars(MyGoods(v[1], v[2]))) : "cuivalueerror";
            Methods["CuiCar.DoOrderGoodsDel"] = v => KnownUser(v, 3) ? Remove(Goods, MyGoods(v[1], v[2])) : "cuivalueerror";
            Methods["CuiCar.SelectTheCarInfo"] = v => KnownUser(v, 3) ? List(Cars.Where(c => (string)c["CarOrderId"] == v[2])) : "cuivalueerror";
            Methods["CuiCar.DoCarSure"] = DoCarSure;
        }

        JsonObject MyCar(string user, string id) => Cars.FirstOrDefault(c => (string)c["CarOrderId"] == id && (string)c["UserName"] == user);
        JsonObject MyGoods(string user, string id) => Goods.FirstOrDefault(g => (string)g["GoodsId"] == id && (string)g["UserName"] == user);

        static string Remove(List<JsonObject> table, JsonObject row) => row != null && table.Remove(row) ? "cuiok" : "cuinothing";

        //车单关联的货单
        IEnumerable<JsonObject> LinkedGoods(JsonObject car) =>
            car == null ? Enumerable.Empty<JsonObject>() : Goods.Where(g => car["GoodsIds"].AsArray().Any(id => (string)id == (string)g["GoodsId"]));

        //货单关联的车单
        IEnumerable<JsonObject> LinkedCars(JsonObject goods) =>
            goods == null ? Enumerable.Empty<JsonObject>() : Cars.Where(c => c["GoodsIds"].AsArray().Any(id => (string)id == (string)goods["GoodsId"]));

        //[货单号, 手机号, 起点, 终点, 地址, 规格, 重量, 体积, 联系人, 联系电话, 车型, 车长, 价格, 订金, 付款, 条数(0-4)] → 发布 条数+1 条
        string InsertOrderGoods(string[] v)
        {
            if (v.Length < 16 || store.User(v[1]) == null || !int.TryParse(v[15], out var count) || count < 0 || count > 4)
            {
                return "cuivalueerror";
            }
            if (v[2] == "" || v[3] == "" || v[5] == "" || v[6] == "")
            {
                return "cuino";
            }
            string[] names = { "GoodsId", "UserName", "FromA", "FromB", "FromC", "Format", "Weight", "Volume", "CallName", "CallOrder", "CarType", "CarLong", "CallPrice", "DepPayment", "Payment", "Count" };
            for (int i = 0; i <= count; i++)
            {
                var row = new JsonObject();
                for (int f = 0; f < names.Length; f++)
                {
                    row[names[f]] = v[f];
                }
                row["GoodsId"] = count == 0 ? v[0] : v[0] + "-" + (i + 1);
                row["State"] = "0";
                row["CarOrderId"] = "";
                row["Time"] = Store.Now();
                Goods.Add(row);
            }
            return "cuiok";
        }

        //[车单号, 手机号, 起点省, 起点市, 终点省, 终点市, 重量, 联系人, 车牌, 车辆, 电话, 车型, 车长类, 车长, 价格, 备注]
        //线路上没有未成交的货单 → "cuinothing"; 有 → 车单关联这些货单
        string InsertOrderCar(string[] v)
        {
            if (v.Length < 16 || store.User(v[1]) == null)
            {
                return "cuivalueerror";
            }
            var onRoute = Goods.Where(g => (string)g["State"] == "0" && ((string)g["FromA"]).Contains(v[3]) && ((string)g["FromB"]).Contains(v[5])).ToList();
            if (onRoute.Count == 0)
            {
                return "cuinothing";
            }
            string[] names = { "CarOrderId", "UserName", "FromA", "FromB", "ToA", "ToB", "Weight", "CallName", "CarNumber", "CarKind", "CallPhone", "CarType", "CarLong", "CarLength", "Price", "Remark" };
            var row = new JsonObject();
            for (int f = 0; f < names.Length; f++)
            {
                row[names[f]] = v[f];
            }
            row["State"] = "0";
            row["GoodsIds"] = new JsonArray(onRoute.Select(g => (JsonNode)(string)g["GoodsId"]).ToArray());
            row["Time"] = Store.Now();
            Cars.Add(row);
            return "cuiok";
        }

        //六个搜索值: 纯数字 (搜索类型、页码) 不参与, 其余每个都要出现在车单的线路或车辆里
        string SelectCarList(string[] v)
        {
            var words = v.Where(w => w != "" && !w.All(char.IsDigit)).ToList();
            return List(Cars.Where(c => (string)c["State"] == "0").Where(c =>
            {
                var text = string.Concat(c["FromA"], c["FromB"], c["ToA"], c["ToB"], c["CarKind"], c["CallName"]);
                return words.All(text.Contains);
            }));
        }

        //[企业代码, 手机号, 车单号, 车主] → 车单完成
        string DoOrderCarEnd(string[] v)
        {
            if (!KnownUser(v, 3))
            {
                return "cuivalueerror";
            }
            var car = MyCar(v[1], v[2]);
            if (car == null)
            {
                return "cuinothing";
            }
            car["State"] = "2";
            return "cuiok";
        }

        //[企业代码, 手机号] → 我的未成交货单上报名的车单 (车主)
        string SelectOrderGoodsNoMsg(string[] v)
        {
            if (!KnownUser(v, 2))
            {
                return "cuivalueerror";
            }
            return List(Goods.Where(g => (string)g["UserName"] == v[1] && (string)g["State"] == "0").SelectMany(LinkedCars).Distinct());
        }

        //[企业代码, 车主, 手机号, 车单号, 货单号] → 货主确认车辆; 车单已出单 → "cuiissure"
        string DoCarSure(string[] v)
        {
            if (v.Length < 5 || store.User(v[2]) == null)
            {
                return "cuivalueerror";
            }
            var car = Cars.FirstOrDefault(c => (string)c["CarOrderId"] == v[3]);
            var goods = MyGoods(v[2], v[4]);
            if (car == null || goods == null)
            {
                return "cuinothing";
            }
            if ((string)car["State"] != "0")
            {
                return "cuiissure";
            }
            car["State"] = "1";
            goods["State"] = "1";
            goods["CarOrderId"] = (string)car["CarOrderId"];
            return "cuiok";
        }
    }
}
