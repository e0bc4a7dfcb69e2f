/*
 * Keeps the web service address for the process and makes the calls to it. DoInitEvsanoSystem
 * stores the address, probes CuiSystem.asmx with a blocking GET and saves the result in
 * preferences. CallService posts form fields to a named class and method, and uses the string
 * resource address if none has been stored yet.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 初始化 web 服务: 记住服务地址, 检查服务是否可用; 各 Wei 客户端共用的调用方法
    /// </summary>
    public class InitWebService
    {
        //服务地址 (SplashActivity 传入的字符串资源)
        public static string ServiceUrl { get; private set; }

        /// <summary>
        /// One client is shared by every call, and each request gives up after 10 seconds.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        //初始化服务: 结果写入 aldeRoSystem ("cuiok" 或 "cuierror")
        public void DoInitEvsanoSystem(Context context, string serviceUrl)
        {
            ServiceUrl = serviceUrl;
            string result;
            try
            {
                // A non-success status lands on "cuierror" here; a timeout or network error
                // reaches it through the catch.
                result = http.GetAsync(serviceUrl.TrimEnd('/') + "/CuiSystem.asmx").Result.IsSuccessStatusCode ? "cuiok" : "cuierror";
            }
            catch
            {
                result = "cuierror";
            }
            var cuiInfoEdit = context.GetSharedPreferences("AldeRoInfo", FileCreationMode.Private).Edit();
            cuiInfoEdit.PutString("aldeRoSystem", result);
            cuiInfoEdit.Apply();
        }

        //以 HTTP POST 调用 <服务>/<类>.asmx/<方法>, 返回 <string> 的文本; 出错返回 "cuierror"
        public static string CallService(string serviceClass, string method, string[] values)
        {
            var url = (ServiceUrl ?? Application.Context.Resources.GetString(Resource.String.my_weburl)).TrimEnd('/');
            var fields = new List<KeyValuePair<string, string>>();
            // Each value is sent under the same field name "values", in order. A null array sends
            // no fields, and null entries are sent as empty strings.
            foreach (var value in values ?? new string[0])
            {
                fields.Add(new KeyValuePair<string, string>("values", value ?? ""));
            }
            try
            {
                var answer = http.PostAsync(url + "/" + serviceClass + ".asmx/" + method, new FormUrlEncodedContent(fields)).Result;
                if (!answer.IsSuccessStatusCode)
                {
                    return "cuierror";
                }
                // Returns the XML root's text, so <string>cuiok</string> gives cuiok. A reply that
                // isn't XML goes to the catch.
                return XDocument.Parse(answer.Content.ReadAsStringAsync().Result).Root.Value;
            }
            catch
            {
                return "cuierror";
            }
        }
    }
}
