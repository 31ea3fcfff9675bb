/*
 * Contract for printing one image file with a chosen printer, paper, copies, border and margin,
 * reporting start and end through events.
 */
namespace PrintLibrary
{
	public delegate void PrintStartedHandler(PrintStartedEventArgs args);

	public delegate void PrintEndedHandler(PrintEndedEventArgs args);

	public interface IImagePrinter
	{
		event PrintStartedHandler PrintStarted;
		event PrintEndedHandler PrintEnded;

		void PrintFile(string fileName, string printerName, string paperSize, int copiesCount, PrintBorder border, PrintMargin margin);
	}
}
