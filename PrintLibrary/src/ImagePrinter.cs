/*
 * Prints one image file as a single page on a named printer. PrintFile checks the file, sets
 * printer, copies, margins and paper on a PrintDocument, then hooks its events and calls Print.
 * The page handler loads the image and passes it to DrawImage, which sizes it to the printable
 * area and draws an optional border. Failures inside PrintFile leave it as PrintException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using ImageProcessLibrary;

namespace PrintLibrary
{
	public class ImagePrinter : IImagePrinter
	{
		private const string ErrorFileDoesNotExist = "The file \"{0}\" does not exist.";
		private const string ErrorPaperSize = "The paper size \"{0}\" is invalid.";

		private static readonly Margins MarginsDefaultDocument = new Margins(0, 0, 0, 0);
		private static readonly Margins MarginsDefaultPrinter = new Margins(0, 0, 0, 0);

		/// <summary>
		/// Starting with empty handlers lets both events be raised without a null check, even when
		/// nobody has subscribed.
		/// </summary>
		public event PrintStartedHandler PrintStarted = args => { };
		public event PrintEndedHandler PrintEnded = args => { };

		public void PrintFile(string fileName, string printerName, string paperSize, int copiesCount, PrintBorder border
			, PrintMargin margin)
		{
			try
			{
				// An empty file is rejected with the same message as a file that does not exist.
				if (!File.Exists(fileName) || new FileInfo(fileName).Length==0)
					throw new PrintException(string.Format(ErrorFileDoesNotExist, fileName));

				using (var printDocument = new PrintDocument())
				{
					printDocument.PrinterSettings.PrinterName = printerName;
					printDocument.PrinterSettings.Copies = (short)copiesCount;

					if (margin != null)
					{
						// With OriginAtMargins set, drawing coordinates start at the left and top
						// margin, so DrawImage can place the image from 0,0.
						printDocument.OriginAtMargins = true;

						if (margin == null)
							printDocument.DefaultPageSettings.Margins = MarginsDefaultDocument;
						else
						{
							var margins = margin.ToMargins();
							// Only left and top margins shift the page; right and bottom shrink the
							// drawn area instead.
							margins.Right = 0;
							margins.Bottom = 0;
							printDocument.DefaultPageSettings.Margins = margins;
						}
					}

					if (paperSize != null)
						printDocument.DefaultPageSettings.PaperSize = GetPaperSize(printDocument, paperSize);

					// The image is reopened from disk for the page and disposed after drawing.
					// HasMorePages stays false, so the document has one page.
					printDocument.PrintPage += (sender, args) =>
					{
						using (var image = Image.FromFile(fileName))
						{
							DrawImage(image, printDocument.DefaultPageSettings.PrintableArea, args.Graphics, border,
								margin);
						}
					};

					printDocument.BeginPrint += (sender, args) => { PrintStarted(new PrintStartedEventArgs()); };
					printDocument.EndPrint += (sender, args) => { PrintEnded(new PrintEndedEventArgs()); };

					// Print fires BeginPrint, PrintPage and EndPrint, so PrintStarted and
					// PrintEnded are raised inside this call.
					printDocument.Print();
				}
			}
			catch (PrintException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw PrintException.FromException(e);
			}
		}

		/// <summary>
		/// Example with no margin: an area of 800x1000 and border width 10 give a 780x980 resize
		/// target. The rectangle is drawn from (5,5) at 790x990, so its 10-wide stroke covers 0 to
		/// 10 on each edge. The image is then drawn at (10,10) with the resized copy's size.
		/// </summary>
		private void DrawImage(Image image, RectangleF printableArea, Graphics graphics, PrintBorder border, PrintMargin margin)
		{
			// Landscape images are turned so the long side runs down the page; this changes the
			// loaded image in place.
			if (image.Width > image.Height)
				image.RotateFlip(RotateFlipType.Rotate90FlipNone);

			// The origin is already at the left and top margins, and all four margins shrink the area.
			if (margin != null)
			{
				printableArea.Width -= margin.Left + margin.Right;
				printableArea.Height -= margin.Top + margin.Bottom;
			}

			// Each product cancels down to the area's own size, so imageWidth and imageHeight
			// equal the area up to float rounding.
			float imageWidth = image.Width * (printableArea.Width / image.Width);
			float imageHeight = image.Height * (printableArea.Height / image.Height);

			using (var newImage = new ImageProcessor().Resize(image
				, (int)(border==null? imageWidth : imageWidth - (border.Width*2))
				, (int)(border == null ? imageHeight : imageHeight - (border.Width*2))
				, true))
			{
				float x = (printableArea.Width - imageWidth)/2;
				float y = (printableArea.Height - imageHeight)/2;

				if (x < 0)
					x = 0;

				if (y < 0)
					y = 0;

				if(border!=null)
				using (var pen = new Pen(Color.FromArgb(border.Red, border.Green, border.Blue), border.Width))
				{
					graphics.DrawRectangle(pen, x + border.Width / 2, y + border.Width / 2, imageWidth - border.Width, imageHeight - border.Width);

					x += border.Width;
					y += border.Width;
				}

				// Drawn inside the border, which the offset above leaves clear.
				graphics.DrawImage(image, x, y, newImage.Width, newImage.Height);
			}
		}

		/// <summary>
		/// The match on PaperName is exact and case-sensitive, and the first match wins. When
		/// nothing matches, a PrintException is thrown, which PrintFile rethrows unwrapped.
		/// </summary>
		private PaperSize GetPaperSize(PrintDocument printDocument, string name)
		{
			var result = printDocument.PrinterSettings.PaperSizes.Cast<PaperSize>()
				.Where(size => size.PaperName.Equals(name)).FirstOrDefault();
			
			if (result == null)
				throw new PrintException(string.Format(ErrorPaperSize, name));

			return result;
		}
	}
}
