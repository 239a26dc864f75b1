// Stand-in for Microsoft.WindowsAPICodePack.Dialogs, which no registry here serves: only the members
// that FolderBrowserHelper calls, handing the choice on to System.Windows.Forms.FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog _dialog = new FolderBrowserDialog();

        public bool IsFolderPicker { get; set; }

        public string DefaultDirectory { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            _dialog.SelectedPath = DefaultDirectory;
            if (_dialog.ShowDialog() != DialogResult.OK)
            {
                return CommonFileDialogResult.Cancel;
            }

            FileName = _dialog.SelectedPath;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
            _dialog.Dispose();
        }
    }
}
