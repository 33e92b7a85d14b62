/*
 * Holds two independent pieces. The first is a one-way Json.NET converter that writes each Guid as
 * the object a subclass looks up for it. The second is JsonArchiveImport, which wraps a
 * JsonFileImport over an ArchiveMappingDatabase built on the supplied data shim. An import must be
 * initialised with a parsed file, or with a path read on a worker thread, before ImportJumpsAsync
 * hands its work to the inner importer.
 */
using ELTENOR.ImportExport;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using ELTENOR.Evaluation;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ELTENOR.Core
{
    /// <summary>
    /// Provides hooks to lookup objects that are referenced by Ids
    /// </summary>
    abstract class IdLookupJsonConverter : JsonConverter
    {
        /// <summary>
        /// Subclasses return the object to serialize in place of a non-empty id.
        /// </summary>
        protected abstract object GetObject(Guid id);

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Guid);
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override bool CanRead
        {
            get { return false; }
        }

        /// <summary>
        /// An empty id writes a null, so the caller must not rely on an object being present.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Guid _id = (Guid)value;
            if (_id != Guid.Empty)
            {
                object _obj = GetObject(_id);
                // The looked-up object, not the Guid, ends up in the JSON, so ids are expanded
                // inline.
                serializer.Serialize(writer, _obj);
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Because CanRead is false, Json.NET does not use this converter when reading, so this
            // path is not reached during deserialization.
            throw new NotSupportedException();
        }
    }

    public class JsonArchiveImport
    {
        private ArchiveMappingDatabase _mappingDB;
        private JsonFileImport _jsonImport = new JsonFileImport();

        public JsonFile ImportFile { get; private set; }
        public MappingTable ImportMapping { get => _jsonImport.ImportMapping; }
        public bool IsInitialised { get => ImportFile != null; }

        public JsonArchiveImport(IDataShim db)
        {
            _mappingDB = new ArchiveMappingDatabase(db);
        }

        public async Task InitialiseAsync(JsonFile importFile, string filePath)
        {
            // ImportFile is assigned before the inner initialisation is awaited, so IsInitialised
            // reports true even if that step later throws.
            ImportFile = importFile ?? throw new ArgumentNullException(nameof(importFile));
            await _jsonImport.InitialiseAsync(importFile, _mappingDB, filePath).ConfigureAwait(false);
        }

        public async Task InitialiseAsync(string filePath)
        {
            // Parsing runs on the thread pool, and the loaded file then goes through the same
            // initialisation as a file supplied directly.
            var _file = await Task.Run(() => JsonFile.ReadJsonFile(filePath));
            await InitialiseAsync(_file, filePath);
        }

        public Task ImportJumpsAsync(Library.IProgress progress, ArchiveImportOptions options) => _jsonImport.ImportJumpsAsync(progress, options);

    }
}
