namespace AldeRo.WeiSystem
{
    /// <summary>
    /// CuiSystem.asmx 的客户端: 每个方法把参数 POST 到服务, 返回 &lt;string&gt; 的文本
    /// </summary>
    public class CuiSystem
    {
        public string CheckUpdate(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiSystem", "CheckUpdate", values);

        public string GetSystemSet(string[] values) => AldeRo.CuiClass.InitWebService.CallService("CuiSystem", "GetSystemSet", values);
    }
}
