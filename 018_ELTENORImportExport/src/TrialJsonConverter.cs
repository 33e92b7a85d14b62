/*
 * Writes a trial as JSON, filling in sample points and results that the trial object may not hold
 * itself. The jump and its recording come either from the data shim, fetched synchronously by the
 * trial's jump id, or from the trial's direct record links. The recording supplies the points
 * between the trial's start and end times. Reading is not supported; JumpJsonConverter parses
 * these properties itself.
 */
using System;
using Newtonsoft.Json;
using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.Library;

namespace ELTENOR.ImportExport
{
    public class TrialJsonConverter : JsonConverter
    {
        private IDataShim _db;

        /// <summary>
        /// JsonData sets this once from the format version. The DataPoints and Results flags each
        /// enable one section of the output.
        /// </summary>
        public TrialJsonOutput Output { get; set; }

        public TrialJsonConverter(TrialJsonOutput output = TrialJsonOutput.All, IDataShim db = null)
        {
            _db = db;
            Output = output;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Trial).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => true;

        public override bool CanRead => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (!(value is Trial trial))
                return;

            Jump jump;
            Recording recording;

            if (_db != null)
            {
                // Calling .Result blocks until the lookup finishes; a trial with no jump link is
                // looked up with Guid.Empty.
                JumpRecording jumpRecording = _db?.GetJumpRecordingByIdAsync(trial.Jump?.Id ?? Guid.Empty, loadData: true).Result;
                jump = jumpRecording?.Item;
                recording = jumpRecording?.FirstChild;
            }
            else
            {
                jump = trial.Jump?.DirectRecord;
                recording = jump?.Recording?.DirectRecord;
            }

            writer.WriteStartObject();

            writer.WriteProperty("DatabaseId", trial.Id);
            writer.WriteProperty("Number", trial.Number);
            writer.WriteEnumProperty("Limb", trial.Limb);
            writer.WriteProperty("StartTime", trial.StartTime);
            writer.WriteProperty("EndTime", trial.EndTime);

            if (Output.HasFlag(TrialJsonOutput.DataPoints))
            {
                // The points are written as the full list and again as their first and last items.
                // A reader can use StartPoint and EndPoint to recover the times without the list.
                var points = recording?.GetDataPoints(trial.StartTime, trial.EndTime, true);
                if (points != null && points.Count > 0)
                {
                    writer.SerializeProperty("Points", points, serializer);
                    writer.SerializeProperty("StartPoint", points.FirstItem(), serializer);
                    writer.SerializeProperty("EndPoint", points.LastItem(), serializer);
                }
            }

            if (Output.HasFlag(TrialJsonOutput.Results))
            {
                // The trial's own container takes priority. Otherwise the jump's trial with the
                // same id supplies one, which can differ from this trial object when the jump came
                // from the data shim.
                var resultContainer = trial.ResultContainer ?? jump?.Trials.FindItem(t => t.Id == trial.Id)?.ResultContainer;
                if (resultContainer != null)
                {
                    writer.SerializeProperty("ResultContainer", resultContainer, serializer);
                }
            }

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
