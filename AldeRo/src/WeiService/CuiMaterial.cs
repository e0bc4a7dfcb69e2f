/*
 * Routes material calls to the remote "CuiMaterial" service through InitWebService.CallService.
 * Each call carries its operation name and the caller's array, and the reply string is returned
 * unchanged.
 */
namespace AldeRo.WeiMaterial
{
    /// <summary>
    /// CuiMaterial.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiMaterial
    {
        public string DelMyMaterial(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMaterial", "DelMyMaterial", values);

        public string GetAgentFactory(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMaterial", "GetAgentFactory", values);

        public string GetAgentKind(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMaterial", "GetAgentKind", values);

        /// <summary>
        /// Despite the chat wording, this request goes to the "CuiMaterial" service, not to
        /// "CuiChat".
        /// </summary>
        public string InsertChatMaterialMsg(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMaterial", "InsertChatMaterialMsg", values);

        public string InsertMaterial(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMaterial", "InsertMaterial", values);

        public string SelectMyMaterialList(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMaterial", "SelectMyMaterialList", values);

        public string UpdateMaterialLike(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiMaterial", "UpdateMaterialLike", values);
    }
}
