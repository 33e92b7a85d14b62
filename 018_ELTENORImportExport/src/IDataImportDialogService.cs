namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Interface for a service to query local filing service class
    /// </summary>
    public interface IDataImportDialogService
    {
        /// <summary>
        /// Show import dialog
        /// </summary>
        /// <returns></returns>
        bool ShowDataImportOptionsDialog(DataImportOptions options);
    }
}
