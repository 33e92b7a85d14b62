/*
 * Holds one snapshot of the database status: an Id, the last jump and its athlete, and an update
 * counter with its date for each of jumps, athletes and attributes. A copy constructor and value
 * equality over all nine properties let two snapshots be compared field by field.
 */
using System;


namespace ELTENOR.Data
{
    public class DatabaseStatus
    {
        /// <summary>
        /// Setters are internal, so only code in this assembly can change a snapshot.
        /// </summary>
        public int Id { get; internal set; }

        public Guid LastJumpId { get; internal set; }
        public Guid LastJumpAthleteId { get; internal set; }
        public DateTime DateOfLastJumpUpdate { get; internal set; }
        public int LastJumpUpdate { get; internal set; }

        public DateTime DateOfAthleteUpdate { get; internal set; }
        public int AthleteUpdate { get; internal set; }

        public DateTime DateOfAttributeUpdate { get; internal set; }
        public int AttributeUpdate { get; internal set; }


        public DatabaseStatus ()
        {
        }
        /// <summary>
        /// A null source returns early and leaves every property at its default: zero, Guid.Empty
        /// or DateTime.MinValue.
        /// </summary>
        public DatabaseStatus ( DatabaseStatus status )
        {
            if ( status == null )
            {
                return;
            }
            Id = status.Id;
            LastJumpId = status.LastJumpId;
            LastJumpAthleteId = status.LastJumpAthleteId;
            DateOfLastJumpUpdate = status.DateOfLastJumpUpdate;
            LastJumpUpdate = status.LastJumpUpdate;
            DateOfAthleteUpdate = status.DateOfAthleteUpdate;
            AthleteUpdate = status.AthleteUpdate;
            DateOfAttributeUpdate = status.DateOfAttributeUpdate;
            AttributeUpdate = status.AttributeUpdate;
        }


        public bool Equals(DatabaseStatus obj)
        {
            if ( obj == null )
            {
                return false;
            }
            // A reference match skips the field comparison.
            if ( obj == this )
            {
                return true;
            }
            return Id == obj.Id && LastJumpId == obj.LastJumpId && LastJumpAthleteId == obj.LastJumpAthleteId && DateOfLastJumpUpdate == obj.DateOfLastJumpUpdate && LastJumpUpdate == obj.LastJumpUpdate
                    && DateOfAthleteUpdate == obj.DateOfAthleteUpdate && AthleteUpdate == obj.AthleteUpdate && DateOfAttributeUpdate == obj.DateOfAttributeUpdate && AttributeUpdate == obj.AttributeUpdate;
        }
        /// <summary>
        /// Any object that is not a DatabaseStatus becomes null through the cast and so compares
        /// unequal.
        /// </summary>
        public override bool Equals ( object obj )
        {
            return Equals ( obj as DatabaseStatus );
        }
        /// <summary>
        /// Combines the same nine properties that Equals compares, so equal snapshots always give
        /// equal hash codes.
        /// </summary>
        public override int GetHashCode ()
        {
            return Id.GetHashCode () ^ LastJumpId.GetHashCode () ^ LastJumpAthleteId.GetHashCode () ^ DateOfLastJumpUpdate.GetHashCode () ^ LastJumpUpdate.GetHashCode () ^ DateOfAthleteUpdate.GetHashCode () ^ 
                AthleteUpdate.GetHashCode () ^ DateOfAttributeUpdate.GetHashCode () ^ AttributeUpdate.GetHashCode ();
        }
    }
}
