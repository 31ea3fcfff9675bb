/*
 * Holds a point-in-time copy of a print queue's state flags and full name. The setters are
 * private, so apart from a default instance, where every flag is false and FullName is null,
 * FromPrintQueue is the only way to fill it. It reads each value from a PrintQueue once, so the
 * object keeps those values after the queue changes or is disposed. PrinterManager.GetStatus
 * refreshes the queue just before calling it, so the snapshot is current at that moment.
 */
using System.Printing;

namespace PrintLibrary
{
	public class PrinterStatus
	{
		/// <summary>
		/// HasPaperProblem is copied on its own, apart from IsOutOfPaper and IsPaperJammed; the
		/// three are separate values from the queue, and none is derived from another here.
		/// </summary>
		public bool HasPaperProblem
		{
			get;
			private set;
		}

		/// <summary>
		/// HasToner and IsTonerLow are separate copies; neither is computed from the other in this
		/// class.
		/// </summary>
		public bool HasToner
		{
			get;
			private set;
		}

		public bool InPartialTrust
		{
			get;
			private set;
		}

		public bool IsBidiEnabled
		{
			get;
			private set;
		}

		public bool IsBusy
		{
			get;
			private set;
		}

		public bool IsDevQueryEnabled
		{
			get;
			private set;
		}

		public bool IsDirect
		{
			get;
			private set;
		}

		public bool IsDoorOpened
		{
			get;
			private set;
		}

		public bool IsHidden
		{
			get;
			private set;
		}

		/// <summary>
		/// IsInError, like the other flags, reflects the queue only as of the last Refresh before
		/// FromPrintQueue ran.
		/// </summary>
		public bool IsInError
		{
			get;
			private set;
		}

		public bool IsInitializing
		{
			get;
			private set;
		}

		public bool IsIOActive
		{
			get;
			private set;
		}

		public bool IsManualFeedRequired
		{
			get;
			private set;
		}

		public bool IsNotAvailable
		{
			get;
			private set;
		}

		public bool IsOffline
		{
			get;
			private set;
		}

		public bool IsOutOfMemory
		{
			get;
			private set;
		}

		public bool IsOutOfPaper
		{
			get;
			private set;
		}

		public bool IsOutputBinFull
		{
			get;
			private set;
		}

		public bool IsPaperJammed
		{
			get;
			private set;
		}

		public bool IsPaused
		{
			get;
			private set;
		}

		public bool IsPendingDeletion
		{
			get;
			private set;
		}

		public bool IsPowerSaveOn
		{
			get;
			private set;
		}

		public bool IsPrinting
		{
			get;
			private set;
		}

		public bool IsProcessing
		{
			get;
			private set;
		}

		public bool IsPublished
		{
			get;
			private set;
		}

		public bool IsQueued
		{
			get;
			private set;
		}

		public bool IsRawOnlyEnabled
		{
			get;
			private set;
		}

		public bool IsServerUnknown
		{
			get;
			private set;
		}

		public bool IsShared
		{
			get;
			private set;
		}

		public bool IsTonerLow
		{
			get;
			private set;
		}

		public bool IsWaiting
		{
			get;
			private set;
		}

		public bool IsWarmingUp
		{
			get;
			private set;
		}

		public bool IsXpsDevice
		{
			get;
			private set;
		}

		public bool KeepPrintedJobs
		{
			get;
			private set;
		}

		/// <summary>
		/// NeedUserIntervention is read directly from the queue rather than combined here from the
		/// door, jam or paper flags.
		/// </summary>
		public bool NeedUserIntervention
		{
			get;
			private set;
		}

		public bool PagePunt
		{
			get;
			private set;
		}

		public bool PrintingIsCancelled
		{
			get;
			private set;
		}

		public bool ScheduleCompletedJobsFirst
		{
			get;
			private set;
		}

		/// <summary>
		/// FullName is the queue's full name, the same string that GetInstalledNames returns before
		/// any asterisk is added.
		/// </summary>
		public string FullName
		{
			get;
			private set;
		}

		/// <summary>
		/// Each property is copied from the PrintQueue property of the same name, one to one. A
		/// property added to this class needs its own line below, or it stays at its default value.
		/// </summary>
		public static PrinterStatus FromPrintQueue(PrintQueue printQueue)
		{
			return new PrinterStatus
			{
				HasPaperProblem = printQueue.HasPaperProblem,
				HasToner = printQueue.HasToner,
				InPartialTrust = printQueue.InPartialTrust,
				IsBidiEnabled = printQueue.IsBidiEnabled,
				IsBusy = printQueue.IsBusy,
				IsDevQueryEnabled = printQueue.IsDevQueryEnabled,
				IsDirect = printQueue.IsDirect,
				IsDoorOpened = printQueue.IsDoorOpened,
				IsHidden = printQueue.IsHidden,
				IsInError = printQueue.IsInError,
				IsInitializing = printQueue.IsInitializing,
				IsIOActive = printQueue.IsIOActive,
				IsManualFeedRequired = printQueue.IsManualFeedRequired,
				IsNotAvailable = printQueue.IsNotAvailable,
				IsOffline = printQueue.IsOffline,
				IsOutOfMemory = printQueue.IsOutOfMemory,
				IsOutOfPaper = printQueue.IsOutOfPaper,
				IsOutputBinFull = printQueue.IsOutputBinFull,
				IsPaperJammed = printQueue.IsPaperJammed,
				IsPaused = printQueue.IsPaused,
				IsPendingDeletion = printQueue.IsPendingDeletion,
				IsPowerSaveOn = printQueue.IsPowerSaveOn,
				IsPrinting = printQueue.IsPrinting,
				IsProcessing = printQueue.IsProcessing,
				IsPublished = printQueue.IsPublished,
				IsQueued = printQueue.IsQueued,
				IsRawOnlyEnabled = printQueue.IsRawOnlyEnabled,
				IsServerUnknown = printQueue.IsServerUnknown,
				IsShared = printQueue.IsShared,
				IsTonerLow = printQueue.IsTonerLow,
				IsWaiting = printQueue.IsWaiting,
				IsWarmingUp = printQueue.IsWarmingUp,
				IsXpsDevice = printQueue.IsXpsDevice,
				KeepPrintedJobs = printQueue.KeepPrintedJobs,
				NeedUserIntervention = printQueue.NeedUserIntervention,
				PagePunt = printQueue.PagePunt,
				PrintingIsCancelled = printQueue.PrintingIsCancelled,
				ScheduleCompletedJobsFirst = printQueue.ScheduleCompletedJobsFirst,
				FullName = printQueue.FullName
			};
		}
	}
}
