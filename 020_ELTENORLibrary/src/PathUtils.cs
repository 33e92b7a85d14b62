/*
 * Helpers that check write access to a directory and manage one temp folder per container name.
 * CreateTempFolder builds the folder under local app data or under the system temp path, and can
 * fall back to the other location when the first fails. It checks the folder is writable, deletes
 * the files in a folder that already existed, and caches the path so later calls return it
 * directly. FailedTempFolder drops a cached entry so the next call builds the folder again.
 * CleanTempFolders empties every cached folder and clears the cache. All cache access happens
 * under one static lock.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ELTENOR.Library
{
    public static class PathUtils
    {
        public static bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
        {
            try
            {
                // Creates a randomly named file with DeleteOnClose to prove write access; the file
                // is removed when the stream is disposed.
                using (FileStream fs = File.Create(
                    Path.Combine(dirPath, Path.GetRandomFileName()),
                    1,
                    FileOptions.DeleteOnClose))
                { }
                return true;
            }
            catch
            {
                // With throwIfFails true the original exception is rethrown, so the caller sees
                // the cause.
                if (throwIfFails)
                    throw;
                else
                    return false;
            }
        }

        private static Locker _Locker = new Locker(nameof(PathUtils));
        private static Dictionary<string, string> _TempFolders = new Dictionary<string, string>();
        private const string TEMP_FOLDER = "ELTENOR\\Temp";

        private static void _CleanTempFolder(string folder, bool deleteFolder)
        {
            try
            {
                // Only top-level files are deleted; subdirectories are left, and a file that fails
                // to delete is skipped.
                foreach (var file in System.IO.Directory.GetFiles(folder))
                {
                    try
                    {
                        if (System.IO.File.Exists(file))
                            System.IO.File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static string _CreateTempFolder(string container, bool useAppFolder)
        {
            // With useAppFolder the path is LocalApplicationData\ELTENOR\Temp\<container>-<app
            // id>; otherwise it is a prefixed name under the system temp path.
            string dir = System.IO.Path.Combine(useAppFolder ?
                System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TEMP_FOLDER)
                    : System.IO.Path.GetTempPath(), useAppFolder ? container + "-" + ELTENOR.Library.Utils.AppInfo.ValidAppId : "LorreTra-" + container + "-" + ELTENOR.Library.Utils.AppInfo.ValidAppId);

            bool _new = !System.IO.Directory.Exists(dir);
            if (_new)
                System.IO.Directory.CreateDirectory(dir);

            try
            {
                PathUtils.IsDirectoryWritable(dir, true);
            }
            catch (Exception ex)
            {
                throw new Exception("Cannot write to temp directory '" + dir + "'", ex);
            }
            
            // A folder just created is empty, so only one that already existed is cleaned.
            if (!_new)
                _CleanTempFolder(dir, false);

            return dir;
        }

        /// <summary>
        /// Create a temp folder named <paramref name="container"/>
        /// </summary>
        /// <param name="container"></param>
        /// <param name="useAppFolder">If true, will use %LocalApppdata%, else windows temp folder</param>
        /// <param name="useFallbackFolder">If true and primary fails, will use secondary</param>
        /// <returns>Created folder</returns>
        public static string CreateTempFolder(string container, bool useAppFolder = true, bool useFallbackFolder = true)
        {
            using (_Locker.Lock())
            {
                string dir = _TempFolders.FindValue(container);
                // A cached path is returned without checking writability or cleaning again.
                if (!StringExtensions.IsNullOrEmpty(dir))
                    return dir;

                try
                {
                    dir = _CreateTempFolder(container, useAppFolder);
                }
                catch (Exception)
                {
                    // With the fallback on, dir stays null and the other location is tried; a
                    // failure there is thrown to the caller.
                    if (!useFallbackFolder)
                        throw;
                }

                if (StringExtensions.IsNullOrEmpty(dir))
                    dir = _CreateTempFolder(container, !useAppFolder);

                // The path is cached only after one of the two locations has succeeded.
                _TempFolders[container] = dir;
                return dir;
            }
        }

        public static void FailedTempFolder(string container)
        {
            using (_Locker.Lock())
            {
                _TempFolders.Remove(container);
            }
        }

        public static void CleanTempFolders()
        {
            using (_Locker.Lock())
            {
                foreach (var dir in _TempFolders.Values)
                {
                    _CleanTempFolder(dir, true);
                }

                // With the cache cleared, the next CreateTempFolder for any container checks and
                // cleans its folder again.
                _TempFolders.Clear();
            }
        }
    }
}
