/*
 * Exercises ImagePrinter.PrintFile against the PDF queue, with the Print helper capturing both the
 * thrown exception, if any, and whether PrintStarted was raised by the time the call returned. A
 * real PNG is expected to start printing, and any later failure must come as PrintException. A
 * missing file, a zero-length file or an unknown paper size must fail with a set message before
 * printing starts.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PrintLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Prints to the CUPS queue PDF that .ci/run adds. PrintException is internal, so it is
    /// checked by its type's name.
    /// </summary>
    public class PrintLibraryTests
    {
        private const string Printer = "PDF";

        /// <summary>
        /// Returns the exception PrintFile threw, or null. The handler only sets a local, which is
        /// copied to started once PrintFile has returned.
        /// </summary>
        private static Exception Print(string fileName, string paperSize, out bool started)
        {
            var printer = new ImagePrinter();
            var raised = false;
            printer.PrintStarted += args => raised = true;
            var exception = Record.Exception(() => printer.PrintFile(fileName, Printer, paperSize, 1, null, null));
            started = raised;
            return exception;
        }

        /// <summary>
        /// GetTempFileName creates an empty file, and saving a 60 by 40 bitmap over it as PNG gives
        /// a small but valid image.
        /// </summary>
        private static string WriteImage()
        {
            var fileName = Path.GetTempFileName();
            using (var image = new Bitmap(60, 40))
                image.Save(fileName, ImageFormat.Png);
            return fileName;
        }

        [Fact]
        public void PrintFileStartsAndReportsAnyFailureAsPrintException()
        {
            var exception = Print(WriteImage(), "A4", out var started);

            Assert.True(started);
            // Printing may still fail on the runner after it starts, so only the exception's type
            // is checked, and only when one was thrown.
            if (exception != null)
                Assert.Equal("PrintException", exception.GetType().Name);
        }

        [Fact]
        public void MissingOrEmptyFileDoesNotExistAndNeverStarts()
        {
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // GetTempFileName leaves a zero-length file, which the library must report with the
            // same does-not-exist message as the missing path.
            var empty = Path.GetTempFileName();

            foreach (var fileName in new[] { missing, empty })
            {
                var exception = Print(fileName, null, out var started);

                Assert.Equal("PrintException", exception.GetType().Name);
                Assert.Equal($"The file \"{fileName}\" does not exist.", exception.Message);
                Assert.False(started);
            }
        }

        [Fact]
        public void UnknownPaperSizeIsInvalid()
        {
            // The paper size must be rejected before printing starts, since started has to stay
            // false.
            var exception = Print(WriteImage(), "NoSuchPaper", out var started);

            Assert.Equal("PrintException", exception.GetType().Name);
            Assert.Equal("The paper size \"NoSuchPaper\" is invalid.", exception.Message);
            Assert.False(started);
        }
    }
}
