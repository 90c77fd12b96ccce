/*
 * Drives the EOD CSV importer wizard through its private handlers. Open writes a comma file with a
 * header line and reaches step 2; Import moves on to step 3, picks the yyMMdd date format and
 * starts the import while pumping messages. ModalBoxes answers and records every message box, so
 * each test checks the box texts in order and then the Hist_Daily rows. The last test instead
 * checks that the data manager's cache page empties the intraday cache folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using Xunit;

namespace BelbeNix.DataManager.Tests
{
	public class ImporterTests
	{
		// Step 3 opens on the first format, yyyyMMdd, which the yyMMdd dates of these files don't fit.
		private const string DateFormatPrompt = "Date format is invalid. Please select a correct format.";
		private const string Header = "Symbol,Date,Open,High,Low,Close,Volume";

		/// <summary>
		/// Shows the importer and takes it from step 1 to step 2 over a comma file with a header line.
		/// </summary>
		private static EODDataImporter Open(string header, string lines)
		{
			string file = Path.Combine(Fixture.NewFolder(), "eod.csv");
			// The header goes first, matching the skip-first-line box checked below.
			File.WriteAllText(file, header + "\n" + lines);
			EODDataImporter importer = new EODDataImporter();
			importer.Show();
			Fixture.Field<TextBox>(importer, "_dataImporterFilePathTextBox").Text = file;
			Fixture.Field<CheckBox>(importer, "_dataImporterSkip1stLineSelect").Checked = true;
			Fixture.Handle(importer, "_dataImporterNextButton_Click");
			// The comma separator is picked up from the file on reaching step 2.
			Assert.True(Fixture.Field<RadioButton>(importer, "_commaButton").Checked);
			return importer;
		}

		/// <summary>
		/// Goes on to step 3, picks yyMMdd and clicks Start Import, with cross-thread calls refused.
		/// Messages are pumped until the import ends: the form closes once it is completed, and
		/// Start Import comes back after a failure.
		/// </summary>
		private static void Import(ModalBoxes boxes, EODDataImporter importer)
		{
			Fixture.Handle(importer, "_dataImporterNextButton_Click");
			// Index 1 is yyMMdd, which reads 261201 as 2026-12-01.
			Fixture.Field<ComboBox>(importer, "_dataImporterDateFormatComboBox").SelectedIndex = 1;
			Button start = Fixture.Field<Button>(importer, "_startImportButton");
			Assert.True(start.Enabled);
			// While the import runs, any control touched from a worker thread throws; finally sets
			// this back to false for the tests that follow.
			Control.CheckForIllegalCrossThreadCalls = true;
			try
			{
				Fixture.Handle(importer, "_startImportButton_Click");
				DateTime end = DateTime.Now.AddSeconds(20);
				// Pumps until the form hides on success, or until Start Import is enabled again
				// with no completion box after a failure, or until 20 seconds pass.
				while (importer.Visible && !(start.Enabled && !boxes.Texts.Contains("Import completed.")) && DateTime.Now < end)
				{
					Application.DoEvents();
				}
			}
			finally
			{
				Control.CheckForIllegalCrossThreadCalls = false;
			}
		}

		[Fact]
		public void ImportWritesEveryLineWithTheChosenDateFormat()
		{
			Fixture.NewDatabase();
			using (ModalBoxes boxes = new ModalBoxes())
			using (EODDataImporter importer = Open(Header, "ANZ,261201,25.10,25.50,25.00,25.40,100000\nANZ,261202,25.40,25.60,25.20,25.30,90000\nTLS,261201,4.00,4.10,3.95,4.05,500000\n"))
			{
				Import(boxes, importer);
				Assert.Equal(new[] {DateFormatPrompt, "Import completed."}, boxes.Texts);
			}
			// Value and Trades are 0 because the file has no columns for them.
			Assert.Equal(new[] {"ANZ|2026-12-01|25.1|25.5|25|25.4|100000|0|0", "ANZ|2026-12-02|25.4|25.6|25.2|25.3|90000|0|0",
				"TLS|2026-12-01|4|4.1|3.95|4.05|500000|0|0"},
				Fixture.Rows("SELECT Symbol, date([Date]), [Open], High, Low, [Close], Volume, Value, Trades FROM Hist_Daily ORDER BY Symbol, [Date]"));
		}

		[Fact]
		public void ABadLineRollsTheWholeFileBack()
		{
			Fixture.NewDatabase();
			// An existing ANZ row for 1 December with a close of 1.5.
			Fixture.Exec("INSERT INTO Hist_Daily VALUES ('ANZ','2026-12-01 00:00:00',1,2,0.5,1.5,100,150,3)");
			using (ModalBoxes boxes = new ModalBoxes())
			using (EODDataImporter importer = Open(Header, "ANZ,261201,25.10,25.50,25.00,25.40,100000\nNAB,261201,30.00,30.50,29.80,abc,80000\n"))
			{
				Import(boxes, importer);
				Assert.Equal(new[] {DateFormatPrompt, "A problem occured while importing data:\r\nInvalid Close Price!"}, boxes.Texts);
			}
			// The ANZ line comes before the failing NAB line, yet only the original row remains,
			// unchanged.
			Assert.Equal(new[] {"ANZ|1.5"}, Fixture.Rows("SELECT Symbol, [Close] FROM Hist_Daily"));
		}

		/// <summary>
		/// Step 2 over lines with a column to skip at each end and no volume.
		/// </summary>
		[Fact]
		public void TheFieldsPickedInStep2DecideNextAndTheColumns_AndVolumeMayBeLeftOut()
		{
			Fixture.NewDatabase();
			using (ModalBoxes boxes = new ModalBoxes())
			using (EODDataImporter importer = Open("No,Symbol,Date,Open,High,Low,Close,Note", "1,ANZ,261201,25.10,25.50,25.00,25.40,x\n"))
			{
				ListBox available = Fixture.Field<ListBox>(importer, "_dataImporterAvailableList");
				ListBox selected = Fixture.Field<ListBox>(importer, "_dataImporterSelectedList");
				Button next = Fixture.Field<Button>(importer, "_dataImporterNextButton");
				// Next starts disabled for this eight-column file.
				Assert.False(next.Enabled);

				// Adds three <Skip> entries at selected positions 0, 7 and 8; the two removals
				// below then take out Volume and one <Skip>, leaving the list asserted.
				foreach (int before in new[] {0, 7, 8})
				{
					available.SelectedIndex = available.Items.IndexOf("<Skip>");
					selected.SelectedIndex = before;
					Fixture.Handle(importer, "_dataImporterSelectButton_Click");
				}
				// Removing Volume leaves the <Skip> above it selected, which goes next.
				selected.SelectedIndex = selected.Items.IndexOf("Volume");
				Fixture.Handle(importer, "_dataImporterRemoveButton_Click");
				Fixture.Handle(importer, "_dataImporterRemoveButton_Click");
				Assert.Equal("<Skip>,Symbol,Date,Open,High,Low,Close,<Skip>", string.Join(",", selected.Items.Cast<string>()));
				Assert.True(next.Enabled);
				Import(boxes, importer);
				Assert.Equal(new[] {DateFormatPrompt, "Import completed."}, boxes.Texts);
			}
			// Volume is 0 because no column was picked for it.
			Assert.Equal(new[] {"ANZ|2026-12-01|25.4|0"}, Fixture.Rows("SELECT Symbol, date([Date]), [Close], Volume FROM Hist_Daily"));
		}

		[Fact]
		public void ClearIntradayCacheEmptiesTheCacheFolder()
		{
			Fixture.NewDatabase();
			// Points XDG_DATA_HOME at a new folder before any cache path is used.
			System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Fixture.NewFolder());
			Directory.CreateDirectory(Path.Combine(CacheManager.CacheFolder, "BHP"));
			File.WriteAllText(Path.Combine(CacheManager.CacheFolder, "a.dat"), "1");
			// One file sits in a symbol subfolder, and it counts toward the two deleted.
			File.WriteAllText(Path.Combine(CacheManager.CacheFolder, "BHP", "b.dat"), "2");
			using (ModalBoxes boxes = new ModalBoxes())
			using (FormDataManager form = new FormDataManager(FormDataManager.Page.CACHEPAGE, true, false))
			{
				// Yes answers the confirmation box, so the delete goes ahead.
				boxes.Answer = DialogResult.Yes;
				Fixture.Handle(form, "clearIntradayCacheButton_Click");
				Assert.Contains("2 file(s) deleted from the intraday cache.", boxes.Texts);
			}
			// Only files are checked; the BHP subfolder itself may remain.
			Assert.Empty(Directory.GetFiles(CacheManager.CacheFolder, "*", SearchOption.AllDirectories));
		}
	}
}
