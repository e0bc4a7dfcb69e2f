// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分。
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace AldeRo.Server
{
    /// <summary>在回环地址上启动服务 (命令行和测试共用)</summary>
    public static class ServerHost
    {
        public static WebApplication Build(string[] args, Store store)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var services = new Services(store);

            // .asmx 的说明页 (GET)
            app.MapGet("/{service}.asmx", (string service) =>
                services.Methods.Keys.Any(k => k.StartsWith(service + "."))
                    ? Results.Text("<html><body>" + service + " web service</body></html>", "text/html")
                    : Results.NotFound());

            // 设置中 DownloadUrl 指向的安装包
            app.MapGet("/download/{name}", (string name) =>
                Results.File(System.Text.Encoding.UTF8.GetBytes("apk " + name), "application/vnd.android.package-archive", name));

            // 号码归属地接口的替身: 运营商按号段, 城市取自种子数据的号段表, 没有则 status 1
            app.MapGet("/phoneinfo", (string mobile) => Results.Json(store.PhoneInfo(mobile ?? "")));

            // 微信支付接口的替身
            var wechatPay = new WechatPayStandIn(store);
            app.MapPost("/wechatpay/pay/{action}", async (string action, HttpRequest request) =>
            {
                var body = await new StreamReader(request.Body).ReadToEndAsync();
                string answer;
                lock (store.Gate)
                {
                    // Only unifiedorder and orderquery are answered; any other action gets 404.
                    // WeChat Pay's own interface offers more actions, such as closeorder and
                    // refund.
                    answer = action == "unifiedorder" ? wechatPay.UnifiedOrder(body) : action == "orderquery" ? wechatPay.OrderQuery(body) : null;
                }
                return answer == null ? Results.NotFound() : Results.Text(answer, "text/xml");
            });

            // .asmx 的 HTTP POST: 表单字段 values, 回答 <string>
            app.MapPost("/{service}.asmx/{method}", async (string service, string method, HttpRequest request) =>
            {
                if (!services.Methods.TryGetValue(service + "." + method, out var handler))
                {
                    return Results.Text("Unknown web method " + method + ".", "text/plain", statusCode: 500);
                }
                var form = await request.ReadFormAsync();
                var values = form["values"].Select(s => s ?? "").ToArray();
                string answer;
                lock (store.Gate)
                {
                    answer = handler(values);
                }
                return Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<string xmlns=\"http://tempuri.org/\">" + SecurityElement.Escape(answer) + "</string>", "text/xml");
            });
            return app;
        }

        public static async Task Main(string[] args)
        {
            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            await Build(args, store).RunAsync();
        }
    }
}
