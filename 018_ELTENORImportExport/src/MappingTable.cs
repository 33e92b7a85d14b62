using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Model;
using ELTENOR.Library;
using Attribute = ELTENOR.Model.Attribute;
namespace ELTENOR.ImportExport;

/// <summary>
/// Represents the mapping of items to import and their destination mapping.
/// </summary>
public class MappingTable
{
    /// <summary>
    /// Provides interface to Cornerstone where the imported archive will be written to.
    /// </summary>
    private readonly IMappingTableDatabase _database;

    /// <summary>Gets the import ArchiveFile path.</summary>
    public string FilePath { get; }

    /// <summary>Gets the filename portion of the import archive file.</summary>
    public string FileName 
    {
        get 
        {
            // Path.GetFileName throws on invalid path characters under .NET Framework, in which
            // case an empty name is returned. A null path also gives null rather than throwing.
            try 
            {
                return System.IO.Path.GetFileName(FilePath);
            }
            catch (System.Exception) 
            {
                return string.Empty;
            }
        }
    }
    /// <summary>Gets the date and time of archive creation.</summary>
    public DateTime ArchiveDateTime { get; set; } = DateTime.Now;

    /// <summary>Gets the mapping associated with the specified attribute type id.</summary>
    public ReadOnlyClassDictionary<Guid, ImportMapping<AttributeType>> AttributeTypeMapping { get; private set; }
    /// <summary>Gets the mapping associated with the specified attribute value id.</summary>
    public ReadOnlyClassDictionary<Guid, ImportMapping<AttributeValue>> AttributeValueMapping { get; private set; }
    /// <summary>Gets the mapping associated with the specified athlete id.</summary>
    public ReadOnlyClassDictionary<Guid, ImportMapping<Athlete>> AthleteMapping { get; private set; }
    /// <summary>Gets the import options associated with the specified jump id.</summary>
    public ReadOnlyClassDictionary<Guid, JumpImportOptions> JumpOptions { get; private set; }
    /// <summary>Gets the target mapping options to use during the import operation.</summary>
    public ArchiveImportOptions Options { get; private set; }
    /// <summary>Gets the number of athletes imported</summary>
    public int AthleteImportCount { get; private set; }
    /// <summary>Gets the number of recordings imported</summary>
    public int RecordingImportCount { get; private set; }
    /// <summary>Gets the number of tests imported</summary>
    public int JumpImportCount { get; private set; }

    private Dictionary<Guid, ImportMapping<AttributeType>> _attributeTypeMappings = new();
    private Dictionary<Guid, ImportMapping<AttributeValue>> _attributeValueMappings = new();

    private Dictionary<Guid, ImportMapping<Athlete>> _athleteMappings = new();
    private Dictionary<Guid, ImportMapping<Recording>> _recordingMappings = new();
    private Dictionary<Guid, JumpImportOptions> _jumpOptions = new();

    private List<ELTENOR.Model.Attribute>? AthleteAttributes, TestAttributes;

    /// <summary>
    /// Initiailizes a <see cref="MappingTable"/> instance.
    /// </summary>
    /// <param name="database">Database interface.</param>
    /// <param name="filePath">The import archive ArchiveFile path.</param>
    public MappingTable(IMappingTableDatabase database, string filePath)
    {
        _database = database ?? throw new ArgumentNullException(nameof(database));
        FilePath = filePath;

        // The read-only views wrap the private dictionaries, so mappings added later remain
        // visible through these properties.
        AttributeTypeMapping = new ReadOnlyClassDictionary<Guid, ImportMapping<AttributeType>>(_attributeTypeMappings);
        AttributeValueMapping = new ReadOnlyClassDictionary<Guid, ImportMapping<AttributeValue>>(_attributeValueMappings);
        AthleteMapping = new ReadOnlyClassDictionary<Guid, ImportMapping<Athlete>>(_athleteMappings);
        JumpOptions = new ReadOnlyClassDictionary<Guid, JumpImportOptions>(_jumpOptions);

        AthleteImportCount = 0;
        RecordingImportCount = 0;
        JumpImportCount = 0;
    }
  
    /// <summary>
    /// Adds an <see cref="Athlete"/> mapping for the specified athlete to the mapping table.
    /// </summary>
    /// <param name="srcAthlete">The source athlete to add mapping for.</param>
    /// <returns>True if the mapping is successful; otherwise false.</returns>
    /// <remarks>
    /// Duplicate source athletes are not allowed to be added;
    /// attempting to add the same source athlete is ignored and returns false.
    /// </remarks>
    public async Task<bool> AddAthleteMappingAsync(Athlete srcAthlete)
    {
        if (srcAthlete == null || srcAthlete.Id == Guid.Empty)
        {
            // Source athlete is invalid
            return false;
        }

        // A duplicate source id keeps the first mapping and its database lookup. The method
        // returns false without querying again.
        if (_athleteMappings.ContainsKey(srcAthlete.Id))
        {
            return false;
        }

        // The existing-record lookup happens once, when the mapping is added. Records created in
        // the database after that point are not seen by this mapping.
        ELTENOR.Model.Athlete? existAthlete = await _database.FindAthleteAsync(srcAthlete).ConfigureAwait(false);

        // The second argument is the import-by-default flag, and link holds the matched existing
        // athlete. A null link leaves the mapping for MapAthleteAsync to create a new athlete.
        ImportMapping<Athlete> mapping = new(srcAthlete,
                                   !string.IsNullOrWhiteSpace(srcAthlete.Name), // Import by default if name is not empty
                                   link: existAthlete);
        _athleteMappings.Add(srcAthlete.Id, mapping);
        return true;
    }

    /// <summary>
    /// Asynchronously retrieves the target mapped <see cref="Athlete"/> for the specified source id.
    /// </summary>
    /// <param name="srcAthleteId">The source id.</param>
    /// <returns>The mapping that contains this id.</returns>
    /// <exception cref="ImportException">The source id is not found.</exception>
    /// <exception cref="InvalidOperationException">The athlete mapping is not set to be imported.</exception>
    /// <exception cref="CornerstoneFileException">Unable to attach source csforce data file.</exception>
    public async Task<Athlete> MapAthleteAsync(Guid srcAthleteId)
    {
        ImportMapping<Athlete> mapping = FindAthleteMapping(srcAthleteId);
        // A source athlete whose name is empty or whitespace starts out unmapped, so mapping it
        // throws unless the flag is changed later.
        if (!mapping.IsMapped)
        {
            throw new InvalidOperationException($"{ModelResources.EntityType.Athlete.Capital} not selected for import");
        }

        if (mapping.IsNew)
        {
            // We have to create the target mapping
            Athlete new_athlete = mapping.SourceObject.CopyRecord(EntityParts.All);

            // This is required to ensure the new target has a unique id.
            new_athlete.Id = Guid.NewGuid();
            // Every source attribute must have been registered through AddAttributeMappingAsync
            // beforehand. Otherwise MapAttributeAsync throws ImportException and no athlete is
            // added.
            foreach (var attrib in new_athlete.Attributes)
            {
                // Set both the Type and Value to have a local cache accross all 
                // imported objects.
                await MapAttributeAsync(attrib).ConfigureAwait(false);
            }

            // Merge all our import atttributes
            if (AthleteAttributes != null)
            {
                // Grouping attributes whose value id is already on the athlete are skipped, so the
                // same value is never attached twice. The filter checks only the attributes
                // present before AddRange.
                new_athlete.Attributes.AddRange(AthleteAttributes.Where(a => !new_athlete.Attributes.ContainsAttributeValueId(a.ValueId)));
            }

            // Add document note indicating recording destination
            new_athlete.AppendNote(string.Format(Properties.Resources.COMMENT_ARCHIVE_IMPORT, FilePath, ArchiveDateTime), true);
            // The id returned by the database replaces the generated one, and ExistingObject is
            // set only after the insert succeeds. A later call for the same source id therefore
            // returns this athlete rather than creating a second one, as long as IsNew reflects
            // ExistingObject.
            new_athlete.Id = await _database.AddAthleteAsync(new_athlete).ConfigureAwait(false);
            mapping.ExistingObject = new_athlete;

            // Keep track of number of athletes imported
            ++AthleteImportCount;
        }

        return mapping.ExistingObject;
    }
    
    /// <summary>
    /// Finds the mapping associated with the specified athlete source id <paramref name="srcAthleteId"/>.
    /// </summary>
    /// <param name="srcAthleteId">The source athlete id.</param>
    /// <returns>The mapping that contains the source id.</returns>
    /// <exception cref="ImportException">Source athlete id not found.</exception>
    public ImportMapping<Athlete> FindAthleteMapping(Guid srcAthleteId)
    {
        // Find the source athlete first
        if (!_athleteMappings.TryGetValue(srcAthleteId, out var mapping))
        {
            throw new ImportException($"Source {Model.ModelResources.EntityType.Athlete.Lower} id {srcAthleteId} not found");
        }

        return mapping;
    }

    /// <summary>
    /// Adds an recording import for the specified source recording <paramref name="srcRecording"/> to the import mapping database.
    /// </summary>
    /// <param name="srcRecording">The recording source to import.</param>
    /// <returns>True if the mapping was added; otherwise false.</returns>
    public Task<bool> AddRecordingMappingAsync(Recording srcRecording) => TaskUtils.FromFunc(() =>
    {
        if (srcRecording == null || srcRecording.Id == Guid.Empty)
        {
            return false;
        }

        if (_recordingMappings.ContainsKey(srcRecording.Id))
        {
            return false;
        }

        // A recording is selected for import only when it has a file, and it is never linked to an
        // existing record, so every mapped recording is created new.
        ImportMapping<Recording> mapping = new(srcRecording, srcRecording.File != null, link: null);
        _recordingMappings.Add(srcRecording.Id, mapping);
        return true;
    });
    /// <summary>
    /// Maps the specified recording import to the target archive.
    /// </summary>
    /// <param name="srcRecordingId">The recording source id to map.</param>
    /// <returns>The destination mapping.</returns>
    public async Task<Recording> MapRecordingAsync(Guid srcRecordingId)
    {
        // With the default throwOnNotFound, a missing id throws here and the returned mapping is
        // never null.
        ImportMapping<Recording> mapping = FindRecordingMapping(srcRecordingId);

        // Unlike the athlete and attribute paths, IsMapped is not checked here, so a recording
        // with no file is still created whenever it is new.
        if (mapping.IsNew)
        {
            // We have to create the target recording
            Recording new_recording = mapping.SourceObject.CopyRecord(EntityParts.All);

            // This is required to ensure the new target has a unique id.
            new_recording.Id = Guid.NewGuid();
            // Ensure we remap our athlete to the target athlete 
            Athlete mappedAth = await MapAthleteAsync(new_recording.AthleteId).ConfigureAwait(false) 
                                        ?? throw new ImportException("Mapped " + ModelResources.EntityType.Athlete.Lower + " not found");
            new_recording.Athlete = mappedAth.GetEntityLink();
            new_recording.Id = await _database.AddRecordingAsync(new_recording).ConfigureAwait(false);
            mapping.ExistingObject = new_recording;

            // Keep track of number of recordings imported
            ++RecordingImportCount;
        }
        return mapping.ExistingObject;
    }

    /// <summary>
    /// Finds the mapping associated with the specified recording source id <paramref name="srcRecordingId" />.
    /// </summary>
    /// <param name="srcRecordingId">The source recording id.</param>
    /// <param name="throwOnNotFound">Flag that indicates an <see cref="ImportException"/> shold be thrown if the recording 
    /// cannot be found in the import mapping mapping or if  null should be returned. The default setting is True.</param>
    /// <returns>The mapping that contains the source id or null if throwOnNotFound is false and the source recording was not found.</returns>
    /// <exception cref="ImportException">Set to True if the source id is not found.</exception>
    public ImportMapping<Recording>? FindRecordingMapping(Guid srcRecordingId, bool throwOnNotFound = true)
    {
        ImportMapping<Recording>? mapping = null;
        // Find the source recording first
        if (!_recordingMappings.TryGetValue(srcRecordingId, out mapping) && throwOnNotFound)
        {
            throw new ImportException($"Source {Model.ModelResources.EntityType.Recording.Lower} id {srcRecordingId} not found");
        }

        return mapping;
    }

    /// <summary>
    /// Finds tthe mapping associated with the specifed attribute type src id <paramref name="srcTypeId"/>.
    /// </summary>
    /// <param name="srcTypeId">The source attribute id.</param>
    /// <remarks>An <see cref="AttributeValue"/> 
    /// for this type, <see cref="ImportMapping{AttributeValue}.SourceObject"/>.
    /// must have be added using "<see cref="AddAttributeValueMappingAsync(AttributeValue)"/>
    /// prior to attempting to map the specified attribute type to the target.
    /// </remarks>
    /// <returns>The mapping that contains the src attribute type id.</returns>
    /// <exception cref="ImportException">The source id is not mapped.</exception>
    /// <exception cref="InvalidOperationException">No <see cref="AttributeValue"/>
    /// has been mapped to this type. See Remarks for important information.
    /// </exception>
    public ImportMapping<AttributeType> FindAttributeTypeMapping(Guid srcTypeId)
    {
        // Find the source attribute type and parent first
        if (!_attributeTypeMappings.TryGetValue(srcTypeId, out var mapping))
        {
            throw new ImportException($"Source {Model.ModelResources.EntityType.AttributeType.Lower} id {srcTypeId} not found");
        }

        return mapping;
    }

    /// <summary>
    /// Asyncronously maps the attribute type with the specified src id.
    /// </summary>
    /// <param name="srcTypeId">The source attribute value id.</param>
    /// <returns>The mapped <see cref="AttributeType"/> for this src id.</returns>
    /// <remarks>An <see cref="AttributeValue"/> 
    /// for this type, <see cref="ImportMapping{AttributeValue}.SourceObject"/>.
    /// must have be added using "<see cref="AddAttributeValueMappingAsync(AttributeValue)"/>
    /// prior to attempting to map the specified attribute type to the target.</remarks>
    /// <exception cref="InvalidOperationException">The attribute mapping is 
    /// <see cref="ImportMapping{T}.IsMapped"/> is False.</exception>
    /// <exception cref="ImportException">The attribute type with the specified
    /// srcTypeId has been have been mapped with an <see cref="AttributeValue"/>. See Remarks.</exception>
    public async Task<AttributeType> MapAttributeTypeAsync(Guid srcTypeId)
    {
        ImportMapping<AttributeType> mapping = FindAttributeTypeMapping(srcTypeId);
        if (!mapping.IsMapped)
        {
            throw new InvalidOperationException($"{ModelResources.EntityType.AttributeType.Capital} mapping not set");
        }

        // Create and insert the mapping to the target mapping
        if (mapping.IsNew)
        {
            // We have to create the target mapping
            AttributeType new_type = new(Guid.NewGuid(), mapping.SourceObject.Scope, mapping.SourceObject.Name, mapping.SourceObject.ShowInOverview);
            new_type.Id = await _database.AddAttributeTypeAsync(new_type).ConfigureAwait(false);
            mapping.ExistingObject = new_type;
        }

        return mapping.ExistingObject;
    }
    /// <summary>
    /// Asynchronously maps the attribute value with the specified src id <paramref name="srcValueId"/>.
    /// </summary>
    /// <param name="srcValueId">The source attribute value id.</param>
    /// <returns>The mapped target <see cref="AttributeValue"/> for this src id.</returns>
    /// <exception cref="InvalidOperationException">The attribute mapping is 
    /// <see cref="ImportMapping{T}.IsMapped"/> is False.</exception>
    /// <exception cref="ImportException">The attribute value with the specified
    /// srcValueId has not been added by <see cref="AddAttributeValueMappingAsync(AttributeValue)"/>.
    /// or has been <see cref="MapAttributeValueAsync(Guid)"/>
    /// </exception>
    public async Task<AttributeValue> MapAttributeValueAsync(Guid srcValueId)
    {
        if (!_attributeValueMappings.TryGetValue(srcValueId, out var mapping))
        {
            throw new ImportException($"Source {Model.ModelResources.EntityType.AttributeValue.Lower} id {srcValueId} not found");
        }

        if (!mapping.IsMapped)
        {
            throw new InvalidOperationException($"{ModelResources.EntityType.AttributeValue.Capital} mapping not set");
        }

        // Create and insert the mapping to the target mapping
        if (mapping.IsNew)
        {
            // The attribute type is resolved before the value, because the new value must
            // reference the target type's id.
            AttributeType type = await MapAttributeTypeAsync(mapping.SourceObject.TypeId).ConfigureAwait(false);
            // We have to create the target mapping
            AttributeValue new_value = new(Guid.NewGuid(), type, mapping.SourceObject.Name);
            new_value.Id = await _database.AddAttributeValueAsync(new_value).ConfigureAwait(false);
            mapping.ExistingObject = new_value;
        }

        return mapping.ExistingObject;
    }

    /// <summary>
    /// Asynchronously map the items of the specified attribute.
    /// </summary>
    /// <param name="attrib">The source attribute to map.</param>
    /// <returns>A task.</returns>
    public async Task MapAttributeAsync(Attribute attrib)
    {
        // Both Type and Value are replaced with target objects. Attributes shared across items
        // therefore reuse the same created rows instead of inserting duplicates.
        AttributeType type = await MapAttributeTypeAsync(attrib.TypeId).ConfigureAwait(false);
        AttributeValue value = await MapAttributeValueAsync(attrib.ValueId).ConfigureAwait(false);
        attrib.Type = type;
        attrib.Value = value;
    }
    /// <summary>
    /// Adds an attribute mapping to the <see cref="AttributeType"/> and 
    /// <see cref="AttributeValue" /> mapping tables.
    /// </summary>
    public async Task AddAttributeMappingAsync(Attribute srcAttrib)
    {
        if (srcAttrib is null) return;

        // The type is added before the value because AddAttributeValueMappingAsync looks up the
        // type mapping. A null Value makes the second call return false.
        await AddAttributeTypeMappingAsync(srcAttrib.Type, srcAttrib.Value).ConfigureAwait(false);
        await AddAttributeValueMappingAsync(srcAttrib.Value).ConfigureAwait(false);
    }
    /// <summary>
    /// Asynchronously Adds a list of import <see cref="Attribute"/>  to the mapping table.
    /// </summary>
    /// <param name="srcAttribs">Attribute list to add.</param>
    /// <returns>A task.</returns>
    public async Task AddAttributeMappingsAsync(IEnumerable<Attribute> srcAttribs)
    {
        if (srcAttribs is null) return;

        foreach (Attribute attrib in srcAttribs)
        {
            await AddAttributeMappingAsync(attrib).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Adds an attribute type to the mapping table, <see cref="AttributeTypeMapping"/>.
    /// </summary>
    /// <param name="srcAttribType">Source mapping to add.</param>
    /// <param name="attribValue">The source attribute value associated with this type.</param>
    /// <returns>True if the mapping is successful; otherwise false.</returns>
    /// <remarks>Duplicate source attribute types are not allowed to be added. Attempting 
    /// to add the same source attribute type is ignored and returns false.</remarks>
    public async Task<bool> AddAttributeTypeMappingAsync(AttributeType srcAttribType, AttributeValue? attribValue)
    {
        if (srcAttribType == null || srcAttribType.Id == Guid.Empty)
        {
            // Source attribute type is invalid
            return false;
        }

        if (_attributeTypeMappings.ContainsKey(srcAttribType.Id))
        {
            return false;
        }

        // The lookup passes the associated value along with the type, so the match can depend on
        // that value and not only on the type itself.
        AttributeType? existAttribType =
            await _database.FindAttributeTypeAsync(srcAttribType, attribValue).ConfigureAwait(false);

        ImportMapping<AttributeType> mapping = new(srcAttribType,
                                   !string.IsNullOrWhiteSpace(srcAttribType.Name), // Import by default if name is not empty
                                   link: existAttribType);
        _attributeTypeMappings.Add(srcAttribType.Id, mapping);
        return true;
    }
    /// <summary>
    /// Adds an attribute value mapping for the <paramref name="srcAttribValue"/> to the 
    /// mapping table, <see cref="AttributeValueMapping"/>.
    /// </summary>
    /// <param name="srcAttribValue">Source mapping to add.</param>
    /// <returns>True if the mapping is successful; otherwise false.</returns>
    /// <remarks>This method assumes an <see cref="AttributeType"/> 
    /// for this specific type has been mapped using "<see cref="AddAttributeTypeMappingAsync(AttributeType, AttributeValue)"/>"
    /// and exists within the database. Duplicate source attribute values are not 
    /// allowed to be added. Attempting to add the same source attribute value is ignored 
    /// and returns false.
    /// </remarks>
    public async Task<bool> AddAttributeValueMappingAsync(AttributeValue srcAttribValue)
    {
        if (srcAttribValue == null || srcAttribValue.Id == Guid.Empty)
        {
            // Source attribute value is invalid
            return false;
        }

        if (_attributeValueMappings.ContainsKey(srcAttribValue.Id))
        {
            return false;
        }

        // The type mapping must already exist, or ImportException is thrown.
        // AddAttributeMappingAsync ensures this by adding the type before the value.
        ImportMapping<AttributeType> attributeTypeMapping = FindAttributeTypeMapping(srcAttribValue.TypeId);

        // A matching existing value is searched for only under an existing target type. A new type
        // cannot already have values in the database.
        AttributeValue? existAttribValue = attributeTypeMapping.IsExisting ?
                await _database.FindAttributeValueAsync(srcAttribValue, attributeTypeMapping.ExistingObject.Id).ConfigureAwait(false) :
                null;

        ImportMapping<AttributeValue> mapping = new(srcAttribValue,
                                   !string.IsNullOrWhiteSpace(srcAttribValue.Name), // Import by default if name is not empty
                                   link: existAttribValue);
        _attributeValueMappings.Add(srcAttribValue.Id, mapping);
        return true;
    }

    public async Task ImportOptionsAsync(ArchiveImportOptions? options)
    {
        try
        {
            // Options holds a deep copy, so later changes to the caller's options object do not
            // affect this import. A null argument clears Options.
            options = (Options = options?.DeepCopy());

            // Exit early if no load test options are selected (implicit no athletes selected)
            bool exitEarly = options == null
                || !JumpOptions.Values.Any(o => o.EnableImport);
            
            // No need if no options, no athletes are selected or athletes are not new or no merge attributes selected/initialized
            if (exitEarly)
            {
                // Erase our merge attributes
                AthleteAttributes = TestAttributes = null;
                return;
            }

            // An athlete-level grouping attribute is only built when at least one enabled jump
            // belongs to a new athlete, because merged athlete attributes are applied only to
            // athletes created by MapAthleteAsync. AthleteMapping[id] here expects every enabled
            // jump's athlete to have been added first.
            bool newAthletes = JumpOptions.Values
                                    .Where(o => o.EnableImport && o.SourceJump.AthleteId != Guid.Empty)
                                    .Select(o =>
                                    {
                                        Guid id = o.SourceJump.AthleteId;
                                        return AthleteMapping[id];
                                    })
                                    .Any(m => m.IsNew);

            // AthleteAttributes stays null when no new athletes are imported. The athlete merges
            // further down are guarded by newAthletes, so Add is never called on a null list.
            AthleteAttributes = newAthletes ? new() : null;
            TestAttributes = new();

            if ((options.IsAthleteAttributeAuto & newAthletes) || options.IsTestAttributeAuto)
            {
                // Create a single archive attribute to group our new athletes/tests
                // AttributeType: Import Scope:Athlete Name: Import
                // AttributeValue: File Name Date/Time
                string filename = FileName;
                // For example, archive "a.zip" created at 14:05:09 on 3 March 2024 gives "Archive
                // - a.zip - 2024.03.05 14.05.09"-style text built from "yyyy.MM.dd HH.mm.ss". When
                // the file name is empty or whitespace, "Unknown file" is used in its place.
                string vname = $"Archive - " + (StringExtensions.IsEmptyOrWhiteSpace(filename) ? "Unknown file" : filename)
                                                                     + " - " + ArchiveDateTime.ToString("yyyy.MM.dd HH.mm.ss");
                if (options.IsAthleteAttributeAuto & newAthletes)
                {
                    ELTENOR.Model.Attribute? attrib = await _database.GetCreateAttributeAsync(AttributeScope.Athlete, "Import", vname)
                                                         .ConfigureAwait(false);

                    // An error was created and logged already, skip it.
                    if (attrib != null)
                    {
                        attrib.AddInto(AthleteAttributes);
                    }
                }
                if (options.IsTestAttributeAuto)
                {
                    ELTENOR.Model.Attribute? attrib = await _database.GetCreateAttributeAsync(AttributeScope.Test, "Import", vname)
                                                              .ConfigureAwait(false);

                    // An error was created and logged already, skip it.
                    if (attrib != null)
                    {
                        attrib.AddInto(TestAttributes);
                    }
                }
            }
            // Merge our custom attributes
            if (options.AthleteAttributeType != null && options.AthleteAttributeValue != null
                                                     && newAthletes)
            {
                AthleteAttributes.Add(new Attribute(
                                    options.AthleteAttributeType.CopyRecord(EntityParts.All),
                                    options.AthleteAttributeValue.CopyRecord(EntityParts.All)));
            }

            if (options.TestAttributeType != null && options.TestAttributeValue != null)
            {
                TestAttributes.Add(new Attribute(
                                    options.TestAttributeType.CopyRecord(EntityParts.All),
                                    options.TestAttributeValue.CopyRecord(EntityParts.All)));
            }
        }
        catch (Exception e)
        {
            // Any failure, including one from the database, is wrapped in ImportException with the
            // inner exception kept. The merge lists may be left partly filled.
            throw new ImportException($"Unable to import options - {e.Message}", e);
        }
    }

    public async Task<Athlete?> ImportAthleteAsync(Athlete athlete)
    {
        try
        {
            // A null athlete or an unknown id ends up in the catch block and returns null, as do
            // athletes that already exist.
            var mapping = FindAthleteMapping(athlete.Id);

            if (!mapping.IsNew)
            {
                // Existing athletes are never created again, and null tells the caller that
                // nothing was imported.
                return null;
            }

            return await MapAthleteAsync(athlete.Id).ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public async Task<Jump?> ImportJumpAsync(Jump srcJump, bool deselectOnSuccess = true)
    {
        try
        {
            // Initialize our jump import options if any were found, or we'll assume default
            JumpImportOptions? jump_opts = JumpOptions[srcJump.Id];

            // Assume our jump options wer not initialized because the user did not have athlete selected
            if (jump_opts == null || !jump_opts.EnableImport)
            {
                return null;
            }

            // The athlete is mapped before the recording, and MapRecordingAsync maps the
            // recording's own athlete id. Both must be registered, or the whole jump fails with
            // ImportException.
            Athlete mapped_athlete = await MapAthleteAsync(srcJump.AthleteId) 
                ?? throw new ImportException("Mapped " + ModelResources.EntityType.Athlete.Lower + " not found");
            Recording mapped_recording = await MapRecordingAsync(srcJump.RecordingId) 
                ?? throw new ImportException("Mapped " + ModelResources.EntityType.Recording.Lower + " not found");

            // Clone the original through source .jumps
            Jump new_jump = srcJump.DuplicateJump(newIds:true, newTrials:true);

            // Update our destination links
            new_jump.Recording = mapped_recording.GetEntityLink();
            new_jump.Athlete = mapped_athlete.GetEntityLink();

            foreach (var attrib in new_jump.Attributes)
            {
                // Set both the Type and Value to have a local cache accross all 
                // imported objects.
                await MapAttributeAsync(attrib);
            }

            // Merge all our custom/import attributes
            if (TestAttributes != null)
            {
                // Import attributes are added only when their value id is not already present on
                // the jump.
                new_jump.Attributes.AddRange(TestAttributes.Where(a => !new_jump.Attributes.ContainsAttributeValueId(a.ValueId)));
            }

            // Add document note indicating recording destination
            new_jump.AppendNote(string.Format(Properties.Resources.COMMENT_ARCHIVE_IMPORT, FilePath, ArchiveDateTime), true);

            // Create the jump
            new_jump.Id = await _database.AddJumpAsync(new_jump);

            // Keep track of number of tests imported
            ++JumpImportCount;

            // De-select our jump again...
            if (deselectOnSuccess)
            {
                jump_opts.EnableImport = false;
            }

            return new_jump;
        }
        catch (Exception e)
        {
            // Every failure is rewrapped, including an ImportException from the mapping steps, so
            // callers see a single exception type with the cause kept as the inner exception.
            throw new ImportException($"Unable to import {ModelResources.EntityType.Test.Lower} - {e.Message}", e);
        }
    }

    /// <summary>
    /// Adds an <see cref="Jump"/> mapping for the specified jump to the import options table.
    /// </summary>
    /// <param name="srcJump">The source jump to add import option for.</param>
    /// <returns>True if the import mapping options was added; otherwise false.</returns>
    /// <remarks>
    /// Duplicate source tests are not allowed to be added;
    /// attempting to add the same source test is ignored and returns false.
    /// </remarks>
    public bool AddJumpImport(Jump srcJump)
    {
        // An empty id is rejected, as in the other Add methods. It cannot serve as a mapping key.
        if (srcJump == null || srcJump.Id == Guid.Empty)
        {
            // Source test is invalid
            return false;
        }

        if (_jumpOptions.ContainsKey(srcJump.Id))
        {
            return false;
        }

        // New jump options are stored by source id. Whether a jump is enabled is decided by
        // JumpImportOptions, and ImportOptionsAsync only looks at enabled entries.
        _jumpOptions.Add(srcJump.Id, new(srcJump));
        return true;
    }
}
