using System;
using System.Windows.Forms;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Starts the Data Manager. No argument shows every tab; a page name (backup, restore,
	/// download, cache) shows only that page, and the form refuses agent there; nodownload drops
	/// the Download tab; import starts the EOD importer instead.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			FormDataManager.Page page = FormDataManager.Page.BACKUPPAGE;
			bool singleMode = false;
			bool nodownload = false;
			foreach (string arg in args)
			{
				if (arg == "import")
				{
					Application.Run(new EODDataImporter());
					return;
				}
				if (arg == "nodownload")
				{
					nodownload = true;
				}
				else
				{
					page = (FormDataManager.Page)Enum.Parse(typeof(FormDataManager.Page), arg + "PAGE", true);
					singleMode = true;
				}
			}
			Application.Run(new FormDataManager(page, singleMode, nodownload));
		}
	}
}
