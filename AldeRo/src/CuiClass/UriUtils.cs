/*
 * Turns a URI into a path only when its scheme is "file" or absent. Content and other schemes, and
 * a null URI, give null.
 */
using Android.Content;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// Uri 转文件路径
    /// </summary>
    public static class UriUtils
    {
        public static string GetUriToRealPath(Context context, Android.Net.Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            return uri.Scheme == "file" || uri.Scheme == null ? uri.Path : null;
        }
    }
}
