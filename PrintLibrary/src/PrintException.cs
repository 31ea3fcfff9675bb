/*
 * Internal exception for image-printing failures; FromException wraps any other exception, keeping
 * its message and the original as the inner exception.
 */
using System;

namespace PrintLibrary
{
	internal class PrintException : Exception
	{
		public PrintException()
		{
		}

		public PrintException(string message)
			: base(message)
		{
		}

		public PrintException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public static PrintException FromException(Exception e)
		{
			return new PrintException(e.Message, e);
		}
	}
}
