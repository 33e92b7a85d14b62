using ELTENOR.ImportExport;
using ELTENOR.WPFLibrary;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// The desktop dialogs the client programs open: file and folder pickers, links in the browser
    /// and the data import options dialog. Programs derive from it to add their own dialogs.
    /// </summary>
    public class DialogService : IFileDialogService, IDataImportDialogService
    {
        public DialogService()
        {
        }

        /// <summary>
        /// True while Shift or Ctrl is held, which asks for the extended (optional) steps.
        /// </summary>
        public virtual bool TestExtended()
        {
            return (Keyboard.Modifiers & (ModifierKeys.Shift | ModifierKeys.Control)) != 0;
        }

        public virtual bool ShowOpenFileDialog(string ext, string filter, ref string fileName, string initialDirectory = null)
        {
            var dialog = new OpenFileDialog { DefaultExt = ext, Filter = filter, CheckFileExists = true };
            _SetStart(dialog, fileName, initialDirectory);
            if (dialog.ShowDialog(_Owner) != true)
                return false;
            fileName = dialog.FileName;
            return true;
        }

        public virtual bool ShowOpenMultiFileDialog(string ext, string filter, out string[] fileNames, string initialDirectory = null)
        {
            var dialog = new OpenFileDialog { DefaultExt = ext, Filter = filter, CheckFileExists = true, Multiselect = true };
            _SetStart(dialog, null, initialDirectory);
            fileNames = null;
            if (dialog.ShowDialog(_Owner) != true)
                return false;
            fileNames = dialog.FileNames;
            return true;
        }

        public virtual bool ShowSaveFileDialog(string ext, string filter, ref string fileName, string initialDirectory = null)
        {
            var dialog = new SaveFileDialog { DefaultExt = ext, Filter = filter, AddExtension = true, OverwritePrompt = true };
            _SetStart(dialog, fileName, initialDirectory);
            if (dialog.ShowDialog(_Owner) != true)
                return false;
            fileName = dialog.FileName;
            return true;
        }

        public virtual bool ShowFolderDialog(string description, ref string directory)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = description, SelectedPath = directory ?? "" })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                directory = dialog.SelectedPath;
                return true;
            }
        }

        public virtual void ShowBrowserUrl(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// Shows the import options for the file being loaded; true when the user confirms them.
        /// </summary>
        public virtual bool ShowDataImportOptionsDialog(DataImportOptions options)
        {
            var window = new DataImportOptionsWindow { DataContext = options, Owner = _Owner };
            return window.ShowDialog() == true;
        }

        private static Window _Owner => Application.Current?.MainWindow?.IsVisible == true ? Application.Current.MainWindow : null;

        /// <summary>
        /// The initial directory is used as given; otherwise the dialog starts at the file's folder.
        /// </summary>
        private static void _SetStart(FileDialog dialog, string fileName, string initialDirectory)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                dialog.FileName = Path.GetFileName(fileName);
                if (initialDirectory == null)
                    initialDirectory = Path.GetDirectoryName(fileName);
            }
            if (!string.IsNullOrWhiteSpace(initialDirectory))
                dialog.InitialDirectory = initialDirectory;
        }
    }
}
