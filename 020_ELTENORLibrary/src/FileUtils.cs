using System;
using System.IO;

namespace ELTENOR.Library
{
    public static class FileUtils
    {
        /// <summary>
        /// File path with the current local time added to the file name, e.g. "log.txt" gives "log-20240131-093005.txt".
        /// </summary>
        public static string TimestampFile(this string filePath)
        {
            string name = Path.GetFileNameWithoutExtension(filePath) + DateTime.Now.ToString("-yyyyMMdd-HHmmss") + Path.GetExtension(filePath);
            return Path.Combine(Path.GetDirectoryName(filePath) ?? "", name);
        }

        /// <summary>
        /// Path relative to basePath (folders end with a separator), or the full path when it is not under basePath's root.
        /// </summary>
        public static string GetRelativePath(string path, string basePath)
        {
            var baseUri = new Uri(Path.GetFullPath(basePath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar);
            var pathUri = new Uri(Path.GetFullPath(path));
            if (baseUri.Scheme != pathUri.Scheme)
                return path;
            string relative = Uri.UnescapeDataString(baseUri.MakeRelativeUri(pathUri).ToString());
            return relative.Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
