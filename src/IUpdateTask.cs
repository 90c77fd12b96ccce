using System;
using BelbeNix.Utils;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// A task that downloads one or more files, usage:
	/// Set events.
	/// Call StartUpdate.
	/// Call CancelUpdate or respond to UpdateComplete or ExceptionThrown.
	/// </summary>
	public interface IUpdateTask
	{
		// Notification events.
		event EventHandler StatusChanged;
		/// <summary>
		/// Events are raised on whichever thread runs StartUpdate. FormProgress starts it on a pool
		/// thread and marshals back.
		/// </summary>
		event EventHandler UpdateComplete;
		event ExceptionEventHandler ExceptionThrown;

		// Methods.
		void StartUpdate ();
		void CancelUpdate ();
		int PercentComplete {get;}
		string StatusText{get;}
		string Report {get;}
	}
}
