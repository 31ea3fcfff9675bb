/*
 * Declares a contract for producing a resized copy of an image.
 */
using System.Drawing;

namespace ImageProcessLibrary
{
    public interface IImageProcessor
    {
        Image Resize(Image image, int width, int height, bool preserveAspectRatio = true);
    }
}
