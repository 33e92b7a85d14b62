/*
 * Turns a jump into JSON and back. On reading, it rebuilds the recording that the JSON carries
 * only piecewise inside its trials. ReadJson requires metadata, creates a Recording from it,
 * builds the Jump, then parses each trial by hand, using the properties TrialJsonConverter writes.
 * Every trial's sample points are stitched into one RecordingData, which the first trial with
 * points starts and later trials extend. If that data is valid, the recording takes its type,
 * output, duration and a temporary file from it; otherwise an optional entity-access service can
 * replace the recording link.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.Library;

namespace ELTENOR.ImportExport
{
    public class JumpJsonConverter : JsonConverter
    {
        /// <summary>
        /// Optional; when set, it supplies the recording link for jumps whose JSON yields no valid
        /// sample data.
        /// </summary>
        private IEntityAccess _entityAccess;

        public JumpJsonConverter(IEntityAccess entityAccess = null)
        {
            _entityAccess = entityAccess;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Jump).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => true;

        public override bool CanRead => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (!(value is Jump jump))
                return;

            writer.WriteStartObject();

            writer.WriteProperty("JumpTypeId", jump.JumpTypeId);
            writer.SerializeProperty("Metadata", jump.Metadata, serializer);

            // A null or empty trial list leaves the property out, which _ReadTrials treats as a
            // jump with no trials.
            if (jump.Trials != null && jump.Trials.Count > 0)
            {
                writer.SerializeProperty("Trials", jump.Trials, serializer);
            }

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
                throw new JsonException("Invalid " + ModelResources.EntityType.Test.Lower + " JSON");

            var jObject = JToken.ReadFrom(reader) as JObject;

            string jumpTypeId = jObject.ReadProperty<string>("JumpTypeId", null);
            JumpMetadata metadata = jObject.DeserializeProperty<JumpMetadata>("Metadata", serializer);
            // Metadata is required because the recording's id, athlete, data source, sampling
            // frequency and date all come from it.
            if (metadata == null)
                throw new JsonException("Invalid " + ModelResources.EntityType.Test.Lower + " JSON - missing metadata");

            // An empty RecordingId is replaced with a fresh Guid, so the rebuilt recording never
            // has an empty id.
            Recording recording = new Recording(metadata.RecordingId != Guid.Empty ? metadata.RecordingId : Guid.NewGuid())
            {
                Athlete = metadata.JumpAthlete,
                DataSource = metadata.DataSourceDescription,
                SamplingFrequency = metadata.SamplingFrequency
            };
            // ToUniversalTime treats a DateTime of Unspecified kind as local time when converting.
            recording.SetRecordedUtc(metadata.DateOfRecording.ToUniversalTime());

            // The link is stored in the metadata before the Jump is constructed from it, so the
            // jump starts out pointing at this recording.
            metadata.Recording = recording.GetEntityLink();

            Jump jump = new Jump(metadata)
            {
                JumpTypeId = jumpTypeId,
            };

            // Trials are read after the jump exists because each Trial is created with the jump's
            // entity link.
            _ReadTrials(jObject, jump, out RecordingData recordingData, serializer);
            // Comparing with true treats a null recordingData as false; that case arises when no
            // trial had any points.
            if (recordingData?.IsValid == true)
            {
                recording.RecordingType = recordingData.RecordingType;
                recording.RecordingOutput = recordingData.RecordingOutput;
                // A zero or negative frequency from the points keeps the frequency taken from the
                // metadata.
                if (recordingData.SamplingFrequency > 0)
                    recording.SamplingFrequency = recordingData.SamplingFrequency;
                recording.Duration = recordingData.Duration;
                recording.File = recordingData.CreateTempRecordingFile();
            }
            else if (_entityAccess != null)
            {
                // Without valid point data, the link is rebuilt through the entity-access service
                // in place of the plain link set earlier.
                metadata.Recording = recording.GetEntityLink(_entityAccess);
            }

            return jump;
        }

        private void _ReadTrials(JObject jObject, Jump jump, out RecordingData recordingData, JsonSerializer serializer)
        {
            recordingData = null;

            var tToken = jObject["Trials"];
            // A missing "Trials" property adds no trials and leaves recordingData null; a present
            // but non-array value throws.
            if (tToken == null)
                return;

            if (tToken.Type != JTokenType.Array)
                throw new JsonException("Invalid " + ModelResources.EntityType.Trial.Lower + " data");

            foreach (JToken trial in tToken)
            {
                _ReadTrial(trial, jump, ref recordingData, serializer);
            }
        }

        private void _ReadTrial(JToken jToken, Jump jump, ref RecordingData recordingData, JsonSerializer serializer)
        {
            if (jToken.Type != JTokenType.Object)
                throw new JsonException("Invalid " + ModelResources.EntityType.Test.Lower + " " +
                                        ModelResources.EntityType.Trial.Lower);

            var jObject = jToken as JObject;

            Guid dbId = jObject.ReadProperty<Guid>("DatabaseId");
            // A missing or empty DatabaseId gets a fresh Guid.
            Trial trial = new Trial(jump.GetEntityLink(), dbId != Guid.Empty ? dbId : Guid.NewGuid())
            {
                Number = jObject.ReadProperty<int>("Number"),
                Limb = jObject.ReadEnumProperty<ResultLimb>("Limb"),
                StartTime = jObject.ReadProperty<double>("StartTime"),
                EndTime = jObject.ReadProperty<double>("EndTime")
            };

            // Read this trial's sample points.
            SampleList<SamplePoint> points = jObject.DeserializeProperty<SampleList<SamplePoint>>("Points", serializer);
            if (points?.Count > 0)
            {
                _AddPointsToRecording(points, ref recordingData);

                // Update trial start and end times if not set.
                if (trial.StartTime == 0.0)
                    trial.StartTime = points.FirstItem().Time;
                if (trial.EndTime == 0.0)
                    trial.EndTime = points.LastItem().Time;
            }

            // If start and end points not set, (no sample points), read them in simple time format.
            if (trial.StartTime == 0.0 && trial.EndTime == 0.0)
            {
                DataPoint startPoint = jObject.DeserializeProperty<DataPoint>("StartPoint", serializer);
                DataPoint endPoint = jObject.DeserializeProperty<DataPoint>("EndPoint", serializer);
                if (startPoint != null)
                    trial.StartTime = startPoint.Time;
                if (endPoint != null)
                    trial.EndTime = endPoint.Time;
            }

            // Read in any saved evaluation result.
            trial.ResultContainer =
                jObject.DeserializeProperty<EvaluationResultContainer>("ResultContainer", serializer);

            // The result container is read by Json.NET's default handling, since its converter
            // cannot read. The trial is added to the jump only after all its fields are settled.
            jump.AddTrial(trial);
        }

        /// <summary>
        /// The first trial's points start the recording data as dual vertical force. Later
        /// trials only append the points that lie past the current end.
        /// </summary>
        private void _AddPointsToRecording(ISampleList<SamplePoint> points, ref RecordingData recordingData)
        {
            if (recordingData == null)
            {
                recordingData = new RecordingData(RecordingType.Dual, RecordingOutput.ForceZ, points);
                return;
            }

            double lastTime = recordingData.EndTime;

            // When the data started by the first trial has no positive sampling frequency, every
            // later trial's points are left out.
            if (recordingData.SamplingFrequency <= 0.0)
                return;

            double samplingPeriod = 1.0 / recordingData.SamplingFrequency;

            // How many points to add. Not interested in overlap points so half period added.
            int addToCount = points.Count;
            if (addToCount == 0)
                return;

            // At 1000 Hz the period is 0.001 s. With the data ending at 2.000 s, the lookup time
            // is 2.0005 s, which keeps the search clear of a point lying exactly on the current
            // end. An index outside the list appends nothing.
            int index = points.IndexByTime(lastTime + samplingPeriod * 0.5);
            if (index < 0 || index >= points.Count)
                return;

            // The infill step receives the existing points, the first point to be appended and the
            // period, before anything is appended.
            RecordingData.InfillSamplePoints(recordingData.Points, points[index], samplingPeriod);
            // When the first point already lies past the end, the whole list is appended without
            // slicing.
            if (index == 0)
            {
                recordingData.Points.AddRange(points);
                return;
            }

            recordingData.Points.AddRange(points.Slice(index, points.Count - index));
        }
    }

}
