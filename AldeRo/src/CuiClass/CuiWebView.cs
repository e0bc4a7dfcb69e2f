/*
 * Sets up a WebView for the app's pages and routes page file-picker requests to a system chooser.
 * The nested chrome client parks the page's callback in a shared static slot, and the activity's
 * result handler later answers it.
 */
using Android.App;
using Android.Content;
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
            // A plain WebViewClient keeps link navigation inside this WebView instead of passing
            // it to an external browser.
            webView.SetWebViewClient(new WebViewClient());
            webView.SetWebChromeClient(new CuiWebChromeClient(activity));
            webView.LoadUrl(url);
        }

        //页面选择文件: 保存回调, 打开文件选择器, 结果在活动的 OnActivityResult 中交回页面
        private class CuiWebChromeClient : WebChromeClient
        {
            private readonly Activity activity;

            public CuiWebChromeClient(Activity activity)
            {
                this.activity = activity;
            }

            public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
            {
                // A callback still waiting is answered with null first, which cancels that earlier
                // request before the slot is reused.
                StaticClass.systemChooseFileNew?.OnReceiveValue(null);
                StaticClass.systemChooseFileNew = filePathCallback;
                activity.StartActivityForResult(Intent.CreateChooser(fileChooserParams.CreateIntent(), "选择图片"), StaticClass.systemChooseFileResultCode);
                return true;
            }
        }
    }
}
