using ELTENOR.ImportExport;
using ELTENOR.WPFLibrary;

namespace JumpDemoPlus.Service
{
	/// <summary>
	/// The dialogs the view models open: file, folder and link dialogs, and the data import
	/// options dialog used when loading recording files.
	/// </summary>
	public interface IDialogService : IFileDialogService, IDataImportDialogService
	{
	}
}
