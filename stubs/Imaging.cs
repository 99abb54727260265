// Stand-in for Silverlight's imaging on the phone (System.Windows.Media and .Imaging): bitmaps are
// decoded, resized and encoded as JPEG through SixLabors.ImageSharp. As on the phone, a bitmap's
// pixels are read on the UI thread alone.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    [Flags]
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }

    public abstract class BitmapSource : ImageSource
    {
        internal Image<Rgba32> Image { get; set; }

        public void SetSource(Stream streamSource)
        {
            Image = SixLabors.ImageSharp.Image.Load<Rgba32>(streamSource);
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapCreateOptions CreateOptions { get; set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            Image = new Image<Rgba32>(pixelWidth, pixelHeight);
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (!Deployment.Current.Dispatcher.CheckAccess())
            {
                throw new UnauthorizedAccessException("A bitmap is read off the UI thread.");
            }
            using (var resized = bitmap.Image.Clone(x => x.Resize(targetWidth, targetHeight)))
            {
                resized.SaveAsJpeg(targetStream, new JpegEncoder { Quality = quality });
            }
        }
    }
}
