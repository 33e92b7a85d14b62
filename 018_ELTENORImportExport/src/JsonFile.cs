using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Model;
using Ionic.Zip;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// JSON export file, note that version 1 and 2 of this file have the same implementation, but encode object relationships in a different manner.
    /// Introducing the 'Version' attribute which is passed as an argument to the JsonData serializer and deserializer controls how these relationships
    /// are handled.
    /// </summary>
    public class JsonFile
    {
        public static readonly string ZIP_ENTRY_FMT = "LorreTra-Archive-{0:yyyy.MM.dd-HH.mm.ss}.json";

        /// <summary>
        /// NOTE: Initialised to 1 changed to 2 when deserializing JSON object in ReadJsonFile.
        /// This determines whether recording information should be imported, version 1 does not include recording information.
        /// </summary>
        public int Version { get; private set; }

        /// <summary>
        /// Attribute types that are referenced by other entities.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<AttributeType> AttributeTypes { get; set; }

        /// <summary>
        /// Attribute values that are referenced by other entities.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<AttributeValue> AttributeValues { get; set; }

        /// <summary>
        /// Athletes that are parents to jumps or recordings
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Athlete> Athletes { get; set; }

        /// <summary>
        /// Recordings, not included in version 1 of the JSON export.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Recording> Recordings { get; set; }

        /// <summary>
        /// List of jumps that have been exported.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Jump> Jumps { get; set; }

        public JsonFile()
        {
            Version = 1;
            AttributeTypes = null;
            AttributeValues = null;
            Athletes = null;
            Recordings = null;
            Jumps = null;
        }

        public static void WriteJsonFile(int version, IEnumerable<Recording> recordings, IEnumerable<Jump> jumps, TextWriter writer, Formatting formatting =  Formatting.None, IDataShim db = null, IProgress progress = null)
        {
            var fileObj = new JsonFile()
            {
                Version = version,
                Recordings = (version == 1 ? null : (recordings != null ? recordings.ToList() : null)),
                Jumps = (jumps != null ? jumps.ToList() : null),
            };

            // Reference all objects.
            var data = new JsonData(version, formatting, db, progress);
            // JsonData writes the related athletes, attributes and recordings by reference
            // according to version, so AttributeTypes, AttributeValues and Athletes are left null
            // here.
            data.SerializeObject(fileObj, writer);
        }

        public static void WriteJsonFile(int version, IEnumerable<Recording> recordings, IEnumerable<Jump> jumps, string filePath, Formatting formatting = Formatting.None, IDataShim db = null, IProgress progress = null)
        {
            // Disposing the writer and then the stream flushes the text and closes the file or zip
            // entry.
            using (var asStream = _OutputStream(filePath))
            using (var sw= new StreamWriter(asStream))
            {
                WriteJsonFile(version, recordings, jumps, sw, formatting, db, progress);
            }
        }

        public static JsonFile ReadJsonFile(TextReader reader)
        {
            var jsonAccess = new JsonFileAccess();
            // Version 1 is passed here because the file's version is only known after reading,
            // from whether Recordings is present.
            var data = new JsonData(1, Formatting.None, null, null, jsonAccess);

            var io = data.DeserializeObject<JsonFile>(reader);

            if (io == null)
                throw new ImportException("Invalid or empty file");

            // Version is not read from the file; a file with no Recordings list is treated as
            // version 1, so a version 2 export whose recordings were null also reads back as
            // version 1.
            io.Version = (io.Recordings == null ? 1 : 2);
            // Set after deserializing, so links resolved through this access before this line find
            // no entities.
            jsonAccess.JsonFile = io; 

            return io;
        }

        public static JsonFile ReadJsonFile(string filePath)
        {
            using (var stream = _InputStream(filePath))
            using (var sr = new StreamReader(stream))
            {
                return ReadJsonFile(sr);
            }  
        }

        /// <summary>
        /// Return output stream either type .json for file or type .zip for archive
        /// </summary>
        private static Stream _OutputStream(string filePath)
        {
            // Any path not ending in .json is treated as a zip archive.
            if (filePath.HasFileExtension("json"))
                return new FileStream(filePath, FileMode.Create);

            var zip = new ZipOutputStream(filePath);

            // The entry name carries the local time of export, for example
            // LorreTra-Archive-2020.01.31-14.05.09.json, so only one entry is written per
            // archive.
            zip.PutNextEntry(String.Format(ZIP_ENTRY_FMT, DateTime.Now));

            return zip;
        }

        /// <summary>
        /// Return input stream either type json for file or type .zip for archive
        /// </summary>
        private static Stream _InputStream(string filePath)
        {
            if (filePath.HasFileExtension("json"))
                return new FileStream(filePath, FileMode.Open);

            var zip = new ZipInputStream(filePath);

            // Only the first entry is read, whatever its name; an archive with more entries has
            // the rest ignored.
            zip.GetNextEntry();

            return zip;
        }
    }
}
