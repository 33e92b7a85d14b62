using System;
using System.IO;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Managed store for "permanent" recording files (RecordingFile objects where IsTemp is false)
    /// </summary>
    public class RecordingStore : IRecordingStore
    {
        #region Trace

        private static TraceSource Trace => ImportExportTrace.Source;

        #endregion

        #region Construction

        /// <summary>
        /// Get a store object for the specified database
        /// - Based on the path of the database file
        /// </summary>
        /// <param name="databaseFilePath">Database file path used to build recording store folder</param>
        /// <param name="create">True to create if doesn't exist</param>
        /// <returns>Recording Store (or null if problem creating store files)</returns>
        public static RecordingStore GetRecordingStore(string databaseFilePath, bool create)
        {
            var path = "";
            try
            {
                if (databaseFilePath.IsEmptyOrWhiteSpace())
                    throw new ExportException("Invalid database file path");

                // The layout is <database folder>/RecordingStore/<database name without
                // extension>/, giving each database file its own store.
                path = Path.Combine(Path.GetDirectoryName(databaseFilePath), "RecordingStore");
                if (!Directory.Exists(path))
                {
                    // When create is false, a missing folder returns null without creating
                    // anything.
                    if (!create)
                        return null;

                    Directory.CreateDirectory(path);
                }

                path = Path.Combine(path, Path.GetFileNameWithoutExtension(databaseFilePath));
                if (!Directory.Exists(path))
                {
                    if (!create)
                        return null;

                    Directory.CreateDirectory(path);
                }

                return new RecordingStore(path);
            }
            catch (Exception x)
            {
                // All failures are logged and returned as null, so callers must check for a null
                // store.
                Trace?.TraceError("Recording Store - Failed to open at '" + path + "' - " + x.CompositeMessage());
                return null;
            }
        }

        /// <summary>
        /// Base path
        /// </summary>
        public string BasePath { get; }

        /// <summary>
        /// Constructor for a store, based on a base folder path
        /// </summary>
        /// <param name="basePath">Base folder path</param>
        private RecordingStore(string basePath)
        {
            BasePath = basePath;

            Trace?.TraceSuccess("Recording Store - Opened at '" + BasePath + "'");
        }

        /// <summary>
        /// Generate a file path for a specific ID
        /// </summary>
        /// <param name="id">File ID</param>
        /// <param name="create">True to create directory if doesn't exist</param>
        /// <returns></returns>
        private string _IdToFilePath(Guid id, bool create)
        {
            if (id == Guid.Empty)
                throw new ExportException("Invalid ID");

            // With the "N" format the ID is 32 hex digits with no dashes. The first two digits
            // pick a subfolder, so files spread over at most 256 folders.
            var sid = id.ToString("N");
            var directoryPath = Path.Combine(BasePath, sid.Left(2));
            if (create && !Directory.Exists(directoryPath))
                Directory.CreateDirectory(directoryPath);

            // Store files always end in ".zip" because they are always stored compressed.
            return Path.Combine(directoryPath, sid + ".zip");
        }

        #endregion

        #region Implementation of IRecordingStore

        /// <summary>
        /// Copy an existing temporary RecordingFile object into a new, permanent file
        /// - Auto-creates as zipped file
        /// - If no input file supplied, close any existing recording file
        /// - Originating file is NOT deleted
        /// </summary>
        /// <param name="id">File ID</param>
        /// <param name="recordingFile">Source recording file</param>
        /// <returns>New permanent recording file</returns>
        public RecordingFile SetRecordingFile(Guid id, RecordingFile recordingFile)
        {
            try
            {
                // A null recordingFile means remove: any existing file is deleted and no folder is
                // created.
                var create = recordingFile != null;

                var filePath = _IdToFilePath(id, create);
                // Any existing file is deleted before the new copy is written, so a failed copy
                // leaves no file under this ID.
                var existingFile = _GetRecordingFile(id, false);
                existingFile?.Delete();

                if (!create)
                {
                    if (existingFile != null)
                        Trace?.TraceSuccess($"Recording Store - Successfully removed {existingFile}");

                    // In the remove case the returned object describes a file that has already
                    // been deleted; null means nothing was there.
                    return existingFile;
                }

                // Uncompressed sources are rewritten compressed (the default), so every store file
                // matches the ".zip" naming. Compressed sources are copied as they are.
                var newRecordingFile = 
                    recordingFile.IsCompressed
                        ? recordingFile.CopyAsPermanent(filePath, false)
                        : recordingFile.CreatePermanentRecordingFile(filePath, false);

                Trace?.TraceSuccess($"Recording Store - Successfully stored {newRecordingFile}");
                return newRecordingFile;
            }
            catch (Exception x)
            {
                Trace?.TraceError($"Recording Store - Failed to store permanent recording file '{id}' - {x.CompositeMessage()}");
                // Failures are rethrown after logging, unlike the get paths, which return null.
                throw;
            }
        }

        /// <summary>
        /// Get an existing permanent RecordingFile
        /// </summary>
        /// <param name="id">File ID</param>
        /// <param name="shouldExist">True if the file should exist, false for optional return or null</param>
        /// <returns>Permanent recording file</returns>
        private RecordingFile _GetRecordingFile(Guid id, bool shouldExist)
        {
            try
            {
                var filePath = _IdToFilePath(id, false);
                if (!File.Exists(filePath))
                {
                    if (shouldExist)
                        throw new ImportException("File does not exist");

                    return null;
                }

                var fileInfo = new FileInfo(filePath);
                // A zero-length file is treated as missing.
                if (fileInfo.Length < 1)
                {
                    if (shouldExist)
                        throw new ImportException("Zero file length");

                    return null;
                }

                // Store files are assumed to be compressed and permanent, without checking their
                // content.
                var recordingFile = new RecordingFile(filePath, fileInfo.Length, false, true);

                Trace?.TraceSuccess($"Recording Store - Successfully retrieved {recordingFile}");
                return recordingFile;
            }
            catch (Exception x)
            {
                Trace?.TraceError($"Recording Store - Failed to retrieve permanent recording file '{id}' - {x.CompositeMessage()}");
                // Even when shouldExist is true, the exception is caught here and null is
                // returned, so shouldExist only affects logging.
                return null;
            }
        }

        /// <summary>
        /// Get a temporary RecordingFile from a permanent file
        /// </summary>
        /// <param name="id">File ID</param>
        /// <returns>New temporary recording file</returns>
        public RecordingFile GetRecordingFile(Guid id)
        {
            try
            {
                // Callers receive a temp copy, so changes to it leave the stored file unchanged.
                var recordingFile = _GetRecordingFile(id, true)?.CopyAsTemp();
                
                if (recordingFile != null)
                    Trace?.TraceSuccess($"Recording Store - Successfully retrieved {recordingFile}");

                return recordingFile;
            }
            catch (Exception x)
            {
                Trace?.TraceError($"Recording Store - Failed to retrieve copied recording file '{id}' - {x.CompositeMessage()}");
                return null;
            }
        }

        /// <summary>
        /// Clear out all recording files managed by this store and delete them
        /// </summary>
        /// <returns>True for success</returns>
        public bool ClearRecordingFiles()
        {
            try
            {
                // This deletes the whole database folder recursively, including the folder itself;
                // a later GetRecordingStore with create set to true rebuilds it.
                Directory.Delete(BasePath, true);
                Trace?.TraceSuccess("Recording Store - Cleared all files from '" + BasePath + "'");
                return true;
            }
            catch (Exception x)
            {
                Trace?.TraceError("Recording Store - Failed to clear all files from '" + BasePath + "' - " + x.CompositeMessage());
                return false;
            }
        }

        #endregion
    }
}
