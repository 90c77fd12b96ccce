using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using Xunit;

namespace BelbeNix.DataManager.Tests
{
	public class BackupRestoreTests
	{
		private static FormDataManager OpenForm()
		{
			return new FormDataManager(FormDataManager.Page.BACKUPPAGE, false, false);
		}

		[Fact]
		public void WindowOpensWithEveryTabOnADatabase_AndOnlyRestoreWithoutOne()
		{
			using (ModalBoxes boxes = new ModalBoxes())
			{
				Fixture.NewDatabase();
				Fixture.Exec("INSERT INTO Hist_Daily VALUES ('BHP','2026-12-04 00:00:00',1,2,0.5,1.5,100,150,3)");
				using (FormDataManager form = OpenForm())
				{
					Assert.Equal(5, Fixture.Field<TabControl>(form, "tabControl").TabPages.Count);
					Assert.Equal(new System.DateTime(2026, 12, 7), Fixture.Field<DateTimePicker>(form, "dtMinDate").Value.Date);
				}
				Assert.Empty(boxes.Texts);

				BullStore.DataFolder = Fixture.NewFolder();
				using (FormDataManager form = OpenForm())
				{
					TabControl tabs = Fixture.Field<TabControl>(form, "tabControl");
					Assert.Equal("Restore", Assert.Single(tabs.TabPages.Cast<TabPage>()).Text);
				}
				Assert.Contains("Cannot access BullStore database. Only 'Restore' page will be visible.", boxes.All);
			}
		}

		[Fact]
		public void BackupCopiesTheDatabaseIntoTheFolder()
		{
			string database = Fixture.NewDatabase();
			Fixture.Exec("INSERT INTO Hist_Daily VALUES ('BHP','2026-12-04 00:00:00',1,2,0.5,1.5,100,150,3)");
			string backup = Path.Combine(Fixture.NewFolder(), "Backup");
			using (ModalBoxes boxes = new ModalBoxes())
			using (FormDataManager form = OpenForm())
			{
				Fixture.Field<TextBox>(form, "backupDestinationFolderTextBox").Text = backup;
				Fixture.Handle(form, "backupButton_Click");
				Assert.Contains("Backup is completed.", boxes.Texts);
			}
			Assert.Equal(File.ReadAllBytes(Path.Combine(database, "BullStore.mdf")), File.ReadAllBytes(Path.Combine(backup, "BullStore.mdf")));
			Assert.True(File.Exists(Path.Combine(backup, "BullStore.ldf")));
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Preferences.RegistryPath))
			{
				Assert.Equal(backup, key.GetValue("BackupDestination"));
			}
		}

		[Fact]
		public void RestoreAttachesTheCopy_AndBringsTheOtherTabsBack()
		{
			string backup = Fixture.NewDatabase();
			Fixture.Exec("INSERT INTO Hist_Daily VALUES ('BHP','2026-12-04 00:00:00',1,2,0.5,1.5,100,150,3)");
			File.WriteAllText(Path.Combine(backup, "BullStore.ldf"), "");
			BullStore.DataFolder = Fixture.NewFolder();
			string restored = Path.Combine(Fixture.NewFolder(), "Restored");
			using (ModalBoxes boxes = new ModalBoxes())
			using (FormDataManager form = OpenForm())
			{
				Fixture.Field<TextBox>(form, "restoreDataFileTextBox").Text = Path.Combine(backup, "BullStore.mdf");
				Fixture.Field<TextBox>(form, "restoreLogFileTextBox").Text = Path.Combine(backup, "BullStore.ldf");
				Fixture.Field<TextBox>(form, "restoreFolderTextBox").Text = restored;
				Fixture.Handle(form, "restoreButton_Click");
				Assert.Contains("Restoration is completed.", boxes.Texts);
				Assert.Equal(5, Fixture.Field<TabControl>(form, "tabControl").TabPages.Count);
			}
			Assert.Equal(restored, BullStore.DataFolder);
			Assert.Equal(new[] {"BHP|1.5"}, Fixture.Rows("SELECT Symbol, [Close] FROM Hist_Daily"));
		}

		[Fact]
		public void EmptyOrMissingInputIsRefusedWithTheFormsMessages()
		{
			Fixture.NewDatabase();
			using (ModalBoxes boxes = new ModalBoxes())
			using (FormDataManager form = OpenForm())
			{
				Fixture.Field<TextBox>(form, "backupDestinationFolderTextBox").Text = " ";
				Fixture.Handle(form, "backupButton_Click");
				Assert.Contains("The database could not be backed up.\r\n\r\nReason:Destination folder cannot be empty.", boxes.Texts);

				Fixture.Field<TextBox>(form, "restoreDataFileTextBox").Text = "";
				Fixture.Handle(form, "restoreButton_Click");
				Assert.Contains("The database could not be restored.\r\n\r\nReason:\r\nData File cannot be empty.", boxes.Texts);

				string missing = Path.Combine(Fixture.NewFolder(), "None.mdf");
				Fixture.Field<TextBox>(form, "restoreDataFileTextBox").Text = missing;
				Fixture.Field<TextBox>(form, "restoreLogFileTextBox").Text = missing;
				Fixture.Field<TextBox>(form, "restoreFolderTextBox").Text = Fixture.NewFolder();
				Fixture.Handle(form, "restoreButton_Click");
				Assert.Contains("The database could not be restored.\r\n\r\nReason:\r\nThe file is missing: " + missing, boxes.Texts);
				Assert.True(Fixture.Field<Button>(form, "restoreButton").Enabled);
			}
		}
	}
}
