/*
 * Wraps a TimeFilterModel for a picker offering filter types and two preset duration lists, one
 * for the Duration type and one for the Days type. Each list keeps its own selection. A selection
 * is written to Model.Duration only while the model's type matches that list. When the model's
 * Type changes, the matching remembered selection is copied into Model.Duration. The constructor
 * seeds both selections and moves any value that is not in a list to that list's first preset.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
	public class TimeFilterViewModel : BaseViewModel
	{
		public TimeFilterModel Model { get; }
		public List<TimeFilterType> TypeChoices { get; } = new List<TimeFilterType>
		{
			TimeFilterType.Today,
			TimeFilterType.Yesterday,
			TimeFilterType.ThisWeek,
			TimeFilterType.ThisMonth,
			TimeFilterType.ThisYear,
			TimeFilterType.None,
			TimeFilterType.Days,
			TimeFilterType.Duration,
		};
		TimeSpan _TimeDuration;
		public TimeSpan TimeDuration
		{
			get { return _TimeDuration; }
			set 
			{
				if (!SetProperty(ref _TimeDuration, value))
					return;
				// Only the active mode writes to the model, so picking an hour value while in Days
				// mode leaves the model's duration alone.
				if (Model.IsTimeDuration)
					Model.Duration = TimeDuration;
			}
		}
		public List<TimeSpan> TimeDurationChoices { get; } = new List<TimeSpan>()
		{
			TimeSpan.FromMinutes(30),
			TimeSpan.FromHours(1),
			TimeSpan.FromHours(2),
			TimeSpan.FromHours(4),
			TimeSpan.FromHours(8),
			TimeSpan.FromHours(12),
			TimeSpan.FromDays(1),
			TimeSpan.FromDays(2),
			TimeSpan.FromDays(3),
			TimeSpan.FromDays(4),
		};
		TimeSpan _DaysDuration;
		public TimeSpan DaysDuration
		{
			get { return _DaysDuration; }
			set 
			{ 
				if(!SetProperty(ref _DaysDuration, value))
					return;
				if (Model.IsDaysDuration)
					Model.Duration = DaysDuration;
			}
		}
		public List<TimeSpan> DaysDurationChoices { get; } = new List<TimeSpan>()
		{
			TimeSpan.FromDays(1),
			TimeSpan.FromDays(2),
			TimeSpan.FromDays(5),
			TimeSpan.FromDays(7),
			TimeSpan.FromDays(14),
			TimeSpan.FromDays(28),
			TimeSpan.FromDays(31),
			TimeSpan.FromDays(90),
			TimeSpan.FromDays(180),
			TimeSpan.FromDays(365),
		};
		public TimeFilterViewModel(TimeFilterModel model)
		{
			Model = model ?? throw new ArgumentNullException(nameof(model));
			switch (Model.Type)
			{
				case TimeFilterType.Duration:
					TimeDuration = Model.Duration;
					break;
				case TimeFilterType.Days:
					DaysDuration = Model.Duration;
					break;
			}
			// Suppose the model is in Duration mode holding 3 hours, which is not listed.
			// TimeDuration becomes 30 minutes, and because the type matches, the setter also
			// writes 30 minutes back into the model. The inactive list stays at TimeSpan.Zero and
			// likewise moves to its first preset.
			if (!TimeDurationChoices.Contains(TimeDuration))
				TimeDuration = TimeDurationChoices.FirstOrDefault();
			if (!DaysDurationChoices.Contains(DaysDuration))
				DaysDuration = DaysDurationChoices.FirstOrDefault();
			Model.PropertyChanged += Model_PropertyChanged;
		}
		protected override void Unlink()
		{
			Model.PropertyChanged -= Model_PropertyChanged;
		}
		private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(TimeFilterModel.Type):
					switch (Model.Type)
					{
						case TimeFilterType.Duration:
							// Switching type restores the selection last kept for that mode rather
							// than keeping the previous mode's duration.
							Model.Duration = TimeDuration;
							break;
						case TimeFilterType.Days:
							Model.Duration = DaysDuration;
							break;
					}
					break;
			}
		}
	}
}
