/*
 * Sends supplier business calls to the remote "CuiUserSupplier" service through
 * InitWebService.CallService, returning the reply string as is. BusinessGetPriceUserInfo and
 * InsertChatBusinessMsg take one string and wrap it in a one-element array; the others forward the
 * caller's array.
 */
namespace AldeRo.WeiUserSupplier
{
    /// <summary>
    /// CuiUserSupplier.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiUserSupplier
    {
        /// <summary>
        /// A null value is sent as an array holding one null element.
        /// </summary>
        public string BusinessGetPriceUserInfo(string value) => AldeRo.CuiClass.InitWebService.CallService("CuiUserSupplier", "BusinessGetPriceUserInfo", new[] { value });

        public string DelMyBusiness(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserSupplier", "DelMyBusiness", values);

        public string InsertBusiness(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserSupplier", "InsertBusiness", values);

        public string InsertChatBusinessMsg(string value) => AldeRo.CuiClass.InitWebService.CallService("CuiUserSupplier", "InsertChatBusinessMsg", new[] { value });

        public string RefMyBusiness(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserSupplier", "RefMyBusiness", values);

        public string SelectMyBusinessList(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserSupplier", "SelectMyBusinessList", values);

        public string UpdateBusinessLike(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserSupplier", "UpdateBusinessLike", values);

        public string UpdateBusinessPrice(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserSupplier", "UpdateBusinessPrice", values);
    }
}
