/*
 * Links a media entry to an athlete and holds a media-type byte whose lowest bit marks a photo,
 * plus a generated flag. Id reads and writes the inherited EntityId. Setters go through
 * SetPropertyWithDependants, passing the names of derived properties (AthleteId, IsPhoto) along
 * with their own. Copies flow from CopyEntity or CopyFromEntity into CopyToEntity, then into
 * DeepCopyTo, which copies identity, access and optionally members before handing off to the base
 * class.
 */
using System;
using ELTENOR.Library;

namespace ELTENOR.Model
{
  public class AthleteMedia : Media, IDemandLoadableEntity
  {
    EntityLink<Athlete> _athlete;
    byte _athleteMediaType;
    bool _isGenerated;

    #region Construction

    public EntityType Entity => EntityType.AthleteMedia;

    public Guid Id
    {
      // With no EntityId yet, Id reads as Guid.Empty.
      get => EntityId?.Id ?? Guid.Empty;
      set => EntityId = EntityId.FromValue(Entity, value);
    }

    private AthleteMedia() : base() { }

    public AthleteMedia(Guid id) : base()
    {
      Id = id;
    }

    public void SetAccess(IEntityAccess access, bool keepDirect)
    {
      Access = access;
      // Rebinds the athlete link to the new access; a null link stays null.
      Athlete = Athlete?.UpdateCopy(access, keepDirect, false);
    }

    #endregion

    #region Properties

    public EntityLink<Athlete> Athlete
    {
      get => _athlete;
      set
      {
        // A null link is accepted and clears the athlete, but a link of any other entity type
        // throws.
        if (value != null && value.Entity != EntityType.Athlete)
          throw new ArgumentException(
            $"{ModelResources.EntityType.AthleteMedia.Capital} {ModelResources.EntityType.Athlete.Lower} link cannot be of type '{value.Entity.ToValueString("")}'");
        SetPropertyWithDependants(ref _athlete, value, nameof(AthleteId), nameof(Athlete));
      }
    }
    public Guid AthleteId
    {
      get => Athlete?.Id ?? Guid.Empty;
      set
      {
        // Skipping equal values avoids building a fresh link; setting Guid.Empty while no athlete
        // is linked does nothing.
        if (value == AthleteId)
          return;

        Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, value);
      }
    }
    public byte AthleteMediaType
    {
      get => _athleteMediaType;
      set => SetPropertyWithDependants(ref _athleteMediaType, value, nameof(IsPhoto), nameof(AthleteMediaType));
    }

    private const byte _isPhotoFlag = 1;
    public bool IsPhoto
    {
      get => (_athleteMediaType & _isPhotoFlag) != 0;
      // Only bit 1 changes and the rest are kept: type 6 set to photo becomes 7, and 7 cleared
      // becomes 6.
      set => AthleteMediaType = (byte)(value ? AthleteMediaType | _isPhotoFlag : AthleteMediaType & ~_isPhotoFlag);
    }


    #endregion
    #region Properties (formatters)

    public string Name =>
      $"{EntityType.Athlete.ToValueString("")} {base.Name}{((Athlete?.IsNamed ?? false) ? $" for {Athlete.Name}" : "")}{(IsPhoto ? " - Photo" : "")}";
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
      // The Data flag becomes copyContent and Members becomes copyMembers; Attributes and Embedded
      // make no difference here.
      return DeepCopyTo(entity as AthleteMedia, part.HasFlag(EntityPart.Data), part.HasFlag(EntityPart.Members));
    }
    public IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
    {
      return CopyToEntity(new AthleteMedia(), part);
    }
    public bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
    {
      // Returns false when the source is null or not an AthleteMedia.
      return (entity as AthleteMedia)?.CopyToEntity(this, part) != null;
    }

    public IEntityLink Owner => Athlete;

    #endregion

    #region Operations

    public AthleteMedia DeepCopyTo(AthleteMedia copy, bool copyContent, bool copyMembers = true)
    {
      // guard
      if (copy == null)
        return null;

      copy.EntityId = EntityId;
      copy.Access = Access;

      if (copyMembers)
      {
        // The copied link is rebound to this object's access with keepDirect set.
        copy.Athlete = Athlete?.UpdateCopy(Access, true, false);
        copy.AthleteMediaType = AthleteMediaType;

        copy.IsGenerated = IsGenerated;
      }

      // Base content and members are copied after this class's own fields.
      base.DeepCopyTo(copy, copyContent, copyMembers);

      return copy;
    }

    #endregion
  }
}
