/*
 * Image-file helpers: create a folder, decode a picture scaled down by powers of two, write a
 * bitmap as JPEG, and delete the files in a folder. SaveBitmapToFile accepts any bitmap, such as
 * the one GetCompressBitmap returns.
 */
using System.IO;
using Android.Graphics;

namespace AldeRo.CuiClass
{
    /// <summary>
    /// 图片文件: 建目录, 压缩, 保存, 清空
    /// </summary>
    public static class FileUtils
    {
        //压缩后的最长边
        private const int maxSide = 1280;

        //新建文件夹
        public static void SetMkdir(string path)
        {
            var file = new Java.IO.File(path);
            if (!file.Exists())
            {
                file.Mkdirs();
            }
        }

        //按最长边取样压缩图片
        public static Bitmap GetCompressBitmap(string path)
        {
            // This first pass reads only the image dimensions and allocates no pixels.
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(path, options);
            int sampleSize = 1;
            // Doubles the sample size until both sides fit within maxSide. For example, 4000x3000
            // becomes 2000x1500 at 2 and then 1000x750 at 4, so sampleSize ends at 4.
            while (options.OutWidth / sampleSize > maxSide || options.OutHeight / sampleSize > maxSide)
            {
                sampleSize *= 2;
            }
            options.InJustDecodeBounds = false;
            options.InSampleSize = sampleSize;
            return BitmapFactory.DecodeFile(path, options);
        }

        //保存为 jpg 文件
        public static Java.IO.File SaveBitmapToFile(Bitmap bitmap, string path)
        {
            using (var stream = new FileStream(path, FileMode.Create))
            {
                // Saves as JPEG at quality 80. FileMode.Create overwrites any existing file at
                // path.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, stream);
            }
            return new Java.IO.File(path);
        }

        //清空临时文件夹
        public static void DelFileInDirectory(string path)
        {
            var files = new Java.IO.File(path).ListFiles();
            if (files != null)
            {
                foreach (var file in files)
                {
                    // Subfolders and their contents are kept. If the folder is missing or can't be
                    // listed, files is null and nothing is deleted.
                    if (!file.IsDirectory)
                    {
                        file.Delete();
                    }
                }
            }
        }

        //清空拍照文件夹
        public static void DelCameraFileInDirectory(string path)
        {
            DelFileInDirectory(path);
        }
    }
}
