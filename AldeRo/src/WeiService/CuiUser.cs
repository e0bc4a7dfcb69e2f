/*
 * Forwards user account calls to the remote "CuiUser" service. Most methods pass the caller's
 * array to InitWebService.CallService unchanged. The name checks and UpdateNewUsedTime instead
 * take one string and wrap it in a one-element array, so every request reaches CallService in the
 * same array shape. Replies come back as the raw string CallService returns, and no state is
 * shared between calls.
 */
namespace AldeRo.WeiUser
{
    /// <summary>
    /// CuiUser.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiUser
    {
        /// <summary>
        /// Like the rest, this returns whatever text CallService yields; reading or parsing that
        /// reply is left to the caller.
        /// </summary>
        public string CheckFactory(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "CheckFactory", values);

        /// <summary>
        /// The single value becomes a one-element array. A null value therefore arrives as an array
        /// holding one null, not as a null array.
        /// </summary>
        public string CheckNickName(string value) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "CheckNickName", new[] { value });

        public string CheckUserName(string value) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "CheckUserName", new[] { value });

        public string CheckUserNameOrNickName(string value) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "CheckUserNameOrNickName", new[] { value });

        public string DoNewFactory(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "DoNewFactory", values);

        public string DoPropose(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "DoPropose", values);

        public string DoReport(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "DoReport", values);

        public string GetSubordinateInfo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "GetSubordinateInfo", values);

        public string GetUserBankInfo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "GetUserBankInfo", values);

        public string GetUserInfo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "GetUserInfo", values);

        public string GetUserSalemanInfo(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "GetUserSalemanInfo", values);

        public string InsertLogUsed(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "InsertLogUsed", values);

        public string InsertShowUser(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "InsertShowUser", values);

        public string Register(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "Register", values);

        public string SelectInviter(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "SelectInviter", values);

        public string UserLogin(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "UserLogin", values);

        public string UpdateAvatar(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "UpdateAvatar", values);

        public string UpdateCallPhone(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "UpdateCallPhone", values);

        public string UpdateNewUsedTime(string value) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "UpdateNewUsedTime", new[] { value });

        public string UpdateNickName(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "UpdateNickName", values);

        public string UpdatePwd(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiUser", "UpdatePwd", values);
    }
}
