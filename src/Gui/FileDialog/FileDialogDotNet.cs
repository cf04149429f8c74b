using System.Windows.Forms;

namespace AgentOutlookAddIn.Gui.FileDialog
{
    class FileDialogDotNet : IFileDialog
    {
        private OpenFileDialog dialog;

        public FileDialogDotNet(OpenFileDialog _dialog)
        {
            dialog = _dialog;
        }

        /// <summary>
        /// Returns true only when the user confirms with OK.
        /// </summary>
        public bool ShowDialog()
        {
            // needed to be "" in order to prevent problems in XP that 
            // initial previous value was kept.
            dialog.FileName = string.Empty;
            return dialog.ShowDialog() == DialogResult.OK;
        }

        public string[] FileNames
        {
            get { return dialog.FileNames; }
        }
    }
}
