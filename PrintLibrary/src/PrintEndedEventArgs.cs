/*
 * Empty event data passed to PrintEnded handlers once printing ends.
 */
using System;

namespace PrintLibrary
{
	public class PrintEndedEventArgs : EventArgs
	{
	}
}
