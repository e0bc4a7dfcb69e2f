namespace AldeRo.WeiCashMoney
{
    /// <summary>
    /// CuiCashMoney.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiCashMoney
    {
        public string CashMoney(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCashMoney", "CashMoney", values);

        public string CheckMoney(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiCashMoney", "CheckMoney", values);
    }
}
