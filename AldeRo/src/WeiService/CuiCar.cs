/*
 * Turns calls into requests to the remote "CuiCar" service. Every method hands its argument array
 * to InitWebService.CallService, along with the service name and its own operation name, and
 * returns that call's string as is. The array is not checked, copied or reordered here. No state
 * is kept between calls, so they are independent and may be made in any order.
 */
namespace AldeRo.WeiCar
{
    /// <summary>
    /// CuiCar.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiCar
    {
        /// <summary>
        /// The quoted operation name, not the C# method name, is what reaches CallService. Renaming
        /// the method leaves the request unchanged, while editing the string changes which
        /// operation is called.
        /// </summary>
        public string DoCarSure(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "DoCarSure", values);

        public string DoOrderCarDel(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "DoOrderCarDel", values);

        public string DoOrderCarEnd(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "DoOrderCarEnd", values);

        public string DoOrderGoodsDel(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "DoOrderGoodsDel", values);

        public string InsertOrderCar(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "InsertOrderCar", values);

        public string InsertOrderGoods(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "InsertOrderGoods", values);

        public string SelectCarList(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "SelectCarList", values);

        public string SelectOrderCar(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "SelectOrderCar", values);

        public string SelectOrderCarGetGoodsList(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "SelectOrderCarGetGoodsList", values);

        public string SelectOrderGoods(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "SelectOrderGoods", values);

        public string SelectOrderGoodsGetCarList(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "SelectOrderGoodsGetCarList", values);

        public string SelectOrderGoodsNoMsg(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "SelectOrderGoodsNoMsg", values);

        public string SelectTheCarInfo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCar", "SelectTheCarInfo", values);
    }
}
