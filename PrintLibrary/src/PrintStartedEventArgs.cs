/*
 * Empty event data passed to PrintStarted handlers when printing begins.
 */
using System;

namespace PrintLibrary
{
	public class PrintStartedEventArgs : EventArgs
	{
	}
}
