/*
 * Loads the additional tables (Securities, Index_Composition, Industry_Groups, Security_Types)
 * from CSV files that each start with a header line, and checks how Table_Versions decides whether
 * the schema needs updating. RunCollect wraps a one-day DataUpdater in MultiTaskUpdater, waits for
 * it to end and returns its report. BullStoreTableUpdater is also run on its own for a single
 * table.
 */
using System;
using System.IO;
using System.Threading;
using BelbeNix.Utils;
using Xunit;

namespace BelbeNix.DataManager.Tests
{
	public class TableTests
	{
		private static string RunCollect(bool rebuild)
		{
			DataUpdater dataUpdater = new DataUpdater();
			dataUpdater.MinDate = dataUpdater.MaxDate = new DateTime(2026, 12, 7);
			// rebuild is passed as the last argument, and the first test shows it decides whether
			// rows the server dropped are removed.
			MultiTaskUpdater updater = new MultiTaskUpdater(dataUpdater, true, rebuild);
			Exception thrown = null;
			ManualResetEvent ended = new ManualResetEvent(false);
			updater.UpdateComplete += delegate { ended.Set(); };
			updater.ExceptionThrown += delegate(object sender, ExceptionEventArgs e) { thrown = e.Exception; ended.Set(); };
			updater.StartUpdate();
			// Waits up to 20 seconds; a failure raises ExceptionThrown, which ends the wait but
			// fails the next check.
			Assert.True(ended.WaitOne(20000));
			Assert.Null(thrown);
			return updater.Report;
		}

		[Fact]
		public void CollectLoadsTheAdditionalTables_AndARebuildReplacesTheirRows()
		{
			Fixture.NewDatabase();
			string server = Fixture.NewServer("20261207.csv", "BHP,1,2,0.5,1.5,100,150,3\n",
				"Securities.csv", "Symbol,Name,Security_Type,Industry_Group\nBHP,BHP Group,ORD,MAT\nCBA,Commonwealth Bank,ORD,FIN\n",
				"IndexComposition.csv", "Index_Symbol,Symbol\nXJO,BHP\nXJO,CBA\n",
				"IndustryGroups.csv", "Industry_Group,Name\nMAT,Materials\nFIN,Financials\n",
				"SecurityTypes.csv", "Security_Type,Name\nORD,Ordinary shares\n");
			Assert.True(MultiTaskUpdater.SchemaNeedsUpdating());

			string report = RunCollect(false);
			// Row counts leave out the header line, so two data lines give 2 rows.
			Assert.Contains("Downloaded Securities (2 rows) OK.\r\nDownloaded Index Composition (2 rows) OK.\r\n"
				+ "Downloaded Industry Groups (2 rows) OK.\r\nDownloaded Security Types (1 rows) OK.\r\n", report);
			Assert.Equal(new[] {"BHP|BHP Group|ORD|MAT", "CBA|Commonwealth Bank|ORD|FIN"}, Fixture.Rows("SELECT * FROM Securities ORDER BY Symbol"));
			Assert.Equal(new[] {"XJO|CBA"}, Fixture.Rows("SELECT * FROM Index_Composition WHERE Symbol='CBA'"));
			// Data_Chains is there from the new database, and the collect writes the other four.
			Assert.Equal(new[] {"Data_Chains|1", "Index_Composition|1", "Industry_Groups|1", "Securities|1", "Security_Types|1"},
				Fixture.Rows("SELECT * FROM Table_Versions ORDER BY Table_Name"));
			Assert.False(MultiTaskUpdater.SchemaNeedsUpdating());

			// Without a rebuild a row the server dropped stays; a rebuild leaves only the server's rows.
			File.WriteAllText(Path.Combine(server, "Securities.csv"), "Symbol,Name,Security_Type,Industry_Group\nBHP,BHP Limited,ORD,MAT\n");
			RunCollect(false);
			// Without a rebuild, BHP's name is updated and CBA stays even though the file no
			// longer has it.
			Assert.Equal(new[] {"BHP|BHP Limited", "CBA|Commonwealth Bank"}, Fixture.Rows("SELECT Symbol, Name FROM Securities ORDER BY Symbol"));
			RunCollect(true);
			Assert.Equal(new[] {"BHP|BHP Limited"}, Fixture.Rows("SELECT Symbol, Name FROM Securities"));
		}

		[Fact]
		public void SchemaNeedsUpdatingWhenAVersionRowIsMissingOrStale()
		{
			Fixture.NewDatabase();
			Assert.True(MultiTaskUpdater.SchemaNeedsUpdating());
			// The Other row, whatever its version, does not stop the check from passing.
			Fixture.Exec("INSERT INTO Table_Versions VALUES ('Securities',1),('Index_Composition',1),('Industry_Groups',1),('Security_Types',1),('Other',7)");
			Assert.False(MultiTaskUpdater.SchemaNeedsUpdating());
			// A stale Data_Chains version makes the schema need updating again.
			Fixture.Exec("UPDATE Table_Versions SET Schema_Version=0 WHERE Table_Name='Data_Chains'");
			Assert.True(MultiTaskUpdater.SchemaNeedsUpdating());
		}

		[Fact]
		public void AStaleTableIsRecreated_AndAMissingTableFileIsReported()
		{
			Fixture.NewDatabase();
			// A Security_Types table with a different column, at version 0.
			Fixture.Exec("CREATE TABLE Security_Types (Old TEXT); INSERT INTO Table_Versions VALUES ('Security_Types',0)");
			string server = Fixture.NewServer("SecurityTypes.csv", "Security_Type,Name\nORD,Ordinary shares\n");
			BullStoreTableUpdater updater = new BullStoreTableUpdater(new SecurityTypes(), false);
			Exception thrown = null;
			updater.ExceptionThrown += delegate(object sender, ExceptionEventArgs e) { thrown = e.Exception; };
			// The exception is checked straight after StartUpdate, so the update runs to its end
			// on this thread here.
			updater.StartUpdate();
			Assert.Null(thrown);
			// The table now has the file's two columns and its row, so it was recreated.
			Assert.Equal(new[] {"ORD|Ordinary shares"}, Fixture.Rows("SELECT * FROM Security_Types"));
			Assert.Equal(new[] {"1"}, Fixture.Rows("SELECT Schema_Version FROM Table_Versions WHERE Table_Name='Security_Types'"));

			File.Delete(Path.Combine(server, "SecurityTypes.csv"));
			updater.StartUpdate();
			// The missing file comes back through ExceptionThrown, and the rows from the previous
			// load stay.
			Assert.IsType<FileNotFoundException>(thrown);
			Assert.Equal(new[] {"ORD|Ordinary shares"}, Fixture.Rows("SELECT * FROM Security_Types"));
		}
	}
}
