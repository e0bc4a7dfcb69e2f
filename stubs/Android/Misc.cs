// 安卓宿主的替身: 其他被调用的类型 (Android.Util.DisplayMetrics, Android.Text.Style, Java.Net, Java.Util, Org.Json)
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}
// 以下命名空间只被 using 引用; 各放一个类型, 让 using 可以编译
namespace Android.Text.Style
{
    public class CharacterStyle : Java.Lang.Object
    {
    }
}
namespace Java.Net
{
    /// <summary>
    /// Unlike java.net.URLEncoder, this stub has no Encode method; only the type name exists.
    /// </summary>
    public class URLEncoder : Java.Lang.Object
    {
    }
}
namespace Java.Util
{
    public class UUID : Java.Lang.Object
    {
    }
}
namespace Java.Util.Regex
{
    public class Pattern : Java.Lang.Object
    {
    }
}
namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        /// <summary>JSON 字符串字面量 (带引号)</summary>
        public static string Quote(string value) => Newtonsoft.Json.JsonConvert.ToString(value ?? "");
    }
}
namespace Android.App
{
    public class ActivityManager : Java.Lang.Object
    {
    }
}
namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
    }
}
