/*
 * Scales an image into a new bitmap, either stretched to exact dimensions or fitted proportionally
 * inside them.
 */
using System.Drawing;

namespace ImageProcessLibrary
{
    public class ImageProcessor : IImageProcessor
    {
        public Image Resize(Image image, int width, int height, bool preserveAspectRatio = true)
        {
            int originalWidth = image.Width;
            int originalHeight = image.Height;

            int newWidth, newHeight;

            if (preserveAspectRatio)
            {
                float widthRatio = (float)width / originalWidth;
                float heightRatio = (float)height / originalHeight;
                // Taking the smaller ratio makes the result fit inside the box; for example,
                // 400x200 into 100x100 gives scale 0.25 and 100x50.
                float scale = heightRatio < widthRatio ? heightRatio : widthRatio;

                newWidth = (int)(originalWidth * scale);
                newHeight = (int)(originalHeight * scale);
            }
            else
            {
                newWidth = width;
                newHeight = height;
            }

            // The caller owns and must dispose the returned bitmap.
            Image resizedImage = new Bitmap(newWidth, newHeight);
            using (Graphics graphicsHandle = Graphics.FromImage(resizedImage))
            {
                graphicsHandle.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // Stretches the entire source across the new bitmap from its origin.
                graphicsHandle.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return resizedImage;
        }
    }
}
