/*
 * Declares an incremental exporter: points arrive in batches through AddPoints, and Close returns
 * a recording file.
 */
using ELTENOR.Model;
using ELTENOR.Sample;
using System.Collections.Generic;

namespace ELTENOR.ImportExport
{
    public interface IRecordingLiveExporter
    {
        void AddPoints(IEnumerable<SamplePoint> points);

        RecordingFile Close();

        void Clear();
    }
}
