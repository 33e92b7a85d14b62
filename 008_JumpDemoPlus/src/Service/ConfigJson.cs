/*
 * Converts between the live Config and a flat set of serializable objects, in both directions.
 * FromConfig copies scalar settings and builds per-jump-type, jump-option and sequence JSON
 * objects from the model. ToConfig writes them back by looking up each saved jump type, source and
 * sequence in config's Dashboard by id, Result and Limb. Items whose lookup fails are skipped. The
 * merge flag decides whether a jump type's existing listed and charted items are cleared before
 * the saved ones are added, and ListedCount and ChartedCount on each source are adjusted to match
 * every add and removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JumpDemoPlus.Model;
using Attributes = JumpDemoPlus.Model.Attributes;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Saved dashboard state for one jump type: its listed items, its charts, its single and
    /// leaderboard sources, and its jump parameter values.
    /// </summary>
    public class DashboardJumpTypeJson
    {
        /// <summary>
        /// Sets only the id; every other property keeps its initializer value, so both sources
        /// start as AVERAGE_FORCE on Both limbs and the lists stay null.
        /// </summary>
        public DashboardJumpTypeJson(string jumpTypeId)
        {
            ELTENOR.Model.JumpTypeFactory.CreateJumpType(jumpTypeId);
            JumpTypeId     = jumpTypeId;
        }

        public DashboardJumpTypeJson(DashboardJumpType jt)
        {
            // A null jump type leaves JumpTypeId null and both sources at their defaults.
            if (jt == null)
            {
                return;
            }

            JumpTypeId       = jt.TypeId;
            DashboardList    = FromItemList(jt.Listed);
            DashboardChart   = FromChartList(jt.Charted);

            // When the model has no single source, the AVERAGE_FORCE/Both default from the
            // initializer is kept rather than being overwritten with null.
            if (jt.SingleSource != null)
            {
                SingleSource = new DashboardItemJson(jt.SingleSource);
            }

            if (jt.LeaderboardSource != null)
            {
                LeaderboardSource = new DashboardItemJson(jt.LeaderboardSource);
            }

            JumpParamValues = FromJumpParamValueList(jt.JumpParamValues);
        }

        /// <summary>
        /// Returns null for a null or empty collection, so empty and missing lists are saved the
        /// same way. ToItemList returns early on a null list, so a jump type saved with no listed
        /// items leaves the target's current list untouched when read back, even without merge.
        /// </summary>
        private List<DashboardItemJson> FromItemList(
            DashboardItemCollection src)
        {
            if (src == null ||
                src.Count < 1)
            {
                return null;
            }

            var result = new List<DashboardItemJson>();

            foreach (var item in src)
            {
                result.Add(new DashboardItemJson(item));
            }

            return result;
        }

        private List<DashboardChartJson> FromChartList(
            DashboardChartCollection src)
        {
            if (src == null ||
                src.Count < 1)
            {
                return null;
            }

            var result = new List<DashboardChartJson>();

            foreach (var item in src)
            {
                result.Add(new DashboardChartJson(item));
            }

            return result;
        }

        /// <summary>
        /// Copies the values into a new list; as with the other converters, an empty source gives
        /// null rather than an empty list.
        /// </summary>
        private List<double?> FromJumpParamValueList(
            IReadOnlyList<double?> src)
        {
            if (src == null ||
                src.Count < 1)
            {
                return null;
            }

            var result = new List<double?>();

            foreach (var item in src)
            {
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Get-only, so it is set only by the constructors; ConfigJson.ToJT uses it to find the
        /// matching jump type in the dashboard.
        /// </summary>
        public string    JumpTypeId        { get; }
        public DashboardItemJson    SingleSource      { get; set; } = new DashboardItemJson {Result = ELTENOR.Model.Result.AVERAGE_FORCE, Limb = ELTENOR.Model.ResultLimb.Both};
        public DashboardItemJson    LeaderboardSource { get; set; } = new DashboardItemJson {Result = ELTENOR.Model.Result.AVERAGE_FORCE, Limb = ELTENOR.Model.ResultLimb.Both};

        public List<DashboardItemJson>  DashboardList   { get; set; }
        public List<DashboardChartJson> DashboardChart  { get; set; }
        public List<double?>     JumpParamValues { get; set; }

        /// <summary>
        /// Rebuilds jt.Listed from the saved items. ListedCount on each source counts how many
        /// listed items refer to it, so every removal decrements it and every add increments it.
        /// Without merge the existing items are released and cleared first; with merge the saved
        /// items are appended to what is there. Neither jt nor dashboard is checked for null.
        /// </summary>
        public void ToItemList(
            List<DashboardItemJson> list,
            DashboardJumpType       jt,
            Dashboard               dashboard,
            bool                    merge)
        {
            if (list == null)
            {
                return;
            }

            // The counts are decremented before Clear, while the items and their Src references
            // are still reachable.
            if (!merge)
            {
                foreach (var item in jt.Listed)
                {
                    item.Src.ListedCount--;
                }

                jt.Listed.Clear();
            }

            foreach (var json in list)
            {
                var source = dashboard.FindSource(
                    jt.TypeId,
                    json.Result,
                    json.Limb);

                // Entries whose Result and Limb match no source are dropped, and a source already
                // listed is not added again. For example, two saved entries with the same Result
                // and Limb add one item and raise ListedCount by one.
                if (source != null &&
                    !jt.Listed.ContainsSource(source))
                {
                    source.ListedCount++;
                    jt.Listed.Add(new DashboardItem(source));
                }
            }
        }

        /// <summary>
        /// Same pattern as ToItemList, applied to jt.Charted with ChartedCount.
        /// </summary>
        public void ToChartList(
            List<DashboardChartJson> list,
            DashboardJumpType        jt,
            Dashboard                dashboard,
            bool                     merge)
        {
            if (list == null)
            {
                return;
            }

            if (!merge)
            {
                foreach (var item in jt.Charted)
                {
                    item.Src.ChartedCount--;
                }

                jt.Charted.Clear();
            }

            foreach (var json in list)
            {
                var source = dashboard.FindSource(
                    jt.TypeId,
                    json.Result,
                    json.Limb);

                // Duplicates are judged by chart type together with source, so one source can
                // appear in several charts of different types but only once per type.
                if (source != null &&
                    !jt.Charted.ContainsChart(json.Type, source))
                {
                    source.ChartedCount++;
                    jt.Charted.Add(new DashboardChart(
                        json.Type, 
                        source,
                        json.IsMulti));
                }
            }
        }
    }

    /// <summary>
    /// Serializable copy of one JumpOptionsItem: the test attribute id lists plus the detection
    /// jump type, parameter value and limb.
    /// </summary>
    public class JumpOptionsItemJson
    {
        public JumpOptionsItemJson()
        {
        }

        public JumpOptionsItemJson(JumpOptionsItem src)
        {
            TestAttributeValueIds = src.TestAttributes.IdLists;
            DetectJumpTypeId      = src.DetectJumpTypeId;
            JumpParamValue        = src.JumpParamValue;
            DetectLimb            = src.DetectLimb;
        }

        public List<List<ELTENOR.Model.EntityId>> TestAttributeValueIds { get; set; }
        public string                         DetectJumpTypeId      { get; set; }
        public double?                        JumpParamValue        { get; set; }
        public ELTENOR.Model.ResultLimb           DetectLimb            { get; set; }
    }

    /// <summary>
    /// Serializable copy of a SequenceDefn; each item is converted to a SequenceDefnItemJson in the
    /// same order as src.Items.
    /// </summary>
    public class SequenceDefnJson
    {
        public SequenceDefnJson()
        {
        }

        public SequenceDefnJson(SequenceDefn src)
        {
            Id     = src.Id;
            Name   = src.Name;
            Items  = src.Items.Select(item => new SequenceDefnItemJson(item)).ToList();
            TestAttributeValueIds = src.TestAttributes.IdLists;
        }

        public Guid                                 Id                    { get; set; }
        public string                               Name                  { get; set; }
        public List<SequenceDefnItemJson>           Items                 { get; set; }
        public List<List<ELTENOR.Model.EntityId>>       TestAttributeValueIds { get; set; }
    }

    public class SequenceDefnItemJson
    {
        public SequenceDefnItemJson()
        {
        }

        /// <summary>
        /// Copies the id and detection settings; ToSequenceDefnList later rebuilds a
        /// SequenceDefnItem from them with the same id.
        /// </summary>
        public SequenceDefnItemJson(SequenceDefnItem src)
        {
            Id = src.Id;
            DetectJumpTypeId = src.DetectJumpTypeId;
            JumpParamValue   = src.JumpParamValue;
            DetectLimb       = src.DetectLimb;
        }

        public Guid                  Id               { get; set; }
        public string                DetectJumpTypeId { get; set; }
        public double?               JumpParamValue   { get; set; }
        public ELTENOR.Model.ResultLimb  DetectLimb       { get; set; }
    }

    /// <summary>
    /// Root of the saved configuration. The initializer values are what a field keeps when nothing
    /// overwrites it.
    /// </summary>
    public class ConfigJson
    {
        public ModeTypeEnum       Mode               { get; set; } = ModeTypeEnum.Shared;
        public WhenConfigEnum     LiveShow           { get; set; } = WhenConfigEnum.Active;
        public PosConfigEnum      LivePos            { get; set; }
        public WhenConfigEnum     LiveAsym           { get; set; } = WhenConfigEnum.Always;
        public WhenConfigEnum     LivePanelAsym      { get; set; }
        public bool               IsPreferPerformanceGraph { get; set; }
        public WhenConfigEnum     ListShow           { get; set; } = WhenConfigEnum.Always;
        public PosConfigEnum      ListPos            { get; set; } = PosConfigEnum.Left;
        public WhenConfigEnum     ChartShow          { get; set; } = WhenConfigEnum.Always;
        public WhenConfigEnum     AthleteSelectShow  { get; set; } = WhenConfigEnum.Inactive;
        public WhenConfigEnum     SinglePanelShow    { get; set; }
        public string             AutoExportPath     { get; set; }

        public uint               HistoryCount       { get; set; } = 10;
        /// <summary>
        /// Get-only and built from Config's default filter; FromConfig copies into this instance
        /// instead of replacing it.
        /// </summary>
        public ELTENOR.Model.TimeFilterModel HistoryTimeFilter { get; } = new ELTENOR.Model.TimeFilterModel(Config.DefaultHistoryTimeFilter);
        
        public uint                    PlatformCount      { get; set; } = 1;
        public string                  PlatformProviderId { get; set; } = "";
        /// <summary>
        /// Each instance gets its own copy of the default platform config, so CopyTo in FromConfig
        /// fills this object and leaves the shared default unchanged.
        /// </summary>
        public ELTENOR.Measurement.PlatformConfig PlatformConfig { get; }   = Config.DefaultPlatformConfig.Copy();

        public int                SamplingFrequency  { get; set; } = 1000;
        public double             InitialTimeRange   { get; set; } = 1.0;
        public double             ScrollTimeRange    { get; set; } = 5.0;
        public double             TrialSelectPausePeriod { get; set; }
 
        public string             SelectedJumpTypeId      { get; set; } = Config.DefaultSelectedJumpTypeId;
        public string             LeaderboardJumpTypeId   { get; set; } = Config.DefaultLeaderboardJumpTypeId;
        public DashboardChartEnum AddChartType            { get; set; } = DashboardChartEnum.List;

        public double               Zoom               { get; set; } = 1.0;

        public List<DashboardJumpTypeJson> JumpTypes { get; set; }

        /// <summary>
        /// Like HistoryTimeFilter, a get-only object seeded from Config's defaults and filled by
        /// CopyFrom in both directions.
        /// </summary>
        public ELTENOR.Evaluation.WeightDetectorOptions WeightDetectorOptions { get; } = new ELTENOR.Evaluation.WeightDetectorOptions(Config.DefaultWeightDetectorOptions);

        public List<System.Tuple<string, bool>> ProviderEnablers { get; set; }

        public int                       JumpOptionsCount { get; set; } = 1;
        public List<JumpOptionsItemJson> JumpOptions      { get; set; }

        public List<SequenceDefnJson>   SequenceDefns       { get; set; }
        public List<Guid>               SelectedSequenceIds { get; set; }

        /// <summary>
        /// Captures the current state of config. Nested objects are rebuilt through the converter
        /// helpers, while the filter, platform config and detector options are copied into the
        /// objects this instance already owns.
        /// </summary>
        public void FromConfig(Config config)
        {
            Mode = config.Mode;
            LiveShow = config.LiveShow;
            LivePos = config.LivePos;
            LiveAsym = config.LiveAsym;
            LivePanelAsym = config.LivePanelAsym;
            ListShow = config.ListShow;
            ListPos = config.ListPos;
            ChartShow = config.ChartShow;
            IsPreferPerformanceGraph = config.IsPreferPerformanceGraph;
            AthleteSelectShow = config.AthleteSelectShow;
            SinglePanelShow = config.SinglePanelShow;
            HistoryCount = config.HistoryCount;
            HistoryTimeFilter.CopyFrom(config.HistoryTimeFilter);
            PlatformCount = config.PlatformCount;
            PlatformProviderId = config.PlatformProviderId;
            config.PlatformConfig.CopyTo(PlatformConfig);
            SamplingFrequency = config.SamplingFrequency;
            AutoExportPath = config.AutoExportPath;
            InitialTimeRange = config.InitialTimeRange;
            ScrollTimeRange = config.ScrollTimeRange;
            TrialSelectPausePeriod = config.TrialSelectPausePeriod;
            SelectedJumpTypeId = config.SelectedJumpTypeId;
            LeaderboardJumpTypeId = config.LeaderboardJumpTypeId;
            AddChartType = config.AddChartType;
            Zoom = config.Zoom;

            // Becomes null when the dashboard has no jump types, which ToConfig later treats as
            // nothing to restore and reports by returning false.
            JumpTypes = FromJT(config.Dashboard.JumpTypes);
            WeightDetectorOptions.CopyFrom(config.WeightDetectorOptions);
            ProviderEnablers = config.ProviderEnablers.GetList();
            JumpOptionsCount = config.JumpOptionsCount;
            JumpOptions      = FromJumpOptionsList(config.JumpOptionsList);

            // Unlike the other lists, this is built with Select and has no null or empty check, so
            // an empty set of definitions is saved as an empty list.
            SequenceDefns       = config.SequenceDefns.Select(defn => new SequenceDefnJson(defn)).ToList();
            SelectedSequenceIds = config.SelectedSequenceIds;
        }

        private List<DashboardJumpTypeJson> FromJT(
            DashboardJumpTypeCollection src)
        {
            if (src == null ||
                src.Count < 1)
            {
                return null;
            }

            var result = new List<DashboardJumpTypeJson>();

            foreach (var jt in src)
            {
                result.Add(new DashboardJumpTypeJson(jt));
            }

            return result;
        }

        private List<JumpOptionsItemJson> FromJumpOptionsList(
            IReadOnlyList<JumpOptionsItem> src)
        {
            if (src == null ||
                src.Count < 1)
            {
                return null;
            }

            var result = new List<JumpOptionsItemJson>();

            foreach (var jt in src)
            {
                result.Add(new JumpOptionsItemJson(jt));
            }

            return result;
        }

        /// <summary>
        /// Writes the saved state into config and returns the result of restoring the jump types:
        /// false only when JumpTypes is null, true otherwise, even if no saved id matched a
        /// dashboard jump type. merge is passed down to control whether each jump type's listed and
        /// charted items are replaced or extended.
        /// </summary>
        public bool ToConfig(
            Config config,
            bool   merge)
        {
            config.Mode                 = Mode;
            config.LiveShow             = LiveShow;
            config.LivePos              = LivePos;
            config.LiveAsym             = LiveAsym;
            config.LivePanelAsym        = LivePanelAsym;
            config.ListShow             = ListShow;
            config.ListPos              = ListPos;
            config.ChartShow            = ChartShow;
            config.IsPreferPerformanceGraph = IsPreferPerformanceGraph;
            config.AthleteSelectShow    = AthleteSelectShow;
            config.SinglePanelShow      = SinglePanelShow;
            config.HistoryCount         = HistoryCount;
            config.HistoryTimeFilter.CopyFrom(HistoryTimeFilter);
            config.PlatformCount        = PlatformCount;
            config.PlatformProviderId   = PlatformProviderId;
            // The filter and detector options are copied into config's existing objects, while the
            // platform config goes through the property setter.
            config.PlatformConfig       = PlatformConfig;
            config.SamplingFrequency    = SamplingFrequency;
            config.AutoExportPath       = AutoExportPath;
            config.InitialTimeRange     = InitialTimeRange;
            config.ScrollTimeRange      = ScrollTimeRange;
            config.TrialSelectPausePeriod = TrialSelectPausePeriod;
            config.SelectedJumpTypeId   = SelectedJumpTypeId;
            config.LeaderboardJumpTypeId = LeaderboardJumpTypeId;
            config.AddChartType         = AddChartType;
            config.Zoom                 = Zoom;
            config.WeightDetectorOptions.CopyFrom(WeightDetectorOptions);
            config.ProviderEnablers.SetList(ProviderEnablers);
            config.JumpOptionsCount     = JumpOptionsCount;

            // Jump types, options and sequences are restored only after all scalar settings are in
            // place.
            var jtResult = ToJT(
                JumpTypes,
                config.Dashboard,
                merge);

            ToJumpOptionsList(JumpOptions, config);

            // Sequence definitions are stored through UpdateSequenceDefn before the selection is
            // restored, so the ids in SelectedSequenceIds can be resolved by GetSequenceDefn in
            // the same call.
            ToSequenceDefnList(SequenceDefns, config);
            ToSelectedSequenceList(SelectedSequenceIds, config);

            return jtResult;
        }

        /// <summary>
        /// For each saved jump type that the dashboard knows by id, restores its items, charts,
        /// both sources and parameter values, then sets IsLoaded. Saved ids with no match are
        /// skipped without error.
        /// </summary>
        private bool ToJT(
            List<DashboardJumpTypeJson> list,
            Dashboard                   dashboard,
            bool                        merge)
        {
            if (list == null)
            {
                return false;
            }

            foreach (var json in list)
            {
                var jt = dashboard.FindJumpType(json.JumpTypeId);

                if (jt != null)
                {
                    json.ToItemList(json.DashboardList,  jt, dashboard, merge);
                    json.ToChartList(json.DashboardChart, jt, dashboard, merge);

                    // FindSource can return null when the saved Result and Limb no longer match a
                    // source, and that null is assigned as it is.
                    jt.SingleSource      = dashboard.FindSource(
                        jt.TypeId,
                        json.SingleSource.Result,
                        json.SingleSource.Limb);

                    jt.LeaderboardSource = dashboard.FindSource(
                        jt.TypeId,
                        json.LeaderboardSource.Result,
                        json.LeaderboardSource.Limb);

                    jt.CopyJumpParamValues(json.JumpParamValues);

                    jt.IsLoaded = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Applies saved options by position: entry i goes to the options object that
        /// GetCreateJumpOptions returns for index i. Null entries, and indices for which that call
        /// returns null, are skipped.
        /// </summary>
        private void ToJumpOptionsList(
            List<JumpOptionsItemJson> list,
            Config config)
        {
            if (list == null)
            {
                return;
            }

            for (var i = 0; i < list.Count; i++)        
            {
                var json    = list[i];
                var options = config.GetCreateJumpOptions(i);

                if (json != null &&
                    options != null)
                {
                    // Adds the saved attribute ids to the options' current test attributes;
                    // nothing here clears them first.
                    options.TestAttributes.Add(
                        json.TestAttributeValueIds, 
                        false);

                    options.DetectJumpTypeId = json.DetectJumpTypeId;
                    options.SetJumpParamValueNoDefault(
                        json.JumpParamValue);
                        
                    options.DetectLimb       = json.DetectLimb;
                }
            }
        }

        /// <summary>
        /// Builds a fresh SequenceDefn for each saved entry, reusing its saved id and starting from
        /// an empty Attributes set, adds its items in saved order, and hands the result to
        /// config.UpdateSequenceDefn.
        /// </summary>
        private void ToSequenceDefnList(
            List<SequenceDefnJson> list,
            Config config)
        {
            if (list == null)
            {
                return;
            }

            var dashboard = config.Dashboard;

            foreach (var json in list)
            {
                var defn = new SequenceDefn(
                    dashboard, 
                    json.Name, 
                    json.Id,
                    new Attributes());

                // Filled after construction with the same Add call ToJumpOptionsList uses, and
                // before the items are added.
                defn.TestAttributes.Add(
                    json.TestAttributeValueIds, 
                    false);

                foreach (var item in json.Items)
                {
                    var defnItem = new SequenceDefnItem(
                        dashboard, 
                        item.Id)
                    {
                        DetectJumpTypeId = item.DetectJumpTypeId,
                        JumpParamValue   = item.JumpParamValue,
                        DetectLimb       = item.DetectLimb
                    };

                    defn.AddItem(defnItem);
                }

                config.UpdateSequenceDefn(defn);
            }
        }

        /// <summary>
        /// Restores the selected sequences in list order. When the list holds exactly one id, index
        /// -1 is passed instead of a position. For example, [A] gives
        /// SetSelectedSequenceDefn(defnA, -1, 1), while [A, B] gives (defnA, 0, 2) then (defnB, 1,
        /// 2). An empty list makes no calls.
        /// </summary>
        private void ToSelectedSequenceList(
            List<Guid> list,
            Config     config)
        {
            if (list == null)
            {
                return;
            }

            var addAt = list.Count == 1;

            for (var i = 0; i < list.Count; i++)
            {
                var guid = list[i];
                var index = addAt ? -1 : i;
                // An id with no matching definition is still passed on with whatever
                // GetSequenceDefn returns for it.
                var defn = config.GetSequenceDefn(guid);
                config.SetSelectedSequenceDefn(defn, index, list.Count);
            }
        }
    }
}
