/*
 * Resizes an 800x600 bitmap into a 400 by 400 box both ways: by default the 4:3 ratio is kept,
 * giving 400x300, and false stretches it to 400x400.
 */
using System.Drawing;
using ImageProcessLibrary;
using Xunit;

namespace Tests
{
    public class ImageProcessLibraryTests
    {
        [Fact]
        public void ResizeKeepsTheRatioInsideTheBoxOrStretchesToIt()
        {
            using (var image = new Bitmap(800, 600))
            using (var kept = new ImageProcessor().Resize(image, 400, 400))
            using (var stretched = new ImageProcessor().Resize(image, 400, 400, false))
            {
                Assert.Equal(new Size(400, 300), kept.Size);
                Assert.Equal(new Size(400, 400), stretched.Size);
            }
        }
    }
}
