// 微信开放 SDK (Java 侧) 的替身: 不连接微信。支付请求被记录, 微信"返回" App 的 WXPayEntryActivity,
// 结果总是未支付 (errCode -2)。只有测试自己的调用 (PayResultForTest) 才能改变它。
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Com.Tencent.MM.Opensdk.Modelbase;
using Com.Tencent.MM.Opensdk.Modelpay;

namespace Com.Tencent.MM.Opensdk.Modelbase
{
    public abstract class BaseReq : Java.Lang.Object
    {
        public abstract int Type { get; }
    }

    public class BaseResp : Java.Lang.Object
    {
        public int Type { get; set; }
        public int MyErrCode { get; set; }
    }
}

namespace Com.Tencent.MM.Opensdk.Modelpay
{
    public class PayReq : BaseReq
    {
        public override int Type => 5;
        public string AppId { get; set; }
        public string PartnerId { get; set; }
        public string PrepayId { get; set; }
        public string PackageValue { get; set; }
        public string NonceStr { get; set; }
        public string TimeStamp { get; set; }
        public string Sign { get; set; }
    }
}

namespace Com.Tencent.MM.Opensdk.Openapi
{
    public interface IWXAPIEventHandler
    {
        void OnResp(BaseResp p0);
    }

    public interface IWXAPI
    {
        bool RegisterApp(string appId);
        bool HandleIntent(Intent intent, IWXAPIEventHandler handler);
        bool SendReq(BaseReq req);
    }

    public static class WXAPIFactory
    {
        /// <summary>微信返回的支付结果; 默认 -2 (未支付)。只供测试自己的调用设置</summary>
        public static int PayResultForTest { get; set; } = -2;
        public static PayReq LastPayReq { get; private set; }

        /// <summary>
        /// Context and appId are ignored here, while the SDK's factory creates an API object for
        /// the given appId.
        /// </summary>
        public static IWXAPI CreateWXAPI(Context context, string appId) => new WXApi();

        class WXApi : Java.Lang.Object, IWXAPI
        {
            const string ErrCodeKey = "_wxapi_baseresp_errcode", TypeKey = "_wxapi_command_type";
            public bool RegisterApp(string appId) => true;

            public bool HandleIntent(Intent intent, IWXAPIEventHandler handler)
            {
                if (intent?.GetExtra(ErrCodeKey) is not int code)
                {
                    return false;
                }
                handler.OnResp(new BaseResp { Type = intent.GetIntExtra(TypeKey, 0), MyErrCode = code });
                return true;
            }

            /// <summary>支付请求: 记录, 然后像微信那样打开 App 的 WXPayEntryActivity 并带回结果</summary>
            public bool SendReq(BaseReq req)
            {
                // Only PrepayId and Sign are checked here. The SDK's own PayReq argument check
                // also requires AppId, PartnerId, NonceStr, TimeStamp and PackageValue.
                if (req is not PayReq pay || string.IsNullOrEmpty(pay.PrepayId) || string.IsNullOrEmpty(pay.Sign))
                {
                    return false;
                }
                LastPayReq = pay;
                AndroidHost.Report("wechat pay request: prepayid " + pay.PrepayId);
                var entry = AndroidHost.AppAssembly.GetTypes().FirstOrDefault(t => t.Name == "WXPayEntryActivity");
                if (entry == null)
                {
                    return false;
                }
                var intent = new Intent(Application.Context, entry);
                intent.PutExtra(ErrCodeKey, PayResultForTest);
                intent.PutExtra(TypeKey, req.Type);
                Application.Context.StartActivity(intent);
                return true;
            }
        }
    }
}
