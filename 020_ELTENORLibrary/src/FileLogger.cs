/*
 * Appends text lines to one file that the constructor opens and Dispose closes, flushing after
 * every line so each one reaches the file as soon as it is written.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ELTENOR.Library
{
    /// <summary>
    /// Plain text log written to a file, each line as it comes.
    /// </summary>
    public class FileLogger : IDisposable
    {
        private StreamWriter _writer;

        public string FilePath { get; }

        public FileLogger(string filePath)
        {
            FilePath = filePath;
            // The folder is created first because the StreamWriter fails on a missing directory;
            // appending keeps the earlier log content.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            _writer = new StreamWriter(filePath, true) { AutoFlush = true };
        }

        public void WriteLine(string line, string indent = null)
        {
            // After Dispose the writer is null, so later lines are dropped instead of throwing.
            _writer?.WriteLine((indent ?? "") + line);
        }

        public void WriteLines(IEnumerable<string> lines, string indent = null)
        {
            if (lines == null)
                return;
            foreach (var line in lines)
                WriteLine(line, indent);
        }

        public void Dispose()
        {
            _writer?.Dispose();
            _writer = null;
        }
    }
}
