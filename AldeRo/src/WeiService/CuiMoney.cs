/*
 * Sends money-order calls to the remote "CuiMoney" service. Each method gives
 * InitWebService.CallService the service name, its own operation name and the caller's array, and
 * returns the resulting string without inspecting it. No state is held between calls.
 */
namespace AldeRo.WeiMoney
{
    /// <summary>
    /// CuiMoney.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiMoney
    {
        public string CloseMoneyOrder(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMoney", "CloseMoneyOrder", values);

        public string InsertOrderMoneyOne(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMoney", "InsertOrderMoneyOne", values);

        public string SelectMoneyOrder(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMoney", "SelectMoneyOrder", values);

        public string SelectMoneyOrderAllInfo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMoney", "SelectMoneyOrderAllInfo", values);

        public string UpdateOrderMoneyTwo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMoney", "UpdateOrderMoneyTwo", values);

        public string UpdateUserSomeInfo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMoney", "UpdateUserSomeInfo", values);
    }
}
