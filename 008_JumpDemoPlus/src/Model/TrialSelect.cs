/*
 * Provides RepSelect, which pairs one repetition of a TrialSelect with its result for a tooltip,
 * and SaveableItemCollection, a selectable collection that reports how many of its items are
 * saveable. The counts are worked out on each read by walking the items and are announced again
 * when items are added, removed or reset, or when an item raises IsSaveable or SaveableSubCount.
 * Also provides one shared trace source for the application.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using ELTENOR.Model;
using ELTENOR.Library;

namespace JumpDemoPlus.Model
{
	public class RepSelect
	{
		public TrialSelect Parent { get; }
		public int RepIndex { get; }
		public int RepNumber => RepIndex + 1;

		public EvaluationResult Result { get; }

		public RepSelect(TrialSelect parent, int repIndex, EvaluationResult result)
		{
			Parent = parent;
			RepIndex = repIndex;
			Result = result;
		}

		public string TipInfo
		{
			get
			{
				// E.g. RepIndex 0 of a trial with 3 repetitions gives "Rep 1 of 3".
				var strTip = $"Rep {RepNumber} of {Parent.RepeatCount}";
				if (Result != null)
				{
					strTip += $"\n{Result.ResultName} = {Result.ResultValueWithUnitString}";
				}
				return strTip;
			}
		}

	}

	public class SaveableItemCollection<T> : SelectableItemCollection<T>
		where T : ISaveableItem, ISelectableItem, INotifyPropertyChanged
	{
		/// <summary>
		/// The collection's own property changes (SaveableCount, IsSaveable ...), public for its
		/// listeners.
		/// </summary>
		public new event PropertyChangedEventHandler PropertyChanged { add { base.PropertyChanged += value; } remove { base.PropertyChanged -= value; } }

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);
			// Reset events carry no item lists on either side, so the action is checked as well
			// to raise the saveable update for them.
			if (e.NewItems != null || e.OldItems != null || e.Action == NotifyCollectionChangedAction.Reset)
			{
				SaveableUpdate();
				OnPropertyChanged(new PropertyChangedEventArgs("SaveableSubCount"));
			}
		}
		protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnItemPropertyChanged(sender, e);
			// An item's IsSaveable change can alter both SaveableCount and IsSaveable, so both are
			// raised.
			if (e.PropertyName == "IsSaveable") SaveableUpdate();
			if (e.PropertyName == "SaveableSubCount") OnPropertyChanged(new PropertyChangedEventArgs("SaveableSubCount"));
		}
		private void SaveableUpdate()
		{
			OnPropertyChanged(new PropertyChangedEventArgs("SaveableCount"));
			OnPropertyChanged(new PropertyChangedEventArgs("IsSaveable"));
		}
		public int SaveableCount
		{
			get
			{
				int count = 0;
				foreach (var item in this)
				{
					if (item.IsSaveable) count++;
				}
				return count;
			}
		}
		public int SaveableSubCount
		{
			get
			{
				int count = 0;
				foreach (var item in this)
				{
					// Adds up each item's own sub count, so the total covers items nested below
					// the collection's items.
					count += item.SaveableSubCount;
				}
				return count;
			}
		}

		public bool IsSaveable
		{
			get
			{
				// True as soon as one item is saveable; an empty collection gives false.
				foreach (var item in this)
				{
					if (item.IsSaveable) return true;
				}
				return false;
			}
		}
	}

	public class JumpSelectCollection : SaveableItemCollection<JumpSelect>
	{
	}

	public static class AppTrace
	{
		public static TraceSource Source { get; } = TraceSource.GetCreate("JumpDemoPlus");
	}
}
