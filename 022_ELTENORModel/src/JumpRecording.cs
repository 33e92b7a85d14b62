/*
 * Pairs a Jump with one Recording, and a Trial with one Jump, as entity groups.
 */
namespace ELTENOR.Model
{
    public class JumpRecording : EntityGroup<Jump, Recording>
    {
        public JumpRecording(Jump jump, Recording recording) : base(jump, recording) { }

        /// <summary>
        /// Only FirstChild is copied, so any further children are left out of the copy.
        /// </summary>
        public override IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) => new JumpRecording(Item.CopyRecord(part), FirstChild.CopyRecord(part));
    }
    public class TrialJump : EntityGroup<Trial, Jump>
    {
        public TrialJump(Trial trial, Jump jump) : base(trial, jump) { }

        public override IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) => new TrialJump(Item.CopyRecord(part), FirstChild.CopyRecord(part));
    }
}
