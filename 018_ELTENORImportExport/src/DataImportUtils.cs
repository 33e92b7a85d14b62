using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Helpers for building data source strings for imported files.
    /// </summary>
    public static class DataImportUtils
    {
        /// <summary>
        /// Generate a file data source based on filetype and original data source. e.g  "File,Bsf;Force=200,0,0,0"
        /// </summary>
        /// <param name="fileType">The filetype for archive </param>
        /// <param name="origDataSource">The merging (optional) existing data source</param>
        /// <returns>The resulting data source</returns>
        public static string GenerateFileDataSource(string fileType, string origDataSource = null)
        {
            string result = "File," + fileType;

            if (string.IsNullOrWhiteSpace(origDataSource)) return result;

            // A prefix match avoids adding "File,<type>" twice when the source already begins with
            // it.
            if (origDataSource.StartsWith(result)) return origDataSource;

            return result + ";" + origDataSource;
        }
    }
}
