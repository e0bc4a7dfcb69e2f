using Android.App;
using Android.Webkit;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// WebView 设置
    /// </summary>
    public class CuiWebView
    {
        //设置参数并加载页面
        public void SetWebView(Activity activity, WebView webView, string url)
        {
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.AllowFileAccess = true;
            webView.Settings.DefaultTextEncodingName = "utf-8";
            webView.SetWebViewClient(new WebViewClient());
            webView.SetWebChromeClient(new WebChromeClient());
            webView.LoadUrl(url);
        }
    }
}
