/*
 * Converts the application's ConfigJson settings object to and from JSON for Newtonsoft.Json,
 * writing each property by hand and reading it back through a JObject. WriteJson writes enums as
 * their names and scalars directly. It hands nested objects and lists to private WriteJson*
 * helpers, each of which writes nothing when its input is null or empty. ReadJson loads the whole
 * token, starts from a new ConfigJson whose current values are passed as fallbacks, fills nested
 * settings objects in place, and replaces lists with freshly built ones. Because empty lists are
 * omitted on write and missing or empty arrays read back as null, an empty list round-trips as
 * null.
 */
using JumpDemoPlus.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.Measurement;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JumpDemoPlus.Service
{
    #region Config JSON class
    /// <summary>
    /// A serializer can use this converter in both directions, since CanRead and CanWrite both
    /// return true.
    /// </summary>
    public class ConfigJsonConverter : JsonConverter
    {
        public ConfigJsonConverter()
        {
        }
        /// <summary>
        /// Matches only the exact ConfigJson type. A class derived from ConfigJson fails this
        /// equality test, so the converter is not chosen for it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ConfigJson);
        }
        public override bool CanWrite
        {
            get { return true; }
        }
        public override bool CanRead
        {
            get { return true; }
        }
        #region Write JSON
        /// <summary>
        /// Writes one JSON object. Enum-typed settings go out through ToString, so the file holds
        /// enum member names rather than numbers, and ReadJson parses them back by name. If value
        /// is not a ConfigJson, nothing at all is written.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ConfigJson cfg == false)
                return; // Exit if nothing to write

            // Properties are written in this fixed order, but ReadJson looks each one up by name,
            // so their order in the file does not matter when reading.
            writer.WriteStartObject();
            writer.WriteProperty("Mode", cfg.Mode.ToString());
            writer.WriteProperty("LiveShow", cfg.LiveShow.ToString());
            writer.WriteProperty("LivePos", cfg.LivePos.ToString());
            writer.WriteProperty("LiveAsym", cfg.LiveAsym.ToString());
            writer.WriteProperty("LivePanelAsym", cfg.LivePanelAsym.ToString());
            writer.WriteProperty("ListShow", cfg.ListShow.ToString());
            writer.WriteProperty("ListPos", cfg.ListPos.ToString());
            writer.WriteProperty("ChartShow", cfg.ChartShow.ToString());
            writer.WriteProperty("IsPreferPerformanceGraph", cfg.IsPreferPerformanceGraph.ToString());
            writer.WriteProperty("AthleteSelectShow", cfg.AthleteSelectShow.ToString());
            writer.WriteProperty("SinglePanelShow", cfg.SinglePanelShow.ToString());
            writer.WriteProperty("HistoryCount", cfg.HistoryCount);
            // Nested settings objects are written by helpers that skip the whole property when the
            // object is null, so these keys may be absent from the file.
            WriteJsonTimeFilterModel(writer, "HistoryTimeFilter", cfg.HistoryTimeFilter);
            writer.WriteProperty("PlatformCount", cfg.PlatformCount);
            writer.WriteProperty("PlatformProviderId", cfg.PlatformProviderId);
            WriteJsonPlatformConfig(writer, "PlatformConfig", cfg.PlatformConfig);
            writer.WriteProperty("SamplingFrequency", cfg.SamplingFrequency);
            // A null, empty or whitespace-only path leaves the key out entirely; on read, the
            // fresh ConfigJson's own AutoExportPath is then passed as the fallback.
            if (!string.IsNullOrWhiteSpace(cfg.AutoExportPath))
                writer.WriteProperty("AutoExportPath", cfg.AutoExportPath);
            writer.WriteProperty("InitialTimeRange", cfg.InitialTimeRange);
            writer.WriteProperty("ScrollTimeRange", cfg.ScrollTimeRange);
            writer.WriteProperty("TrialSelectPausePeriod", cfg.TrialSelectPausePeriod);
            writer.WriteProperty("SelectedJumpTypeId", cfg.SelectedJumpTypeId);
            writer.WriteProperty("LeaderboardJumpTypeId", cfg.LeaderboardJumpTypeId);
            writer.WriteProperty("AddChartType", cfg.AddChartType.ToString());
            writer.WriteProperty("Zoom", cfg.Zoom);
            WriteJsonWeightDetectorOptions(writer, "WeightDetectorOptions", cfg.WeightDetectorOptions);
            // From here on, lists are written by helpers that omit the property when the list is
            // null or has no entries.
            WriteJsonProviderEnablerList(writer, "ProviderEnablers", cfg.ProviderEnablers);
            WriteJsonJumpTypeList(writer, "JumpTypes", cfg.JumpTypes);
            // The count is written as its own number and is not derived from the JumpOptions list
            // below, so the two are stored independently.
            writer.WriteProperty("JumpOptionsCount", cfg.JumpOptionsCount);
            WriteJsonJumpOptionsList(writer, "JumpOptions", cfg.JumpOptions);
            WriteJsonSequenceDefnsList(writer, "SequenceDefns", cfg.SequenceDefns);
            WriteJsonIdList(writer, "SelectedSequenceIds", cfg.SelectedSequenceIds);

            writer.WriteEndObject();
        }
        /// <summary>
        /// Writes Type always, and writes each of Duration, Start and End only when the matching
        /// Is* flag on the model is true. A filter whose flags are all false therefore produces an
        /// object holding just Type. ReadJsonTimeFilterModel checks the same flags when reading.
        /// </summary>
        private void WriteJsonTimeFilterModel(JsonWriter writer, string property, TimeFilterModel item)
        {
            if (item == null) return;

            writer.WritePropertyName(property);
            writer.WriteStartObject();

            writer.WriteProperty("Type", item.Type.ToString());
            if (item.IsDuration) writer.WriteProperty("Duration", item.Duration);
            if (item.IsStart) writer.WriteProperty("Start", item.Start);
            if (item.IsEnd) writer.WriteProperty("End", item.End);

            writer.WriteEndObject();
        }
        /// <summary>
        /// Writes four values, but ReadJsonPlatformConfig restores only Assignment from them.
        /// </summary>
        private void WriteJsonPlatformConfig(JsonWriter writer, string property, PlatformConfig item)
        {
            if (item == null) return;
            writer.WritePropertyName(property);
            writer.WriteStartObject();
            writer.WriteProperty("Assignment", item.Assignment.ToString());
            writer.WriteProperty("ScaleFactorLeft", item.ScaleFactorLeft);
            writer.WriteProperty("ScaleFactorRight", item.ScaleFactorRight);
            writer.WriteProperty("DisableSyncOnStartup", item.DisableSyncOnStartup);
            writer.WriteEndObject();
        }
        /// <summary>
        /// Writes one object per dashboard jump type. Each sub-list or sub-item inside it is
        /// omitted when null or empty, so an entry may hold only JumpTypeId.
        /// </summary>
        private void WriteJsonJumpTypeList(JsonWriter writer, string property, IList<DashboardJumpTypeJson> list)
        {
            if(list == null || list.Count < 1) return;

            writer.WritePropertyName(property);

            writer.WriteStartArray();

            foreach (var dashboard in list)
            {
                writer.WriteStartObject();
                writer.WriteProperty("JumpTypeId", dashboard.JumpTypeId);
                WriteJsonItemList(writer, "DashboardList", dashboard.DashboardList);
                WriteJsonChartList(writer, "DashboardChart", dashboard.DashboardChart);
                WriteJsonItemProperty(writer, "SingleSource", dashboard.SingleSource);
                WriteJsonItemProperty(writer, "LeaderboardSource", dashboard.LeaderboardSource);
                WriteJsonJumpParamValueList(writer, "JumpParamValues", dashboard.JumpParamValues);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Shared by the single-item and list writers. It writes nothing for a null item, and
        /// inside an array that simply drops the entry, so a list of x, null and y is written as
        /// two objects.
        /// </summary>
        private void _WriteJsonItem(JsonWriter writer, DashboardItemJson item)
        {
            if (item == null)
                return;

            writer.WriteStartObject();
            writer.WriteProperty("Result", item.Result.ToString());
            writer.WriteProperty("Limb", item.Limb.ToString());
            writer.WriteEndObject();
        }
        /// <summary>
        /// The property name is written only after the null check, so a null item leaves no key
        /// without a value behind it.
        /// </summary>
        private void WriteJsonItemProperty(JsonWriter writer,
            string property,
            DashboardItemJson item)
        {
            if (item == null) return;

            writer.WritePropertyName(property);
            _WriteJsonItem(writer, item);
        }
        private void WriteJsonItemList(JsonWriter writer,
            string property,
            IList<DashboardItemJson> list)
        {
            if (list == null || list.Count < 1) return;

            writer.WritePropertyName(property);
            writer.WriteStartArray();

            foreach (var item in list)
            {
                _WriteJsonItem(writer, item);
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Each chart is written as a flat object of Type, Result, Limb and IsMulti, and
        /// ReadJsonChartList reads the same four keys back.
        /// </summary>
        private void WriteJsonChartList(JsonWriter writer,
            string property,
            IList<DashboardChartJson> list)
        {
            if (list == null || list.Count < 1) return;

            writer.WritePropertyName(property);
            writer.WriteStartArray();

            foreach (var item in list)
            {
                writer.WriteStartObject();
                writer.WriteProperty("Type", item.Type.ToString());
                writer.WriteProperty("Result", item.Result.ToString());
                writer.WriteProperty("Limb", item.Limb.ToString());
                writer.WriteProperty("IsMulti", item.IsMulti);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// All seven detector values are written here, and all seven are read back by
        /// ReadJsonWeightDetectorOptions.
        /// </summary>
        private void WriteJsonWeightDetectorOptions(JsonWriter writer, string property, WeightDetectorOptions item)
        {
            if (item == null) return;

            writer.WritePropertyName(property);
            writer.WriteStartObject();
            writer.WriteProperty("LoadedWeight", item.LoadedWeight);
            writer.WriteProperty("TargetStdDev", item.TargetStdDev);
            writer.WriteProperty("TargetRange", item.TargetRange);
            writer.WriteProperty("SteadyRange", item.SteadyRange);
            writer.WriteProperty("BlockRange", item.BlockRange);
            writer.WriteProperty("IsSnappedToDelta", item.IsSnappedToDelta);
            writer.WriteProperty("IsActiveIndexUsed", item.IsActiveIndexUsed);
            writer.WriteEndObject();
        }
        /// <summary>
        /// Each tuple becomes an object with Id taken from Item1 and Enabled from Item2. The reader
        /// later drops entries whose Id is blank.
        /// </summary>
        private void WriteJsonProviderEnablerList(JsonWriter writer, string property, IList<Tuple<string, bool>> list)
        {
            if (list == null || list.Count < 1) return;

            writer.WritePropertyName(property);
            writer.WriteStartArray();

            foreach (var item in list)
            {
                writer.WriteStartObject();
                writer.WriteProperty("Id", item.Item1);
                writer.WriteProperty("Enabled", item.Item2);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Writes each jump option as an object. JumpParamValue is nullable: it is written with
        /// WriteNullableProperty and read back with ReadNullableProperty.
        /// </summary>
        private void WriteJsonJumpOptionsList(JsonWriter writer, string property, IList<JumpOptionsItemJson> list)
        {
            if (list == null || list.Count < 1) return;

            writer.WritePropertyName(property);

            writer.WriteStartArray();

            foreach (var item in list)
            {
                writer.WriteStartObject();
                writer.WriteProperty("DetectJumpTypeId", item.DetectJumpTypeId);
                writer.WriteNullableProperty("JumpParamValue", item.JumpParamValue);
                writer.WriteProperty("DetectLimb", item.DetectLimb.ToString());
                // Each inner list is filtered to ids of the AttributeValue entity type. Ids of
                // any other type are silently dropped from the file.
                WriteJsonEntityIdListList(writer, "TestAttributeValueIds", item.TestAttributeValueIds, EntityType.AttributeValue);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Writes an array of arrays. An inner list that is null or empty writes nothing, so it
        /// vanishes from the outer array instead of appearing as an empty array. An inner list
        /// whose ids are all of another entity type is still written, as an empty array, which the
        /// reader then skips. Example: inner lists [a], [], [b] are written as [[a],[b]], and
        /// ReadJsonEntityIdListList returns two lists, moving b from the third position to the
        /// second.
        /// </summary>
        private void WriteJsonEntityIdListList(JsonWriter writer, string property, IReadOnlyList<IReadOnlyList<EntityId>> list, EntityType entityType)
        {
            if (list == null || list.Count < 1) return;

            writer.WritePropertyName(property);

            writer.WriteStartArray();

            foreach (var item in list)
            {
                WriteJsonEntityIdList(writer, item, entityType);
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Only ids that are non-null and whose Entity equals entityType are written. Each is
        /// written as its Id value alone, without the entity type, so ReadJsonEntityIdList has to
        /// be given the type again when reading.
        /// </summary>
        private void WriteJsonEntityIdList(JsonWriter writer, IReadOnlyList<EntityId> list, EntityType entityType)
        {
            if (list == null || list.Count < 1) return;

            writer.WriteStartArray();

            foreach (var item in list)
            {
                if (item != null && item.Entity == entityType)
                {
                    writer.WriteValue(item.Id);
                }
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Each entry is written with WriteValue for a nullable double, which writes JSON null for
        /// a missing value, so every position in the list is kept.
        /// </summary>
        private void WriteJsonJumpParamValueList(JsonWriter writer, string property, IList<Double?> list)
        {
            if(list == null || list.Count < 1) return;

            writer.WritePropertyName(property);
            writer.WriteStartArray();

            foreach (var item in list)
            {
                writer.WriteValue(item);
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Each sequence is written with its Id, Name, item list and attribute-value id lists. The
        /// id lists use the same AttributeValue filter as the jump options.
        /// </summary>
        private void WriteJsonSequenceDefnsList(JsonWriter writer, string property, IList<SequenceDefnJson> list)
        {
            if (list == null || list.Count < 1) return;

            writer.WritePropertyName(property);

            writer.WriteStartArray();

            foreach (var item in list)
            {
                writer.WriteStartObject();
                writer.WriteProperty("Id", item.Id);
                writer.WriteProperty("Name", item.Name);
                WriteJsonSequenceDefnItemsList(writer, "Items", item.Items);
                WriteJsonEntityIdListList(writer, "TestAttributeValueIds", item.TestAttributeValueIds, EntityType.AttributeValue);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Sequence items carry the same detection fields as jump options, plus their own Id.
        /// </summary>
        private void WriteJsonSequenceDefnItemsList(JsonWriter writer, string property, IList<SequenceDefnItemJson> list)
        {
            if (list == null || list.Count < 1) return;

            writer.WritePropertyName(property);

            writer.WriteStartArray();

            foreach (var item in list)
            {
                writer.WriteStartObject();
                writer.WriteProperty("Id", item.Id);
                writer.WriteProperty("DetectJumpTypeId", item.DetectJumpTypeId);
                writer.WriteNullableProperty("JumpParamValue", item.JumpParamValue);
                writer.WriteProperty("DetectLimb", item.DetectLimb.ToString());
                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }
        /// <summary>
        /// Writes each Guid as a JSON value; ReadJsonIdList converts each entry back with ToObject.
        /// </summary>
        private void WriteJsonIdList(JsonWriter writer, string property, IReadOnlyList<Guid> list)
        {
            if(list == null || list.Count < 1) return;

            writer.WritePropertyName(property);
            writer.WriteStartArray();

            foreach (var item in list)
            {
                writer.WriteValue(item);
            }

            writer.WriteEndArray();
        }
        #endregion

        #region Read JSON
        /// <summary>
        /// Reads the entire token first, so the reader moves past this value even when the result
        /// is null. Anything other than a JSON object, including a JSON null, yields null instead
        /// of a ConfigJson.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.ReadFrom(reader);
            if (!(token is JObject jobject))
                return null;

            // Every scalar read below passes this new object's current property value as the
            // fallback argument. The ConfigJson defaults are therefore what the read helpers fall
            // back on.
            var item = new ConfigJson();

            // Set by the Mode error handler and checked later for SinglePanelShow, so Mode must be
            // read before SinglePanelShow.
            var modeError = false;
            // If the helper invokes the handler, modeError is raised and Shared is used as the
            // Mode.
            item.Mode = jobject.ReadEnumPropertyWithErrorHandler<ModeTypeEnum>("Mode", () => { modeError = true; return ModeTypeEnum.Shared; });
            item.LiveShow = jobject.ReadEnumProperty<WhenConfigEnum>("LiveShow", item.LiveShow);
            item.LivePos = jobject.ReadEnumProperty<PosConfigEnum>("LivePos", item.LivePos);
            item.LiveAsym = jobject.ReadEnumProperty<WhenConfigEnum>("LiveAsym", item.LiveAsym);
            item.LivePanelAsym = jobject.ReadEnumProperty<WhenConfigEnum>("LivePanelAsym", item.LivePanelAsym);
            item.ListShow = jobject.ReadEnumProperty<WhenConfigEnum>("ListShow", item.ListShow);
            item.ListPos = jobject.ReadEnumProperty<PosConfigEnum>("ListPos", item.ListPos);
            item.ChartShow = jobject.ReadEnumProperty<WhenConfigEnum>("ChartShow", item.ChartShow, true);
            item.IsPreferPerformanceGraph = jobject.ReadProperty<Boolean>("IsPreferPerformanceGraph", item.IsPreferPerformanceGraph);
            item.AthleteSelectShow = jobject.ReadEnumProperty<WhenConfigEnum>("AthleteSelectShow", item.AthleteSelectShow);
            // A Mode error overrides whatever SinglePanelShow value the file holds and forces it
            // to Always. Without an error, the stored value is read normally with the current
            // value as fallback.
            item.SinglePanelShow = modeError ? WhenConfigEnum.Always
                : jobject.ReadEnumProperty<WhenConfigEnum>("SinglePanelShow", item.SinglePanelShow);
            item.HistoryCount = jobject.ReadProperty<UInt32>("HistoryCount", item.HistoryCount);
            // Filled in place: the call updates the TimeFilterModel object already held by item,
            // and its true/false result is ignored. A missing or non-object HistoryTimeFilter
            // therefore leaves that object as constructed.
            this.ReadJsonTimeFilterModel(jobject, "HistoryTimeFilter", item.HistoryTimeFilter);
            item.PlatformCount = jobject.ReadProperty<UInt32>("PlatformCount", item.PlatformCount);
            item.PlatformProviderId = jobject.ReadProperty<String>("PlatformProviderId", item.PlatformProviderId);
            // As with the time filter, the existing PlatformConfig object is updated in place and
            // the result is ignored.
            this.ReadJsonPlatformConfig(jobject, "PlatformConfig", item.PlatformConfig);
            item.SamplingFrequency = jobject.ReadProperty<Int32>("SamplingFrequency", item.SamplingFrequency);
            item.AutoExportPath = jobject.ReadProperty<String>("AutoExportPath", item.AutoExportPath);
            item.InitialTimeRange = jobject.ReadProperty<Double>("InitialTimeRange", item.InitialTimeRange);
            item.ScrollTimeRange = jobject.ReadProperty<Double>("ScrollTimeRange", item.ScrollTimeRange);
            item.TrialSelectPausePeriod = jobject.ReadProperty<Double>("TrialSelectPausePeriod", item.TrialSelectPausePeriod);
            item.SelectedJumpTypeId = jobject.ReadProperty<String>("SelectedJumpTypeId", item.SelectedJumpTypeId);
            item.LeaderboardJumpTypeId = jobject.ReadProperty<String>("LeaderboardJumpTypeId", item.LeaderboardJumpTypeId);
            item.AddChartType = jobject.ReadEnumProperty<DashboardChartEnum>("AddChartType", item.AddChartType);
            item.Zoom = jobject.ReadProperty<Double>("Zoom", item.Zoom);
            // The existing WeightDetectorOptions object is updated in place, and a missing key
            // leaves it untouched.
            this.ReadJsonWeightDetectorOptions(jobject, "WeightDetectorOptions", item.WeightDetectorOptions);
            // Lists are replaced, not merged. A missing key, a non-array value or an empty array
            // sets the property to null, discarding any list the constructor made.
            item.ProviderEnablers = this.ReadJsonProviderEnablerList(jobject, "ProviderEnablers");
            item.JumpTypes = this.ReadJsonJumpTypeList(jobject, "JumpTypes");
            // Read independently of the JumpOptions list that follows; the two values are not
            // compared.
            item.JumpOptionsCount = jobject.ReadProperty<Int32>("JumpOptionsCount", item.JumpOptionsCount);
            item.JumpOptions = this.ReadJsonJumpOptionsList(jobject, "JumpOptions");
            item.SequenceDefns = this.ReadJsonSequenceDefnsList(jobject, "SequenceDefns");
            item.SelectedSequenceIds = this.ReadJsonIdList(jobject, "SelectedSequenceIds");

            return item;
        }
        /// <summary>
        /// Returns false without touching item when item is null, the key is missing or its value
        /// is not an object. The caller ignores the result either way.
        /// </summary>
        private bool ReadJsonTimeFilterModel(JObject jobject, string property, TimeFilterModel item)
        {
            if (item == null) return false;
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return false;
            if (jtoken is JObject jitem == false)
                return false;

            // Type is assigned before the Is* checks below run, mirroring the write side, where
            // the same flags decided which keys exist.
            item.Type = jitem.ReadEnumProperty<TimeFilterType>("Type", item.Type);
            if (item.IsDuration) item.Duration = jitem.ReadProperty<TimeSpan>("Duration", item.Duration);
            if (item.IsStart) item.Start = jitem.ReadProperty<DateTime>("Start", item.Start);
            if (item.IsEnd) item.End = jitem.ReadProperty<DateTime>("End", item.End);

            return true;
        }
        /// <summary>
        /// Only Assignment is restored; the object's other fields keep the values they had before
        /// the call.
        /// </summary>
        private bool ReadJsonPlatformConfig(JObject jobject, string property, PlatformConfig item)
        {
            if (item == null) return false;
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return false;
            if (jtoken is JObject jitem == false)
                return false;

            item.Assignment = jitem.ReadEnumProperty<PlatformAssignment>("Assignment", item.Assignment);

            return true;
        }
        /// <summary>
        /// Returns null when the key is missing, is not an array, or is an empty array. Entries
        /// that are not objects are skipped, so the result is an empty list when every entry is
        /// skipped.
        /// </summary>
        private List<DashboardJumpTypeJson> ReadJsonJumpTypeList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<DashboardJumpTypeJson>();
            foreach (var jitem in jarray)
            {
                if (jitem is JObject jobj)
                {
                    // JumpTypeId falls back to an empty string and is passed to the constructor,
                    // so an entry with no id is still kept.
                    var item = new DashboardJumpTypeJson(jobj.ReadProperty<String>("JumpTypeId", String.Empty));
                    item.DashboardList = this.ReadJsonItemList(jobj, "DashboardList");
                    item.DashboardChart = this.ReadJsonChartList(jobj, "DashboardChart");
                    // SingleSource and LeaderboardSource keep the values set by the
                    // DashboardJumpTypeJson constructor when the key is missing or not an object.
                    item.SingleSource = this.ReadJsonItemProperty(jobj, "SingleSource", item.SingleSource);
                    item.LeaderboardSource = this.ReadJsonItemProperty(jobj, "LeaderboardSource", item.LeaderboardSource);
                    item.JumpParamValues = this.ReadJsonJumpParamValueList(jobj, "JumpParamValues");
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// Builds a DashboardItemJson from Result and Limb. It returns null for a null input, which
        /// is what callers pass after an "as JObject" cast fails.
        /// </summary>
        private DashboardItemJson _ReadJsonItem(JObject jitem)
        {
            if (jitem == null)
                return null;

            var item = new DashboardItemJson();
            item.Result = jitem.ReadEnumProperty<Result>("Result", item.Result);
            item.Limb = jitem.ReadEnumProperty<ResultLimb>("Limb", item.Limb);

            return item;
        }
        /// <summary>
        /// Returns defaultValue when the key is missing or its value is not a JSON object. The "as"
        /// cast turns a non-object into null, and _ReadJsonItem returns null for it.
        /// </summary>
        private DashboardItemJson ReadJsonItemProperty(JObject jobject, string property, DashboardItemJson defaultValue)
        {
            if (jobject.TryGetValue(property, out var itemToken) == false)
                return defaultValue;  // Not found

            var item = this._ReadJsonItem(itemToken as JObject);
            return (item != null) ? item : defaultValue;
        }
        /// <summary>
        /// Non-object entries become null in _ReadJsonItem and are skipped, so an array of an
        /// object, the number 5 and another object reads as a two-item list.
        /// </summary>
        private List<DashboardItemJson> ReadJsonItemList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<DashboardItemJson>();
            foreach (var jitem in jarray)
            {
                var item = this._ReadJsonItem(jitem as JObject);
                if (item != null)
                    list.Add(item);
            }
            return list;
        }
        /// <summary>
        /// Same null and skip rules as ReadJsonItemList, reading the four chart keys into a new
        /// DashboardChartJson per object entry.
        /// </summary>
        private List<DashboardChartJson> ReadJsonChartList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<DashboardChartJson>();
            foreach (var jitem in jarray)
            {
                if (jitem is JObject jobj)
                {
                    var item = new DashboardChartJson();
                    item.Type = jobj.ReadEnumProperty<DashboardChartEnum>("Type", item.Type);
                    item.Result = jobj.ReadEnumProperty<Result>("Result", item.Result);
                    item.Limb = jobj.ReadEnumProperty<ResultLimb>("Limb", item.Limb);
                    item.IsMulti = jobj.ReadProperty<Boolean>("IsMulti", item.IsMulti);
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// Overwrites all seven detector values in place, each read with the value already on item
        /// as its fallback.
        /// </summary>
        private bool ReadJsonWeightDetectorOptions(JObject jobject, string property, WeightDetectorOptions item)
        {
            if (item == null) return false;
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return false;
            if (jtoken is JObject jitem == false)
                return false;

            item.LoadedWeight = jitem.ReadProperty<Double>("LoadedWeight", item.LoadedWeight);
            item.TargetStdDev = jitem.ReadProperty<Double>("TargetStdDev", item.TargetStdDev);
            item.TargetRange = jitem.ReadProperty<Double>("TargetRange", item.TargetRange);
            item.SteadyRange = jitem.ReadProperty<Double>("SteadyRange", item.SteadyRange);
            item.BlockRange = jitem.ReadProperty<Double>("BlockRange", item.BlockRange);
            item.IsSnappedToDelta = jitem.ReadProperty<Boolean>("IsSnappedToDelta", item.IsSnappedToDelta);
            item.IsActiveIndexUsed = jitem.ReadProperty<Boolean>("IsActiveIndexUsed", item.IsActiveIndexUsed);

            return true;
        }
        /// <summary>
        /// Enabled falls back to false and Id to an empty string. Entries with a null, empty or
        /// whitespace Id are left out, so an object with Id " " and Enabled true is dropped.
        /// </summary>
        private List<Tuple<string, bool>> ReadJsonProviderEnablerList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<Tuple<string, bool>>();
            foreach (var jitem in jarray)
            {
                if (jitem is JObject jobj)
                {
                    var id = jobj.ReadProperty<String>("Id", "");
                    var enabled = jobj.ReadProperty<Boolean>("Enabled", false);
                    if (!string.IsNullOrWhiteSpace(id))
                        list.Add(new Tuple<string, bool>(id, enabled));
                }
            }
            return list;
        }
        /// <summary>
        /// Builds a new JumpOptionsItemJson for each object entry. The attribute-value ids are read
        /// as AttributeValue entities, matching the filter used when they were written.
        /// </summary>
        private List<JumpOptionsItemJson> ReadJsonJumpOptionsList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<JumpOptionsItemJson>();
            foreach (var jitem in jarray)
            {
                if (jitem is JObject jobj)
                {
                    var item = new JumpOptionsItemJson();
                    item.TestAttributeValueIds = this.ReadJsonEntityIdListList(jobj, "TestAttributeValueIds", EntityType.AttributeValue);
                    item.DetectJumpTypeId = jobj.ReadProperty<String>("DetectJumpTypeId", item.DetectJumpTypeId);
                    item.JumpParamValue = jobj.ReadNullableProperty<Double>("JumpParamValue", item.JumpParamValue);
                    item.DetectLimb = jobj.ReadEnumProperty<ResultLimb>("DetectLimb", item.DetectLimb, true);

                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// Returns null for a missing key, a non-array value or an empty array. Inner entries that
        /// are not arrays, or are empty arrays, are skipped, so [[g1], [], "x", [g2]] reads as two
        /// lists.
        /// </summary>
        private List<List<EntityId>> ReadJsonEntityIdListList(JObject jobject, string property, EntityType entityType)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<List<EntityId>>();
            foreach (var jtoken2 in jarray)
            {
                if (jtoken2 is JArray jarray2)
                {
                    var ids = ReadJsonEntityIdList(jarray2, entityType);
                    if (ids != null)
                        list.Add(ids);
                }
            }
            return list;
        }
        /// <summary>
        /// Each element is converted with ToObject to a Guid, which throws for a value that cannot
        /// be converted. That exception is not caught here and propagates out of ReadJson. Null
        /// results from EntityId.FromValue are skipped.
        /// </summary>
        private List<EntityId> ReadJsonEntityIdList(JArray array, EntityType entityType)
        {
            if (array == null || array.Count < 1)
                return null;

            var list = new List<EntityId>();
            foreach (var jval in array)
            {
                var value = EntityId.FromValue(entityType, jval.ToObject<Guid>());
                if (value != null)
                {
                    list.Add(value);
                }
            }
            return list;
        }
        /// <summary>
        /// JSON nulls become null entries rather than being skipped, so [1.5, null, 2] reads back
        /// as three values with the middle one null, matching what WriteJsonJumpParamValueList
        /// writes.
        /// </summary>
        private List<Double?> ReadJsonJumpParamValueList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<Double?>();
            foreach (var jitem in jarray)
            {
                var param = jitem.ToObject<Double?>();
                list.Add(param);
            }
            return list;
        }
        /// <summary>
        /// Id and Name fall back to the fresh SequenceDefnJson's values. Items and
        /// TestAttributeValueIds become null when their arrays are missing or empty.
        /// </summary>
        private List<SequenceDefnJson> ReadJsonSequenceDefnsList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<SequenceDefnJson>();
            foreach (var jitem in jarray)
            {
                if (jitem is JObject jobj)
                {
                    var sequence = new SequenceDefnJson();
                    sequence.Id = jobj.ReadProperty<Guid>("Id", sequence.Id);
                    sequence.Name = jobj.ReadProperty<String>("Name", sequence.Name);
                    sequence.Items = ReadJsonSequenceDefnItemsList(jobj, "Items");
                    sequence.TestAttributeValueIds = this.ReadJsonEntityIdListList(jobj, "TestAttributeValueIds", EntityType.AttributeValue);

                    list.Add(sequence);
                }
            }
            return list;
        }
        /// <summary>
        /// Each object entry becomes a SequenceDefnItemJson whose Id, DetectJumpTypeId and
        /// JumpParamValue fall back to the new item's own values. Non-object entries are skipped.
        /// </summary>
        private List<SequenceDefnItemJson> ReadJsonSequenceDefnItemsList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<SequenceDefnItemJson>();
            foreach (var jitem in jarray)
            {
                if (jitem is JObject jobj)
                {
                    var item = new SequenceDefnItemJson();
                    item.Id = jobj.ReadProperty<Guid>("Id", item.Id);
                    item.DetectJumpTypeId = jobj.ReadProperty<String>("DetectJumpTypeId", item.DetectJumpTypeId);
                    item.JumpParamValue = jobj.ReadNullableProperty<Double>("JumpParamValue", item.JumpParamValue);
                    item.DetectLimb = jobj.ReadEnumProperty<ResultLimb>("DetectLimb", item.DetectLimb, true);

                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// Unlike the entity id reader, every entry is converted and added with no null filtering,
        /// and an entry that cannot be converted to a Guid makes ToObject throw.
        /// </summary>
        private List<Guid> ReadJsonIdList(JObject jobject, string property)
        {
            if (jobject.TryGetValue(property, out JToken jtoken) == false)
                return null;
            if (!(jtoken is JArray jarray) || jarray.Count < 1)
                return null;

            var list = new List<Guid>();
            foreach (var jitem in jarray)
            {
                var value = jitem.ToObject<Guid>();
                list.Add(value);
            }
            return list;
        }
        #endregion
    }
    #endregion
}
