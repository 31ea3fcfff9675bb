/*
 * Contract for listing printers, their paper names and status; disposable.
 */
using System;

namespace PrintLibrary
{
	public interface IPrinterManager : IDisposable
	{
		string[] GetInstalledNames();

		string[] GetPageSizeNames(string name);

		PrinterStatus GetStatus(string name);
	}
}
