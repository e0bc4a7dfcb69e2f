/*
 * Static helpers for the payment requests: read one field of an XML reply, make order numbers and
 * nonces, sign parameters, and write them as flat XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 微信支付工具: 签名, XML, 订单号
    /// </summary>
    public static class WechatPayHelper
    {
        //取 XML 中一个字段的值, 没有返回 ""
        public static string GetXmlValue(string xml, string key)
        {
            try
            {
                // Malformed XML and a missing field both give an empty string, never null.
                return XDocument.Parse(xml).Root.Element(key)?.Value ?? "";
            }
            catch
            {
                return "";
            }
        }

        //商户订单号: 时间 + 手机号后四位 + 随机数
        public static string GenerateOutTradeNo(string mobile)
        {
            // Builds 14 digits of local time, then the last four characters of mobile, then a
            // number from 1000 to 9998, for example yyyyMMddHHmmss + 5678 + 4321.
            return DateTime.Now.ToString("yyyyMMddHHmmss") + mobile.Substring(mobile.Length - 4) + new Random().Next(1000, 9999);
        }

        //随机字符串
        public static string NonceStr()
        {
            return Guid.NewGuid().ToString("N");
        }

        //签名: 参数按名称排序, 拼接 key, MD5 大写
        public static string Sign(IDictionary<string, string> values, string key)
        {
            // Empty values and any existing sign entry are left out, and names are sorted
            // ordinally. For example, {b=2, a=1} with key K gives "a=1&b=2&key=K" before hashing.
            var text = string.Join("&", values.Where(v => !string.IsNullOrEmpty(v.Value) && v.Key != "sign").OrderBy(v => v.Key, StringComparer.Ordinal).Select(v => v.Key + "=" + v.Value)) + "&key=" + key;
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
            }
        }

        //参数转 XML
        public static string ToXml(IDictionary<string, string> values)
        {
            return new XElement("xml", values.Select(v => new XElement(v.Key, v.Value))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
