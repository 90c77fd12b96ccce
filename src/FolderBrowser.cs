using System.Windows.Forms.Design;

namespace BelbeNix.DataManager
{
    /// <summary>
    /// Deriving from FolderNameEditor is what gives access to its protected nested folder browser
    /// type, which this class then uses.
    /// </summary>
    public class FolderBrowser : FolderNameEditor
    {
        #region Methods
        /// <summary>
        /// Folder Browser dialog.
        /// </summary>
        /// <param name="startLocation">The starting location.</param>
        /// <returns>The results.</returns>
        public static string ShowDialog(string startLocation)
        {
            // Here the name resolves to the nested FolderNameEditor.FolderBrowser inherited from
            // the base, not to this class. Renaming either one changes which type gets built.
            FolderBrowser folderBrowser = new FolderBrowser();

            folderBrowser.Description = "Select a Directory";
            folderBrowser.StartLocation = FolderBrowserFolder.Desktop;
            folderBrowser.Style = FolderBrowserStyles.ShowTextBox;
            folderBrowser.ShowDialog();

            return folderBrowser.DirectoryPath;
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
