/*
 * Forwards chat calls to the remote "CuiChat" service. Each method passes the service name, its
 * own operation name and the caller's array straight to InitWebService.CallService, then returns
 * the string that comes back. Nothing is cached or shared between calls, so any reply parsing and
 * call ordering belong to the caller.
 */
namespace AldeRo.WeiChat
{
    /// <summary>
    /// CuiChat.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiChat
    {
        public string DoExitLikeUser(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "DoExitLikeUser", values);

        public string DoLikeUser(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "DoLikeUser", values);

        public string GetMainChatCenterUserInfo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "GetMainChatCenterUserInfo", values);

        /// <summary>
        /// The values array reaches CallService exactly as built, so the element order the caller
        /// chooses is the order sent. A null array is passed on as null.
        /// </summary>
        public string InsertChatMsg(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "InsertChatMsg", values);

        public string SelectChatBusinessMsg(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "SelectChatBusinessMsg", values);

        public string SelectChatMaterialMsg(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "SelectChatMaterialMsg", values);

        public string SelectLikeUser(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "SelectLikeUser", values);

        public string ShowChatList(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "ShowChatList", values);

        public string ShowChatMsg(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "ShowChatMsg", values);

        public string ShowOfficialMsg(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "ShowOfficialMsg", values);

        public string UpdateIsCall(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "UpdateIsCall", values);

        public string UpdateIsLook(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiChat", "UpdateIsLook", values);
    }
}
