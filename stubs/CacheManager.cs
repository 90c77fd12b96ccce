// Stand-in for the maker's intraday cache manager: the cache is the folder
// CydeTo/IntradayCache under the user's local application data.
using System;
using System.IO;
using System.Windows.Forms;

namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Clears the intraday cache.
	/// </summary>
	public class CacheManager
	{
		public static string CacheFolder
		{
			get
			{
				return Path.Combine(Path.Combine(Environment.GetFolderPath(
					Environment.SpecialFolder.LocalApplicationData), "CydeTo"), "IntradayCache");
			}
		}

		/// <summary>
		/// Asks, then deletes the files of the cache and says how many went.
		/// </summary>
		public static void PromptClearCache()
		{
			if (MessageBox.Show("Clear the intraday cache?", Application.ProductName,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			int count = 0;
			if (Directory.Exists(CacheFolder))
			{
				foreach (string file in Directory.GetFiles(CacheFolder, "*", SearchOption.AllDirectories))
				{
					File.Delete(file);
					count++;
				}
			}
			MessageBox.Show(count + " file(s) deleted from the intraday cache.", Application.ProductName,
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
