/*
 * Reads the active network from the connectivity service. Any connected type other than Wi-Fi,
 * such as Ethernet, also gives "2".
 */
using Android.Content;
using Android.Net;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 网络检查
    /// </summary>
    public class InitNetWork
    {
        //返回网络类型: "1" 无网络, "4" 无线wifi, "2" 手机网络
        public string CheckNetWorkAndType(Context context)
        {
            var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            var networkInfo = connectivityManager.ActiveNetworkInfo;
            if (networkInfo == null || !networkInfo.IsConnected)
            {
                return "1";
            }
            return networkInfo.Type == ConnectivityType.Wifi ? "4" : "2";
        }
    }
}
