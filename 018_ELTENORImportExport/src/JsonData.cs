/*
 * Holds one Json.NET configuration for the import/export format. The constructor builds every
 * converter, registers them in one settings object and creates a serializer from it. The output
 * properties forward to converter instances kept in fields, so changing one alters what every
 * later call writes through either serialization path. The version, data shim, progress and
 * entity-access arguments are fixed at construction. Only the four output levels can change
 * afterwards.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ELTENOR.Model;
using ELTENOR.Library;
using ELTENOR.Sample;

namespace ELTENOR.ImportExport
{
    public class JsonData
    {
        // Converters promoted to class level variables as need to access output settings.
        JsonFileJsonConverter _fileConverter;
        AthleteJsonConverter _athleteConverter;
        JumpJsonConverter _jumpConverter;
        JumpMetadataJsonConverter _jumpMetadataConverter;
        TrialJsonConverter _trialConverter;
        JsonSerializerSettings _settings;
        JsonSerializer _serializer;

        #region Output Options

        /// <summary>
        /// Determines what athlete information to output.
        /// </summary>
        public AthleteJsonOutput AthleteOutput
        {
            get => _athleteConverter.Output;
            set => _athleteConverter.Output = value;
        }

        public JumpMetadataJsonOutput JumpMetadataOutput
        {
            get => _jumpMetadataConverter.Output;
            set => _jumpMetadataConverter.Output = value;
        }

        /// <summary>
        /// Determines what evaluation result information to output.
        /// </summary>
        public EvaluationResultContainerOutput EvaluationResultOutput
        {
            get => _resultConverter.Output;
            set => _resultConverter.Output = value;
        }

        /// <summary>
        /// Determines what sample points info to output.
        /// </summary>
        public DataPointOutput DataPointOutput
        {
            get => _dataPointConverter.Output;
            set => _dataPointConverter.Output = value;
        }


        // Persisted converters that aren't referenced elsewhere
        EvaluationResultContainerJsonConverter _resultConverter =
            new EvaluationResultContainerJsonConverter(EvaluationResultContainerOutput.ResultsOnly);
        /// <summary>
        /// Field initializers run before the constructor body, so these three converters already
        /// exist when the constructor adds them to the list. ResultsOnly and LeftRightOnly are
        /// their starting output levels.
        /// </summary>
        SamplePointJsonConverter _samplePointConverter =
            new SamplePointJsonConverter();
        DataPointJsonConverter _dataPointConverter =
            new DataPointJsonConverter(DataPointOutput.LeftRightOnly);

        #endregion

        public JsonData(
            int version = 1,
            Formatting formatting = Formatting.None,
            IDataShim db = null,
            IProgress progress = null,
            IEntityAccess entityAccess = null
        )
        {
            // The progress reporter is passed only to the file converter.
            _fileConverter = new JsonFileJsonConverter(progress);
            _athleteConverter = new AthleteJsonConverter(AthleteJsonOutput.FullAthlete);
            _jumpMetadataConverter = new JumpMetadataJsonConverter(JumpMetadataJsonOutput.All);
            _jumpConverter = new JumpJsonConverter(entityAccess);
            // Version 1 writes trials with their sample points. Any other version keeps every
            // other flag of All but clears DataPoints. For example, version 2 writes no "Points",
            // "StartPoint" or "EndPoint" for any trial.
            _trialConverter = new TrialJsonConverter(version == 1 ? TrialJsonOutput.All : 
                                                                    TrialJsonOutput.All & ~TrialJsonOutput.DataPoints,
                db);

            // Json.NET uses the first converter in this list whose CanConvert accepts a type, so
            // order matters wherever two converters could match the same type.
            var converters = new List<JsonConverter>()
            {
                _fileConverter,
                new AttributeTypeJsonConverter(),
                new AttributeValueJsonConverter(),
                new AttributeJsonConverter(),
                _athleteConverter,
                new RecordingJsonConverter(db),
                _jumpConverter,
                _jumpMetadataConverter,
                _trialConverter,
                _resultConverter,
                new EvaluationResultJsonConverter(),
                _samplePointConverter,
                _dataPointConverter
            };

            _settings = new JsonSerializerSettings()
            {
                Converters = converters,
                Formatting = formatting
            };

            // The serializer is built from the same settings and therefore shares these converter
            // instances with the string overload of SerializeObject.
            _serializer = JsonSerializer.CreateDefault(_settings);
        }


        public string SerializeObject(object value)
        {
            // JsonConvert applies _settings afresh on each call instead of reusing _serializer;
            // output levels still apply because the converters are shared.
            return JsonConvert.SerializeObject(value, _settings);
        }

        public void SerializeObject(object value, TextWriter writer)
        {
            _serializer.Serialize(writer, value);
        }

        public T DeserializeObject<T>(TextReader reader)
        {
            // Disposing the JsonTextReader by default also closes the caller's TextReader, so it
            // cannot be read further after this returns.
            using (var jReader = new JsonTextReader(reader))
            {
                return _serializer.Deserialize<T>(jReader);
            }
        }

    }
}
