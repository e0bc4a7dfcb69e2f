/*
 * Waits for the system's download-complete broadcast for one download and then opens the
 * downloaded package with the system installer. Broadcasts for other download ids are ignored.
 * After launching the installer the receiver unregisters itself, so it acts at most once per
 * registration.
 */
using Android.App;
using Android.Content;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 下载完成后启动安装
    /// </summary>
    public class CuiBroadcastReceiver : BroadcastReceiver
    {
        private readonly long downloadId;

        public CuiBroadcastReceiver(long downloadId)
        {
            this.downloadId = downloadId;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == DownloadManager.ActionDownloadComplete && intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1) == downloadId)
            {
                var downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);
                var install = new Intent(Intent.ActionView);
                install.SetDataAndType(downloadManager.GetUriForDownloadedFile(downloadId), "application/vnd.android.package-archive");
                // NewTask lets a non-activity context start the installer, and the read grant lets
                // the installer open the download's content URI.
                install.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
                context.StartActivity(install);
                context.UnregisterReceiver(this);
            }
        }
    }
}
