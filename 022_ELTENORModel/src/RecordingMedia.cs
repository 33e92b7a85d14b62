/*
 * Describes a media item attached to a recording: its class, status, start offset and generated
 * flag, plus a typed link to the owning recording. Setters go through SetProperty, so changes are
 * notified. Copying runs through DeepCopyTo. CopyEntity and CopyFromEntity reach it via
 * CopyToEntity, which turns an EntityPart mask into its content and member flags. SetAccess and
 * DeepCopyTo pass the recording link through UpdateCopy with the item's access.
 */
using System;
using ELTENOR.Library;

namespace ELTENOR.Model
{
  /// <summary>
  /// A media file (video, photo) of a recording, starting at StartTime seconds into it.
  /// </summary>
  public class RecordingMedia : Media, IDemandLoadableEntity
  {
    EntityLink<Recording> _recording;
    MediaClass _mediaClass;
    MediaStatus _status;
    double _startTime;
    bool _isGenerated;

    #region Construction

    public EntityType Entity => EntityType.RecordingMedia;

    /// <summary>
    /// The id is kept in EntityId; while EntityId is null the id reads as Guid.Empty.
    /// </summary>
    public Guid Id
    {
      get => EntityId?.Id ?? Guid.Empty;
      set => EntityId = EntityId.FromValue(Entity, value);
    }

    private RecordingMedia() : base() { }

    public RecordingMedia(Guid id) : base()
    {
      Id = id;
    }

    /// <summary>
    /// Sets the access and re-links the recording through it, passing keepDirect on to UpdateCopy.
    /// </summary>
    public void SetAccess(IEntityAccess access, bool keepDirect)
    {
      Access = access;
      Recording = Recording?.UpdateCopy(access, keepDirect, false);
    }

    #endregion

    #region Properties

    public EntityLink<Recording> Recording
    {
      get => _recording;
      set
      {
        // A null link is allowed. A link whose entity type is not Recording throws
        // ArgumentException before the field changes.
        if (value != null && value.Entity != EntityType.Recording)
          throw new ArgumentException(
            $"{ModelResources.EntityType.RecordingMedia.Capital} {ModelResources.EntityType.Recording.Lower} link cannot be of type '{value.Entity.ToValueString("")}'");
        // RecordingId is read from this link, so its change is notified too.
        SetPropertyWithDependants(ref _recording, value, nameof(RecordingId), nameof(Recording));
      }
    }
    public Guid RecordingId
    {
      get => Recording?.Id ?? Guid.Empty;
      set
      {
        // Assigning the current id keeps the existing link instead of replacing it with a bare id
        // link.
        if (value == RecordingId)
          return;

        Recording = EntityLink<Recording>.FromId(EntityType.Recording, value);
      }
    }
    public MediaClass MediaClass
    {
      get => _mediaClass;
      set => SetProperty(ref _mediaClass, value);
    }
    public MediaStatus Status
    {
      get => _status;
      set => SetProperty(ref _status, value);
    }
    /// <summary>
    /// Where the media starts, in seconds from the start of the recording.
    /// </summary>
    public double StartTime
    {
      get => _startTime;
      set => SetProperty(ref _startTime, value);
    }

    #endregion
    #region Properties (formatters)

    /// <summary>
    /// The " for" suffix with the recording's name is added only when a link exists and reports
    /// IsNamed.
    /// </summary>
    public string Name =>
      $"{EntityType.Recording.ToValueString("")} {base.Name}{((Recording?.IsNamed ?? false) ? $" for {Recording.Name}" : "")}";
    public string FullName => Name;
    public string InfoName => FullName;

    public override string ToString() => this.EntityToString(true, true);

    public bool IsGenerated
    {
      get => _isGenerated;
      set => SetProperty(ref _isGenerated, value, nameof(IsGenerated));
    }

    #endregion
    #region Isolation

    protected IEntity CopyToEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
    {
      // The Data flag selects copying content and the Members flag selects copying members. A
      // target that is not a RecordingMedia yields null.
      return DeepCopyTo(entity as RecordingMedia, part.HasFlag(EntityPart.Data), part.HasFlag(EntityPart.Members));
    }
    public IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
    {
      return CopyToEntity(new RecordingMedia(), part);
    }
    public bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
    {
      // Returns false when entity is not a RecordingMedia; this item is then left unchanged.
      return (entity as RecordingMedia)?.CopyToEntity(this, part) != null;
    }

    public IEntityLink Owner => Recording;

    #endregion

    #region Operations

    public RecordingMedia DeepCopyTo(RecordingMedia copy, bool copyContent, bool copyMembers = true)
    {
      if (copy == null)
        return null;

      // The id and access are copied even when members are not, so the copy keeps the same
      // identity.
      copy.EntityId = EntityId;
      copy.Access = Access;

      if (copyMembers)
      {
        // The link is passed through UpdateCopy with this item's access and keepDirect set.
        copy.Recording = Recording?.UpdateCopy(Access, true, false);
        copy.MediaClass = MediaClass;
        copy.Status = Status;
        copy.StartTime = StartTime;

        copy.IsGenerated = IsGenerated;
      }

      // The base Media part is copied last, with the same content and member flags.
      base.DeepCopyTo(copy, copyContent, copyMembers);

      return copy;
    }

    #endregion
  }
}
