/*
 * Looks up where a mobile number is registered through a JSON endpoint whose address is a string
 * resource, and returns it in two result shapes. Both methods block on one shared client with a
 * five-second timeout and return an error string instead of throwing.
 */
using System;
using System.Net.Http;
using Android.App;
using Newtonsoft.Json.Linq;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 手机号码归属地接口 (地址是字符串资源 phone_info_url)
    /// </summary>
    public static class UsedWebAPI
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        //返回 "状态,城市,运营商", 出错返回 "error"
        public static string PhoneInfoApi(string mobile)
        {
            try
            {
                var json = JObject.Parse(http.GetStringAsync(Application.Context.Resources.GetString(Resource.String.phone_info_url) + "?mobile=" + Uri.EscapeDataString(mobile)).Result);
                // Missing fields become empty parts, so a reply with only status "ok" gives
                // "ok,,".
                return json["status"] + "," + json["city"] + "," + json["isp"];
            }
            catch
            {
                return "error";
            }
        }

        //返回省份城市; "error1" 接口出错, "error2" 没有结果
        public static string PhoneTBInfo(string mobile)
        {
            try
            {
                var json = JObject.Parse(http.GetStringAsync(Application.Context.Resources.GetString(Resource.String.phone_info_url) + "?mobile=" + Uri.EscapeDataString(mobile)).Result);
                // Province and city are joined with no separator. If both are missing or blank,
                // the result is "error2".
                var city = (json["province"] + "" + json["city"]).Trim();
                return string.IsNullOrWhiteSpace(city) ? "error2" : city;
            }
            catch
            {
                return "error1";
            }
        }
    }
}
