/*
 * Keeps the live config and the default config in step with their JSON files, and tells the views
 * which parts of the live config still match the defaults. The constructor loads three files in
 * order: factory, then default, then live. Each one falls back to the one before it when its file
 * is missing or unreadable, and the change handlers are attached only after loading. From then on,
 * every change to either config clears the comparison cache and raises ConfigChanged. Unless a
 * copy is running, it also marks that config's file dirty and tries to write it. All copy and
 * update operations go through _Copy, which suppresses per-change dirty marking and then marks the
 * target dirty once. The same class also holds view state for the source lists and derives the
 * sequence summary from the live config.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JumpDemoPlus.Model;
using JumpDemoPlus.Properties;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using Newtonsoft.Json;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Holds the live config and the default config, each kept in its own JSON file (ConfigJson
    /// through ConfigJsonConverter) under the local application data folder. A factory config is
    /// read from FactoryConfig.json beside the program when there is one. The live file is
    /// written on every change while persisting is enabled; while it is disabled the change is
    /// only marked dirty and written when persisting is enabled again.
    /// </summary>
    public class ConfigService : BaseService, IConfigService
    {
        private const string ConfigFileName = "Config.json";
        private const string DefaultConfigFileName = "DefaultConfig.json";
        private const string FactoryConfigFileName = "FactoryConfig.json";
        private const string ConfigFileExtn = ".json";
        private const string ConfigFileFilter = "Config Files (*.json)|*.json|All Files (*.*)|*.*";

        private static TraceSource Trace => AppTrace.Source;

        /// <summary>
        /// Fixed at construction: without it nothing is ever written, whatever IsPersistEnabled
        /// says.
        /// </summary>
        private readonly bool _IsPersisted;
        private readonly string _Folder;
        /// <summary>
        /// Null when persisting is off, when the factory file is absent, or when it could not be
        /// read.
        /// </summary>
        private readonly Config _FactoryConfig;
        private bool _IsPersistEnabled;
        private bool _IsPersistLiveDirty;
        private bool _IsPersistDefaultDirty;
        /// <summary>
        /// True while _Copy runs; change handlers then only refresh listeners and leave the dirty
        /// flags alone.
        /// </summary>
        private bool _IsUpdating;
        /// <summary>
        /// Results of the IsDefault* and IsFactoryConfig comparisons, keyed by property name or by
        /// "List:"/"Chart:" plus a jump type id; _Changed empties it.
        /// </summary>
        private readonly Dictionary<string, bool> _SameCache = new Dictionary<string, bool>();
        private int _ScrolledSourceResultListIndex;
        private int _ScrolledSourceChartListIndex;
        private bool _IsSourceGrouped;
        private string _SourceSearch;
        private IPlatformName _PlatformName;

        /// <summary>
        /// persist: read the config files at start and write them on change; without it both
        /// configs start from the built-in defaults and nothing is written.
        /// </summary>
        public ConfigService(bool persist)
        {
            _IsPersisted = persist;
            // A fixed subfolder of the user's local application data folder; it is created only
            // when a file is first written there.
            _Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ELTENOR", "LorreTra", "JumpDemoPlus");

            Config = new Config();
            DefaultConfig = new Config();

            _IsUpdating = true;
            try
            {
                if (persist)
                {
                    // Passing null makes _ReadFile build a fresh Config, so the factory config
                    // exists only if its file parsed.
                    _FactoryConfig = _ReadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FactoryConfigFileName), null);
                    // A missing or unreadable default file falls back to the factory config; with
                    // neither, DefaultConfig keeps the built-in defaults.
                    if (_ReadFile(Path.Combine(_Folder, DefaultConfigFileName), DefaultConfig) == null && _FactoryConfig != null)
                        _CopyConfig(_FactoryConfig, DefaultConfig);
                    // A missing live file starts the live config as a copy of whatever
                    // DefaultConfig now holds.
                    if (_ReadFile(Path.Combine(_Folder, ConfigFileName), Config) == null)
                        _CopyConfig(DefaultConfig, Config);
                }
            }
            finally
            {
                _IsUpdating = false;
            }

            // Attached after loading, so the reads above mark nothing dirty and write nothing
            // back.
            Config.Changed += Config_Changed;
            Config.PropertyChanged += Config_PropertyChanged;
            DefaultConfig.Changed += DefaultConfig_Changed;

            // Set on the field rather than the property, so no write is attempted at construction.
            _IsPersistEnabled = persist;
        }

        protected override void Unlink()
        {
            // Handlers go first so the final write cannot trigger another round of change
            // handling.
            DefaultConfig.Changed -= DefaultConfig_Changed;
            Config.PropertyChanged -= Config_PropertyChanged;
            Config.Changed -= Config_Changed;

            // Changes still marked dirty are written last, if persisting is on.
            _WritePending();
        }

        #region Configs and Persisting

        public Config Config { get; }
        public Config DefaultConfig { get; }

        public event EventHandler ConfigChanged;

        public bool IsPersistEnabled
        {
            get => _IsPersistEnabled;
            set
            {
                // Stops when SetProperty reports no change. Turning persisting off also reaches
                // _WritePending, which then returns at once; turning it on flushes what was marked
                // dirty meanwhile.
                if (!SetProperty(ref _IsPersistEnabled, value)) return;
                _WritePending();
            }
        }

        public bool IsPersistLiveDirty
        {
            get => _IsPersistLiveDirty;
            private set => SetProperty(ref _IsPersistLiveDirty, value);
        }

        public bool IsPersistDefaultDirty
        {
            get => _IsPersistDefaultDirty;
            private set => SetProperty(ref _IsPersistDefaultDirty, value);
        }

        private void _WritePending()
        {
            // Both the constructor flag and the runtime switch must be on. Otherwise the dirty
            // flags stay set until a later call can write.
            if (!IsPersistEnabled || !_IsPersisted) return;
            // A flag is cleared only when its write succeeds, so a failed write is retried on the
            // next change or flush.
            if (IsPersistLiveDirty && _WriteFile(Path.Combine(_Folder, ConfigFileName), Config))
                IsPersistLiveDirty = false;
            if (IsPersistDefaultDirty && _WriteFile(Path.Combine(_Folder, DefaultConfigFileName), DefaultConfig))
                IsPersistDefaultDirty = false;
        }

        private void Config_Changed(object sender, EventArgs e)
        {
            // Runs even during a copy, so the comparison cache never holds results from before the
            // change.
            _Changed();
            if (_IsUpdating) return;
            IsPersistLiveDirty = true;
            _WritePending();
        }

        private void DefaultConfig_Changed(object sender, EventArgs e)
        {
            _Changed();
            if (_IsUpdating) return;
            IsPersistDefaultDirty = true;
            _WritePending();
        }

        /// <summary>
        /// Every change may alter which sections still equal the defaults.
        /// </summary>
        private void _Changed()
        {
            _SameCache.Clear();
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps changes in Config to the service properties derived from them, so bindings on
            // the service refresh too.
            switch (e.PropertyName)
            {
                case nameof(Config.AutoExportPath):
                    OnPropertyChanged(nameof(IsAutoExportPathValid));
                    break;
                case nameof(Config.SequenceDefns):
                case nameof(Config.SelectedSequenceDefns):
                    OnPropertiesChanged("SequenceDefnChoices,SingleSequenceDefn,DistinctSequenceCount,IsMultiSequenceDefn,SequenceDefnInfo");
                    break;
            }
        }

        private static string _ToText(Config config)
        {
            // ConfigJson is the saved form; the same converter is used for reading, so files
            // round-trip.
            var json = new ConfigJson();
            json.FromConfig(config);
            return JsonConvert.SerializeObject(json, Formatting.Indented, new ConfigJsonConverter());
        }

        private static bool _FromText(string text, Config config)
        {
            var json = JsonConvert.DeserializeObject<ConfigJson>(text, new ConfigJsonConverter());
            // Text that deserializes to null counts as a failed read, and config is left
            // untouched.
            if (json == null) return false;
            json.ToConfig(config, false);
            return true;
        }

        /// <summary>
        /// Reads the file into config (a new config when null); null when there is no file or it
        /// cannot be read, which keeps the defaults.
        /// </summary>
        private Config _ReadFile(string path, Config config)
        {
            try
            {
                // A missing file is not an error and is not traced.
                if (!File.Exists(path)) return null;
                config = config ?? new Config();
                return _FromText(File.ReadAllText(path), config) ? config : null;
            }
            catch (Exception e)
            {
                // Malformed JSON and IO errors both end here; the caller then keeps its defaults
                // or fallback.
                Trace.TraceError($"Unable to read config file '{path}' - {e.Message}");
                return null;
            }
        }

        private bool _WriteFile(string path, Config config)
        {
            try
            {
                // The folder may not exist yet on the first write or on export to a new path.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Written beside the file first, so a failed write never leaves half a config.
                var temp = path + ".tmp";
                // Written to a ".tmp" file next to the target first, so a failed serialize or
                // write leaves the existing file as it was.
                File.WriteAllText(temp, _ToText(config));
                // The old file is deleted first because File.Move fails when the destination
                // exists.
                if (File.Exists(path)) File.Delete(path);
                File.Move(temp, path);
                return true;
            }
            catch (Exception e)
            {
                // Returning false keeps the caller's dirty flag set.
                Trace.TraceError($"Unable to write config file '{path}' - {e.Message}");
                return false;
            }
        }

        #endregion

        #region Sections

        // Platform: platforms, provider, sampling and the export folder.
        private static void _CopyPlatform(Config src, Config dst)
        {
            dst.PlatformCount = src.PlatformCount;
            dst.PlatformProviderId = src.PlatformProviderId;
            dst.PlatformConfig = src.PlatformConfig.Copy();
            dst.PlatformInitialiseAll = src.PlatformInitialiseAll;
            dst.PlatformRelease = src.PlatformRelease;
            dst.SamplingFrequency = src.SamplingFrequency;
            dst.AutoExportPath = src.AutoExportPath;
            dst.ProviderEnablers.Copy(src.ProviderEnablers, false);
        }
        private static bool _IsSamePlatform(Config a, Config b)
        {
            return a.PlatformCount == b.PlatformCount && a.PlatformProviderId == b.PlatformProviderId &&
                a.PlatformConfig.Assignment == b.PlatformConfig.Assignment && a.PlatformInitialiseAll == b.PlatformInitialiseAll &&
                a.PlatformRelease == b.PlatformRelease && a.SamplingFrequency == b.SamplingFrequency &&
                a.AutoExportPath == b.AutoExportPath && a.ProviderEnablers.IsSame(b.ProviderEnablers);
        }

        // Layout: mode, what is shown where, zoom and graph time ranges.
        private static void _CopyLayout(Config src, Config dst)
        {
            dst.Mode = src.Mode;
            dst.LiveShow = src.LiveShow;
            dst.LivePos = src.LivePos;
            dst.LiveAsym = src.LiveAsym;
            dst.LivePanelAsym = src.LivePanelAsym;
            dst.IsPreferPerformanceGraph = src.IsPreferPerformanceGraph;
            dst.ListShow = src.ListShow;
            dst.ListPos = src.ListPos;
            dst.ChartShow = src.ChartShow;
            dst.AthleteSelectShow = src.AthleteSelectShow;
            dst.SinglePanelShow = src.SinglePanelShow;
            dst.Zoom = src.Zoom;
            dst.InitialTimeRange = src.InitialTimeRange;
            dst.ScrollTimeRange = src.ScrollTimeRange;
            dst.TrialSelectPausePeriod = src.TrialSelectPausePeriod;
        }
        private static bool _IsSameLayout(Config a, Config b)
        {
            return a.Mode == b.Mode && a.LiveShow == b.LiveShow && a.LivePos == b.LivePos && a.LiveAsym == b.LiveAsym &&
                a.LivePanelAsym == b.LivePanelAsym && a.IsPreferPerformanceGraph == b.IsPreferPerformanceGraph &&
                a.ListShow == b.ListShow && a.ListPos == b.ListPos && a.ChartShow == b.ChartShow &&
                a.AthleteSelectShow == b.AthleteSelectShow && a.SinglePanelShow == b.SinglePanelShow && a.Zoom == b.Zoom &&
                a.InitialTimeRange == b.InitialTimeRange && a.ScrollTimeRange == b.ScrollTimeRange &&
                a.TrialSelectPausePeriod == b.TrialSelectPausePeriod;
        }

        // Charts: every jump type's charts and the kind of chart added.
        private static void _CopyCharts(Config src, Config dst)
        {
            // Charts are copied for every jump type, mapped onto the matching sources of dst's
            // dashboard.
            dst.Dashboard.CopyChartsFrom(src.Dashboard);
            dst.AddChartType = src.AddChartType;
        }
        private static bool _IsSameCharts(Config a, Config b) => a.AddChartType == b.AddChartType && a.Dashboard.IsSameCharts(b.Dashboard);

        // Misc: history, leaderboard, jump parameter values and the number of jump options.
        private static void _CopyMisc(Config src, Config dst)
        {
            dst.HistoryCount = src.HistoryCount;
            dst.HistoryTimeFilter.CopyFrom(src.HistoryTimeFilter);
            dst.LeaderboardJumpTypeId = src.LeaderboardJumpTypeId;
            dst.JumpOptionsCount = src.JumpOptionsCount;
            dst.Dashboard.CopyJumpParamValuesFrom(src.Dashboard);
        }
        private static bool _IsSameMisc(Config a, Config b)
        {
            var fa = a.HistoryTimeFilter;
            var fb = b.HistoryTimeFilter;
            // The history time filter is compared field by field: type, duration, start and end.
            return a.HistoryCount == b.HistoryCount && fa.Type == fb.Type && fa.Duration == fb.Duration && fa.Start == fb.Start &&
                fa.End == fb.End && a.LeaderboardJumpTypeId == b.LeaderboardJumpTypeId && a.JumpOptionsCount == b.JumpOptionsCount &&
                a.Dashboard.IsSameJumpParamValues(b.Dashboard);
        }

        /// <summary>
        /// The whole config: every section, then the jump options and sequences through the JSON
        /// form (which also rebinds the sequences to dst's dashboard).
        /// </summary>
        private static void _CopyConfig(Config src, Config dst)
        {
            // Runs before the section copies and the JSON round trip below.
            dst.ClearSequenceDefns();
            _CopyPlatform(src, dst);
            _CopyLayout(src, dst);
            // Result lists, with each jump type's single and leaderboard source, have no section
            // helper and are copied directly.
            dst.Dashboard.CopyListsFrom(src.Dashboard);
            _CopyCharts(src, dst);
            dst.WeightDetectorOptions.CopyFrom(src.WeightDetectorOptions);
            _CopyMisc(src, dst);
            // Serializing src and reading it into dst carries over the jump options and sequence
            // definitions, which no section copy handles.
            _FromText(_ToText(src), dst);
        }
        private static bool _IsSameConfig(Config a, Config b)
        {
            // Cheap field comparisons go first; the JSON serialization below runs only when every
            // section already matches.
            if (!(_IsSamePlatform(a, b) && _IsSameLayout(a, b) && a.Dashboard.IsSameLists(b.Dashboard) && _IsSameCharts(a, b) &&
                  a.WeightDetectorOptions.IsSame(b.WeightDetectorOptions) && _IsSameMisc(a, b)))
                return false;
            // Jump options and sequences are compared in their saved form.
            var ja = new ConfigJson();
            // Jump options and sequences are compared through ConfigJson, because only that form
            // holds them in a comparable shape.
            ja.FromConfig(a);
            var jb = new ConfigJson();
            jb.FromConfig(b);
            // The three parts are serialized together as one array with default settings; equal
            // strings mean equal saved content.
            return JsonConvert.SerializeObject(new object[] { ja.JumpOptions, ja.SequenceDefns, ja.SelectedSequenceIds }) ==
                   JsonConvert.SerializeObject(new object[] { jb.JumpOptions, jb.SequenceDefns, jb.SelectedSequenceIds });
        }

        /// <summary>
        /// Comparisons are kept until the next change of either config.
        /// </summary>
        private bool _Same(string key, Func<bool> test)
        {
            // Computes on the first ask after a change and reuses the result until _Changed clears
            // the cache.
            if (!_SameCache.TryGetValue(key, out var same))
                _SameCache[key] = same = test();
            return same;
        }

        /// <summary>
        /// Copies run as one update of dst, marking its file dirty once.
        /// </summary>
        private void _Copy(Action copy, Config dst)
        {
            // Handlers still fire during the copy, but with this flag set they neither mark dirty
            // nor write.
            _IsUpdating = true;
            try
            {
                copy();
            }
            finally
            {
                _IsUpdating = false;
            }
            // dst is marked dirty whether or not the copy changed anything, so its file is
            // rewritten once persisting allows.
            if (dst == Config) IsPersistLiveDirty = true;
            else IsPersistDefaultDirty = true;
            _WritePending();
            // Raised once more after the write so listeners and cached comparisons see the
            // finished copy.
            _Changed();
        }

        #endregion

        #region Defaults

        /// <summary>
        /// Copy* methods pull from DefaultConfig into the live config; Update* methods below push
        /// the live config into DefaultConfig.
        /// </summary>
        public void CopyDefaultConfig() => _Copy(() => _CopyConfig(DefaultConfig, Config), Config);
        public bool IsDefaultConfig => _Same(nameof(IsDefaultConfig), () => _IsSameConfig(Config, DefaultConfig));

        public bool IsFactoryConfigAvailable => _FactoryConfig != null;
        public void CopyFactoryConfig()
        {
            // Does nothing when no factory config was loaded.
            if (_FactoryConfig != null) _Copy(() => _CopyConfig(_FactoryConfig, Config), Config);
        }
        /// <summary>
        /// False without a factory config, and the comparison is not run.
        /// </summary>
        public bool IsFactoryConfig => _FactoryConfig != null && _Same(nameof(IsFactoryConfig), () => _IsSameConfig(Config, _FactoryConfig));

        public void CopyDefaultConfigPlatform() => _Copy(() => _CopyPlatform(DefaultConfig, Config), Config);
        public bool IsDefaultConfigPlatform => _Same(nameof(IsDefaultConfigPlatform), () => _IsSamePlatform(Config, DefaultConfig));

        public void CopyDefaultConfigLayout() => _Copy(() => _CopyLayout(DefaultConfig, Config), Config);
        public bool IsDefaultConfigLayout => _Same(nameof(IsDefaultConfigLayout), () => _IsSameLayout(Config, DefaultConfig));

        /// <summary>
        /// Also resets each jump type's single and leaderboard result sources, since CopyListsFrom
        /// copies those with the list.
        /// </summary>
        public void CopyDefaultConfigList() => _Copy(() => Config.Dashboard.CopyListsFrom(DefaultConfig.Dashboard), Config);
        public bool IsDefaultConfigList => _Same(nameof(IsDefaultConfigList), () => Config.Dashboard.IsSameLists(DefaultConfig.Dashboard));
        public void CopyDefaultJumpTypeConfigList(string jumpTypeId) => _Copy(() => Config.Dashboard.CopyListsFrom(DefaultConfig.Dashboard, jumpTypeId), Config);
        /// <summary>
        /// For jump type "X" the result is cached under "List:X", apart from the all-types key
        /// IsDefaultConfigList.
        /// </summary>
        public bool IsDefaultJumpTypeConfigList(string jumpTypeId) => _Same("List:" + jumpTypeId, () => Config.Dashboard.IsSameLists(DefaultConfig.Dashboard, jumpTypeId));

        public void CopyDefaultConfigChart() => _Copy(() => _CopyCharts(DefaultConfig, Config), Config);
        public bool IsDefaultConfigChart => _Same(nameof(IsDefaultConfigChart), () => _IsSameCharts(Config, DefaultConfig));
        public void CopyDefaultJumpTypeConfigChart(string jumpTypeId) => _Copy(() => Config.Dashboard.CopyChartsFrom(DefaultConfig.Dashboard, jumpTypeId), Config);
        /// <summary>
        /// Compares only that jump type's charts; unlike IsDefaultConfigChart it ignores
        /// AddChartType.
        /// </summary>
        public bool IsDefaultJumpTypeConfigChart(string jumpTypeId) => _Same("Chart:" + jumpTypeId, () => Config.Dashboard.IsSameCharts(DefaultConfig.Dashboard, jumpTypeId));

        public void CopyDefaultConfigWeight() => _Copy(() => Config.WeightDetectorOptions.CopyFrom(DefaultConfig.WeightDetectorOptions), Config);
        public bool IsDefaultConfigWeight => _Same(nameof(IsDefaultConfigWeight), () => Config.WeightDetectorOptions.IsSame(DefaultConfig.WeightDetectorOptions));

        public void CopyDefaultConfigMisc() => _Copy(() => _CopyMisc(DefaultConfig, Config), Config);
        public bool IsDefaultConfigMisc => _Same(nameof(IsDefaultConfigMisc), () => _IsSameMisc(Config, DefaultConfig));

        /// <summary>
        /// Makes the default a full copy of the live config, including jump options and sequences
        /// through the JSON round trip.
        /// </summary>
        public void UpdateDefaultConfig() => _Copy(() => _CopyConfig(Config, DefaultConfig), DefaultConfig);
        public void UpdateDefaultConfigPlatform() => _Copy(() => _CopyPlatform(Config, DefaultConfig), DefaultConfig);
        public void UpdateDefaultConfigLayout() => _Copy(() => _CopyLayout(Config, DefaultConfig), DefaultConfig);
        public void UpdateDefaultConfigList() => _Copy(() => DefaultConfig.Dashboard.CopyListsFrom(Config.Dashboard), DefaultConfig);
        public void UpdateDefaultConfigChart() => _Copy(() => _CopyCharts(Config, DefaultConfig), DefaultConfig);
        public void UpdateDefaultConfigWeight() => _Copy(() => DefaultConfig.WeightDetectorOptions.CopyFrom(Config.WeightDetectorOptions), DefaultConfig);
        public void UpdateDefaultConfigMisc() => _Copy(() => _CopyMisc(Config, DefaultConfig), DefaultConfig);

        #endregion

        #region Source Lists

        public int ScrolledSourceResultListIndex
        {
            get => _ScrolledSourceResultListIndex;
            set => SetProperty(ref _ScrolledSourceResultListIndex, value);
        }

        public int ScrolledSourceChartListIndex
        {
            get => _ScrolledSourceChartListIndex;
            set => SetProperty(ref _ScrolledSourceChartListIndex, value);
        }

        /// <summary>
        /// Sends both source lists back to their first entry.
        /// </summary>
        public void ResetSourceListIndexes()
        {
            ScrolledSourceResultListIndex = 0;
            ScrolledSourceChartListIndex = 0;
        }

        public bool IsSourceGrouped
        {
            get => _IsSourceGrouped;
            set => SetProperty(ref _IsSourceGrouped, value);
        }

        public string SourceSearch
        {
            get => _SourceSearch;
            set => SetProperty(ref _SourceSearch, value);
        }

        #endregion

        #region Export Folder, Export and Import

        public bool IsAutoExportPathValid
        {
            get
            {
                var path = Config.AutoExportPath;
                // Valid only for a non-blank path naming a directory that exists now; the result
                // is not cached.
                return !path.IsEmptyOrWhiteSpace() && Directory.Exists(path);
            }
        }

        /// <summary>
        /// Writes the live (or default) config to a file the user picks.
        /// </summary>
        public bool Export(IFileDialogService dialogService, bool liveConfig = true)
        {
            // Only the suggested name; the dialog may replace it through the ref argument.
            var fileName = liveConfig ? "LorreTraJump-Config.json" : "LorreTraJump-DefaultConfig.json";
            // No dialog service or a cancelled dialog returns false without writing.
            if (dialogService == null || !dialogService.ShowSaveFileDialog(ConfigFileExtn, ConfigFileFilter, ref fileName)) return false;
            // Goes through the same temp-file write as the persisted files, and does not change
            // the dirty flags.
            return _WriteFile(fileName, liveConfig ? Config : DefaultConfig);
        }

        /// <summary>
        /// Reads a file the user picks into the live (or default) config.
        /// </summary>
        public bool Import(IFileDialogService dialogService, bool liveConfig = true)
        {
            var fileName = "";
            // No dialog service or a cancelled dialog returns false and leaves both configs as
            // they were.
            if (dialogService == null || !dialogService.ShowOpenFileDialog(ConfigFileExtn, ConfigFileFilter, ref fileName)) return false;
            var dst = liveConfig ? Config : DefaultConfig;
            var read = false;
            // Reading inside _Copy marks dst dirty and writes it once, even when the read fails.
            // read carries the outcome out of the lambda.
            _Copy(() => read = _ReadFile(fileName, dst) != null, dst);
            return read;
        }

        #endregion

        #region Platform Name

        public IPlatformName PlatformName
        {
            get => _PlatformName;
            set => SetProperty(ref _PlatformName, value);
        }

        #endregion

        #region Sequences

        /// <summary>
        /// None first, then every defined sequence.
        /// </summary>
        public List<SequenceDefn> SequenceDefnChoices => new List<SequenceDefn> { SequenceDefn.None }.Concat(Config.SequenceDefns).ToList();

        /// <summary>
        /// None entries are dropped and repeats are collapsed. Panels set to A, A and None give
        /// [A]; A and B give [A, B].
        /// </summary>
        private List<SequenceDefn> _DistinctSelected => Config.SelectedSequenceDefns.Where(defn => !defn.IsNone).Distinct().ToList();

        /// <summary>
        /// The distinct sequences the panels detect, None not counted.
        /// </summary>
        public int DistinctSequenceCount => _DistinctSelected.Count;

        /// <summary>
        /// The one sequence detected (None when there is none); null when several are.
        /// </summary>
        public SequenceDefn SingleSequenceDefn
        {
            get
            {
                var selected = _DistinctSelected;
                // No selection gives None, exactly one gives that sequence, and two or more give
                // null.
                return selected.Count == 0 ? SequenceDefn.None : selected.Count == 1 ? selected[0] : null;
            }
        }

        public bool IsMultiSequenceDefn => DistinctSequenceCount > 1;

        public string SequenceDefnInfo
        {
            get
            {
                var count = DistinctSequenceCount;
                // 0 shows the auto-detect resource text, 1 shows that sequence's name, and 3 shows
                // "3 test sequences".
                return count == 0 ? Resources.JumpOptionsView_AutoDetect : count == 1 ? SingleSequenceDefn.Name : $"{count} test sequences";
            }
        }

        #endregion
    }
}
