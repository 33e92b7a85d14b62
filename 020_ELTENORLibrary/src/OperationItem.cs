/*
 * Holds one operation log event, plus a subclass that tracks an operation still in progress.
 * OperationItem carries the name, phase, level, an optional value, a message and a duration. It
 * formats itself for trace output and copies its fields onto another instance; App is read from
 * AppInfo rather than stored. ActiveOperationItem snapshots a starting item, marks it Active and
 * times it, so a long-running operation can report progress every hour.
 */
using ELTENOR.Library.Utils;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ELTENOR.Library
{
    public class OperationItem
    {
        public string App => AppInfo.ValidAppId;
        public string Name { get; set; }
        public OperationPhase Phase { get; set; }
        public OperationLevel Level { get; set; }
        public string Message { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// Defaults to the local time at creation.
        /// </summary>
        public DateTime DateTime { get; set; } = DateTime.Now;
        public double Duration { get; set; }

        public bool IsMessage => (!string.IsNullOrWhiteSpace(Message));
        public bool IsValue => (Value != null);
        public bool IsDuration => (Duration > 0);

        public long ActiveId { get; set; }
        /// <summary>
        /// An item is valid with a non-blank Name, a phase other than Invalid, and either a level
        /// or an ActiveId. For example, a Finish with Level None and ActiveId 5 is valid, but the
        /// same item with ActiveId 0 is not.
        /// </summary>
        public bool IsValid => (Phase != OperationPhase.Invalid && (Level != OperationLevel.None || ActiveId != 0) && !string.IsNullOrWhiteSpace(Name));

        public override string ToString()
        {
            // The Single phase is left out of the text, and a positive Duration is shown in
            // seconds rounded to 3 places, e.g. " (2.5s)".
            return App + " " + Name + (IsValue ? string.Format(" {0}", Value) : "") + (Phase == OperationPhase.Single ? "" : string.Format(" {0}", Phase)) + " @ " + DateTime.ToCompactString() + (IsDuration ? String.Format(" ({0}s)", Duration.RoundTo(3)) : "") + (IsMessage ? " - " + Message : "");
        }

        public OperationItem Copy()
        {
            return CopyTo(new OperationItem());
        }

        /// <summary>
        /// App is computed, so it is not copied; a null target returns null.
        /// </summary>
        public OperationItem CopyTo(OperationItem copy)
        {
            if (copy == null)
                return null;

            copy.Name = Name;
            copy.Phase = Phase;
            copy.Level = Level;
            copy.Message = Message;
            copy.Value = Value;
            copy.DateTime = DateTime;
            copy.Duration = Duration;
            copy.ActiveId = ActiveId;
            return copy;
        }
    }

    public class ActiveOperationItem : OperationItem
    {
        public TickTimer DurationTimer { get; } = new TickTimer();

        public ActiveOperationItem(OperationItem item)
        {
            item?.CopyTo(this);
            // The phase is forced to Active after copying, whatever the source phase was.
            Phase = OperationPhase.Active;
        }

        public const double NotifyDuration = 3600;

        /// <summary>
        /// Each true result advances the timer by NotifyDuration seconds and adds the same amount
        /// to DateTime and Duration, so Duration builds up the hours already reported; callers
        /// repeat the call to catch up.
        /// </summary>
        public bool CheckNotify()
        {
            if (DurationTimer.DiffSeconds < NotifyDuration)
                return false;

            DurationTimer.AddSeconds(NotifyDuration);
            DateTime = DateTime.AddSeconds(NotifyDuration);
            Duration += NotifyDuration;
            return true;
        }
    }
}
