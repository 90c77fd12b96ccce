/*
 * Drives daily-data collection end to end against a temporary SQLite store and a folder of per-day
 * CSV files named yyyyMMdd.csv. It works either through the backup page's Collect button, whose
 * message boxes ModalBoxes answers and records, or by running DataUpdater directly. Each test
 * first builds a fresh database and server with Fixture, then checks both the report text and the
 * rows left in Hist_Daily.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.Utils;
using Xunit;

namespace BelbeNix.DataManager.Tests
{
	public class DownloadTests
	{
		/// <summary>
		/// Each line is a symbol then seven numbers; the checks below read the fourth number as
		/// Close and the fifth as Volume, so the BHP line for Monday stores 45.5 and 1000000.
		/// </summary>
		private const string Monday = "BHP,45.10,45.80,44.90,45.50,1000000,45500000,5000\nCBA,110.00,111.20,109.50,110.80,500000,55400000,3000\n";
		private const string Tuesday = "BHP,45.50,46.00,45.20,45.90,1100000,50490000,5200\n";
		private const string Wednesday = "BHP,45.90,46.30,45.60,46.10,900000,41490000,4100\nWES,60.00,60.50,59.80,60.20,300000,18060000,1500\n";

		/// <summary>
		/// Clears Texts before the click so only this collect's boxes are checked, and returns the
		/// form's min date afterwards as yyyyMMdd; the first test shows the handler moves it to the
		/// day after the collected range.
		/// </summary>
		private static string Collect(ModalBoxes boxes, DateTime min, DateTime max)
		{
			using (FormDataManager form = new FormDataManager(FormDataManager.Page.BACKUPPAGE, false, false))
			{
				Fixture.Field<CheckBox>(form, "chkAdditionalTables").Checked = false;
				Fixture.Field<DateTimePicker>(form, "dtMinDate").Value = min;
				Fixture.Field<DateTimePicker>(form, "dtMaxDate").Value = max;
				boxes.Texts.Clear();
				Fixture.Handle(form, "cmdCollect_Click");
				return Fixture.Field<DateTimePicker>(form, "dtMinDate").Value.ToString("yyyyMMdd");
			}
		}

		/// <summary>
		/// Runs a DataUpdater as MultiTaskUpdater does, and waits until it ends or fails.
		/// </summary>
		private static Exception Run(IUpdateTask updater, bool cancelOnFirstDay)
		{
			Exception thrown = null;
			ManualResetEvent ended = new ManualResetEvent(false);
			// Both ending events release the wait, and a failure also keeps its exception for the
			// caller.
			updater.UpdateComplete += delegate { ended.Set(); };
			updater.ExceptionThrown += delegate(object sender, ExceptionEventArgs e) { thrown = e.Exception; ended.Set(); };
			updater.StatusChanged += delegate
			{
				// Cancels on the first status beginning with Updating Database, so the first day's
				// database write is the one interrupted.
				if (cancelOnFirstDay && updater.StatusText.StartsWith("Updating Database"))
				{
					updater.CancelUpdate();
				}
			};
			updater.StartUpdate();
			// When cancelling, neither event may fire within 2 seconds, so WaitOne must return
			// false; otherwise the updater must end within 20 seconds.
			Assert.NotEqual(cancelOnFirstDay, ended.WaitOne(cancelOnFirstDay ? 2000 : 20000));
			return thrown;
		}

		[Fact]
		public void CollectWritesEachServerDay_AndCollectingAgainLeavesNoDuplicates()
		{
			Fixture.NewDatabase();
			// No file exists for 6 December, so the report opens with a No daily data line for
			// that day.
			string server = Fixture.NewServer("20261207.csv", Monday, "20261208.csv", Tuesday, "20261209.csv", Wednesday);
			using (ModalBoxes boxes = new ModalBoxes())
			{
				string next = Collect(boxes, new DateTime(2026, 12, 6), new DateTime(2026, 12, 9));
				Assert.Equal("Update complete!\r\n\r\nNo daily data for " + new DateTime(2026, 12, 6).ToString("d") + ".\r\n"
					+ "Downloaded daily data for " + new DateTime(2026, 12, 7).ToString("d") + " OK.\r\n"
					+ "Downloaded daily data for " + new DateTime(2026, 12, 8).ToString("d") + " OK.\r\n"
					+ "Downloaded daily data for " + new DateTime(2026, 12, 9).ToString("d") + " OK.\r\n", boxes.Texts.Last());
				// After a collect through 9 December, the form's min date has moved on to 10
				// December.
				Assert.Equal("20261210", next);

				// A negative close removes the stored row.
				System.IO.File.WriteAllText(System.IO.Path.Combine(server, "20261209.csv"), Wednesday.Replace("46.10", "-1"));
				// Collecting 7 to 9 December again covers days already stored; the final rows show
				// one row per symbol and day.
				Collect(boxes, new DateTime(2026, 12, 7), new DateTime(2026, 12, 9));
				Assert.Contains("Update complete!", boxes.All);
			}
			// BHP has no 9 December row after the negative close, and every other row appears once
			// with its first file's values.
			Assert.Equal(new[] {
				"BHP|2026-12-07|45.5|1000000", "BHP|2026-12-08|45.9|1100000",
				"CBA|2026-12-07|110.8|500000", "WES|2026-12-09|60.2|300000"},
				Fixture.Rows("SELECT Symbol, date([Date]), [Close], Volume FROM Hist_Daily ORDER BY Symbol, [Date]"));
		}

		[Fact]
		public void LatestDatesRunFromTheDayAfterTheNewestStoredDayToTheServersNewestDay()
		{
			Fixture.NewDatabase();
			// Version rows for the four extra tables; TableTests shows these same rows leave
			// SchemaNeedsUpdating false.
			Fixture.Exec("INSERT INTO Table_Versions VALUES ('Securities',1),('Index_Composition',1),('Industry_Groups',1),('Security_Types',1)");
			Fixture.Exec("INSERT INTO Hist_Daily VALUES ('BHP','2026-12-04 00:00:00',1,2,0.5,1.5,100,150,3)");
			Fixture.NewServer("20261207.csv", Monday, "20261208.csv", Tuesday);
			DataUpdater updater = new DataUpdater();
			updater.UseLatestDates();
			// The newest stored day is Friday 4 December 2026; MinDate is the following Monday,
			// which is also the first server file, and MaxDate is the newest server file.
			Assert.Equal(new DateTime(2026, 12, 7), updater.MinDate);
			Assert.Equal(new DateTime(2026, 12, 8), updater.MaxDate);
			Assert.False(updater.IsDataUpToDate);
			Assert.True(DataUpdater.IsNewDataAvailable());

			// Once the server's newest day is stored, nothing is left to fetch.
			Fixture.Exec("INSERT INTO Hist_Daily VALUES ('BHP','2026-12-08 00:00:00',1,2,0.5,1.5,100,150,3)");
			updater = new DataUpdater();
			updater.UseLatestDates();
			Assert.True(updater.IsDataUpToDate);
			Assert.False(DataUpdater.IsNewDataAvailable());
		}

		[Fact]
		public void CollectSaysSoWhenTheServerIsDown()
		{
			Fixture.NewDatabase();
			// Points the server at a folder that does not exist.
			Environment.SetEnvironmentVariable("DATA_SERVER_DIR", System.IO.Path.Combine(Fixture.NewFolder(), "none"));
			using (ModalBoxes boxes = new ModalBoxes())
			{
				Collect(boxes, new DateTime(2026, 12, 7), new DateTime(2026, 12, 7));
				Assert.Contains("BullCharts is not currently connected to the server. Please try again later.", boxes.Texts);
			}
		}

		[Fact]
		public void ABadDayFileIsReported_AndItsDayIsNotWritten()
		{
			Fixture.NewDatabase();
			// The second field of the 8 December line is not a number, so that file fails on its
			// first line.
			Fixture.NewServer("20261207.csv", Monday, "20261208.csv", "BHP,45.50,x,45.20,45.90,1,1,1\n");
			DataUpdater updater = new DataUpdater();
			updater.MinDate = new DateTime(2026, 12, 7);
			updater.MaxDate = new DateTime(2026, 12, 9);
			// Nothing exists for 9 December, and the run ends through ExceptionThrown.
			Exception thrown = Run(updater, false);
			Assert.StartsWith("Bad line 1 in 20261208.csv", thrown.Message);
			// Only Monday's two rows remain: 7 December was kept, and 8 December wrote nothing.
			Assert.Equal(new[] {"2"}, Fixture.Rows("SELECT COUNT(*) FROM Hist_Daily"));
		}

		[Fact]
		public void CancelRollsBackTheDay_AndNoMoreDaysArrive()
		{
			Fixture.NewDatabase();
			Fixture.NewServer("20261207.csv", Monday, "20261208.csv", Tuesday);
			DataUpdater updater = new DataUpdater();
			updater.MinDate = new DateTime(2026, 12, 7);
			updater.MaxDate = new DateTime(2026, 12, 8);
			Run(updater, true);
			// No rows are kept even though the report already lists 7 December as downloaded OK,
			// and 8 December never appears in it.
			Assert.Equal(new[] {"0"}, Fixture.Rows("SELECT COUNT(*) FROM Hist_Daily"));
			Assert.Equal("Downloaded daily data for " + new DateTime(2026, 12, 7).ToString("d") + " OK.\r\n", updater.Report);
		}
	}
}
