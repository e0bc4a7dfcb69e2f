// 阿里云短信 SDK (Aliyun.Acs.Core) 的替身: 不联网。检查 App 建立的 SendSms 请求,
// 把短信写入发件箱文件 (环境变量 ALIYUN_SMS_OUTBOX, 默认临时目录下 aliyun-sms-outbox.txt) 和控制台。
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;

namespace Aliyun.Acs.Core.Profile
{
    public interface IClientProfile
    {
        string RegionId { get; }
    }

    public class DefaultProfile : IClientProfile
    {
        public string RegionId { get; private set; }
        /// <summary>
        /// The access key id and secret are dropped. The real DefaultProfile keeps them to sign
        /// requests, so bad credentials never fail here.
        /// </summary>
        public static DefaultProfile GetProfile(string regionId, string accessKeyId, string secret) => new DefaultProfile { RegionId = regionId };
    }
}

namespace Aliyun.Acs.Core.Http
{
    public enum MethodType
    {
        POST
    }

    public class HttpResponse
    {
        public int Status { get; internal set; }
        public byte[] Content { get; internal set; }
    }
}

namespace Aliyun.Acs.Core.Exceptions
{
    public class ClientException : Exception
    {
        public ClientException(string errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
        }
        public string ErrorCode { get; }
    }
}

namespace Aliyun.Acs.Core
{
    public class CommonRequest
    {
        public MethodType Method { get; set; }
        public string Domain { get; set; }
        public string Version { get; set; }
        public string Action { get; set; }
        public Dictionary<string, string> QueryParameters { get; } = new Dictionary<string, string>();
        public void AddQueryParameters(string name, string value) => QueryParameters[name] = value;
    }

    public class CommonResponse
    {
        public HttpResponse HttpResponse { get; internal set; }
    }

    public class DefaultAcsClient
    {
        public static string OutboxPath =>
            Environment.GetEnvironmentVariable("ALIYUN_SMS_OUTBOX") ?? Path.Combine(Path.GetTempPath(), "aliyun-sms-outbox.txt");

        public DefaultAcsClient(IClientProfile profile)
        {
        }

        /// <summary>SendSms: 号码必须是 11 位手机号, 模板参数必须是含 code 的 JSON; 否则按服务的方式回答错误</summary>
        public CommonResponse GetCommonResponse(CommonRequest request)
        {
            // Any action other than SendSms throws here, while the real DefaultAcsClient sends
            // whatever action a CommonRequest names.
            if (request.Action != "SendSms" || request.Domain != null && request.Domain != "dysmsapi.aliyuncs.com")
            {
                throw new ClientException("SDK.InvalidRequest", "only SendSms of dysmsapi is stood in for");
            }
            request.QueryParameters.TryGetValue("PhoneNumbers", out var phone);
            request.QueryParameters.TryGetValue("TemplateParam", out var param);
            request.QueryParameters.TryGetValue("SignName", out var sign);
            string code = null;
            try
            {
                code = JsonDocument.Parse(param ?? "").RootElement.GetProperty("code").GetString();
            }
            catch
            {
            }
            string message, answerCode;
            if (phone == null || !Regex.IsMatch(phone, @"^1[3-9]\d{9}$"))
            {
                answerCode = "isv.MOBILE_NUMBER_ILLEGAL";
                message = "invalid mobile number";
            }
            else if (string.IsNullOrEmpty(code))
            {
                answerCode = "isv.INVALID_JSON_PARAM";
                message = "JSON参数不合法";
            }
            else
            {
                var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\t{phone}\t{sign}\t{code}";
                File.AppendAllText(OutboxPath, line + Environment.NewLine);
                Console.WriteLine("[sms outbox] " + line);
                answerCode = "OK";
                message = "OK";
            }
            var body = JsonSerializer.Serialize(new
            {
                Message = message,
                RequestId = Guid.NewGuid().ToString(),
                Code = answerCode
            });
            return new CommonResponse { HttpResponse = new HttpResponse { Status = 200, Content = Encoding.UTF8.GetBytes(body) } };
        }
    }
}
