/*
 * Models an athlete record for data binding. Athlete holds identity, name parts, personal data,
 * notes, attributes, injuries and a photo link, and raises change notifications through
 * BindableBase helpers, which also re-notify derived properties such as Name and FullName. Photo
 * media is loaded only when a photo link exists and IsLoadPhotoMedia is true, and RegisterType
 * sets that flag from the registration state. Attribute collection changes clear a cached
 * AttributesString and go through a RefCountAction that BulkAttributeChanges scopes share.
 * DeepCopyTo copies state selectively into another Athlete, and CopyEntity and CopyFromEntity map
 * EntityPart flags onto its parameters; AthleteInjury and AthleteProtocol are smaller notifying
 * records, and a protocol can be swapped only while its AthleteProtocol is new.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;

using System.ComponentModel;
using System.Reflection;

using ELTENOR.Library;

// -----------------------------------------------------------------------------------------

namespace ELTENOR.Model;

/// <summary>
/// The <see cref="Athlete"/> class represents an athlete protocol record, inlcuding all properties and a unique ID.
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class Athlete : BindableBase, IEntity, IAttributesEntity, IManageAttributes, INotifyCopy, INotifyRemoved
{
    /// <summary>
    /// Backing strings start empty and their setters turn null into empty, so Name, AppendName and
    /// MatchesSearch can call string methods on them without null checks.
    /// </summary>
    private string _givenName = string.Empty;
    private string _familyName = string.Empty;
    private string _extId = string.Empty;
    private string _notes = string.Empty;
    /// <summary>
    /// Stays null until Id is assigned; the private constructor leaves it null, so Id then reads
    /// Guid.Empty.
    /// </summary>
    private EntityId _entityId;
    private DateTime? _dob;
    private Gender _gender;
    private double? _heightInCM;
    /// <summary>
    /// Cached text of the attributes; null means stale, and the next AttributesString read rebuilds
    /// it.
    /// </summary>
    private string _attributesString;
    private EntityLink<AthleteMedia> _photo;
    /// <summary>
    /// Gate for loading photo media, normally driven by RegisterType.
    /// </summary>
    private bool _isLoadPhotoMedia;
    private AthleteMedia _photoMedia;
    private RegisterType _registerType;
    private IShowAttributes _showAttributes;
    private EntityInfo _info;

    private bool? _photoAndVideoRecordingAllowed;

    // --- IEntity interface ---

    public EntityId EntityId
    {
        get { return _entityId; }
        // Id is derived from EntityId, so both names are notified on every change.
        private set { SetPropertyWithDependants(ref _entityId, value, nameof(Id), nameof(EntityId)); }
    }

    public EntityType Entity { get => EntityType.Athlete; }

    public Guid Id
    {
        // Falls back to Guid.Empty when no EntityId has been assigned, as with an Athlete built by
        // the private constructor before DeepCopyTo copies the EntityId.
        get { return EntityId?.Id ?? Guid.Empty; }
        // Builds an EntityId tagged as an athlete and assigns it through the private setter, so Id
        // and EntityId notifications both fire.
        set { EntityId = EntityId.FromValue(Entity, value); }
    }

    /// <summary>
    /// Prefers the id of the synced source entity held in Info and falls back to the own Id when
    /// any link in that chain is null.
    /// </summary>
    public Guid SourceId { get => Info?.Sync?.EntityId?.Id ?? Id; }

    // --- Name ---
    public string Name
    {
        get
        {
            // Example: given "Ana" and family "" gives "Ana"; given "" or whitespace and family
            // "Silva" gives "Silva"; given "Ana" and family "Silva" gives "Ana Silva".
            if (_familyName.IsNullOrEmpty())
                return _givenName;
            return _givenName.IsEmptyOrWhiteSpace() ? _familyName : $"{_givenName} {_familyName}";
        }
        set
        {
            // The whole text goes into GivenName with FamilyName cleared, so reading Name back
            // returns it unchanged (null reads back as empty).
            FamilyName = string.Empty;
            GivenName = value;
        }
    }

    public string GivenName
    {
        get { return _givenName; }
        // The comma-separated list names the derived properties FullName, InfoName and Name, which
        // all depend on both name parts.
        set { SetPropertyWithDependants(ref _givenName, value ?? string.Empty, "FullName,InfoName,Name"); }
    }

    public string FamilyName
    {
        get { return _familyName; }
        set { SetPropertyWithDependants(ref _familyName, value ?? string.Empty, "FullName,InfoName,Name"); }
    }

    public void SetCombinedName(string name, bool split = false)
    {
        // Splits on spaces and tabs only when asked; otherwise the name is kept whole.
        string[] nameParts = split ? name.SplitClean(" \t") : null;
        // Only an exact two-part result is split: "Ana Silva" gives given "Ana" and family
        // "Silva", while "Ana Maria Silva" has three parts and is stored whole as the given name.
        if (nameParts != null && nameParts.Length == 2 && !nameParts[0].IsEmptyOrWhiteSpace())
        {
            FamilyName = nameParts[1];
            GivenName = nameParts[0];
        }
        else
        {
            FamilyName = string.Empty;
            GivenName = name;
        }
    }

    public void AppendName(string value)
    {
        // The text is appended with no separator, to the family name if there is one and otherwise
        // to the given name; for example, given "Ana", family "" and value "x" give "Anax".
        if (value.IsEmptyOrWhiteSpace())
            return;
        if (FamilyName.IsNullOrEmpty())
            GivenName += value;
        else
            FamilyName += value;
    }

    public string FullName => Name;

    /// <summary>
    /// Used for (Collection)ViewSource.SortDescription.
    /// </summary>
    public string InfoName => FullName;

    /// <summary>
    /// Text form comes from the EntityToString extension shared by entities.
    /// </summary>
    public override string ToString() => this.EntityToString();

    // --- Properties ---

    public DateTime? DateOfBirth
    {
        get { return _dob; }
        set { SetProperty(ref _dob, value); }
    }

    public Gender Gender
    {
        get { return _gender; }
        // Re-notifies the four IsGender flags because each of them reads Gender.
        set { SetPropertyWithDependants(ref _gender, value, "IsGenderFemale,IsGenderMale,IsGenderNotKnown,IsGenderNotApplicable"); }
    }

    /// <summary>
    /// Setting a flag to false leaves Gender unchanged; a gender is only chosen by setting its own
    /// flag to true.
    /// </summary>
    public bool IsGenderFemale { get => Gender == Gender.Female; set { if (value) Gender = Gender.Female; } }

    public bool IsGenderMale { get => Gender == Gender.Male; set { if (value) Gender = Gender.Male; } }

    public bool IsGenderNotKnown { get => Gender == Gender.NotKnown; set { if (value) Gender = Gender.NotKnown; } }

    public bool IsGenderNotApplicable { get => Gender == Gender.NotApplicable; set { if (value) Gender = Gender.NotApplicable; } }

    public double? HeightInCM
    {
        get { return _heightInCM; }
        set { SetProperty(ref _heightInCM, value); }
    }

    public string ExtId
    {
        get { return _extId; }
        set { SetProperty(ref _extId, value ?? string.Empty); }
    }

    /// <summary>
    /// Casts the live Attributes collection, so edits through this list raise the same collection
    /// notifications.
    /// </summary>
    public IList<Attribute> AttributeList => (IList<Attribute>)Attributes;

    public string Notes
    {
        get { return _notes; }
        // HasNotes is derived from Notes and is re-notified with it.
        set { SetPropertyWithDependants(ref _notes, value ?? string.Empty, nameof(HasNotes)); }
    }

    public bool HasNotes => !Notes.IsEmptyOrWhiteSpace();

    public void AppendNote(string note, bool newline = true)
    {
        // With newline true the note is trimmed; with false it is appended as given and only
        // rejected when blank.
        if (newline)
            note = note?.Trim();

        if (string.IsNullOrWhiteSpace(note))
            return;

        var currentNote = Notes;

        // Example: with Notes "A", AppendNote("  B ") gives "A", a newline, then "B", and
        // AppendNote("B", false) gives "AB"; blank current notes are replaced outright.
        if (string.IsNullOrWhiteSpace(currentNote))
            Notes = note;
        else if (newline && currentNote.Length > 0)
            Notes = currentNote + Environment.NewLine + note;
        else
            Notes = currentNote + note;
    }

    public bool? PhotoAndVideoRecordingAllowed
    {
        get { return _photoAndVideoRecordingAllowed; }
        set { SetProperty(ref _photoAndVideoRecordingAllowed, value); }
    }

    /// <summary>
    /// Is the athlete currently injured? If not, in other words has recovered then
    /// return false.
    /// </summary>
    public bool HasInjuries
    {
        get
        {
            // An injury counts as current when it has no recovery date or its recovery date lies
            // after the local current time; an empty Injuries list gives false.
            foreach (AthleteInjury injury in Injuries)
            {
                if(injury.DateOfRecovery == null || (injury.DateOfRecovery.Value > DateTime.Now))
                    return true;
            }
            return false;
        }
    }

    // --- Photo ---

    public EntityLink<AthleteMedia> Photo
    {
        get { return _photo; }
        set
        {
            // Only links to AthleteMedia are accepted; null is allowed and clears the photo.
            if (value != null && value.Entity != EntityType.AthleteMedia)
                throw new ArgumentException($"{ModelResources.EntityType.Athlete.Capital} photo link cannot be of type '{value.Entity.ToValueString()}'");

            var oldPhoto = _photo;
            // SetProperty returns false when the value is unchanged, so there is nothing to
            // reload.
            if (!SetProperty(ref _photo, value))
                return;

            // A new link object pointing to the same entity keeps the already loaded media.
            if (oldPhoto != null && Photo != null && oldPhoto.EntityId == Photo.EntityId)
                return; // Do not reload picture if it has the same ID

            UpdatePhotoMedia();
        }
    }

    /// <summary>
    /// Loads the full media record with members, attributes, embedded and data parts, limited to
    /// valid registrations.
    /// </summary>
    public AthleteMedia GetPhotoMedia() => Photo?.GetRecord(EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data, RegisterType.Valid);

    public bool IsLoadPhotoMedia
    {
        get { return _isLoadPhotoMedia; }
        set
        {
            // Media is reloaded or dropped only when the flag actually changes.
            if (!SetProperty(ref _isLoadPhotoMedia, value))
                return;

            UpdatePhotoMedia();
        }
    }

    private void UpdatePhotoMedia()
    {
        // Both a photo link and the load flag are needed; otherwise the media is released, which
        // also detaches the change handler from it.
        if (Photo != null && IsLoadPhotoMedia)
            PhotoMedia = GetPhotoMedia();
        else
            PhotoMedia = null;
    }

    protected AthleteMedia PhotoMedia
    {
        get { return _photoMedia; }
        set
        {
            // Detaching from the old media first stops its later Content changes from re-notifying
            // this athlete's picture.
            if (PhotoMedia != null)
                PhotoMedia.PropertyChanged -= PhotoMedia_PropertyChanged;

            // Picture and HasPicture read PhotoMedia, so both are re-notified.
            SetPropertyWithDependants(ref _photoMedia, value, "Picture,HasPicture");

            if (PhotoMedia != null)
                PhotoMedia.PropertyChanged += PhotoMedia_PropertyChanged;
        }
    }

    private void PhotoMedia_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only Content changes affect the picture bytes; other media property changes are ignored.
        if (e.PropertyName == nameof(AthleteMedia.Content))
            OnPropertiesChanged("Picture,HasPicture");
    }

    public byte[] Picture
    {
        get
        {
            if (PhotoMedia == null)
                return null;

            // Each read marks the content as requested; when Content later changes,
            // PhotoMedia_PropertyChanged re-notifies Picture and HasPicture.
            PhotoMedia.IsContentRequested = true;
            return PhotoMedia.Content;
        }
    }

    /// <summary>
    /// Goes through Picture, so checking it also marks the media content as requested.
    /// </summary>
    public bool HasPicture => Picture != null;

    // --- Attributes ---
    public ObservableCollectionEx<Attribute> Attributes { get; } = [];

    /// <summary>
    /// Only Attributes has a CollectionChanged handler, so injury changes neither clear
    /// AttributesString nor raise an Attributes notification.
    /// </summary>
    public ObservableCollectionEx<AthleteInjury> Injuries { get; } = [];

    private void UpdateAttributesString()
    {
        // An already stale cache needs no second notification.
        if (_attributesString == null)
            return;

        _attributesString = null;
        OnPropertyChanged(nameof(AttributesString));
    }

    public IShowAttributes ShowAttributes
    {
        get { return _showAttributes; }
        set
        {
            // Only a different reference clears the cache, because the text depends on which
            // attributes are shown.
            if (!SetPropertyOnReferenceChange(ref _showAttributes, value))
                return;

            UpdateAttributesString();
        }
    }

    public string AttributesString
    {
        get
        {
            // Built lazily from Attributes filtered by ShowAttributes and kept until
            // UpdateAttributesString clears it.
            if (_attributesString == null)
                _attributesString = Attributes.ToAttributesString(ShowAttributes);
            return _attributesString;
        }
    }

    public virtual void SetAttributes(IEnumerable<Attribute> src)
    {
        using (BulkAttributeChanges())
        {
            // Null entries are filtered out before copying, and a null source is passed on as
            // null.
            Attributes.CopyRange(src?.Where(a => a != null));
        }
    }

    /// <summary>
    /// Created on the first bulk scope; until then attribute notifications are raised directly.
    /// </summary>
    private RefCountAction _NotifyAttributesChangedAction { get; set; }

    public IDisposable BulkAttributeChanges()
    {
        // Created once and reused, so nested and later scopes share the same action.
        if (_NotifyAttributesChangedAction == null)
            _NotifyAttributesChangedAction = new RefCountAction(() => _NotifyAttributesChanged());

        return _NotifyAttributesChangedAction.Protect();
    }

    /// <summary>
    /// Runs the notification directly before any bulk scope exists; afterwards it hands off to the
    /// action so open Protect scopes are taken into account.
    /// </summary>
    private void NotifyAttributesChanged()
    {
        if (_NotifyAttributesChangedAction == null)
            _NotifyAttributesChanged();
        else
            _NotifyAttributesChangedAction.Run();
    }

    private void _NotifyAttributesChanged()
    {
        // The cache is cleared first so handlers of the Attributes notification read fresh text.
        UpdateAttributesString();
        OnPropertyChanged(nameof(Attributes));
    }

    private void Attributes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        NotifyAttributesChanged();
    }

    public Athlete(Guid id)
    {
        Id = id;
        // Both constructors attach this handler; attribute notifications depend on it.
        Attributes.CollectionChanged += Attributes_CollectionChanged;
    }

    /// <summary>
    /// Used by CopyEntity; Id stays Guid.Empty until DeepCopyTo copies the EntityId.
    /// </summary>
    private Athlete()
    {
        Attributes.CollectionChanged += Attributes_CollectionChanged;
    }

    // --- General methods: filtering, hashing, ... ---
    /// <summary>
    /// Filter method for building the list of matching athletes in GUI.
    /// </summary>
    /// <param name="searchTerms">A list (or) of lists (and) that specify the search terms and their arrangment.
    /// Items in the 'outer' array search strings will be 'or'ed with eachother, whilst items 'inner' string arrays will be 'and'ed with eachother.
    /// </param>
    public bool MatchesSearch(List<string[]> searchTerms)
    {
        // Example: terms [["ana","knee"],["bob"]] match when "ana" and "knee" each appear in some
        // field (they may be different fields) or when "bob" appears. Empty searchTerms give
        // false, and an empty inner array gives true.
        foreach (string[] phrase in searchTerms)
        {
            bool term = true;

            foreach (string part in phrase)
            {
                // Only the searched text is lowered, so a part can match only if it is already
                // lower case.
                bool matches = Name.ToLowerInvariant().Contains(part);
                matches = matches || Notes.ToLowerInvariant().Contains(part);
                matches = matches || Attributes.Any(attribute => attribute.ValueName.ToLowerInvariant().Contains(part));
                matches = matches || Injuries.Any(injury => injury.InjuryName.Name.ToLowerInvariant().Contains(part));
                term = term && matches;
                // Stops checking the phrase at its first unmatched part.
                if (!term)
                    break;
            }

            if (term)
                return true;
        }
        return false;
    }

    public override bool Equals(object obj)
    {
        // Equality rests on Id alone, so two athletes without an EntityId both have Guid.Empty and
        // compare equal.
        Athlete entry = obj as Athlete;

        if (entry == null)
            return false;

        if (ReferenceEquals(this, entry))
            return true;

        return entry.Id == Id;
    }

    /// <summary>
    /// Matches Equals; the hash changes if Id is reassigned, so Id should not change while the
    /// athlete is a key in a hashed collection.
    /// </summary>
    public override int GetHashCode() => Id.GetHashCode();

    // --- CopyTo ---

    /// <inheritdoc/>
    public virtual IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) => CopyToEntity(new Athlete(), part);

    /// <summary>
    /// Flag mapping: Attributes copies attributes and injuries, Members copies both the member
    /// fields and the photo link, Notify raises the copy events, and Hidden includes hidden
    /// attributes; attributes that are not copied are left as they were in the target.
    /// </summary>
    protected virtual IEntity CopyToEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) =>
        DeepCopyTo(entity as Athlete, part.HasFlag(EntityPart.Attributes), false, part.HasFlag(EntityPart.Members), part.HasFlag(EntityPart.Members), false, part.HasFlag(EntityPart.Notify), part.HasFlag(EntityPart.Hidden));

    /// <inheritdoc/>
    public virtual bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) => (entity as Athlete)?.CopyToEntity(this, part) != null;

    // --- IManageAttributes interface ---

    public IEntityAccess Access { get; private set; }

    public void SetAccess(IEntityAccess access, bool keepDirect)
    {
        Access = access;
    }

    // --- EntityInfo ---

    public IEntityLink Owner { get => null; }

    /// <summary>
    /// Notifies only when a different EntityInfo reference is assigned.
    /// </summary>
    public EntityInfo Info { get { return _info; } set { SetPropertyOnReferenceChange(ref _info, value); } }

    // --- RegisterInfo ---

    public bool IsPlaceholder => false;

    public bool IsGenerated => false;

    public RegisterType RegisterType
    {
        get { return _registerType; }
        set
        {
            if (!SetProperty(ref _registerType, value))
                return;

            // Registration drives photo loading: a registered athlete loads its media if Photo is
            // set, and leaving registration releases it.
            IsLoadPhotoMedia = this.IsRegistered();
        }
    }

    public DataState DataState => DataState.Basic;

    /// <summary>
    /// Remove attributes of a type.
    /// </summary>
    /// <param name="typeId">The type to remove</param>
    /// <returns>Number of attributes removed</returns>
    public int RemoveAttributeType(Guid typeId)
    {
        using (BulkAttributeChanges())
        {
            var removed = Attributes.Where(a => a.TypeId == typeId).ToList();

            foreach (var attribute in removed)
                Attributes.Remove(attribute);

            return removed.Count;
        }
    }

    /// <summary>
    /// Remove attributes of a value.
    /// </summary>
    /// <param name="valueId">The value to remove</param>
    /// <returns>Number of attributes removed</returns>
    public int RemoveAttributeValue(Guid valueId)
    {
        using (BulkAttributeChanges())
        {
            var removed = Attributes.Where(a => a.ValueId == valueId).ToList();

            foreach (var attribute in removed)
                Attributes.Remove(attribute);

            return removed.Count;
        }
    }

    // --- New methods ---

    public Athlete DeepCopyTo(Athlete copy, bool copyAttributeAndInjuries = true, bool copyNotesStringDummy = false, bool copyPhotoLink = true, bool copyMembers = true, bool clearAttributeAndInjuriesIfNotCopied = true, bool notify = false, bool includeHiddenAttributes = false)
    {
        // A null target returns null, so CopyToEntity with a non-Athlete target gives null and
        // CopyFromEntity then reports false.
        if (copy == null)
            return null;

        if (notify)
            copy.NotifyCopyBegin();

        // EntityId and Access are copied whatever the flags are.
        copy.EntityId = EntityId;
        copy.Access = Access;
        if (copyMembers)
        {
            copy.GivenName = GivenName;
            copy.FamilyName = FamilyName;
            copy.DateOfBirth = DateOfBirth;
            copy.Gender = Gender;
            copy.HeightInCM = HeightInCM;
            copy.ExtId = ExtId;
            // Set on the field, so no ShowAttributes notification is raised; the cache is cleared
            // later only when attributes are copied.
            copy._showAttributes = ShowAttributes;
        }

        if (copyAttributeAndInjuries)
        {
            // When Access exists and hidden attributes are not requested, any attribute whose type
            // or value is hidden is left out of the copy.
            IReadOnlyList<Attribute> attributes = includeHiddenAttributes || Access == null ? Attributes : Attributes.Where(a => !Access.IsHidden(a.TypeEntityId) && !Access.IsHidden(a.ValueEntityId)).ToList();
            // Equal contents are skipped so the target raises no needless attribute notifications.
            if (!copy.Attributes.IsCopyEquals(attributes))
            {
                using (copy.BulkAttributeChanges())
                {
                    copy.Attributes.DeepCopyFrom(attributes);
                }
            }
            // Injuries are always deep-copied in this branch, with no equality check and no hidden
            // filter.
            copy.Injuries.DeepCopyFrom(Injuries);
        }
        else if (clearAttributeAndInjuriesIfNotCopied)
        {
            // Clearing only non-empty collections avoids raising change events for nothing.
            if (copy.Attributes.Count > 0)
            {
                using (copy.BulkAttributeChanges())
                {
                    copy.Attributes.Clear();
                }
            }
            if (copy.Injuries.Count > 0)
                copy.Injuries.Clear();
        }

        // Notes and the recording permission are copied whatever the flags are.
        copy.Notes = Notes;
        copy.PhotoAndVideoRecordingAllowed = PhotoAndVideoRecordingAllowed;
        // The Photo setter reloads the target's media when the linked entity differs.
        if (copyPhotoLink)
            copy.Photo = Photo;
        copy.Info = Info; // The copy and original share the same info, potentially causing problems

        // Needed because ShowAttributes was written to the field without clearing the cache.
        if (copyAttributeAndInjuries)
            copy.UpdateAttributesString();

        // CopyEnd comes after every assignment, so listeners see all changes between the two
        // events.
        if (notify)
            copy.NotifyCopyEnd();

        return copy;
    }

    public event EventHandler CopyBegin;

    public event EventHandler CopyEnd;

    public void NotifyCopyBegin() => CopyBegin?.Invoke(this, EventArgs.Empty);

    public void NotifyCopyEnd() => CopyEnd?.Invoke(this, EventArgs.Empty);

    public event EventHandler Removed;

    public void NotifyRemoved() => Removed?.Invoke(this, EventArgs.Empty);

} // class Athlete

// -----------------------------------------------------------------------------------------

/// <summary>
/// (AthleteInjury) class to hold Injuries which Athletes have sustained.
/// </summary>
public class AthleteInjury : INotifyPropertyChanged, IDeepCopyable<AthleteInjury>
{
    // Private Members
    #region Private Members

    private Injury _injury;
    private DateTime? _dateOfRecovery;
    /// <summary>
    /// Defaults are set by the constructor.
    /// </summary>
    private DateTime _dateOfOccurence;

    #endregion // Private Members

    // Public Properties
    #region Public Properties

    public DateTime DateOfOccurence
    {
        get { return _dateOfOccurence; }
        set
        {
            _dateOfOccurence = value;

            // Each setter notifies unconditionally, even for an equal value, and also notifies
            // AttributesString.
            this.NotifyChanged("DateOfOccurence");
            this.NotifyChanged("AttributesString");
        }
    }

    public DateTime? DateOfRecovery
    {
        get { return _dateOfRecovery; }
        set
        {
            _dateOfRecovery = value;

            this.NotifyChanged("DateOfRecovery");
            this.NotifyChanged("AttributesString");
        }
    }

    public Injury InjuryName
    {
        get { return _injury; }
        set
        {
            _injury = value;

            this.NotifyChanged("InjuryName");
            this.NotifyChanged("AttributesString");
        }
    }

    public string AttributesString
    {
        get
        {
            string result = string.Empty;
            // Builds two lines, occurrence label and date, then recovery label and date or the
            // not-recovered text; short dates follow the current culture.
            result += Properties.Resources.INJURY_DATE_OF_OCCURENCE_TEXT + ": " + this.DateOfOccurence.ToShortDateString() +
            Environment.NewLine +
            Properties.Resources.INJURY_DATE_OF_RECOVERY_TEXT + ": ";

            if (this.DateOfRecovery.HasValue)
                result += this.DateOfRecovery.Value.ToShortDateString();
            else
                result += Properties.Resources.INJURY_NOT_RECOVERED;

            return result;
        }
    }

    #endregion // Public Properties

    // Constructors
    #region Constructors

    public AthleteInjury()
    {
        // A new injury therefore has no recovery date and counts as current in
        // Athlete.HasInjuries.
        _dateOfOccurence = DateTime.Now; //default to DateTime.Now
        _dateOfRecovery = null;          //default to NULL
    }
    #endregion // Constructors

    // Public Functions
    #region Public Functions

    public AthleteInjury DeepCopy()
    {
        // The initializer writes backing fields, so the copy raises no PropertyChanged; the Injury
        // reference is shared, not cloned.
        AthleteInjury result = new()
        {
            _injury = this.InjuryName,
            _dateOfOccurence = this.DateOfOccurence,
            _dateOfRecovery = this.DateOfRecovery
        };

        return result;
    }

    #endregion // Public Functions

    // Events / Delegates
    #region Events / Delegates

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyChanged(string propertyName)
    {
        // With no subscribers the notification is skipped.
        if (this.PropertyChanged != null)
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion // Events / Delegates

} // class AthleteInjury

// -----------------------------------------------------------------------------------------

/// <summary>
/// Provides a means of recording a structured Protocol that can be performed by an athlete as a 1:m.
/// The Status is provided by the Athlete<->Protocol 1:m and not by each Protocol directly.
/// </summary>
public class AthleteProtocol : INotifyPropertyChanged
{
    // Private Members
    private Protocol _protocol;
    /// <summary>
    /// Stays DateTime.MinValue until a date is set through the internal setter.
    /// </summary>
    private DateTime _date = DateTime.MinValue;
    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public string _comments = "";
    private bool _isNew;
    private AthleteProtocolStatus _status;

    // Public Properties
    public Guid DatabaseId { get; private set; }

    public bool IsNew
    {
        get { return _isNew; }
        internal set
        {
            // These setters notify only on an actual change.
            if (_isNew != value)
            {
                _isNew = value;
                this.NotifyChanged("IsNew");
            }
        }
    }

    public DateTime ProtocolDate
    {
        get { return _date; }
        internal set
        {
            if (_date != value)
            {
                _date = value;
                this.NotifyChanged("ProtocolDate");
            }
        }
    }

    public string Comments
    {
        get { return _comments; }
        set
        {
            if (_comments != value)
            {
                _comments = value;
                this.NotifyChanged("Comments");
            }
        }
    }

    public AthleteProtocolStatus Status
    {
        get { return _status; }
        internal set
        {
            if (_status != value)
            {
                _status = value;
                this.NotifyChanged("Status");
            }
        }
    }

    public Athlete Athlete { get; private set; }

    public Protocol Protocol
    {
        get { return _protocol; }
        set
        {
            // Once IsNew is false the protocol is fixed; records built by the database constructor
            // start that way.
            if (this.IsNew == false)
                throw new InvalidOperationException($"{EntityType.AthleteProtocol.ToValueString()} cannot be changed once it has been saved");

            if (_protocol != value)
            {
                _protocol = value;
                this.NotifyChanged("Protocol");
            }
        }
    }

    /// <summary>
    /// Null when no protocol is set; MatchesSearch substitutes an empty sequence.
    /// </summary>
    public ReadOnlyObservableCollection<Attribute> Attributes => _protocol?.Attributes;

    // Constructors
    public AthleteProtocol(Athlete athlete, Protocol protocol = null)
    {
        if (athlete == null)
            throw new ArgumentNullException("athlete", "An athlete must be specified for the AthleteProtocol");

        // A new record gets a fresh Guid and is marked new, so its protocol can still be set.
        this.DatabaseId = Guid.NewGuid();
        this.IsNew = true;
        this.Athlete = athlete;
        _protocol = protocol;
    }

    internal AthleteProtocol(Guid databaseId, Athlete athlete, Protocol protocol)
    {
        // Loaded records must supply a non-empty id, an athlete and a protocol.
        if (databaseId == Guid.Empty)
            throw new ArgumentException("databaseId", "AthleteProtocol database record ID is not set");
        if (athlete == null)
            throw new ArgumentNullException("athlete", "An athlete must be specified for the AthleteProtocol");
        if (protocol == null)
            throw new ArgumentNullException("protocol", "A protocol must be specified for the AthleteProtocol");

        this.DatabaseId = databaseId;
        this.IsNew = false;
        this.Athlete = athlete;
        _protocol = protocol;
    }

    // Public Functions

    /// <summary>
    /// Filter method for building the list of matching athlete protocols in GUI.
    /// </summary>
    /// <param name="searchTerms">A list (or) of lists (and) that specify the search terms and their arrangment.
    /// Items in the 'outer' array search strings will be 'or'ed with eachother, whilst items 'inner' string arrays will be 'and'ed with eachother.
    /// </param>
    public bool MatchesSearch(List<string[]> searchTerms)
    {
        //move through 'outer' array for 'or'ed phrases
        foreach (string[] phrase in searchTerms)
        {
            bool term = true;

            //move through 'inner' array of arrays, for 'and'ed keywords
            foreach (string part in phrase)
            {
                // Each part may match the athlete name, protocol name, comments, date text or any
                // attribute value name.
                var matches = false;

                matches = matches || this.Athlete.Name.ToLowerInvariant().Contains(part);
                matches = matches || (this.Protocol != null && this.Protocol.Name.ToLowerInvariant().Contains(part));
                matches = matches || this.Comments.ToLowerInvariant().Contains(part);
                // The date text uses the current culture, and an unset date is searched as the
                // text of DateTime.MinValue.
                matches = matches || this.ProtocolDate.ToString().ToLowerInvariant().Contains(part);

                foreach (var member in this.Attributes ?? Enumerable.Empty<Attribute>())
                {
                    matches = matches || member.ValueName.ToLowerInvariant().Contains(part);
                }

                // All parts of a phrase must match; the first miss ends the phrase.
                term &= matches;
                if (!term)
                    break;
            }

            if (term)
                return true;
        }
        return false;
    }

    // Events / Delegates
    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyChanged(string propertyName)
    {
        // Reads the handler once so the null check and the call use the same delegate.
        PropertyChangedEventHandler copy = this.PropertyChanged;
        if (copy != null)
            copy(this, new PropertyChangedEventArgs(propertyName));
    }

} // class AthleteProtocol
