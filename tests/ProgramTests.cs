/*
 * Tests which window Main opens for each argument: a Windows Forms timer records the first visible
 * form's type and tab titles, then closes it so Main returns.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BelbeNix.DataManager.Tests
{
	public class ProgramTests
	{
		/// <summary>
		/// Starts the program with the arguments and closes the window it opens, which is returned
		/// as its type name and its tabs.
		/// </summary>
		private static string Start(params string[] args)
		{
			string shown = null;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
					// The null check on shown keeps only the first window seen, so later ticks
					// never overwrite the result or close another form.
					if (form != null && shown == null)
					{
						TabControl tabs = form is FormDataManager ? Fixture.Field<TabControl>(form, "tabControl") : null;
						// Tab titles follow the type name after a colon and are joined by commas,
						// as in FormDataManager:Download; other forms give just the name.
						shown = form.GetType().Name + (tabs == null ? "" : ":" + string.Join(",", tabs.TabPages.Cast<TabPage>().Select(p => p.Text)));
						form.Close();
					}
				};
				timer.Start();
				Program.Main(args);
			}
			return shown;
		}

		[Fact]
		public void StartOpensTheWindowTheArgumentsAskFor()
		{
			Fixture.NewDatabase();
			Assert.Equal("FormDataManager:Backup,Restore,Download,Cache,DataAgent.NET", Start());
			Assert.Equal("FormDataManager:Download", Start("download"));
			Assert.Equal("FormDataManager:Backup,Restore,Cache,DataAgent.NET", Start("nodownload"));
			Assert.Equal("EODDataImporter", Start("import"));
		}
	}
}
