namespace AldeRo.WeiWechatPay
{
    /// <summary>
    /// CuiWechatPay.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiWechatPay
    {
        public string CheckPayPrice(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiWechatPay", "CheckPayPrice", values);

        public string DoAccount(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiWechatPay", "DoAccount", values);
    }
}
