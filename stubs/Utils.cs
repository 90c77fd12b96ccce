// Stand-in for the maker's BelbeNix.Utils library: the events, delegates, exceptions and time
// helper that the Data Manager calls.
using System;

namespace BelbeNix.Utils
{
	/// <summary>
	/// Carries an exception to the listeners of a task, which mark it handled.
	/// </summary>
	public class ExceptionEventArgs : EventArgs
	{
		private Exception _exception;
		private bool _handled = false;

		public ExceptionEventArgs(Exception exception)
		{
			_exception = exception;
		}

		public Exception Exception
		{
			get { return _exception; }
		}

		public bool Handled
		{
			get { return _handled; }
			set { _handled = value; }
		}
	}

	public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);

	public delegate void EmptyDelegate();

	/// <summary>
	/// Thrown when the user cancels a task.
	/// </summary>
	public class UserInterruptException : Exception
	{
	}

	/// <summary>
	/// Thrown when the server has nothing newer than the stored data.
	/// </summary>
	public class NoDataAvailableException : Exception
	{
	}

	/// <summary>
	/// Time zone helpers.
	/// </summary>
	public class TimeZone
	{
		/// <summary>
		/// The time now in Sydney, where the market data is published.
		/// </summary>
		public static DateTime GetSydneyTime()
		{
			TimeZoneInfo sydney = TimeZoneInfo.FindSystemTimeZoneById("Australia/Sydney");
			return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, sydney);
		}
	}
}
