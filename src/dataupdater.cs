/*
 * Downloads end-of-day market intervals for a date range and writes them to the Hist_Daily table.
 * UseLatestDates picks the range from the newest stored date and the server's reported date, or a
 * Sydney-time fallback, and IsNewDataAvailable uses it to decide whether anything is missing.
 * StartUpdate starts a remote interval request whose per-day events go to
 * MIR_NewMarketIntervalData, which replaces each symbol's row for that day inside one transaction.
 * Progress, status text and the report live in fields that the handler updates and announces
 * through StatusChanged, while errors in StartUpdate and the handler go to ExceptionThrown instead
 * of propagating. Set MinDate and MaxDate, directly or via UseLatestDates, before StartUpdate.
 */
using System;
using System.Data;

using BelbeNix.Data;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.Utils;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Download end-of-day market data and store it in the database
	/// </summary>
	public class DataUpdater : IUpdateTask
	{
		private string _statusText="Not started";
		private bool _isDataUpToDate=false;
		private int _percentComplete=0;
		private string _report;

		private DateTime _minDate;
		private DateTime _maxDate;
		private MarketIntervalRequest _dataRequest;
		/// <summary>
		/// Read by the handler before opening a connection and before each interval, so a cancel
		/// also stops a day that is already being written.
		/// </summary>
		private bool _cancelled=false;
		/// <summary>
		/// _daysDone counts handled day events and _daysTotal is the inclusive day count of the
		/// range; together they scale each day's 0-100 sub-progress into PercentComplete.
		/// </summary>
		private int _daysDone, _daysTotal;
		private int _recordCount=0;

		public event EventHandler UpdateComplete;
		public event EventHandler StatusChanged;
		public event ExceptionEventHandler ExceptionThrown;

		public DateTime MinDate
		{
			get { return _minDate; }
			set { _minDate = value; }
		}
		public DateTime MaxDate
		{
			get { return _maxDate; }
			set { _maxDate = value; }
		}

		public int RecordsUpdated
		{
			get { return _recordCount; }
		}

		public bool IsDataUpToDate
		{
			get { return _isDataUpToDate; }
		}

		/// <summary>
		/// Current status of task.
		/// </summary>
		public string StatusText
		{
			get { return _statusText; }
		}

		/// <summary>
		/// Percentage (0-100) through the task.
		/// </summary>
		public int PercentComplete
		{
			get { return _percentComplete; }
		}

		/// <summary>
		/// Report on activity of task.
		/// </summary>
		public string Report
		{
			get { return _report; }
		}

		/// <summary>
		/// Are there any database or schema changes that we could upgrade?
		/// </summary>
		public static bool IsNewDataAvailable()
		{
			// A pending schema change counts as new data even when the database cannot be reached.
			if (MultiTaskUpdater.SchemaNeedsUpdating()) {
				return true;
			}

			if (!BullStore.DatabaseAvailable()) {
				return false;
			}

			// A throwaway updater is used only for the date probe; IsDataUpToDate becomes true
			// only when the server's date precedes the next day to load.
			DataUpdater updater = new DataUpdater();
			updater.UseLatestDates();
			return !updater.IsDataUpToDate;
		}

		/// <summary>
		/// Based on current data, choose start and end date so as to get 
		/// all new data (but no more).
		/// </summary>
		/// <remarks>
		/// After calling this, the MinDate and MaxDate properties
		/// of this object will be set. 
		/// </remarks>
		public void UseLatestDates()
		{
			// The date request is set to non-async and started before the query; its IsOK and Date
			// are read further down.
			RemotingMarketRequestDate marketRequest = new RemotingMarketRequestDate();
			marketRequest.RunAsync = false;
			marketRequest.Start();
			IDbConnection conn = BullStore.CreateConnection();
			IDataReader reader = null;
			try {
				conn.Open();
				IDbCommand cmd = conn.CreateCommand();
				cmd.CommandText = "SELECT MAX([Date]) AS [Date] FROM Hist_Daily";
				reader = cmd.ExecuteReader();
				// MAX over an empty table still yields one NULL row, so having no row at all means
				// the query failed.
				if (!reader.Read()) {
					throw new ApplicationException("Could not access database");
				}

				if (reader.IsDBNull(0)) {
					// An empty table starts the range eight days before today.
					_minDate = DateTime.Today.AddDays(-8);
				} else {
					_minDate = reader.GetDateTime(0);
					// The day after the newest stored date, pushed past weekends: stored Friday
					// goes to Saturday, Sunday, then Monday.
					_minDate = _minDate.AddDays(1);
					while (_minDate.DayOfWeek == DayOfWeek.Saturday
						|| _minDate.DayOfWeek == DayOfWeek.Sunday) {
						_minDate = _minDate.AddDays(1);
					}
				}

				if (marketRequest.IsOK) {
					_maxDate = marketRequest.Date;
					// Example: stored through Friday gives Monday, and a server date of Friday
					// makes Monday later, so the exception jumps to the empty catch with _maxDate
					// left at Friday.
					if (_minDate > _maxDate) {
						_isDataUpToDate = true;
						throw new NoDataAvailableException();
					}
				} else {
					// Use Sydneytime and call as much as we can today
					DateTime sydneyTime = Utils.TimeZone.GetSydneyTime();
					_maxDate = sydneyTime.Date;
					// Before 19:30 Sydney time today's data is not yet available, so go back a
					// day, then off weekends: Sunday 20:00 goes to Saturday, then Friday.
					if (sydneyTime.Hour < 19 || (sydneyTime.Hour==19 && sydneyTime.Minute<30)) {
						// data obtained at 7.30pm at soonest
						_maxDate = _maxDate.AddDays(-1);
					}
					while (_maxDate.DayOfWeek == DayOfWeek.Saturday
						|| _maxDate.DayOfWeek == DayOfWeek.Sunday) {
						_maxDate = _maxDate.AddDays(-1);
					}

					// Clamps the range so it is never negative; StartUpdate would then load the
					// single day at _minDate, and _isDataUpToDate stays false on this path.
					if (_maxDate<_minDate) {
						// server didn't answer but no new data required/available
						_maxDate = _minDate;
					}
				}
			} catch (NoDataAvailableException) {
				// data is already up to date
			} finally {
				// Runs for the ApplicationException too, which still propagates to the caller
				// after cleanup.
				if (reader != null) {
					reader.Close();
				}
				conn.Close();
				conn.Dispose(); conn = null;
			}
		}

		public void StartUpdate()
		{
			try {
				// Counters are reset on every start so one updater can run more than once.
				_report = "";
				_recordCount = 0;
				_percentComplete = 0;
				_cancelled=false;
				// Shares the lock with CancelUpdate, so a cancel sees either no request or one
				// already wired and configured.
				lock (this) {
					_dataRequest = new RemotingMarketIntervalRequest();
					_dataRequest.MinDate = MinDate;
					_dataRequest.MaxDate = MaxDate;

					_dataRequest.NewMarketIntervalData += 
						new NewMarketIntervalDataEventHandler(MIR_NewMarketIntervalData);

					_daysDone=0;
					// Inclusive count: Monday to Friday is 1+4 = 5 days.
					_daysTotal=1+(MaxDate-MinDate).Days;
					_statusText = string.Format( "Loading EOD '{0}' Data...",
						MinDate.ToString( "yyyyMMdd" ) );
					SetThisPerc(0);
					_dataRequest.Start();
				}
			} catch (Exception e) {
				ExceptionEventArgs eArgs = new ExceptionEventArgs(e);
				if (ExceptionThrown!=null) {
					ExceptionThrown(this,eArgs);
				}
			}
		}

		public void CancelUpdate()
		{
			lock (this) {
				_cancelled=true;
				if (_dataRequest!=null) {
					_dataRequest.Cancel();
				}
			}
		}

		private void MIR_NewMarketIntervalData(object sender, NewMarketIntervalDataEventArgs e)
		{
			// An error event is reported and leaves _daysDone, the percentage and UpdateComplete
			// untouched.
			if (e.Error) {
				Exception exception = new Exception( e.ErrorMessage );
				ExceptionEventArgs eArgs = new ExceptionEventArgs( exception );
				if (ExceptionThrown!=null) {
					ExceptionThrown( this, eArgs );
				}
				return;
			}

			SqlCommandBuffer buffer = null;
			IDbTransaction tran = null;
			IDbConnection conn = BullStore.CreateConnection();
			try {
				// A cancel here skips writing, but the code after the finally still counts the day
				// and can raise UpdateComplete.
				if (_cancelled) {
					throw new UserInterruptException();
				}
				_statusText = string.Format("Updating Database for '{0}'...", e.Date.ToString("yyyyMMdd") );
				if (e.Intervals.Count==0) {
					_report += string.Format("No daily data for {0}.\r\n", e.Date.ToString("d"));
				} else {
					_report += string.Format("Downloaded daily data for {0} OK.\r\n", e.Date.ToString("d"));
				}
				// The first 30% of a day's slice stands for the download; the remaining 70% tracks
				// the writes.
				SetThisPerc(30);
				conn.Open();
				tran = conn.BeginTransaction();
				buffer = new SqlCommandBuffer( conn );

				IDbCommand deleteCmd = conn.CreateCommand();
				deleteCmd.CommandText = "DELETE FROM Hist_Daily WHERE [Date]=@date AND [Symbol]=@symbol; ";
				deleteCmd.Transaction=tran;
				AddParam( deleteCmd, "@symbol", DbType.String );
				AddParam( deleteCmd, "@date", DbType.DateTime );
                
				IDbCommand cmd = conn.CreateCommand();
				// Deleting before inserting replaces any existing row, so reloading a day does not
				// duplicate symbol/date rows.
				cmd.CommandText = "DELETE FROM Hist_Daily WHERE [Date]=@date AND [Symbol]=@symbol; "
					+ "INSERT INTO Hist_Daily "
					+ "([Symbol],[Date],[Open],[High],[Low],[Close],[Volume],[Value],[Trades]) "
					+ "VALUES "
					+ "(@symbol,@date,@open,@high,@low,@close,@volume,@value,@trades); ";
				cmd.Transaction=tran;
				AddParam( cmd, "@symbol", DbType.String );
				AddParam( cmd, "@date", DbType.DateTime );
				AddParam( cmd, "@open", DbType.Decimal );
				AddParam( cmd, "@high", DbType.Decimal );
				AddParam( cmd, "@low", DbType.Decimal );
				AddParam( cmd, "@close", DbType.Decimal );
				AddParam( cmd, "@volume", DbType.Decimal );
				AddParam( cmd, "@value", DbType.Decimal );
				AddParam( cmd, "@trades", DbType.Decimal );

				int count = 0;
				foreach (SymbolInterval interval in e.Intervals) {
					if (_cancelled) {
						throw new UserInterruptException();
					}
					// A negative close marks the symbol's row for that day for removal instead of
					// storage; symbols are trimmed so keys match in both commands.
					if (interval.Close<new Decimal(0)) {
						((IDbDataParameter)deleteCmd.Parameters["@symbol"]).Value 
							= interval.Symbol.TrimEnd();
						((IDbDataParameter)deleteCmd.Parameters["@date"]).Value
							= interval.EndTime;
						buffer.Execute( deleteCmd );
					} else {

						((IDbDataParameter)cmd.Parameters["@symbol"]).Value 
							= interval.Symbol.TrimEnd();
						((IDbDataParameter)cmd.Parameters["@date"]).Value
							= interval.EndTime;
						((IDbDataParameter)cmd.Parameters["@open"]).Value 
							= interval.Open;
						((IDbDataParameter)cmd.Parameters["@high"]).Value
							= interval.High;
						((IDbDataParameter)cmd.Parameters["@low"]).Value
							= interval.Low;
						((IDbDataParameter)cmd.Parameters["@close"]).Value
							= interval.Close;
						((IDbDataParameter)cmd.Parameters["@volume"]).Value
							= interval.Volume;
						((IDbDataParameter)cmd.Parameters["@value"]).Value
							= interval.Value;
						((IDbDataParameter)cmd.Parameters["@trades"]).Value
							= interval.Trades;
						buffer.Execute( cmd );
					}
					count++;
					// Progress is published every 100 rows: 200 of 1000 gives 30 + 14000/1000 =
					// 44.
					if ((count%100)==0) {
						SetThisPerc(30 + (count*70)/e.Intervals.Count );
					}
				}
				// Remaining buffered commands are flushed before Commit so they fall inside the
				// transaction.
				buffer.Flush();
				tran.Commit();
				// Counts every interval, deletions included, and only once the commit succeeds.
				_recordCount+=e.Intervals.Count;
			} catch (UserInterruptException) {
				// A cancel discards buffered commands and rolls back without raising
				// ExceptionThrown.
				if (buffer != null) {
					buffer.Clear();
				}
				if (tran != null) {
					tran.Rollback();
				}
			} catch (Exception excep) {
				if (buffer != null) {
					buffer.Clear();
				}
				if (tran != null) {
					tran.Rollback();
				}
				ExceptionEventArgs eArgs = new ExceptionEventArgs(excep);
				if (ExceptionThrown!=null) {
					ExceptionThrown(this,eArgs);
				}
			} finally {
				conn.Close();
			}
			SetThisPerc(100);
			_daysDone++;
			if (e.End) {
				OnUpdateComplete( EventArgs.Empty );
			} else {
				// Names the next calendar day, which may be a weekend the server never sends.
				_statusText = String.Format("Loading EOD '{0}' Data...", e.Date.AddDays(1).ToString( "yyyyMMdd" ) );
				SetThisPerc(0);
			}
		}

		private void SetThisPerc(int subPerc)
		{
			// _daysTotal is zero until StartUpdate sets it, so this avoids dividing by zero.
			if (_daysTotal==0) {
				_percentComplete=100;
			} else {
				// Example: 5 days, 2 done, subPerc 30 gives (200 + 30) / 5 = 46.
				_percentComplete = ( 100 * _daysDone + subPerc ) / _daysTotal;
			}
			OnStatusChanged( EventArgs.Empty );
		}

		private void AddParam(IDbCommand cmd, string paramName, DbType type)
		{
			// Parameters are created typed and empty; each row sets their values before execution.
			IDbDataParameter param=cmd.CreateParameter();
			param.DbType=type;
			param.ParameterName=paramName;
			cmd.Parameters.Add( param );
		}

		protected void OnStatusChanged(EventArgs e) {
			if ( StatusChanged != null ) {
				StatusChanged( this, e );
			}
		}

		protected void OnUpdateComplete(EventArgs e ) {
			if ( UpdateComplete != null ) {
				UpdateComplete( this, e );
			}
		}
	
	}

}
