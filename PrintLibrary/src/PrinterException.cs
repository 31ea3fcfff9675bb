/*
 * Internal exception for printer-query failures; FromException wraps another exception, reusing
 * its message and keeping the original as the inner exception.
 */
using System;

namespace PrintLibrary
{
	internal class PrinterException : Exception
	{
		public PrinterException()
		{
		}

		public PrinterException(string message)
			: base(message)
		{
		}

		public PrinterException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public static PrinterException FromException(Exception e)
		{
			return new PrinterException(e.Message, e);
		}
	}
}
