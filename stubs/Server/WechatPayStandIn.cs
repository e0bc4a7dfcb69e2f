// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分: 微信支付接口的替身。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace AldeRo.Server
{
    /// <summary>
    /// 微信支付接口的替身 (统一下单, 查询订单): 验签, 订单都建成未支付;
    /// 只有测试自己调用 Store.MarkPaid 才会变成已支付。
    /// </summary>
    public class WechatPayStandIn
    {
        readonly Store store;
        public WechatPayStandIn(Store store)
        {
            this.store = store;
        }

        static string Md5Sign(IDictionary<string, string> values, string key)
        {
            var text = string.Join("&", values.Where(v => !string.IsNullOrEmpty(v.Value) && v.Key != "sign").OrderBy(v => v.Key, StringComparer.Ordinal).Select(v => v.Key + "=" + v.Value)) + "&key=" + key;
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        static string Xml(IDictionary<string, string> values) => new XElement("xml", values.Select(v => new XElement(v.Key, v.Value))).ToString(SaveOptions.DisableFormatting);

        string Fail(string message) => Xml(new Dictionary<string, string> { ["return_code"] = "FAIL", ["return_msg"] = message });

        /// <summary>读请求 XML 并验签; 签名不对返回 null</summary>
        Dictionary<string, string> Read(string body)
        {
            try
            {
                var values = XDocument.Parse(body).Root.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
                return values.TryGetValue("sign", out var sign) && sign == Md5Sign(values, store.WechatPayKey) && values.GetValueOrDefault("mch_id") == store.WechatPayMchId ? values : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        Dictionary<string, string> Signed(Dictionary<string, string> values)
        {
            values["nonce_str"] = Guid.NewGuid().ToString("N");
            values["sign"] = Md5Sign(values, store.WechatPayKey);
            return values;
        }

        public string UnifiedOrder(string body)
        {
            var req = Read(body);
            if (req == null)
            {
                return Fail("签名错误");
            }
            // Only total_fee and out_trade_no are checked here. WeChat Pay's unifiedorder also
            // requires fields such as body, nonce_str, notify_url, spbill_create_ip and
            // trade_type, and it rejects a request that lacks them.
            if (!int.TryParse(req.GetValueOrDefault("total_fee"), out var fee) || fee <= 0 || string.IsNullOrEmpty(req.GetValueOrDefault("out_trade_no")))
            {
                return Fail("参数错误");
            }
            if (store.PayOrders.Any(o => (string)o["out_trade_no"] == req["out_trade_no"]))
            {
                return Fail("商户订单号重复");
            }
            var prepayId = "wx" + Guid.NewGuid().ToString("N");
            store.PayOrders.Add(new JsonObject { ["out_trade_no"] = req["out_trade_no"], ["total_fee"] = fee.ToString(), ["prepay_id"] = prepayId, ["body"] = req.GetValueOrDefault("body"), ["trade_state"] = "NOTPAY" });
            return Xml(Signed(new Dictionary<string, string> { ["return_code"] = "SUCCESS", ["result_code"] = "SUCCESS", ["appid"] = req.GetValueOrDefault("appid"), ["mch_id"] = store.WechatPayMchId, ["prepay_id"] = prepayId, ["trade_type"] = "APP" }));
        }

        public string OrderQuery(string body)
        {
            var req = Read(body);
            if (req == null)
            {
                return Fail("签名错误");
            }
            var order = store.PayOrders.FirstOrDefault(o => (string)o["out_trade_no"] == req.GetValueOrDefault("out_trade_no"));
            if (order == null)
            {
                return Xml(Signed(new Dictionary<string, string> { ["return_code"] = "SUCCESS", ["result_code"] = "FAIL", ["err_code"] = "ORDERNOTEXIST" }));
            }
            return Xml(Signed(new Dictionary<string, string> { ["return_code"] = "SUCCESS", ["result_code"] = "SUCCESS", ["out_trade_no"] = (string)order["out_trade_no"], ["total_fee"] = (string)order["total_fee"], ["trade_state"] = (string)order["trade_state"] }));
        }
    }
}
