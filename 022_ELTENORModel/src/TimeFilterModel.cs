using System;
using System.Globalization;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// A time filter as the user sets it (today, the last few days, since a date ...). Value
    /// works out the dates it stands for at the time it is read.
    /// </summary>
    public class TimeFilterModel : BindableBase
    {
        private TimeFilterType _type;
        private TimeSpan _duration = TimeSpan.FromDays(7);
        private DateTime _start = DateTime.Today;
        private DateTime _end = DateTime.Today;

        public TimeFilterModel(TimeFilterType type = TimeFilterType.None)
        {
            _type = type;
        }

        /// <summary>
        /// A copy of source (its type, duration and dates); a null source gives the default filter.
        /// </summary>
        public TimeFilterModel(TimeFilterModel source)
        {
            CopyFrom(source);
        }

        /// <summary>
        /// Takes the type, duration and dates of source through the setters, so each change is
        /// notified; a null source changes nothing.
        /// </summary>
        public void CopyFrom(TimeFilterModel source)
        {
            if (source == null) return;
            Type = source.Type;
            Duration = source.Duration;
            Start = source.Start;
            End = source.End;
        }

        /// <summary>
        /// The same type, duration and dates as other.
        /// </summary>
        public bool IsSame(TimeFilterModel other)
        {
            return other != null && Type == other.Type && Duration == other.Duration && Start == other.Start && End == other.End;
        }

        public TimeFilterType Type
        {
            get { return _type; }
            set { SetPropertyWithDependants(ref _type, value, "IsDuration,IsTimeDuration,IsDaysDuration,IsStart,IsEnd,IsInfo,Value"); }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
            set { SetPropertyWithDependants(ref _duration, value, nameof(Value)); }
        }

        public DateTime Start
        {
            get { return _start; }
            set { SetPropertyWithDependants(ref _start, value, nameof(Value)); }
        }

        public DateTime End
        {
            get { return _end; }
            set { SetPropertyWithDependants(ref _end, value, nameof(Value)); }
        }

        /// <summary>
        /// A span of time before now.
        /// </summary>
        public bool IsTimeDuration => Type == TimeFilterType.Duration;
        /// <summary>
        /// A number of days before today.
        /// </summary>
        public bool IsDaysDuration => Type == TimeFilterType.Days;
        public bool IsDuration => IsTimeDuration || IsDaysDuration;
        public bool IsStart => Type == TimeFilterType.Date || Type == TimeFilterType.Recent || Type == TimeFilterType.Range;
        public bool IsEnd => Type == TimeFilterType.Past || Type == TimeFilterType.Range;
        /// <summary>
        /// The filter limits the time, so its dates are worth showing.
        /// </summary>
        public bool IsInfo => Type != TimeFilterType.None;

        public TimeFilterValue Value
        {
            get
            {
                DateTime today = DateTime.Today;
                switch (Type)
                {
                    case TimeFilterType.Today: return new TimeFilterValue(today, null);
                    case TimeFilterType.Yesterday: return new TimeFilterValue(today.AddDays(-1), today);
                    case TimeFilterType.ThisWeek:
                        int days = ((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
                        return new TimeFilterValue(today.AddDays(-days), null);
                    case TimeFilterType.ThisMonth: return new TimeFilterValue(new DateTime(today.Year, today.Month, 1), null);
                    case TimeFilterType.ThisYear: return new TimeFilterValue(new DateTime(today.Year, 1, 1), null);
                    case TimeFilterType.Date: return new TimeFilterValue(Start.Date, Start.Date.AddDays(1));
                    case TimeFilterType.Recent: return new TimeFilterValue(Start, null);
                    case TimeFilterType.Past: return new TimeFilterValue(null, End);
                    case TimeFilterType.Range: return new TimeFilterValue(Start, End);
                    case TimeFilterType.Duration: return new TimeFilterValue(DateTime.Now - Duration, null);
                    case TimeFilterType.Days: return new TimeFilterValue(today.AddDays(-Math.Round(Duration.TotalDays)), null);
                    default: return TimeFilterValue.None;
                }
            }
        }

        public TimeFilterModel Copy()
        {
            return new TimeFilterModel(Type) { Duration = Duration, Start = Start, End = End };
        }

        public override string ToString() => Type.ToValueString();
    }

    /// <summary>
    /// The dates a time filter stands for: from Start (when set) up to End (when set).
    /// </summary>
    public class TimeFilterValue
    {
        public static readonly TimeFilterValue None = new TimeFilterValue(null, null);

        public DateTime? Start { get; }
        public DateTime? End { get; }
        public bool IsSet => Start != null || End != null;

        public TimeFilterValue(DateTime? start, DateTime? end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// A start before any recent date (a placeholder such as DateTime.MinValue) counts as not set.
        /// </summary>
        public static TimeFilterValue FromValues(DateTime? start, DateTime? end)
            => new TimeFilterValue(start.IsRecent() ? start : null, end);

        public override string ToString()
        {
            if (Start != null && End != null) return $"From {Start.Value:g} to {End.Value:g}";
            if (Start != null) return $"Since {Start.Value:g}";
            if (End != null) return $"Before {End.Value:g}";
            return "At any time";
        }
    }
}
