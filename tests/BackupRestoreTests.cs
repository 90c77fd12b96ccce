/*
 * Checks the Backup and Restore pages of FormDataManager against real files. Each test sets up
 * database folders through Fixture and drives the form's controls and click handlers by name. It
 * then checks the message boxes that ModalBoxes collected, the copied files, the DataFolder and
 * registry values, and which tabs remain.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelbeNix.BullSignal;
using Xunit;

namespace BelbeNix.DataManager.Tests
{
	public class BackupRestoreTests
	{
		/// <summary>
		/// Opens on the Backup page with all tabs allowed and Download kept, as Main does when
		/// given no argument.
		/// </summary>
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
				// The stored day is a Friday, and the start date expected below is the Monday
				// after it, so the weekend is skipped.
				Fixture.Exec("INSERT INTO Hist_Daily VALUES ('BHP','2026-12-04 00:00:00',1,2,0.5,1.5,100,150,3)");
				using (FormDataManager form = OpenForm())
				{
					// The five tabs are Backup, Restore, Download, Cache and DataAgent.NET, as the
					// restore test lists them.
					Assert.Equal(5, Fixture.Field<TabControl>(form, "tabControl").TabPages.Count);
					Assert.Equal(new System.DateTime(2026, 12, 7), Fixture.Field<DateTimePicker>(form, "dtMinDate").Value.Date);
				}
				Assert.Empty(boxes.Texts);

				// A fresh folder has no BullStore.mdf, and connections use FailIfMissing, so the
				// database cannot be opened and only Restore is left.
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
			// This subfolder does not exist yet, and the test still expects the backup to complete
			// into it.
			string backup = Path.Combine(Fixture.NewFolder(), "Backup");
			using (ModalBoxes boxes = new ModalBoxes())
			using (FormDataManager form = OpenForm())
			{
				Fixture.Field<TextBox>(form, "backupDestinationFolderTextBox").Text = backup;
				Fixture.Handle(form, "backupButton_Click");
				Assert.Contains("Backup is completed.", boxes.Texts);
			}
			Assert.Equal(File.ReadAllBytes(Path.Combine(database, "BullStore.mdf")), File.ReadAllBytes(Path.Combine(backup, "BullStore.mdf")));
			// Only the log file's presence is checked, since FileCopyManager copies a missing
			// source as an empty file.
			Assert.True(File.Exists(Path.Combine(backup, "BullStore.ldf")));
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Preferences.RegistryPath))
			{
				Assert.Equal(backup, key.GetValue("BackupDestination"));
			}
		}

		/// <summary>
		/// Restores BullStore.mdf and BullStore.ldf from the backup folder into the folder, and
		/// returns the form's tabs.
		/// </summary>
		private static string Restore(FormDataManager form, string backup, string folder)
		{
			Fixture.Field<TextBox>(form, "restoreDataFileTextBox").Text = Path.Combine(backup, "BullStore.mdf");
			Fixture.Field<TextBox>(form, "restoreLogFileTextBox").Text = Path.Combine(backup, "BullStore.ldf");
			Fixture.Field<TextBox>(form, "restoreFolderTextBox").Text = folder;
			Fixture.Handle(form, "restoreButton_Click");
			// The tab titles are joined with commas, so a whole tab set is compared as one string.
			return string.Join(",", Fixture.Field<TabControl>(form, "tabControl").TabPages.Cast<TabPage>().Select(p => p.Text));
		}

		[Fact]
		public void RestoreAttachesTheCopy_AndBringsTheOtherTabsBack_ButNotInSingleModeOrWithoutDownload()
		{
			string backup = Fixture.NewDatabase();
			Fixture.Exec("INSERT INTO Hist_Daily VALUES ('BHP','2026-12-04 00:00:00',1,2,0.5,1.5,100,150,3)");
			// Restore throws on a log file that does not exist, so an empty one is written beside
			// the data file.
			File.WriteAllText(Path.Combine(backup, "BullStore.ldf"), "");
			// An empty DataFolder starts the form with only Restore, so the tabs that come back
			// after the restore show that it worked.
			BullStore.DataFolder = Fixture.NewFolder();
			string restored = Path.Combine(Fixture.NewFolder(), "Restored");
			using (ModalBoxes boxes = new ModalBoxes())
			{
				using (FormDataManager form = OpenForm())
				{
					Assert.Equal("Backup,Restore,Download,Cache,DataAgent.NET", Restore(form, backup, restored));
					Assert.Contains("Restoration is completed.", boxes.Texts);
				}
				// RestoreManager.OnCopied writes the target folder to DataFolder, so later
				// connections open the copy, which still holds the BHP row.
				Assert.Equal(restored, BullStore.DataFolder);
				Assert.Equal(new[] {"BHP|1.5"}, Fixture.Rows("SELECT Symbol, [Close] FROM Hist_Daily"));

				// In single mode the form keeps Restore alone, even after a restore succeeds.
				using (FormDataManager form = new FormDataManager(FormDataManager.Page.RESTOREPAGE, true, false))
				{
					Assert.Equal("Restore", Restore(form, backup, Fixture.NewFolder()));
				}
				BullStore.DataFolder = Fixture.NewFolder();
				// With nodownload set, the tabs that come back after the restore leave out
				// Download.
				using (FormDataManager form = new FormDataManager(FormDataManager.Page.BACKUPPAGE, false, true))
				{
					Assert.Equal("Backup,Restore,Cache,DataAgent.NET", Restore(form, backup, Fixture.NewFolder()));
				}
			}
		}

		/// <summary>
		/// A folder in the place of BullStore.ldf makes the copy fail, which ends as a cancel does.
		/// </summary>
		[Fact]
		public void AFailedCopyIsNotReportedAsCompleted()
		{
			string database = Fixture.NewDatabase();
			string backup = Fixture.NewFolder();
			// The data file is copied first, so the failure comes part way through, when
			// File.Create meets the directory at the log target.
			Directory.CreateDirectory(Path.Combine(backup, "BullStore.ldf"));
			using (ModalBoxes boxes = new ModalBoxes())
			using (FormDataManager form = OpenForm())
			{
				Fixture.Field<TextBox>(form, "backupDestinationFolderTextBox").Text = backup;
				Fixture.Handle(form, "backupButton_Click");
				Assert.DoesNotContain("Backup is completed.", boxes.Texts);

				// Restoring from the database folder into the backup folder runs into the same
				// directory at the log target.
				File.WriteAllText(Path.Combine(database, "BullStore.ldf"), "");
				Restore(form, database, backup);
				Assert.DoesNotContain("Restoration is completed.", boxes.Texts);
			}
			// OnCopied never ran, so DataFolder still names the original database folder.
			Assert.Equal(database, BullStore.DataFolder);
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Preferences.RegistryPath))
			{
				// Neither folder is remembered after a failed copy.
				Assert.NotEqual(backup, key.GetValue("BackupDestination"));
				Assert.NotEqual(backup, key.GetValue("RestoreDestination"));
			}
		}

		[Fact]
		public void EmptyOrMissingInputIsRefusedWithTheFormsMessages()
		{
			Fixture.NewDatabase();
			using (ModalBoxes boxes = new ModalBoxes())
			using (FormDataManager form = OpenForm())
			{
				// A single space is refused as empty, so the form trims the folder before checking
				// it.
				Fixture.Field<TextBox>(form, "backupDestinationFolderTextBox").Text = " ";
				Fixture.Handle(form, "backupButton_Click");
				Assert.Contains("The database could not be backed up.\r\n\r\nReason:Destination folder cannot be empty.", boxes.Texts);

				Fixture.Field<TextBox>(form, "restoreDataFileTextBox").Text = "";
				Fixture.Handle(form, "restoreButton_Click");
				Assert.Contains("The database could not be restored.\r\n\r\nReason:\r\nData File cannot be empty.", boxes.Texts);

				string missing = Path.Combine(Fixture.NewFolder(), "None.mdf");
				// The file does not exist, so RestoreManager.Restore throws before any copy
				// starts, and its message ends the form's reason text.
				Fixture.Field<TextBox>(form, "restoreDataFileTextBox").Text = missing;
				Fixture.Field<TextBox>(form, "restoreLogFileTextBox").Text = missing;
				Fixture.Field<TextBox>(form, "restoreFolderTextBox").Text = Fixture.NewFolder();
				Fixture.Handle(form, "restoreButton_Click");
				Assert.Contains("The database could not be restored.\r\n\r\nReason:\r\nThe file is missing: " + missing, boxes.Texts);
				// The button is enabled again after the refusal, so the user can try again.
				Assert.True(Fixture.Field<Button>(form, "restoreButton").Enabled);
			}
		}
	}
}
