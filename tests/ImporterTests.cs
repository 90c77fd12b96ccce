using System.IO;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using Xunit;

namespace BelbeNix.DataManager.Tests
{
	public class ImporterTests
	{
		// Step 3 opens on the first format, yyyyMMdd, which the yyMMdd dates of these files don't fit.
		private const string DateFormatPrompt = "Date format is invalid. Please select a correct format.";

		/// <summary>
		/// Walks the importer's steps over a comma file with a header line and imports it.
		/// </summary>
		private static void Import(ModalBoxes boxes, string lines)
		{
			string file = Path.Combine(Fixture.NewFolder(), "eod.csv");
			File.WriteAllText(file, "Symbol,Date,Open,High,Low,Close,Volume\n" + lines);
			using (EODDataImporter importer = new EODDataImporter())
			{
				Fixture.Field<TextBox>(importer, "_dataImporterFilePathTextBox").Text = file;
				Fixture.Field<CheckBox>(importer, "_dataImporterSkip1stLineSelect").Checked = true;
				Fixture.Handle(importer, "_dataImporterNextButton_Click");
				Assert.True(Fixture.Field<RadioButton>(importer, "_commaButton").Checked);
				Fixture.Handle(importer, "_dataImporterNextButton_Click");
				Fixture.Field<ComboBox>(importer, "_dataImporterDateFormatComboBox").SelectedIndex = 1;
				Assert.True(Fixture.Field<Button>(importer, "_startImportButton").Enabled);
				importer.GetType().GetMethod("_ImporterThread", System.Reflection.BindingFlags.NonPublic
					| System.Reflection.BindingFlags.Instance).Invoke(importer, null);
			}
		}

		[Fact]
		public void ImportWritesEveryLineWithTheChosenDateFormat()
		{
			Fixture.NewDatabase();
			using (ModalBoxes boxes = new ModalBoxes())
			{
				Import(boxes, "ANZ,261201,25.10,25.50,25.00,25.40,100000\nANZ,261202,25.40,25.60,25.20,25.30,90000\nTLS,261201,4.00,4.10,3.95,4.05,500000\n");
				Assert.Equal(new[] {DateFormatPrompt, "Import completed."}, boxes.Texts);
			}
			Assert.Equal(new[] {"ANZ|2026-12-01|25.1|25.5|25|25.4|100000|0|0", "ANZ|2026-12-02|25.4|25.6|25.2|25.3|90000|0|0",
				"TLS|2026-12-01|4|4.1|3.95|4.05|500000|0|0"},
				Fixture.Rows("SELECT Symbol, date([Date]), [Open], High, Low, [Close], Volume, Value, Trades FROM Hist_Daily ORDER BY Symbol, [Date]"));
		}

		[Fact]
		public void ABadLineRollsTheWholeFileBack()
		{
			Fixture.NewDatabase();
			Fixture.Exec("INSERT INTO Hist_Daily VALUES ('ANZ','2026-12-01 00:00:00',1,2,0.5,1.5,100,150,3)");
			using (ModalBoxes boxes = new ModalBoxes())
			{
				Import(boxes, "ANZ,261201,25.10,25.50,25.00,25.40,100000\nNAB,261201,30.00,30.50,29.80,abc,80000\n");
				Assert.Equal(new[] {DateFormatPrompt, "A problem occured while importing data:\r\nInvalid Close Price!"}, boxes.Texts);
			}
			Assert.Equal(new[] {"ANZ|1.5"}, Fixture.Rows("SELECT Symbol, [Close] FROM Hist_Daily"));
		}

		[Fact]
		public void ClearIntradayCacheEmptiesTheCacheFolder()
		{
			Fixture.NewDatabase();
			System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Fixture.NewFolder());
			Directory.CreateDirectory(Path.Combine(CacheManager.CacheFolder, "BHP"));
			File.WriteAllText(Path.Combine(CacheManager.CacheFolder, "a.dat"), "1");
			File.WriteAllText(Path.Combine(CacheManager.CacheFolder, "BHP", "b.dat"), "2");
			using (ModalBoxes boxes = new ModalBoxes())
			using (FormDataManager form = new FormDataManager(FormDataManager.Page.CACHEPAGE, true, false))
			{
				boxes.Answer = DialogResult.Yes;
				Fixture.Handle(form, "clearIntradayCacheButton_Click");
				Assert.Contains("2 file(s) deleted from the intraday cache.", boxes.Texts);
			}
			Assert.Empty(Directory.GetFiles(CacheManager.CacheFolder, "*", SearchOption.AllDirectories));
		}
	}
}
