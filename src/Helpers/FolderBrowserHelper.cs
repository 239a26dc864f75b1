/*
 * Shows a folder picker and returns the chosen folder's path, or an empty string on cancel; a null
 * or empty default path leaves the dialog's starting folder as it is.
 */
using Microsoft.WindowsAPICodePack.Dialogs;

namespace JP_LPR_Server.Helpers
{
    public static class FolderBrowserHelper
    {
        public static string OpenFolderDialog(string defaultPath)
        {
            var folder = string.Empty;

            using (var dialog = new CommonOpenFileDialog())
            {
                dialog.IsFolderPicker = true;

                if (!string.IsNullOrEmpty(defaultPath))
                {
                    dialog.DefaultDirectory = defaultPath;
                }

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    folder = dialog.FileName;
                }
            }

            return folder;
        }
    }
}
