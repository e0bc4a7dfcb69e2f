/*
 * Passes agent and factory calls to the remote "CuiUserAgent" service. Every method hands
 * InitWebService.CallService the service name, its own operation name and the caller's array, and
 * returns that string unchanged. The class has no fields, so calls are independent.
 */
namespace AldeRo.WeiUserAgent
{
    /// <summary>
    /// CuiUserAgent.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiUserAgent
    {
        public string CheckMyFactoryIsUpdate(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "CheckMyFactoryIsUpdate", values);

        public string DelAgentFactory(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "DelAgentFactory", values);

        public string DelFactoryCenterBList(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "DelFactoryCenterBList", values);

        public string DoFactoryCenterB(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "DoFactoryCenterB", values);

        /// <summary>
        /// This shares its operation name with CuiMaterial.GetAgentFactory, but it is sent with the
        /// service name "CuiUserAgent", so the two calls reach different services.
        /// </summary>
        public string GetAgentFactory(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "GetAgentFactory", values);

        public string GetFactoryCenterB(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "GetFactoryCenterB", values);

        public string GetSupplierAgent(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "GetSupplierAgent", values);

        public string GetSupplierAgentKind(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "GetSupplierAgentKind", values);

        public string GetSupplierCuiMaterial(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "GetSupplierCuiMaterial", values);

        public string GetSupplierFactory(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "GetSupplierFactory", values);

        public string SearchFactory(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUserAgent", "SearchFactory", values);
    }
}
