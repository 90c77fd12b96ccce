using System;
using System.Windows.Forms;

namespace BelbeNix.DataManager
{
    /// <summary>
    /// Shows the folder browser dialog.
    /// </summary>
    public class FolderBrowser
    {
        #region Methods
        /// <summary>
        /// Folder Browser dialog.
        /// </summary>
        /// <param name="startLocation">The starting location.</param>
        /// <returns>The results.</returns>
        public static string ShowDialog(string startLocation)
        {
            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();

            folderBrowser.Description = "Select a Directory";
            folderBrowser.RootFolder = Environment.SpecialFolder.Desktop;
            folderBrowser.SelectedPath = startLocation;

            return folderBrowser.ShowDialog() == DialogResult.OK ? folderBrowser.SelectedPath : string.Empty;
        }

        /// <summary>
        /// Folder Browser dialog.
        /// </summary>
        /// <returns>The results.</returns>
        public static string ShowDialog()
        {
            return ShowDialog(string.Empty);
        }
        #endregion
    }
}
