using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
	/// <summary>
	/// Metadata for a single jump.
	/// </summary>
	public class JumpMetadata : BindableBase, IDeepCopyable<JumpMetadata>, IManageAttributes
	{
		/// <summary>Maximum allowed length of notes field.</summary>
		public static readonly int MAX_COMMENTS_LENGTH = 4000;	// Assumed ANSI chars, not Unicode.
		/// <summary>Maximum allowed length of data source property.</summary>
		public static readonly int MAX_DATASOURCE_LENGTH = 500;	// Assumed ANSI chars, not Unicode.
		
		/// <summary>Identity</summary>
		private System.Guid _jumpId;
		
		/// <summary>Identifies this jump session.</summary>
		public System.Guid JumpId
		{
			get { return _jumpId; }
			set { SetProperty(ref _jumpId, value); }
		}

		/// <summary>Optional DB or direct access to entities corresponding to links.</summary>
		public IEntityAccess Access { get; private set; }

		/// <summary>Set DB or direct access to entities corresponding to links.</summary>
		/// <param name="keepDirect">Whether to keep the current object links when transferring between DB and direct,
		/// or try to resolve them from the DB</param>
		public void SetAccess ( IEntityAccess access, bool keepDirect )
		{
			// Access is assigned before the links are refreshed so that later reads through these
			// links see the new access.
			Access = access;
			// UpdateCopy returns a replacement link rather than changing the old one, so
			// assignment through the setter re-runs the entity type check and raises change
			// notification; a null link stays null.
			JumpAthlete = JumpAthlete?.UpdateCopy(access, keepDirect);
			Recording = Recording?.UpdateCopy(access, keepDirect);
		}

		/// <summary>
		/// Sampling frequency. In Hz.
		/// If sensor is changed, need to create a new copy.
		/// </summary>
		public int SamplingFrequency { get; set; } = 0;

		#region Information - Recorded timestamps

		/// <summary>Date and time that the jump occurred in local time.</summary>
		public System.DateTime DateOfRecording { get { return Recorded.UtcToLocal(RecordedOffset); } }

		/// <summary>Actual date and time that the jump was saved in UT.</summary>
		private System.DateTime _recorded;

		/// <summary>Actual date and time that the test was recorded, in UTC.</summary>
		public System.DateTime Recorded {
			get { return _recorded; }
			private set
			{	// N.B. It appears that in local time zone these two notifications cause calling handlers to obtain updated DateOfRecorded but
				// out of date $DateOfRecorded , so it's simplest to emit separate notifications
				// (visible in UI if calls move from TextChanged to TextChanging and PropertyChanged to PropertyChanging) ..
				SetPropertyWithDependants(ref _recorded, value, nameof(DateOfRecording), nameof(Recorded)); }
		}

		/// <summary>UTC offset (in minutes) at date of recording local time-zone.</summary>
		private short _recordedOffset;

		/// <summary>UTC offset (in minutes) at date of recording local time-zone.</summary>
		public short RecordedOffset {
			get { return _recordedOffset; }
			private set {
				// N.B. It appears that in local time zone these two notifications cause calling handlers to obtain updated DateOfRecorded but
				// out of date $DateOfRecorded , so it's simplest to emit separate notifications
				// (visible in UI if calls move from TextChanged to TextChanging and PropertyChanged to PropertyChanging) ..
				SetPropertyWithDependants(ref _recordedOffset, value, nameof(DateOfRecording), nameof(RecordedOffset)); }
		}

		/// <summary>Time-zone (at date of recording).</summary>
		private string _recordedTimezone = string.Empty;

		/// <summary>Time-zone (at date of recording).</summary>
		public string RecordedTimezone
		{
			get { return _recordedTimezone; }
			private set { SetProperty(ref _recordedTimezone, value ?? string.Empty); }
		}

		/// <summary>
		/// Set date of recording.
		/// </summary>
		/// <param name="utc"></param>
		public void SetRecordedUtc ( System.DateTime utc )
		{
			this.Recorded = utc;
			// The offset is computed for the given instant, not the current time, so a recording
			// made before a daylight saving change keeps the offset it had then. The cast to short
			// holds any real offset, since these are at most a few hundred minutes.
			this.RecordedOffset = (short) utc.GetLocalOffset();
			// Only the standard zone name is stored, even during daylight saving; the offset above
			// is what records the daylight shift.
			this.RecordedTimezone = TimeZoneInfo.Local.StandardName;
		}

		/// <summary>Set date and time.</summary>
		public void SetRecorded ( System.DateTimeOffset dateAndTime, string tz )
		{
			// Recorded always holds UTC, with the offset stored beside it. For example 10:00 at
			// +09:30 is stored as 00:30 UTC with offset 570.
			this.Recorded = dateAndTime.UtcDateTime;
			// TotalMinutes is a double; the cast truncates, which is exact for whole-minute
			// offsets.
			this.RecordedOffset = (short) dateAndTime.Offset.TotalMinutes;
			this.RecordedTimezone = tz;
		}

		/// <summary>Update with time and date/offset info from a recording file.</summary>
		public void SetRecordedFromRecording ( Recording recording )
		{
			// The three timestamp parts are copied together so the UTC time, offset and zone name
			// always describe the same moment.
			this.Recorded = recording.Recorded;
			this.RecordedOffset = recording.RecordedOffset;
			this.RecordedTimezone = recording.RecordedTimezone;
		}

		/// <summary>
		/// Copy the date and time that the jump record.
		/// </summary>
		/// <param name="src"></param>
		public void CopyRecorded ( JumpMetadata src )
		{
			this.Recorded = src.Recorded;
			this.RecordedOffset = src.RecordedOffset;
			this.RecordedTimezone = src.RecordedTimezone;
		}
		#endregion // Information - Recorded timestamps

		#region Information - Copy from recording data

		/// <summary>
		/// Update info with data from a recording.
		/// </summary>
		/// <param name="recording"></param>
		public void UpdateFromRecording ( Recording recording )
		{
			// Update all the usual stuff
			SetRecordedFromRecording(recording);
			// The sampling frequency is taken from the recording because a copy is tied to the
			// sensor it came from; a different sensor needs a new copy.
			this.SamplingFrequency = recording.SamplingFrequency;
			this.DataSourceDescription = recording.DataSource;
		}
		#endregion // Information - Copy from recording data

		#region Information - DataSourceDescription

		/// <summary>Description of data source device.</summary>
		/// <remarks>For standard amp/plate this is the same as the jump desc, for platform jump this is the NI USB desc.</remarks>
		public string DataSourceDescription { get; set; } = string.Empty;

		#endregion // Information - DataSourceDescription

		#region Information - Parameter
		
		/// <summary>Jump condition parameter (e.g. cable length ("CABLE") or box height ("BOX")).</summary>
		private double? _param;

		/// <summary>Jump condition parameter (e.g. cable length ("CABLE") or box height ("BOX")).</summary>
		public double? Param
		{
			get { return _param; }
			set { SetProperty(ref _param, value); }
		}

		/// <summary>Jump condition parameter (e.g. load on left limb ("LEFT LOAD")).</summary>
		private double? _param2;

		/// <summary>Jump condition parameter (e.g. load on left limb ("LEFT LOAD")).</summary>
		public double? Param2
		{
			get { return _param2; }
			set { SetProperty(ref _param2, value); }
		}

		/// <summary>Extended jump condition parameters (same string form as used in Result defn files).</summary>
		private string _paramJson = string.Empty;

		/// <summary>Extended jump condition parameters (same string form as used in Result defn files).</summary>
		public string ParamJson
		{
			get { return _paramJson; }
			set
			{
				// A null or whitespace-only value becomes empty. Trimming before comparing means
				// padding alone never triggers a reparse.
				var paramJson = value?.Trim() ?? string.Empty;
				if (paramJson != _paramJson)
				{
					// Parse string
					this._extParams = JsonConvert.DeserializeObject<Dictionary<string, double>>(paramJson) ?? new Dictionary<String, double>();

					// Store canonical representation
					SetProperty(ref _paramJson, JsonConvert.SerializeObject(_extParams));
				}
			}
		}

		/// <summary>Dictionary for storing extended jump parameters (loaded from JSON).</summary>
		/// <remarks>At time of implementation the known use to extend Param and Param2 to any number of arbitrary conditions.</remarks>
		private Dictionary<string, double> _extParams = new Dictionary<string, double> ();
	
		/// <summary>
		/// Get extended jump parameter (or null if not set).
		/// </summary>
		public ResultValue GetExtParam ( Result paramId )
		{
			double val;
			// Keys are enum names, so a parameter saved under a name no longer in Result is never
			// found here.
			return _extParams.TryGetValue(paramId.ToString(), out val)
				? new ResultValue(paramId, ResultLimb.Both, val)
				: null;
		}

		/// <summary>
		/// Get all extended jump result (in same form as used for defining them in V2Defn directory).
		/// </summary>
		/// <returns></returns>
		public ResultValue[] GetExtParams()
		{
			// N.B. Unlike TestMetadata use Both to typecheck JumpMetadata is in graph/expected sense
			return (from param in _extParams select new ResultValue ( EnumUtils.ParseEnum<Result>(param.Key, Result.NONE), ResultLimb.Both, param.Value ) ).ToArray();
		}

		/// <summary>
		/// Set extended jump parameter.
		/// </summary>
		public void SetExtParam ( Result paramId, double paramValue )
		{
			// Setting an existing key overwrites it, so each Result has at most one value.
			_extParams[ paramId.ToString() ] = paramValue;

			// Force notification of ParamJson as well
			SetProperty(ref _paramJson, JsonConvert.SerializeObject(_extParams), nameof(ParamJson));
		}
		/// <summary>
		/// Set extended jump result.
		/// </summary>
		public void SetExtParam(ResultValue paramValue)
		{
			SetExtParam(paramValue.Result, paramValue.Value);
		}

		/// <summary>
		/// Clear extended jump parameter.
		/// </summary>
		public void ClearExtParam ( Result paramId )
		{
			_extParams.Remove( paramId.ToString() );

			// Force notification of ParamJson as well
			SetProperty(ref _paramJson, JsonConvert.SerializeObject(_extParams), nameof(ParamJson));
		}
		
		/// <summary>
		/// Clear all jump parameters.
		/// </summary>
		public void ClearExtParams()
		{
			// N.B. Do (so compare works well)
			_extParams.Clear();
			// The backing field is set directly, so no ParamJson change notification is raised. It
			// becomes empty rather than "{}", the form used after other edits, so two empty states
			// can differ as strings.
			this._paramJson = string.Empty;
		}

		#endregion Information - Parameter

		#region Information - Jump Weight

		/// <summary>Weight of jumping part of body.</summary>
		private double _weight;

		/// <summary> Weight of jumping part of body. </summary>
		public double Weight
		{
			get { return _weight; }
			set { SetProperty(ref _weight, value); }
		}

		#endregion Information - Jump Weight

		#region Information - Notes
		/// <summary>Additional notes about the session.</summary>
		private string _notes = string.Empty;

		/// <summary>Additional notes about the session.</summary>
		public string Notes
		{
			get { return _notes; }
			set { SetProperty(ref _notes, value ?? string.Empty); }
		}
		#endregion Information - Notes

		#region Information - Analysed timestamps

		/// <summary>Actual date and time that the jump was analysed, in UT.</summary>
		private System.DateTime? _analysed = null;

		/// <summary>Actual date and time that the jump was analysed, in UT.</summary>
		public System.DateTime? Analysed
		{
			get { return _analysed; }
			private set
			{	// N.B. It appears that in local time zone these two notifications cause calling handlers to obtain updated DateOfAnalysis but
				// out of date $DateOfAnalysis , so it's simplest to emit separate notifications
				// (visible in UI if calls move from TextChanged to TextChanging and PropertyChanged to PropertyChanging) ..
				SetPropertyWithDependants(ref _analysed, value, nameof(DateOfAnalysis), nameof(Analysed)); }
		}

		/// <summary>UTC offset (in minutes) at date of analysis in local time-zone.</summary>
		private short _analysedOffset;

		/// <summary>UTC offset (in minutes) at date of analysis in local time-zone.</summary>
		public short AnalysedOffset {
			get { return _analysedOffset; }
			private set {
				// N.B. It appears that in local time zone these two notifications cause calling handlers to obtain updated DateOfAnalysis but
				// out of date $DateOfAnalysis , so it's simplest to emit separate notifications
				// (visible in UI if calls move from TextChanged to TextChanging and PropertyChanged to PropertyChanging) ..
				SetPropertyWithDependants(ref _analysedOffset, value, nameof(DateOfAnalysis), nameof(AnalysedOffset)); }
		}

		/// <summary>Time-zone (at date of analysis).</summary>
		private string _analysedTimezone = string.Empty;

		/// <summary>Time-zone (at date of analysis).</summary>
		public string AnalysedTimezone
		{
			get { return _analysedTimezone; }
			private set { SetProperty(ref _analysedTimezone, value ?? string.Empty); }
		}

		/// <summary>Date and time that the jump was analysed in local time.</summary>
		public System.DateTime? DateOfAnalysis { get { var a = Analysed; return a == null ? default(System.DateTime?) : a.Value.UtcToLocal(AnalysedOffset); } }

		/// <summary>
		/// Set date of analysis from a UT source.
		/// </summary>
		/// <param name="utc"></param>
		public void SetAnalysedUtc(System.DateTime? utc)
		{
			bool any = utc.HasValue;
			this.Analysed = utc;
			// With no timestamp, the offset and zone are reset as well, so a later read cannot
			// pair them with a missing time.
			this.AnalysedOffset = any ? (short) utc.Value.GetLocalOffset() : (short) 0;
			this.AnalysedTimezone = any ? TimeZoneInfo.Local.StandardName : string.Empty;
		}
				
		/// <summary>Set date and time of analysis.</summary>
		public void SetAnalysed(System.DateTimeOffset? dateAndTime, string tz)
		{
			// N.B. DateTimeOffset? won't convert to/from DateTime? impliciitly, so need to do manually
			this.Analysed = dateAndTime == null ? default(System.DateTime?) : dateAndTime.Value.UtcDateTime;
			// A null value gives offset 0 and no analysis time; DateOfAnalysis then returns null.
			this.AnalysedOffset = (short) (dateAndTime == null ? 0.0 : dateAndTime.Value.Offset.TotalMinutes);
			this.AnalysedTimezone = tz;
		}

		/// <summary>
		/// Copy the date and time that the jump was analysed.
		/// </summary>
		/// <param name="src"></param>
		public void CopyAnalysed(JumpMetadata src)
		{
			this.Analysed = src.Analysed;
			this.AnalysedOffset = src.AnalysedOffset;
			this.AnalysedTimezone = src.AnalysedTimezone;
		}

		#endregion // Information - Analysed timestamps

		#region Information - Analysis info
		/// <summary>Information pertaining to the analysis process (in XML).</summary>
		private string _analysisInfo = string.Empty;

		/// <summary>Information pertaining to the analysis process (in XML).</summary>
		public string AnalysisInfo {
			get { return _analysisInfo; }
			set { SetProperty(ref _analysisInfo, value ?? string.Empty); }
		}
		#endregion Information - Analysis info

		#region Information - Analysed By
		/// <summary>User that performed the analysis.</summary>
		private System.Guid _analysedBy;

		/// <summary>User that performed the analysis.</summary>
		public System.Guid AnalysedBy
		{
			get { return _analysedBy; }
			set { SetProperty(ref _analysedBy, value); }
		}
		#endregion Information - Analysed By

		#region Information - Attributes

		/// <summary>List of attributes.</summary>
		public ObservableCollectionEx<Attribute> Attributes { get; } = new ObservableCollectionEx<Attribute>();
	
		#endregion // Information - Attributes

		#region Recording - RecordingId

		/// <summary>Link to the recording.</summary>
		private EntityLink<Recording> _recording;

		/// <summary>Link to the recording.</summary>
		public EntityLink<Recording> Recording
		{
			get { return _recording; }
			set
			{
				// A null value clears the link; a link to any other entity type is rejected before
				// it is stored.
				if (value != null && value.Entity != EntityType.Recording)
					throw new System.ArgumentException(ModelResources.EntityType.Test.Capital + " " + ModelResources.EntityType.Recording.Lower + " link cannot be of type '" + EnumUtils.ToValueString(value.Entity) + "'");
				SetProperty(ref _recording, value);
			}
		}

		/// <summary>ID to the database recording entity.</summary>
		public System.Guid RecordingId { get { return _recording?.Id ?? System.Guid.Empty; } }
	
		#endregion // Recording - RecordingId

		#region Athlete - AthleteProtocolId

		/// <summary>Link to configuration defining athlete, protocol and jump for test.</summary>
		private System.Guid? _athleteProtocolId;

		/// <summary>Link to configuration defining athlete, protocol and jump for test.</summary>
		public System.Guid? AthleteProtocolId {
			get { return _athleteProtocolId; }
			internal set { _athleteProtocolId = value; }
		}

		/// <summary>Link to type of jump performed.</summary>
		private System.Guid? _protocolJumpId;

		/// <summary>Link to type of jump performed.</summary>
		public System.Guid? ProtocolJumpId {
			get { return _protocolJumpId; }
			internal set { _protocolJumpId = value; }
		}

		#endregion // Athlete - AthleteProtocolId

		#region Athlete - JumpAthlete

		/// <summary>Athlete that performed this jump.</summary>
		private EntityLink<Athlete> _athlete;

		/// <summary>Athlete that performed this jump.</summary>
		public EntityLink<Athlete> JumpAthlete
		{
			get { return _athlete; }
			set
			{
				if (value != null && value.Entity != EntityType.Athlete)
					throw new System.ArgumentException(ModelResources.EntityType.Test.Capital + " " + ModelResources.EntityType.Athlete.Lower + " link cannot be of type '" + EnumUtils.ToValueString(value.Entity) + "'");
				// AthleteId is derived from the link, so it is notified whenever the link changes.
				SetPropertyWithDependants(ref _athlete, value, "AthleteId", nameof(JumpAthlete));
			}
		}

		/// <summary>ID to the database athlete entity.</summary>
		public System.Guid AthleteId { get { return _athlete?.Id ?? System.Guid.Empty; } }
		#endregion // Athlete - JumpAthlete

		#region Constructor

		public JumpMetadata()
		{
			// A new instance is stamped with the creation time and local zone until a recording
			// supplies real values.
			this.SetRecorded(System.DateTimeOffset.Now, TimeZoneInfo.Local.StandardName);
			// Every change to the collection is routed through the deferrable notification, so
			// changes made inside BulkAttributeChanges are batched.
			Attributes.CollectionChanged += this.Attributes_CollectionChanged;
		}

		#endregion Constructor

		#region Public Methods  

		/// <summary>
		/// Set link to athlete test jump configutation.
		/// </summary>
		/// <param name="athleteProtocol"></param>
		/// <param name="protocolJump"></param>
		public void SetProtocol ( AthleteProtocol athleteProtocol, ProtocolJump protocolJump )
		{
			// Protocol links can be set only once; any further call throws, even with the same
			// arguments.
			if (_athleteProtocolId != null)
				throw new System.InvalidOperationException("Protocol links for the test have already been set");
			if (athleteProtocol == null)
				throw new System.ArgumentNullException(nameof(athleteProtocol));
			if (protocolJump == null)
				throw new System.ArgumentNullException(nameof(protocolJump));

			// Should be same athlete, but might be that athlete[Protocol] has link to the right athlete while jump doesn't have link yet
			if (JumpAthlete != null && JumpAthlete.Id != athleteProtocol.Athlete.Id) 
				throw new System.ArgumentException("Jump athlete:athlete protocol mismatch");
			// When no athlete is linked yet, the link is taken from the protocol's athlete; when
			// one is linked, it must match, as checked above.
			if (JumpAthlete == null)
				JumpAthlete = athleteProtocol.Athlete.GetEntityLink();

			// N.B. In test version was considering making this settable if the specified link was the same as existing link
			_athleteProtocolId = athleteProtocol.DatabaseId;
			_protocolJumpId = protocolJump.DatabaseId;

			// Copy some general attributes from the protocol jump
			this.Notes = protocolJump.Comments;

			// Attributes from the protocol and then from the protocol jump are added as deep
			// copies, in that order, inside one batch so subscribers see a single change.
			// Duplicates from both sources are kept.
			using (this.BulkAttributeChanges())
			{
				// Copy group of attributes from the protocol
				foreach (var attr in athleteProtocol.Protocol.Attributes)
					this.Attributes.Add(attr.DeepCopy());

				// Copy group of attributes from the protocol jump
				foreach ( var attr in protocolJump.Attributes )
					this.Attributes.Add(attr.DeepCopy());
			}
		}

		/// <summary>
		/// Update attributes given an attribute list.
		/// </summary>
		public void SetAttributes ( IEnumerable<Attribute> src )
		{
			// Null entries are filtered out. A null source reaches CopyRange as null.
			using (BulkAttributeChanges())
				Attributes.CopyRange(src?.Where(a => a != null));
		}

		/// <summary>
		/// Remove all attributes with the specified Parameter/Attribute type ID.
		/// </summary>
		/// <param name="typeId"></param>
		/// <returns></returns>
		public int RemoveAttributeType ( Guid typeId )
		{
			// Use BulkChanges to reduce changes being deliverd to subscribers
			using ( this.BulkAttributeChanges () )
			{
				// Need to take copy of subset of attributes in the collection as we're about to change the collection
				// so we can't enumerate it itself while doing so but we do want to know how many elements we removed
				// which we get it from the list as will be same
				var toRemove = Attributes.Where(a => a.TypeId == typeId).ToList();
				// The removal loop runs over the snapshot list, never the live collection, because
				// removing items while enumerating it would throw.
				foreach (var toRemoveItem in toRemove)
					Attributes.Remove(toRemoveItem);
				return toRemove.Count;
			}
		}

		/// <summary>
		/// Remove all attributes with the specified Parameter/Attribute value ID.
		/// </summary>
		/// <param name="valueId"></param>
		/// <returns></returns>
		public int RemoveAttributeValue ( Guid valueId )
		{
			// Use BulkChanges to reduce changes being deliverd to subscribers
			using ( this.BulkAttributeChanges () )
			{
				// Need to take copy of subset of attributes in the collection as we're about to change the collection
				// so we can't enumerate it itself while doing so but we do want to know how many elements we removed
				// which we get it from the list as will be same
				var toRemove = Attributes.Where(a => a.ValueId == valueId).ToList();
				foreach (var toRemoveItem in toRemove)
					Attributes.Remove(toRemoveItem);
				return toRemove.Count;
			}
		}

		#endregion Public Methods  

		#region Public Helpers

		/// <summary>
		/// Append notes with the provided string (on a new line).
		/// </summary>
		/// <param name="note"></param>
		public void AppendNote ( string note, bool newline = true )
		{
			// Trimming happens only in newline mode, so an inline append keeps its leading spaces.
			if (newline)
				note = note?.Trim();
			if (string.IsNullOrWhiteSpace(note))
				return;
			var oldNotes = Notes;
			// When the existing notes are blank, they are replaced rather than appended to, so no
			// leading newline or whitespace is left behind.
			if (string.IsNullOrWhiteSpace(oldNotes))
				this.Notes = note;
			else if (newline && oldNotes.Length > 0)
				this.Notes = oldNotes + System.Environment.NewLine +note;
			else
				this.Notes = oldNotes + note;
		}

		#endregion // Public Helpers

		#region Attribute change notification

		/// <summary>Deferred action that raises the attribute change notification.</summary>
		private RefCountAction _NotifyAttributesChangedAction { get; set; }

		/// <summary>
		/// Group attribute changes so a single notification is raised once the returned object is disposed.
		/// </summary>
		public IDisposable BulkAttributeChanges()
		{
			// The grouping action is created lazily and then reused, so nested calls share one
			// reference count and notify once when the outermost scope is disposed.
			if (_NotifyAttributesChangedAction == null)
				_NotifyAttributesChangedAction = new RefCountAction(() => _NotifyAttributesChanged());
			return _NotifyAttributesChangedAction.Protect();
		}

		/// <summary>
		/// Raise (or defer while grouped) the attribute change notification.
		/// </summary>
		private void NotifyAttributesChanged()
		{
			// Until BulkAttributeChanges has been called at least once, notifications are raised
			// immediately.
			if (_NotifyAttributesChangedAction == null)
				_NotifyAttributesChanged();
			else
				_NotifyAttributesChangedAction.Run();
		}

		/// <summary>
		/// Raise the attribute change notification.
		/// </summary>
		private void _NotifyAttributesChanged()
		{
			OnPropertyChanged(nameof(Attributes));
		}

		private void Attributes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			NotifyAttributesChanged();
		}

		#endregion // Attribute change notification

		#region Copy members

		/// <summary>
		/// Copy (some) corresponding members from the specified isntance to this instance.
		/// </summary>
		/// <param name="copy"></param>
		/// <param name="copyAttributes">Whether to copy or gererate a new list of attributes.</param>
		/// <param name="copyMembers">Whether to copy parameters other than attributes.</param>
		/// <param name="includeHiddenAttributes">Whether to include hidden attributes.</param>
		/// <returns></returns>
		public JumpMetadata DeepCopyTo ( JumpMetadata copy, bool copyAttributes = true, bool copyMembers = true, bool includeHiddenAttributes = false )
		{
			copy.JumpId = this.JumpId;
			// Access is always copied, even when copyMembers is false, so that the attribute
			// filter below and later link updates use the same access as the source.
			copy.Access = this.Access;

			if ( copyMembers )
			{
				copy.SamplingFrequency = this.SamplingFrequency;
				copy.DataSourceDescription = this.DataSourceDescription ?? string.Empty;
				copy.Param = this.Param;
				copy.Param2 = this.Param2;
				// This goes through the ParamJson setter, so the copy rebuilds its own parameter
				// dictionary instead of sharing the source's.
				copy.ParamJson = this.ParamJson;
				copy.Weight = this.Weight;
				copy.Notes = this.Notes;
				copy.Recorded = this.Recorded;
				copy.RecordedOffset = this.RecordedOffset;
				copy.RecordedTimezone = this.RecordedTimezone;
				copy.Analysed = this.Analysed;
				copy.AnalysedOffset = this.AnalysedOffset;
				copy.AnalysedTimezone = this.AnalysedTimezone;
				copy.AnalysisInfo = this.AnalysisInfo;
				copy.AnalysedBy = this.AnalysedBy;
				// The links are updated against the source's access before being assigned, so the
				// copy holds its own link objects.
				var link = this.Recording?.UpdateCopy ( this.Access, true, false );
				copy.Recording = link;
				copy.AthleteProtocolId = this.AthleteProtocolId;
				copy.ProtocolJumpId = this.ProtocolJumpId;
				copy.JumpAthlete = this.JumpAthlete?.UpdateCopy ( this.Access, true, false );
			}
			if ( copyAttributes )
			{
				// Filter out attributes that shouldn't be visible if access dictates
				IReadOnlyList<Attribute> all;
				if (includeHiddenAttributes || Access == null)
					all = this.Attributes;
				else
				{
					// Attributes whose type or value entity is hidden are dropped, unless hidden
					// attributes were asked for or no access is set.
					var src = this.Attributes.Where(a => !Access.IsHidden(a.TypeEntityId) && !Access.IsHidden(a.ValueEntityId)).ToList();
					all = src;
				}
				// Copy any existing attributes in the source collection preserving their underlying IDs
				// unless the underlying attribute and value IDs are the same
				// emitting old instances to the destination
				if ( !AttributeExtensions.IsCopyEquals(copy.Attributes, all))
				{
					using ( copy.BulkAttributeChanges () )
					{
						copy.Attributes.DeepCopyFrom(all);
					}
				}
			}
			return copy;
		}

		/// <summary>
		/// Create a copy of this instance.
		/// </summary>
		public JumpMetadata DeepCopy()
		{
			// The constructor stamps the current time, but DeepCopyTo then overwrites it with the
			// source's timestamps.
			return DeepCopyTo(new JumpMetadata());
		}

		#endregion // Copy members

	}
}
