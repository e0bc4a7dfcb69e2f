/*
 * Builds signed XML requests for a payment API: placing an order, preparing the app-side payment
 * parameters, and querying an order. Post adds a signature over the other fields, using the key
 * from a string resource, sends the XML, and returns the raw reply text. DoPaySecond takes
 * prepay_id from the reply of a DoPay call, so DoPay must run first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Android.App;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 微信支付: 统一下单, 调起支付的签名, 查询订单 (接口地址是字符串资源 wechatpay_url)
    /// </summary>
    public class WechatPay
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// Read from resources on every access. The trailing slash is trimmed so paths such as
        /// "/pay/unifiedorder" can start with one.
        /// </summary>
        private static string ApiUrl => Application.Context.Resources.GetString(Resource.String.wechatpay_url).TrimEnd('/');

        private static string ApiKey => Application.Context.Resources.GetString(Resource.String.wechatpay_key);

        private static string Post(string path, Dictionary<string, string> values)
        {
            // The signature is added after every other field is in place. Sign skips any existing
            // sign entry, so the signature covers exactly the fields being sent.
            values["sign"] = WechatPayHelper.Sign(values, ApiKey);
            try
            {
                return http.PostAsync(ApiUrl + path, new StringContent(WechatPayHelper.ToXml(values), Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result;
            }
            catch
            {
                // A failed send still returns XML, with return_code FAIL, so the caller can read
                // it like any other reply.
                return "<xml><return_code>FAIL</return_code></xml>";
            }
        }

        //统一下单
        public string DoPay(string appId, string body, string detail, int totalFee, string outTradeNo)
        {
            return Post("/pay/unifiedorder", new Dictionary<string, string>
            {
                ["appid"] = appId,
                ["mch_id"] = StaticClass.PartnerID,
                ["nonce_str"] = WechatPayHelper.NonceStr(),
                ["body"] = body,
                ["detail"] = detail,
                ["out_trade_no"] = outTradeNo,
                ["total_fee"] = totalFee.ToString(),
                ["spbill_create_ip"] = "127.0.0.1",
                ["notify_url"] = ApiUrl + "/notify",
                ["trade_type"] = "APP",
            });
        }

        //调起支付的参数: "prepayid,noncestr,timestamp,sign"
        public string DoPaySecond(string appId, string payInfo)
        {
            var prepayId = WechatPayHelper.GetXmlValue(payInfo, "prepay_id");
            var nonceStr = WechatPayHelper.NonceStr();
            // Seconds since the Unix epoch in UTC, as a string.
            var timeStamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            var sign = WechatPayHelper.Sign(new Dictionary<string, string>
            {
                ["appid"] = appId,
                ["partnerid"] = StaticClass.PartnerID,
                ["prepayid"] = prepayId,
                ["package"] = "Sign=WXPay",
                ["noncestr"] = nonceStr,
                ["timestamp"] = timeStamp,
            }, ApiKey);
            // The fields are joined with commas in a fixed order for the caller to split. If
            // payInfo has no prepay_id, the first field is empty.
            return prepayId + "," + nonceStr + "," + timeStamp + "," + sign;
        }

        //查询订单
        public string SearchPay(string appId, string outTradeNo)
        {
            return Post("/pay/orderquery", new Dictionary<string, string>
            {
                ["appid"] = appId,
                ["mch_id"] = StaticClass.PartnerID,
                ["out_trade_no"] = outTradeNo,
                ["nonce_str"] = WechatPayHelper.NonceStr(),
            });
        }
    }
}
