/*
 * Wraps the library DialogService under this app's namespace, also declaring it as the dialog,
 * file-dialog and data-import dialog service.
 */
using ELTENOR.ImportExport;
using ELTENOR.WPFLibrary;
using System.Windows;
using System.Windows.Controls;
using JumpDemoPlus.Service;

namespace JumpDemoPlus.View
{
    public class DialogService : ELTENOR.WPFClientLibrary.DialogService, IDialogService, IFileDialogService, IDataImportDialogService
    {
        public DialogService() : base()
        {
        }
    }
}
