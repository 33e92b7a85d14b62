using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// The data import options selected in the GUI
    /// </summary>
    public enum DataImportOptionsUsage
    {
        /// <summary>
        /// None means that no option was selected.
        /// </summary>
        None,
        Left,
        Right,
        Multi,
        Single
    }
}
