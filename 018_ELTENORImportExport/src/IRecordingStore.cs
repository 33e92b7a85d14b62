/*
 * Declares a store of recording files keyed by Guid, with set, get and clear operations.
 */
using ELTENOR.Model;
using System;

namespace ELTENOR.ImportExport
{
    public interface IRecordingStore
    {
        RecordingFile SetRecordingFile(Guid id, RecordingFile recordingFile);

        RecordingFile GetRecordingFile(Guid id);

        bool ClearRecordingFiles();
    }
}
