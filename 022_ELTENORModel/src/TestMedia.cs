/*
 * Holds a media file that belongs to one test, and keeps the link to that test in step with the
 * entity's data access. The Test link can be set, cleared or rebound by SetAccess. CopyEntity and
 * CopyFromEntity both go through DeepCopyTo. DeepCopyTo copies the id and access first, then this
 * class's members, then lets the Media base copy its own content.
 */
using System;
using ELTENOR.Library;

namespace ELTENOR.Model
{
  /// <summary>
  /// A media file (video, photo) of a test.
  /// </summary>
  public class TestMedia : Media, IDemandLoadableEntity
  {
    EntityLink<Jump> _test;
    bool _isGenerated;

    #region Construction

    public EntityType Entity => EntityType.TestMedia;

    public Guid Id
    {
      // Gives Guid.Empty while no EntityId has been set.
      get => EntityId?.Id ?? Guid.Empty;
      // The new EntityId is always of entity type TestMedia.
      set => EntityId = EntityId.FromValue(Entity, value);
    }

    private TestMedia() : base() { }

    public TestMedia(Guid id) : base()
    {
      Id = id;
    }

    public void SetAccess(IEntityAccess access, bool keepDirect)
    {
      Access = access;
      // Rebinds the test link to the new access; a missing link stays null.
      Test = Test?.UpdateCopy(access, keepDirect, false);
    }

    #endregion

    #region Properties

    public EntityLink<Jump> Test
    {
      get => _test;
      set
      {
        // Null clears the link. Any other link must be of entity type Test, or it throws before
        // anything changes.
        if (value != null && value.Entity != EntityType.Test)
          throw new ArgumentException(
            $"{ModelResources.EntityType.TestMedia.Capital} {ModelResources.EntityType.Test.Lower} link cannot be of type '{value.Entity.ToValueString("")}'");
        SetProperty(ref _test, value, nameof(Test));
      }
    }

    #endregion
    #region Properties (formatters)

    /// <summary>
    /// The " for" part and the test's name are added only when the linked test is named.
    /// </summary>
    public string Name =>
      $"{EntityType.Test.ToValueString("")} {base.Name}{((Test?.IsNamed ?? false) ? $" for {Test.Name}" : "")}";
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
      return DeepCopyTo(entity as TestMedia, part.HasFlag(EntityPart.Data), part.HasFlag(EntityPart.Members));
    }
    public IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
    {
      return CopyToEntity(new TestMedia(), part);
    }
    public bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
    {
      // Returns false when entity is not a TestMedia; the copy runs from entity into this.
      return (entity as TestMedia)?.CopyToEntity(this, part) != null;
    }

    public IEntityLink Owner => Test;

    #endregion

    #region Operations

    public TestMedia DeepCopyTo(TestMedia copy, bool copyContent, bool copyMembers = true)
    {
      if (copy == null)
        return null;

      copy.EntityId = EntityId;
      copy.Access = Access;

      if (copyMembers)
      {
        // The copy gets its own link, bound to this entity's access.
        copy.Test = Test?.UpdateCopy(Access, true, false);

        copy.IsGenerated = IsGenerated;
      }

      base.DeepCopyTo(copy, copyContent, copyMembers);

      return copy;
    }

    #endregion
  }
}
