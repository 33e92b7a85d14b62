using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Attribute = ELTENOR.Model.Attribute;
using System.ComponentModel;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model.Properties;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
    /// <summary>
    /// A jump typically isn't a loadable entity, loadable embedded entities are only supported by
    /// external applications in guise of the <c>Jump</c> class.
    /// </summary>
    public class Jump : BindableBase, IEmbeddedParentEntity, ILoadableEntity, IEntity, IAttributesEntity,
        IManageAttributes, INotifyCopy, INotifyRemoved
    {
        /// <summary>
        /// Inner backing field for <see cref="EntityId"/>
        /// </summary>
        private EntityId _entityId = null;

        /// <summary>
        /// Inner backing field for <see cref="JumpType"/>
        /// </summary>
        private JumpType _jumpType;

        /// <summary>
        /// Inner backing field for <see cref="JumpTypeNameWithParam"/>.
        /// </summary>
        private string _jumpTypeNameWithParam;

        /// <summary>
        /// May be cached if attributes are immutable.
        /// </summary>
        private string _attributesString;

        /// <summary>
        /// Inner backing field for <see cref="DataState"/>
        /// </summary>
        private DataState _dataState;

        /// <summary>
        /// Inner backing field for <see cref="ShowAttributes"/>
        /// </summary>
        private IShowAttributes _showAttributes;

        /// <summary>
        /// Inner backing field for <see cref="Info"/>
        /// </summary>
        private EntityInfo _info;

        /// <summary>
        /// Explicit entity id. Generally all entities must have an Id, but a few legacy entities such
        /// as Jumps rely on GUID <see cref="Id"/> which must be non-empty. It is expected that EntityId will
        /// be swapped in as a replacement for Id.
        /// </summary>
        public EntityId EntityId
        {
            get { return _entityId; }
            private set
            {
                // Returns early when the value is unchanged. Metadata is null while the Jump(Guid)
                // and Jump(JumpMetadata) constructors assign Id, which is why this check exists;
                // those constructors sync Metadata.JumpId themselves.
                if (!SetPropertyWithDependants(ref _entityId, value, "Id", "EntityId")) return;
                if (Metadata != null)
                    Metadata.JumpId = Id;
            }
        }

        /// <summary>
        /// Entity type, always EntityType.Test. Needed for polymorphic behaviour.
        /// </summary>
        public EntityType Entity
        {
            get { return EntityType.Test; }
        }

        /// <summary>
        /// Get/set easy of use id - a combination of Entity and EntityId.
        /// </summary>
        public Guid Id
        {
            // A null EntityId reads as Guid.Empty.
            get { return EntityId?.Id ?? Guid.Empty; }
            // The EntityId is always built with EntityType.Test.
            set { EntityId = EntityId.FromValue(Entity, value); }
        }

        /// <summary>
        /// True jump type. JumpType.Unknown is null.
        /// </summary>
        public JumpType JumpType
        {
            get { return _jumpType; }
            set
            {
                // A null value is stored as Unknown, so _jumpType is never null, and JumpTypeId,
                // JumpTypeName and the parameter methods rely on this. The order matters: the
                // primary parameter is moved first, so the display name built next includes it,
                // and only then are trials renumbered under the new limb rules.
                if (!SetPropertyWithDependantsOnReferenceChange(ref _jumpType, value ?? ELTENOR.Model.JumpType.Unknown,
                    "JumpType,JumpTypeId,JumpTypeName," +
                    "Name,FullName,InfoName"
                )) return;
                FixupPrimaryParamOnJumpTypeChange();
                UpdateJumpTypeNameWithParam();
                RefreshTrials();
            }
        }

        /// <summary>
        /// Get/set the jump type array id of the jump type, for legacy fields in files. Unknown id is NameId.Empty.
        /// </summary>
        public string JumpTypeId
        {
            // Safe to dereference because _jumpType is never null.
            get { return _jumpType.TypeId; }
            set { JumpType = JumpTypeFactory.CreateJumpType(value); }
        }

        /// <summary>
        /// Jump type display name. Even though this is just a shortcut for <c>JumpType.TypeName</c>
        /// we provide it because some MVVM tools don't handle sub-properties properly.
        /// </summary>
        public string JumpTypeName
        {
            get { return JumpType.TypeName; }
        }

        /// <summary>
        /// This calculated string is like <see cref="JumpTypeName"/> but with parameter named appended. Handy for display.
        /// The format is:
        /// - When single parameter:   JumpType.TypeName [param0_name=val]
        /// - When multiple parameter: JumpType.TypeName [param0_name=val, param1_name=val, ...]
        /// </summary>
        public string JumpTypeNameWithParam
        {
            get { return _jumpTypeNameWithParam; }
            private set { SetProperty(ref _jumpTypeNameWithParam, value); }
        }

        /// <summary>
        /// Metadata backing store.
        /// </summary>
        public JumpMetadata Metadata { get; }

        public IEntityAccess Access { get; private set; }

        /// <summary>
        /// Only the trials present now receive the access; trials added later are not updated here.
        /// </summary>
        public void SetAccess(IEntityAccess access, bool keepDirect)
        {
            Access = access;
            Metadata.SetAccess(access, keepDirect);
            foreach (var trial in Trials)
                trial.SetAccess(access, keepDirect);
        }

        #region Attributes

        /// <summary>
        /// Access to attributes.
        /// </summary>
        public ObservableCollectionEx<Attribute> Attributes
        {
            // Attributes live in the metadata; the jump keeps no store of its own.
            get { return Metadata.Attributes; }
        }

        /// <summary>
        /// Access to attributes.
        /// </summary>
        public IList<Attribute> AttributeList
        {
            get { return Attributes; }
        }
        /// <summary>
        /// Allow changes to be made to attributes without triggering a notification each time.
        /// The notification is issued when the protect class is Disposed of.
        /// Attribute changes will push to a collection of attributes that are immtable until
        /// an attribute collection change notification is sent at which time they'll be reset.
        /// Use this only if attribute access will be made inside the Using block that protects
        /// changes. To avoid deadlock between access methods on this object don't access
        /// attributes from threads other than that on which this method is called,
        /// else a lock on Attributes may be acquired but never released.
        /// </summary>
        public IDisposable BulkAttributeChanges()
        {
            return Metadata.BulkAttributeChanges();
        }

        /// <summary>
        /// Replace attributes with a copy of the supplied attribute collection. The supplied
        /// collection instance is not used, the values are copied with subscribed notifications
        /// only if values change.
        /// </summary>
        /// <param name="src"></param>
        public virtual void SetAttributes(IEnumerable<Attribute> src)
        {
            Metadata.SetAttributes(src);
        }

        /// <summary>
        /// Update cached strings after modification to a possible input.
        /// </summary>
        private void UpdateAttributesString()
        {
            // A notification is raised only when a cached value existed. If nothing has read the
            // string since the last reset, no event fires.
            if (_attributesString == null) return;
            _attributesString = null;
            OnPropertyChanged("AttributesString");
        }

        /// <summary>
        /// Hint object to the <see cref="AttributesString"/> calculated property to act as in
        /// <see cref="VerticalJump"/> mode.
        /// </summary>
        public IShowAttributes ShowAttributes
        {
            get { return _showAttributes; }
            set
            {
                // Only a change of reference resets the cached string.
                if (!SetPropertyOnReferenceChange(ref _showAttributes, value)) return;
                UpdateAttributesString();
            }
        }

        /// <summary>
        /// Calculatable form of all attributes belonging in the jump. Each displayed attribute
        /// is seperated using the pipe character with optional space, so parsing for an attribute
        /// must look for the token terminated at '|' or eos. If attributes have been cached,
        /// cache this string to avoid multiple concatenation overhead and the need to provide
        /// attribute in order.
        /// </summary>
        public string AttributesString
        {
            get
            {
                // Cache attributes string if not already cached
                if (_attributesString != null) return _attributesString;
                //
                // String format:
                // [athlete-name] [date-of-record][ date-of-analysis] [param=value][ param=value]... [attr-name=val][ attr-name=val]...
                // Note that because the builtin attributes are also in the attributes collection they are
                // output twice, once from built-in once from attributes collection -- the second time values will all
                // match first. The exception is Body-weight because built-in order have changed and attribute value
                // is not maintained synchronized.
                var s = Resources.ATHLETE + ": " + (Athlete != null ? Athlete.Name : Resources.ATHLETE_NONE);
                s += " | " + Resources.DATE_OF_RECORDING + ": " + Metadata.DateOfRecording;
                if (Metadata.DateOfAnalysis != null)
                {
                    s += " | " + Resources.DATE_OF_ANALYSIS + ": " + Metadata.DateOfAnalysis;
                }
                var param = FormatParams(true, false, " | ");
                if (!string.IsNullOrEmpty(param)) s += " | " + param;
                // A negative Weight means the body weight is automatic.
                s += " | " + Resources.BODY_WEIGHT + ": " + (Weight >= 0 ? WeightResult.FormatWeightString(Weight) : Resources.BODY_WEIGHT_AUTO);
                var t = Attributes.ToAttributesString(ShowAttributes);
                if (!string.IsNullOrEmpty(t)) s += " | " + t;
                // Only the first line of the notes is used, trimmed to 64 characters.
                if (!string.IsNullOrEmpty(Notes)) s += " | " + Notes.FirstLine().TrimLength(64);
                _attributesString = s;
                return _attributesString;
            }
        }

        #endregion

        #region JumpMetadata shortcuts

        /// <summary>
        /// Get/set the jump athlete.
        /// </summary>
        public EntityLink<Athlete> Athlete
        {
            get { return Metadata.JumpAthlete; }
            set { Metadata.JumpAthlete = value; }
        }

        /// <summary>
        /// Get the athlete id associated wuth the jump.
        /// </summary>
        public Guid AthleteId
        {
            get { return Metadata.AthleteId; }
        }

        /// <summary>
        /// Access to the jump parameter. This is the value of the jump type defined parameter.
        /// </summary>
        public double? Param
        {
            get => Metadata.Param;
            set => Metadata.Param = value;
        }

        /// <summary>
        /// Access to the secondary jump parameter.
        /// </summary>
        public double? Param2
        {
            get => Metadata.Param2;
            set => Metadata.Param2 = value;
        }

        /// <summary>
        /// Access to the complete parameters json. This property is intended to be used
        /// for suspend/resume operations only.
        /// </summary>
        public string ParamJson
        {
            get => Metadata.ParamJson;
            set => Metadata.ParamJson = value;
        }

        /// <summary>
        /// Body-mass for athlete at time of recording.
        /// </summary>
        public double Weight
        {
            get => Metadata.Weight;
            set { Metadata.Weight = value; }
        }

        public string Notes
        {
            get => Metadata.Notes;
            set => Metadata.Notes = value;
        }

        public void AppendNote(string note, bool newLine = true)
        {
            Metadata.AppendNote(note, newLine);
        }

        public DateTime? Analysed => Metadata.Analysed;
        public short AnalysedOffset => Metadata.AnalysedOffset;

        // Provide computed properties to ease common logic

        /// <summary>
        /// Local analysis time.
        /// </summary>
        public DateTime? AnalysedLocal => Metadata.DateOfAnalysis;

        // Provide computed properties to ease common logic

        /// <summary>
        /// Viewer's analysis time, not suitable for user entry.
        /// </summary>
        public DateTime? AnalysedViewer => Analysed?.ToLocalTime();

        /// <summary>
        /// Get datetime in the same timezone the athlete was analysed in.
        /// </summary>
        public string AnalysedTimezone => Metadata.AnalysedTimezone;

        /// <summary>
        /// Parse analysed to structured property from its utc value. Fixes state.
        /// </summary>
        public void SetAnalysedUtc(DateTime? utc)
        {
            Metadata.SetAnalysedUtc(utc);
        }

        /// <summary>
        /// Set analysed from a date and time with offset and a timezone. Fixes state.
        /// </summary>
        /// <param name="dateAndTime"></param>
        /// <param name="tz"></param>
        public void SetAnalysed(DateTimeOffset? dateAndTime, string tz)
        {
            Metadata.SetAnalysed(dateAndTime, tz);
        }

        public void CopyAnalysed(Jump src)
        {
            Metadata.CopyAnalysed(src.Metadata);
        }

        public string AnalysisInfo
        {
            get => Metadata.AnalysisInfo;
            set => Metadata.AnalysisInfo = value;
        }

        public Guid AnalysedBy
        {
            get => Metadata.AnalysedBy;
            set => Metadata.AnalysedBy = value;
        }

        public EntityLink<Recording> Recording
        {
            get => Metadata.Recording;
            set => Metadata.Recording = value;
        }

        public Guid RecordingId => Metadata.RecordingId;

        #endregion

        public ObservableCollection<Trial> Trials { get; } = new ObservableCollection<Trial>();

        /// <summary>
        /// Used only for copies. EntityId stays null, so Id reads Guid.Empty until one is assigned.
        /// </summary>
        private Jump()
        {
            _jumpType = ELTENOR.Model.JumpType.Unknown;
            Metadata = new JumpMetadata();
            Metadata.PropertyChanged += OnMetadataChanged;
            Trials.CollectionChanged += OnTrialsCollectionChanged;
        }

        public Jump(Guid id)
        {
            _jumpType = ELTENOR.Model.JumpType.Unknown;
            Id = id;
            Metadata = new JumpMetadata();
            Metadata.PropertyChanged += OnMetadataChanged;
            Metadata.JumpId = Id;
            Trials.CollectionChanged += OnTrialsCollectionChanged;
        }

        public Jump(JumpMetadata metaData)
        {
            if (metaData == null) throw new ArgumentNullException("metaData");
            _jumpType = ELTENOR.Model.JumpType.Unknown;
            // An empty JumpId gets a fresh Guid before Id is assigned, so the jump and its
            // metadata share one non-empty id.
            if (metaData.JumpId == Guid.Empty) metaData.JumpId = Guid.NewGuid();
            Id = metaData.JumpId;
            Metadata = metaData;
            Metadata.PropertyChanged += OnMetadataChanged;
            Trials.CollectionChanged += OnTrialsCollectionChanged;
        }

        #region Parameters

        /// <summary>
        /// Read snapshot of parameter if exists.
        /// </summary>
        /// <param name="paramId">A legal result id. <c>0</c> is tolerated, but return null.</param>
        /// <returns>A snapshot at time of call if the named parameter exists, else null. This value is not bound
        /// to the class, and any changes won't be reflected anywhere else.</returns>
        public ResultValue GetParam(Result paramId)
        {
            // default(Result) is tolerated and returns null.
            if (paramId == default(Result)) return null;
            // Is the requested id the built-in primary parameter id?
            if (paramId == _jumpType.JumpParamType)
            {
                if (Metadata.Param == null) return null;
                // The primary parameter is always reported with limb Both.
                return new ResultValue(_jumpType.JumpParamDefn, ResultLimb.Both, Metadata.Param.Value);
            }
            return Metadata.GetExtParam(paramId);
        }

        /// <summary>
        /// Static form of GetParams to facilitate delayed processing.
        /// </summary>
        /// <param name="jumpType"></param>
        /// <param name="metadata"></param>
        /// <param name="includeHidden"></param>
        /// <returns></returns>
        public static ResultValue[] GetParams(JumpType jumpType, JumpMetadata metadata, bool includeHidden = true)
        {
            var l = new List<ResultValue>();
            // The primary parameter is included only when the type defines one and a value is set.
            if (jumpType.HasJumpParam)
                if (metadata.Param != null)
                    l.Add(new ResultValue(jumpType.JumpParamDefn, ResultLimb.Both, metadata.Param.Value));
            if (includeHidden)
                l.AddRange(metadata.GetExtParams());
            else
            {
                // When hidden parameters are excluded, only extended parameters whose Result is
                // listed in the type's JumpParameters are kept. If the type defines none, no
                // extended parameter is returned at all.
                var definedParams = jumpType.JumpParameters?.Select(dp => dp.Result).ToHash();
                if (definedParams?.Count > 0)
                    l.AddRange(metadata.GetExtParams().Where(p => definedParams.Contains(p.Result)));
            }
            return l.ToArray();
        }

        /// <summary>
        /// Read snapshot of all parameters.
        /// </summary>
        /// <param name="includeHidden"></param>
        /// <returns>An array of ResultValue in the same order as <c>Metadata.ExtParams</c>, plus the
        /// primary parameter (if any) inserted first into the array.</returns>
        public ResultValue[] GetParams(bool includeHidden = true)
        {
            return GetParams(JumpType, Metadata, includeHidden);
        }

        /// <summary>
        /// Format all values in the same order as Format, inserting param0 at the head of the list.
        /// </summary>
        /// <param name="withUnits"></param>
        /// <param name="fixedDPs"></param>
        /// <param name="separator"></param>
        /// <param name="includeHidden"></param>
        /// <returns></returns>
        public string FormatParams(bool withUnits = true, bool fixedDPs = false, string separator = ", ", bool includeHidden = true)
        {
            return GetParams(includeHidden).FormatValuesWithName(withUnits, fixedDPs, separator);
        }

        /// <summary>
        /// Set or override value. If the request result id is the jump type defined param0 parameter it will be
        /// set as <c>param</c>, otherwise the value is stored in the <c>Metadata.ExtParams</c> list. If param0 is
        /// undefined and param0 value is set it to the value.
        /// </summary>
        /// <param name="paramId"></param>
        /// <param name="paramValue"></param>
        public void SetParam(Result paramId, double paramValue)
        {
            if (paramId == _jumpType.JumpParamType)
            {
                Metadata.Param = paramValue;
                return;
            }
            Metadata.SetExtParam(paramId, paramValue);
        }

        /// <summary>
        /// Optoinally set or clear parameter value depeneding on whether the value is the
        /// default.
        /// </summary>
        public void SetOrClearParamByDefault(Result paramId, double paramValue, double defaultParamValue)
        {
            // This is an exact double comparison, so a value differing from the default by
            // rounding is still stored.
            if (paramValue == defaultParamValue)
                ClearParam(paramId);
            else
                SetParam(paramId, paramValue);
        }

        /// <summary>
        /// Clear all parameters from the primary param, as well as the param list.
        /// </summary>
        public void ClearParams()
        {
            Metadata.Param = null;
            Metadata.ClearExtParams();
        }

        /// <summary>
        /// Clear parameter value entirely.
        /// </summary>
        /// <param name="paramId"></param>
        public void ClearParam(Result paramId)
        {
            if (paramId == _jumpType.JumpParamType)
            {
                Metadata.Param=null;
                return;
            }
            Metadata.ClearExtParam(paramId);
        }

        /// <summary>
        /// Move JumpType primary parameter from Metadata.ExtParams to Metadata.Param.
        /// </summary>
        private void FixupPrimaryParamOnJumpTypeChange()
        {
            // This applies when the new type's primary parameter was held in the extended list.
            // The value is moved into Metadata.Param, overwriting any value already there, and
            // removed from the list, so it is never stored in both places.
            if (_jumpType.HasJumpParam)
            {
                var extParam = Metadata.GetExtParam(_jumpType.JumpParamType);
                if (extParam != null)
                {
                    Param = extParam.Value;
                    Metadata.ClearExtParam(_jumpType.JumpParamType);
                }
            }
        }

        #endregion

        public static string FormatJumpTypeNameWithParams(JumpType jumpType, JumpMetadata metadata, bool shortForm = false, bool includeHidden = true)
        {
            var jumpTypeName = shortForm ? jumpType.TypeId : jumpType.TypeName;
            var paramString = GetParams(jumpType, metadata, includeHidden).FormatValuesWithName(!shortForm, false, shortForm: shortForm);
            if (!string.IsNullOrEmpty(paramString))
                jumpTypeName += " [" + paramString + "]";
            return jumpTypeName;
        }

        private void UpdateJumpTypeNameWithParam()
        {
            // Uses the long type name and excludes hidden parameters.
            JumpTypeNameWithParam = FormatJumpTypeNameWithParams(JumpType, Metadata, false, false);
        }

        public void AddTrial(Trial trial)
        {
            // The protect scope holds back renumbering while the collection changes. Removing by
            // id first keeps trial ids unique. Subscribing lets limb changes trigger renumbering.
            using (RefreshTrialsProtect())
            {
                RemoveTrial(trial.Id);
                Trials.Add(trial);
                trial.PropertyChanged += OnTrialPropertyChanged;
            }
        }

        protected int RemoveTrial(Trial trial)
        {
            using (RefreshTrialsProtect())
            {
                int removedCount = 0;
                // Removes every occurrence of this instance and unsubscribes once per removal, so
                // the handler count stays matched.
                while (Trials.Remove(trial))
                {
                    trial.PropertyChanged -= OnTrialPropertyChanged;
                    removedCount++;
                }
                return removedCount;
            }
        }

        public int RemoveTrial(Guid trialId)
        {
            using (RefreshTrialsProtect())
            {
                int removedCount = 0;
                // The matches are snapshotted with ToList, because removal during enumeration of
                // Trials would throw.
                Trials.Where(t => t.Id == trialId).Reverse().ToList().ForEach(t => removedCount += RemoveTrial(t));
                return removedCount;
            }
        }

        /// <summary>
        /// Locate trialId in list and return it's index, or -1 if not found.
        /// </summary>
        /// <param name="trialId"></param>
        /// <returns></returns>
        public int FindTrialIndexById(Guid trialId)
        {
            using (RefreshTrialsProtect())
                return Trials.FindItemIndex((Trial t) => t.Id == trialId);
        }

        public void ClearTrials()
        {
            if (Trials.Count == 0)
                return;
            using (RefreshTrialsProtect())
                Trials.Reverse().ToList().ForEach(t => RemoveTrial(t));
        }

        public bool ContainsTrial(Trial trial)
        {
            if (trial == null) return false;
            // Compares by Id, not by instance.
            return Trials.Any((Trial t) => t.Id == trial.Id);
        }

        public void SortTrials()
        {
            using (RefreshTrialsProtect())
            {
                // OrderBy is stable, so trials with equal StartTime keep their relative order.
                var el = Trials.OrderBy((Trial t) => t.StartTime).ToList();
                Trials.CopyRange(el);
                RefreshTrials();
            }
        }

        public void CopyTrials(Jump src)
        {
            using (RefreshTrialsProtect())
            {
                ClearTrials();
                // The target's trials are cleared even when src is null.
                if (src == null) return;
                src.DuplicateTrials(this, false, false);
            }
        }

        public ObservableCollection<EvaluationResultContainer> GetAllTrialResults()
        {
            var resultContainers = new ObservableCollection<EvaluationResultContainer>();
            foreach (Trial trial in Trials)
            {
                // Trials without a result container are skipped. A new collection is returned on
                // each call.
                if (trial.ResultContainer != null)
                    resultContainers.Add(trial.ResultContainer);
            }
            return resultContainers;
        }

        private void OnTrialsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshTrials();
        }

        public bool MatchesSearch(List<string[]> searchTerms)
        {
            foreach (string[] searchTerm in searchTerms)
            {
                var termFound = true;
                foreach (string part in searchTerm)
                {
                    // Each outer term is an alternative and each part inside it is required: the
                    // method returns true on the first term whose parts all match. Text is
                    // lower-cased before the ordinal Contains, so parts must already be lower-case
                    // to match. An empty list returns false, and a term with no parts matches.
                    var partFound = (JumpTypeNameWithParam ?? FormatJumpTypeNameWithParams(JumpType, Metadata, false, false)).ToLowerInvariant().Contains(part);
                    if (!partFound && Notes != null)
                        partFound = Notes.ToLowerInvariant().Contains(part);
                    if (!partFound && Weight >= 0.0)
                        partFound = WeightResult.FormatWeightString(Weight).ToLowerInvariant().Contains(part);
                    if (!partFound)
                        partFound = Metadata.DateOfRecording.ToString().ToLowerInvariant().Contains(part);
                    if (!partFound)
                    {
                        if (Metadata.DateOfAnalysis != null)
                            partFound = Metadata.DateOfAnalysis.ToString().ToLowerInvariant().Contains(part);
                    }
                    if(!partFound && Athlete != null)
                        partFound = Athlete.Name.ToLowerInvariant().Contains(part);
                    if (!partFound)
                    {
                        termFound = false;
                        break;
                    }
                }
                if (termFound)
                    return true;
            }
            return false;
        }

        private void OnMetadataChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every metadata change is forwarded with a "Metadata." prefix, and some are also
            // raised under this class's own names. The cached attributes string is reset for any
            // change.
            OnPropertyChanged("Metadata." + e.PropertyName);
            switch (e.PropertyName)
            {
                case "AthleteId": case "Recording": case "Attributes": case "AnalysedBy": case "Notes":
                case "Weight": case "AnalysedTimezone": case "AnalysisInfo":
                {
                    OnPropertyChanged(e.PropertyName);
                    break;
                }

                case "ParamJson": case "Param": case "Param2":
                {
                    OnPropertiesChanged(e.PropertyName);
                    UpdateJumpTypeNameWithParam();
                    break;
                }

                case "Analysed":
                {
                    OnPropertiesChanged("Analysed,AnalysedLocal,AnalysedViewer,Name,FullName,InfoName");
                    break;
                }

                case "AnalysedOffset":
                {
                    OnPropertiesChanged("AnalysedOffset,AnalysedLocal,Name,FullName,InfoName");
                    break;
                }

                case "JumpAthlete":
                {
                    OnPropertiesChanged("Athlete,Owner,Name,FullName,InfoName");
                    break;
                }

                case "JumpId":
                {
                    // The Id setter writes the same value back to Metadata.JumpId through the
                    // EntityId setter.
                    Id = Metadata.JumpId;
                    break;
                }
            }
            UpdateAttributesString();
        }

        private void OnTrialPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A limb change alters numbering. Trial DataState feeds this jump's aggregated
            // DataState, so it is re-raised here.
            if (e.PropertyName == "Limb")
                RefreshTrials();
            else if(e.PropertyName == "DataState")
                OnPropertyChanged("DataState");
        }

        //
        // Attempt to refactor so that we don't have to have 10 lines
        // for every list-modifying method.
        //

        /// <summary>
        /// Temporary reference used in a specific goal.
        /// </summary>
        private RefCountAction _RefreshTrialsAction { get; set; }

        private IDisposable RefreshTrialsProtect()
        {
            // Created lazily and reused for every protect scope on this jump.
            if (_RefreshTrialsAction == null)
                _RefreshTrialsAction = new RefCountAction(() => _RefreshTrials());
            return _RefreshTrialsAction.Protect();
        }

        private void RefreshTrials()
        {
            // Before any protect has been taken there is no shared action to go through, so the
            // refresh runs at once.
            if (_RefreshTrialsAction == null)
                _RefreshTrials();
            else
                _RefreshTrialsAction.Run();
        }

        /// <summary>
        /// Numbers are counted separately for Both, Left and Right, in collection order. For
        /// example, the limbs Both, Left, Right, Left, Both get the numbers 1, 1, 1, 2, 2. Limbs
        /// are first coerced to the jump type: a type with no limb choice forces Both, and a
        /// LeftRight type turns Both into Left.
        /// </summary>
        private void _RefreshTrials()
        {
            int index = 1;
            int leftCount = 1;
            int rightCount = 1;
            foreach (Trial trial in Trials)
            {
                if (JumpType.PossibleLimb == PossibleLimbs.Both && trial.Limb != ResultLimb.Both)
                    trial.Limb = ResultLimb.Both;
                else if (JumpType.PossibleLimb == PossibleLimbs.LeftRight && trial.Limb == ResultLimb.Both)
                    trial.Limb = ResultLimb.Left;
                switch (trial.Limb)
                {
                    case ResultLimb.Both:
                        trial.Number = index++;
                        break;
                    case ResultLimb.Left:
                        trial.Number = leftCount++;
                        break;
                    case ResultLimb.Right:
                        trial.Number = rightCount++;
                        break;
                }
            }
            OnPropertiesChanged("Trials,Name,DataState");
        }

        /// <summary>
        /// Copy all metadata and trial status to the new jump. Deep copy trials optionally.
        /// </summary>
        /// <param name="newIds"></param>
        /// <param name="newTrials"></param>
        /// <returns></returns>
        public Jump DuplicateJump(bool newIds, bool newTrials = true)
        {
            // Setting JumpTypeId goes through the JumpType setter, so the parameter fixup and limb
            // rules apply to the copy.
            var jump = new Jump { JumpTypeId = JumpTypeId };
            Metadata.DeepCopyTo(jump.Metadata, true, true, false);
            // The new id is set after the metadata copy, so the EntityId setter's write to
            // Metadata.JumpId is the last one and is not overwritten.
            if (newIds)
                jump.Id = Guid.NewGuid();
            if (newTrials)
                DuplicateTrials(jump, newIds, false);
            // Only the stored bits are copied, masked by the public setter; the derived bits are
            // recomputed on the copy.
            jump.DataState = _dataState;
            jump.Info = Info;
            return jump;
        }

        public int DuplicateTrials(Jump jump, bool newIds, bool newNumber,
            bool copyResults = true, bool copyState = false,
            Dictionary<Guid, EvaluationResultContainer> results = null,
            bool replaceDuplicateTrialStarts = false)
        {
            using (jump.RefreshTrialsProtect())
            {
                int removes = 0;
                if (replaceDuplicateTrialStarts)
                {
                    // Any target trial whose StartTime equals that of some source trial is removed
                    // before copying. Only these removals make up the return value. The list is
                    // snapshotted and reversed so removal does not disturb the enumeration.
                    foreach (var rtrial in jump.Trials.Reverse().ToList())
                    {
                        if (Trials.Any(t => t.StartTime == rtrial.StartTime))
                            removes += jump.RemoveTrial(rtrial);
                    }
                }
                foreach (var trial in Trials)
                {
                    // A source trial with no parent link, or a direct one, gets a link to the
                    // target jump. Any other link is kept as it is.
                    EntityLink<Jump> ei = (trial.Jump == null || trial.Jump.IsDirect) ? jump.GetEntityLink() : trial.Jump;
                    // The trial keeps its id unless newIds is set. AddTrial then replaces any
                    // target trial with the same id, and those replacements are not counted in the
                    // returned removals.
                    var replicant = trial.DeepCopyTo(new Trial(ei, newIds ? Guid.NewGuid() : trial.Id), copyResults, true, copyState, false,
                        results?.FindValue(trial.Id));
                    jump.AddTrial(replicant);
                }
                if (newNumber)
                {
                    // Renumbers explicitly while still inside the protect scope.
                    jump.RefreshTrials();
                }
                return removes;
            }
        }

        public void RenumberTrials()
        {
            RefreshTrials();
        }

        /// <summary>
        /// Uses TypeId rather than the display name, and formats the time with the current
        /// culture's "G" pattern.
        /// </summary>
        public string Name => JumpTypeId +
                              (Athlete?.IsNamed ?? false ? " by " + Athlete.Name : "") +
                              (AnalysedLocal == null ? "" : ", analysed on " + AnalysedLocal.Value.ToString("G"));

        public string FullName => JumpTypeId +
                                  (Athlete?.IsNamed ?? false ? " by " + Athlete.FullName : "") +
                                  (AnalysedLocal == null ? "" : ", analysed on " + AnalysedLocal.Value.ToString("G"));

        /// <summary>
        /// Shows the athlete's id, not the name.
        /// </summary>
        public string InfoName => "{0} in recording {1}{2}{3}".F(JumpTypeId,
            RecordingId, Athlete != null ? " by {0}".F(Athlete.Id) : "",
            AnalysedLocal == null ? "" : ", analysed on " + AnalysedLocal?.ToString("G"));

        public override string ToString()
        {
            return this.EntityToString();
        }

        #region IAttributesEntity

        public virtual IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            return CopyToEntity(new Jump(), part);
        }

        protected virtual IEntity CopyToEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // Embedded maps to copying trials and Data to copying results; the other flags map to
            // the parameters of the same meaning.
            return DeepCopyTo(entity as Jump, part.HasFlag(EntityPart.Embedded), part.HasFlag(EntityPart.Attributes),
                part.HasFlag(EntityPart.Data), part.HasFlag(EntityPart.Members), part.HasFlag(EntityPart.State),
                part.HasFlag(EntityPart.Notify), part.HasFlag(EntityPart.Hidden));
        }

        public virtual bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // Returns false when the entity is not a Jump.
            return (entity as Jump)?.CopyToEntity(this, part) != null;
        }

        public IEntityLink Owner => Athlete;

        public EntityInfo Info
        {
            get => _info;
            set => SetPropertyOnReferenceChange(ref _info, value);
        }

        public bool IsPlaceholder => false;

        public bool IsGenerated => false;

        public RegisterType RegisterType { get; set; }

        #endregion

        #region IEmbeddedParentEntity

        public int EmbeddedCount => Trials.Count;

        public IEnumerable<IEntity> EmbeddedContained => Trials.ToArray();

        private DataState TransitionalDataState
        {
            get
            {
                var ds = DataState.None;
                switch (this.SourceType())
                {
                    case EntitySourceType.Offline: ds = DataState.Offline; break;
                    case EntitySourceType.Primary: ds = DataState.Primary; break;
                }
                if (Trials.Count == 0)
                    return ds;
                // Loaded is added only when every trial reports loaded and this jump's own stored
                // state is not LoadingFailed. With no trials the source-type bits are returned
                // alone.
                if (!_dataState.IsLoadingFailed() && Trials.All(trial => trial.IsLoaded()))
                    ds |= DataState.Loaded;
                return ds;
            }
        }

        private DataState EmbeddedDataState
        {
            get
            {
                var ds = DataState.None;
                if (Trials.Count == 0)
                    return ds;
                // All() returns true on an empty sequence, which is why the empty case returns
                // early. Availability is reported only when every single trial has it.
                if (Trials.All(trial => trial.DataState.IsAvailableLocal()))
                    ds |= DataState.AvailableLocal;
                if (Trials.All(trial => trial.DataState.IsAvailableMaster()))
                    ds |= DataState.AvailableMaster;
                return ds;
            }
        }

        #endregion

        #region ILoadableEntity

        /// <summary>
        /// LoadableEntity state. Set Loading sets LoadState.Loading. Set
        /// Availabled sets LoadState.Available, clears LoadState.Loading. Getting LoadState.Loaded if this class
        /// is Loaded, or if not LoadingFailed and embedded entities are loaded. LoadState.Loading if this is Loading.
        /// Return LoadState.LoadingFailed if state is LoadingFailed. LoadState.AvailableMaster set on embedded entities.
        /// </summary>
        public DataState DataState
        {
            get
            {
                // The reported state combines three sources: the stored bits, the bits derived
                // from the source type, and the bits derived from the trials. A jump with no
                // trials never reports Loaded, even if Loaded is among the stored bits.
                var ds = _dataState | TransitionalDataState | EmbeddedDataState;
                if (Trials.Count == 0)
                    ds &= ~DataState.Loaded;
                return ds;
            }
            // The setter keeps only Basic, AvailableLocal, AvailableMaster, Loading and
            // LoadingFailed. Loaded and the transitional bits cannot be stored through it, so they
            // are only ever computed in the getter. FullDataState is the way around this mask.
            set => SetProperty(ref _dataState,
                value & (DataState.Basic | DataState.AvailableLocal | DataState.AvailableMaster |
                         DataState.Loading | DataState.LoadingFailed), "DataState");
        }

        /// <summary>
        /// A complete, full-featured version of the getter/setter to allow other algorithms to work around
        /// basic sanity checks.
        /// </summary>
        private DataState FullDataState
        {
            set { SetProperty(ref _dataState, value, "DataState"); }
            get { return _dataState; }
        }

        #region Setters

        /// <summary>
        /// Set loading state.
        /// </summary>
        /// <param name="dataState"></param>
        public void SetLoading(DataState dataState)
        {
            // Loading and LoadingFailed are kept mutually exclusive. If the argument carries both,
            // Loading wins.
            if (dataState.IsLoading())
                DataState = (_dataState | DataState.Loading) & ~DataState.LoadingFailed;
            else if (dataState.IsLoadingFailed())
                DataState = (_dataState | DataState.LoadingFailed) & ~DataState.Loading;
            else
                DataState = _dataState & ~(DataState.Loading | DataState.LoadingFailed);
        }

        public void SetAvailable(DataState dataState, bool merge)
        {
            // With merge, the new availability bits are added to the existing ones; without it,
            // they replace them. A state with no availability clears all availability bits. The
            // same call is then passed to every trial.
            if (dataState.IsAvailable())
                DataState = (merge ? _dataState : _dataState & ~DataState.Available) |
                            (dataState & DataState.Available);
            else
                DataState = _dataState & ~DataState.Available;
            Trials.ForEach(trial => trial.SetAvailable(dataState, merge));
        }

        #endregion

        /// <summary>
        /// Attempt to merge missing local cache entries with embedded, update state.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="embedded"></param>
        /// <returns>True if object and embedded objects are loaded, else false.</returns>
        public bool MergeLoad(ILoadableEntity from, bool embedded)
        {
            // A jump with no trials never reports Loaded, yet the loop below then yields true.
            if (DataState.IsLoaded())
                return true;
            if (!embedded)
                return false;
            // Merging is possible only from another Jump.
            if (!(from is Jump src))
                return false;
            // ToDictionary throws if the source holds two trials with the same id. A local trial
            // with no counterpart in the source, or one whose merge fails, leaves the result
            // false.
            var oidx = src.Trials.ToDictionary(t => t.Id);
            bool loaded = true;
            foreach (Trial t in Trials)
            {
                Trial n = oidx.FindValue(t.Id);
                // Skips to the next trial only when a matching source trial exists and merges
                // fully.
                if (n != null && t.MergeLoad(n, true))
                    continue;
                loaded = false;
            }
            return loaded;
        }

        #region IUnload

        public bool Unload()
        {
            // Count with a predicate calls Unload on every trial without stopping early. The
            // result is true if at least one trial unloaded.
            return Trials.Count(trial => trial.Unload()) > 0;
        }

        #endregion

        /// <summary>
        /// Define a classic copy-to-other routine.  Start by copying the public keys, then selectively
        /// determine which major properties to queue based on inclusion flags.
        ///
        /// The default behaviour is to copy everything, but you can opt to exclude all of the classes in <c>ResultContainer</c>.
        /// Inclusion of the class will also include the <em>creation</em> datetime.
        ///
        /// You can even exclude trials entirely if you like, or opt to preserve state or notification hints.
        /// </summary>
        /// <param name="copy"></param>
        /// <param name="copyTrials"></param>
        /// <param name="copyAttributes"></param>
        /// <param name="copyResults"></param>
        /// <param name="copyMembers"></param>
        /// <param name="copyState"></param>
        /// <param name="notify"></param>
        /// <param name="includeHiddenAttributes"></param>
        /// <returns></returns>
        public Jump DeepCopyTo(Jump copy,
            bool copyTrials = true, bool copyAttributes = true, bool copyResults = true,
            bool copyMembers = true,
            bool copyState = false,
            bool notify = false, bool includeHiddenAttributes = false)
        {
            if(copy == null)
                return null;
            // CopyBegin fires before anything is copied and CopyEnd after everything, including
            // the state.
            if (notify)
                copy.NotifyCopyBegin();
            // Copy as a baseline
            copy.EntityId = EntityId;
            copy.Access = Access; // Convenience
            if (copyMembers)
            {
                copy.JumpTypeId = JumpTypeId;
                // This assigns the backing field directly, so no PropertyChanged is raised and the
                // cached attributes string is not reset here. When copyAttributes is true, the
                // reset happens near the end of this method.
                copy._showAttributes = ShowAttributes; // UI hint copy is intentionally backdoored
            }
            copy.Info = Info; // Runtime authorization hint copy is intentionally backdoored
            Metadata.DeepCopyTo(copy.Metadata, copyAttributes, copyMembers, includeHiddenAttributes);
            if (copyTrials)
            {
                // When neither results nor state are copied, the result containers already on the
                // target's trials are collected by trial id before the target is cleared. They are
                // then passed to DuplicateTrials, so a copied trial can be given the results its
                // same-id predecessor held. Target trials with no container are left out of the
                // map.
                var f = !copyResults && !copyState
                    ? copy.Trials
                        .Where(t => t.ResultContainer != null)
                        .ToDictionary(t => t.Id, t => t.ResultContainer)
                    : null;
                using (copy.RefreshTrialsProtect())
                {
                    copy.ClearTrials();
                    DuplicateTrials(copy, false, false, copyResults, copyState, f);
                }
            }
            // Every copied trial takes the source's Access, with keepDirect set.
            copy.Trials.ForEach(t => t.SetAccess(Access, true));
            // With copyState, the aggregated state (own bits plus transitional and trial-derived
            // bits) is stored through FullDataState, which skips the setter's mask. Without it,
            // only the stored bits are copied, and the public setter filters them.
            if (copyState)
                copy.FullDataState = DataState;
            else
                copy.DataState = _dataState;
            if (copyAttributes)
                copy.UpdateAttributesString();
            if (notify)
                copy.NotifyCopyEnd();
            return copy;
        }

        public void CopyTrialEvaluatedResults(Jump from)
        {
            if (from == null)
                return;
            using (RefreshTrialsProtect())
            {
                // Trials are matched by id. A trial with no match in the source passes null to
                // CopyEvaluated.
                foreach (Trial trial in Trials)
                    trial.ResultContainer?.CopyEvaluated(from
                        .Trials.Where(t => t.Id == trial.Id)
                        .Select(t => t.ResultContainer).FirstOrDefault());
            }
        }

        #endregion

        // This is a shortcut to allow less-than-optimized lightweight operation on the loadjump pseudoentity,
        // pending actual test clean up.
        public event EventHandler CopyBegin;

        public event EventHandler CopyEnd;

        public void NotifyCopyBegin()
        {
            CopyBegin?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyCopyEnd()
        {
            CopyEnd?.Invoke(this, EventArgs.Empty);
        }

        // This is a shortcut to allow less-than-optimized lightweight operation on the loadjump pseudoentity,
        // pending actual test clean up.
        public event EventHandler Removed;

        public void NotifyRemoved()
        {
            Removed?.Invoke(this, EventArgs.Empty);
        }
    }
}
