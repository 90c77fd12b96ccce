using System.Drawing;
using System.Windows.Forms;


namespace BelbeNix.DataManager
{
	/// <summary>
	/// AppIcon starts null, so forms show the default icon until it is assigned.
	/// </summary>
	public class Preferences
	{
		// Application name, which is the product name of the Assembly.
		public static string AppName = Application.ProductName;

		// Application icon.
		public static Icon AppIcon = null;

		// Registry path to preferences and last-used files.
		public static string RegistryPath = @"Software\CydeTo\DataManager";
	}
}
