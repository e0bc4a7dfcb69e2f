// 安卓宿主的替身: Java.* 与 Android.Runtime 的基础类型, Android.Net, Android.Graphics, Manifest, Resource
using System;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name, string signature, string connector)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }
        public ExportAttribute(string name)
        {
            Name = name;
        }
        public string Name { get; }
    }
}

namespace Java.Lang
{
    public class Object : IJavaObject, Interop.IJavaPeerable
    {
        /// <summary>
        /// This is empty, whereas Xamarin's Dispose releases the Java peer reference; nothing is
        /// held here, so disposing has no effect.
        /// </summary>
        public void Dispose()
        {
        }
        public static implicit operator Object(Object[] value) => value == null ? null : new JavaArray(value);
    }

    /// <summary>Java 数组</summary>
    public class JavaArray : Object
    {
        public Object[] Items { get; }
        public JavaArray(Object[] items)
        {
            Items = items;
        }
    }
}

namespace Java.IO
{
    public class File : Lang.Object
    {
        public static readonly string Separator = "/";
        public string Path { get; }
        public File(string path)
        {
            Path = path;
        }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool IsDirectory => Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            Directory.CreateDirectory(Path);
            return true;
        }
        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            if (Directory.Exists(Path) && !Directory.EnumerateFileSystemEntries(Path).Any())
            {
                Directory.Delete(Path);
                return true;
            }
            return false;
        }
        public File[] ListFiles() => IsDirectory ? Directory.EnumerateFileSystemEntries(Path).Select(p => new File(p)).ToArray() : null;
        public override string ToString() => Path;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string Camera = "android.permission.CAMERA";
        }
    }

    /// <summary>系统资源</summary>
    public static class Resource
    {
        public static class Animation
        {
            public const int FadeIn = 17432576;
            public const int FadeOut = 17432577;
            public const int SlideInLeft = 17432578;
            public const int SlideOutRight = 17432579;
        }
    }
}

namespace Android.Net
{
    /// <summary>连接状态: "none" 无网络, "mobile" 手机网络, 其他为 Wi-Fi (设置 ANDROID_NETWORK)</summary>
    public static class ConnectivityState
    {
        public static string Network { get; set; } = "wifi";
    }

    public enum ConnectivityType
    {
        Mobile = 0, Wifi = 1
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// This is always true, unlike Android, which reports the live state; a "none" network
        /// shows instead as a null ActiveNetworkInfo.
        /// </summary>
        public bool IsConnected => true;
        public ConnectivityType Type => ConnectivityState.Network == "mobile" ? ConnectivityType.Mobile : ConnectivityType.Wifi;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => ConnectivityState.Network == "none" ? null : new NetworkInfo();
    }

    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text)
        {
            this.text = text;
        }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment != null ? "#" + fragment : ""));
        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
        public string Path => Scheme == "file" ? text.Substring(7) : new System.Uri(text, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new System.Uri(text).AbsolutePath : text;
        public override string ToString() => text;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public int Value;
        public static Color White => new Color { Value = -1 };
    }

    /// <summary>位图: 保存原始字节和尺寸 (PNG/JPEG 头里读出)</summary>
    public class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat
        {
            Jpeg
        }
        internal byte[] Bytes;
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored and the original bytes are written unchanged, so a
            // PNG source stays PNG, unlike Android, which re-encodes.
            stream.Write(Bytes, 0, Bytes.Length);
            return true;
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds;
            public int InSampleSize = 1;
            public int OutWidth, OutHeight;
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return Decode(ms.ToArray(), null);
        }

        public static Bitmap DecodeFile(string pathName, Options opts) =>
            System.IO.File.Exists(pathName) ? Decode(System.IO.File.ReadAllBytes(pathName), opts) : null;

        static Bitmap Decode(byte[] bytes, Options opts)
        {
            int w = 0, h = 0;
            if (bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P')
            {
                w = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                h = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            }
            else if (bytes.Length > 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
            {
                for (int i = 2; i + 8 < bytes.Length;)
                {
                    if (bytes[i] != 0xFF)
                    {
                        break;
                    }
                    int marker = bytes[i + 1], len = (bytes[i + 2] << 8) | bytes[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        h = (bytes[i + 5] << 8) | bytes[i + 6];
                        w = (bytes[i + 7] << 8) | bytes[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            else
            {
                // Only PNG and JPEG headers are recognised, so other formats that Android can
                // decode give null here.
                return null;
            }
            if (opts != null)
            {
                opts.OutWidth = w;
                opts.OutHeight = h;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }
            }
            // Android rounds InSampleSize down to a power of two, but here the header sizes are
            // divided by it as given, so 3 turns 3000 into 1000, and Bytes keeps the full image.
            int s = Math.Max(1, opts?.InSampleSize ?? 1);
            return new Bitmap { Bytes = bytes, Width = w / s, Height = h / s };
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        /// <summary>宿主报告一台固定的设备</summary>
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// Any name other than AndroidId gives null, and the resolver is ignored, whereas
            /// Android would look the setting up.
            /// </summary>
            public static string GetString(Content.ContentResolver resolver, string name) => name == AndroidId ? "5f2c8a1e9b3d7046" : null;
        }
    }
}
