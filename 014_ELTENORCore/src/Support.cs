/*
 * Manages a trace log file in the temp directory and bundles logs into a password-protected
 * support zip. All state is static: OpenLogFile sets the log name, file name and listener, and
 * CloseLogFile clears them. OpenLogFile must run before AddLogFileListenerSource, which throws
 * otherwise. Log files share the pattern "<name>-*.log", which both the purge on open and the
 * support zip use to find them.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Activation = ELTENOR.Model.Activation;
using TextWriterTraceListener = ELTENOR.Library.TextWriterTraceListener;
using TraceSource = System.Diagnostics.TraceSource;

namespace ELTENOR.Core
{
    public static class Support
    {
        /// <summary>
        /// The log name also drives the file search patterns in GetLogFilePaths and
        /// GetPurgableLogFilePaths.
        /// </summary>
        private static string _logName;
        private static string _logFileName;
        private static TextWriterTraceListener _logListener;
        private const int MinCount = 10;
        private const int KeepDays = 31;

        public static void OpenLogFile(string logName, TraceOptions options = TraceOptions.DateTime, int keepDays = KeepDays, int minCount = MinCount)
        {
            _logName = logName;
            DateTime now = DateTime.Now;
            // The timestamp format sorts in time order as plain text, so the OrderBy on paths
            // elsewhere yields oldest-first.
            string logFilePathPrefixName = _logName + "-" + now.ToString("yyyy.MM.dd-HH.mm.ss");
            string tempPath = System.IO.Path.GetTempPath();
            _logFileName = System.IO.Path.Combine(tempPath, logFilePathPrefixName + ".log");

            #region Remove log files in the event log file deletion on closing was not allowed.

            DeleteFileIfExists(System.IO.Path.Combine(tempPath, _logName + ".log"));
            DeleteFileIfExists(System.IO.Path.Combine(tempPath, _logName + "-Last.log"));
            // Purging runs before the new listener is created, so the new file is not counted
            // among existing logs.
            IList<string> paths = GetPurgableLogFilePaths(keepDays, minCount);
            foreach (string path in paths)
            {
                DeleteFileIfExists(path);
            }
            // Removes any file already at this timestamped name, such as one left by a second open
            // within the same second.
            DeleteFileIfExists(_logFileName);

            #endregion

            _logListener = new TextWriterTraceListener(_logFileName, _logName)
            {
                TraceOutputOptions = options,
                IsSingleLineFormat = true
            };
            Trace.Listeners.Add(_logListener);

            Trace.TraceInformation("Log File: " + _logFileName);
            Trace.TraceInformation(_logName + " Started: " + now);
            // GetCallingAssembly reports the assembly that called this method, and ToString(3)
            // keeps major.minor.build.
            Trace.TraceInformation("Version: " + Assembly.GetCallingAssembly().GetName().Version.ToString(3));
            Trace.TraceInformation("Computer name: " + Environment.MachineName);
            Trace.TraceInformation("OS: " + SysInfo.OSInfo);
        }

        /// <summary>
        /// Adds no listener; it only writes to whatever listeners Trace already has.
        /// </summary>
        public static void OpenLogConsole(TraceOptions options = TraceOptions.DateTime)
        {
            Trace.TraceInformation("Version: " + Assembly.GetCallingAssembly().GetName().Version.ToString(3));
            Trace.TraceInformation("Computer name: " + Environment.MachineName);
        }

        public static void AddLogFileListenerSource(params string[] sourceNames)
        {
            if (_logListener == null)
                throw new InvalidOperationException("Log must have been opened before adding trace sources");

            // Routes the named trace sources into the same listener as the log file.
            ELTENOR.Library.TraceSource.AddListener(sourceNames, _logListener, false);
        }

        public static void AddLogFileListenerSource(params TraceSource[] sources)
        {
            if (_logListener == null)
                throw new InvalidOperationException("Log must have been opened before adding trace sources");

            ELTENOR.Library.TraceSource.AddListener(sources.Select(s => s.Name), _logListener, false);
        }

        public static void FlushLogFile()
        {
            _logListener?.Flush();
        }

        /// <summary>
        /// Does nothing if no log is open. The closing lines are written and flushed before the
        /// listener is removed and closed, so they reach the file.
        /// </summary>
        public static void CloseLogFile()
        {
            if (_logListener == null)
                return;
            Trace.TraceInformation(_logName + " Closing: " + DateTime.Now);
            Trace.TraceInformation("Closing Log File: " + _logFileName);
            _logListener.Flush();
            Trace.Listeners.Remove(_logListener);
            _logListener.Close();
            _logListener = null;
            _logFileName = null;
            _logName = null;
        }

        public static void SaveSupportFile(string filePath, IList<Activation> activations)
        {
            Trace.TraceInformation("Saving support file to " + filePath);

            OperationLog.Single("SupportFile", OperationLevel.Information);

            // The activations entry is added only when the serialized JSON is not empty.
            string json = activations == null ? null : JsonConvert.SerializeObject(activations, Formatting.Indented);

            // Flushes first so that the current log file in the zip includes the latest buffered
            // lines.
            FlushLogFile();
            using (ZipFile zipFile = new ZipFile())
            {
                zipFile.Password = "SUPPORT_ZIP_PASSWORD_PLACEHOLDER";

                if (!json.IsEmptyOrWhiteSpace())
                {
                    zipFile.AddEntry("Activations.txt", json);
                }

                // Includes every matching log, both the current one and older ones kept by the
                // purge.
                foreach (string path in GetLogFilePaths())
                {
                    zipFile.AddFileIfExists(path);
                }

                zipFile.Save(filePath);
            }
        }

        /// <summary>
        /// Skips files that do not exist, such as ones deleted after the directory was listed.
        /// </summary>
        static void AddFileIfExists(this ZipFile zipFile, string fileName, string directoryPathInArchive = "")
        {
            if (!File.Exists(fileName))
                return;

            zipFile.AddFile(fileName, directoryPathInArchive);
        }

        /// <summary>
        /// Swallows any failure, for example a file locked by another process, so startup
        /// continues.
        /// </summary>
        static void DeleteFileIfExists(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                    return;

                File.Delete(filename);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        static List<string> GetLogFilePaths()
        {
            try
            {
                return Directory.EnumerateFiles(System.IO.Path.GetTempPath(), _logName + "-*.log").OrderBy(p => p).ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Files older than keepDays are deleted unless fewer than minCount newer files would
        /// remain. Example: 15 logs, 8 of them stale: keepCount is 7 and deleteCount is 3, so the 3
        /// newest stale files are spared and 5 are deleted, leaving 10. Any failure returns an
        /// empty list.
        /// </summary>
        static List<string> GetPurgableLogFilePaths(int keepDays, int minCount)
        {
            try
            {
                string path = System.IO.Path.GetTempPath();

                // No files to delete if already have minCount or less.
                int currentCount = Directory.EnumerateFiles(path, _logName + "-*.log").Count();

                // Both the cutoff and LastWriteTimeUtc use UTC, so the comparison does not depend
                // on the local time zone.
                DateTime modified = DateTime.UtcNow.AddDays(-keepDays);
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                List<string> files =
                    directoryInfo.EnumerateFiles(_logName + "-*.log").Where(f => f.LastWriteTimeUtc < modified).Select(f => f.FullName).OrderBy(p => p).ToList();

                int keepCount = currentCount - files.Count;
                if (keepCount < minCount)
                {
                    int deleteCount = minCount - keepCount;
                    // When every matching file is stale (keepCount 0), or sparing would cover all
                    // stale files, nothing is deleted.
                    if (keepCount <= 0 || deleteCount >= files.Count)
                    {
                        files.Clear();
                    }
                    else
                    {
                        // The list is sorted oldest-first, so removing from the end spares the
                        // newest stale files.
                        files.RemoveRange(files.Count - deleteCount, deleteCount);
                    }
                }

                return files;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }
    }
}
