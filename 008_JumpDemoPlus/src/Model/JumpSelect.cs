/*
 * Wraps one Jump as a selectable item with one TrialSelect per trial, and works out whether it can
 * be saved from its own selection and the trials' selection. Setting PlatformIdx pushes the index
 * to every trial and drops the cached PlatformJump, which is rebuilt on the next read. Change
 * notices from the trial collection and from IsSelected are raised again as IsSaveable and
 * SaveableSubCount.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JumpDemoPlus.Model
{
	/// <summary>
	/// Selected Jump from list with item of data
	/// </summary>
	public class JumpSelect : SelectableItem<Jump>, ISaveableItem
	{
		#region Private Fields

		private int _PlatformIdx = -1;

		/// <summary>
		/// Null means the next read rebuilds it from PlatformIdx and ItemData.
		/// </summary>
		private PlatformJump _PlatformJump;

		#endregion

		#region Public Properties - Source

		public int PlatformIdx
		{
			get { return _PlatformIdx; }
			set
			{
				// An unchanged index keeps the cache and sends no notifications.
				if (value == _PlatformIdx) return;
				_PlatformJump = null;
				foreach (var trial in Trials) trial.PlatformIdx = value;
				SetPropertyWithDependants(ref _PlatformIdx, value, "PlatformJump", "PlatformIdx");
			}
		}

		public PlatformJump PlatformJump
		{
			get { return _PlatformJump ?? (_PlatformJump = new PlatformJump(PlatformIdx, ItemData)); }
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// List of Trial selections from Jump
		/// </summary>
		public TrialSelectCollection Trials { get; } = new TrialSelectCollection();

		#endregion

		#region Constructors

		public JumpSelect(int platformIdx, Jump jump, DashboardJumpType jumpType)
			: base(jump.JumpTypeId, true, jump)
		{
			// Assigning the field rather than the property skips the setter's loop over the
			// trials, which each receive the index directly below.
			_PlatformIdx = platformIdx;

			for (var i = 0; i < jump.Trials.Count; i++)
			{
				Trials.Add(new TrialSelect(i,PlatformIdx, jump.Trials[i], jump, jumpType));
			}

			Trials.PropertyChanged += Trials_PropertyChanged;
		}

		#endregion

		public bool IsSaveable
		{
			get { return IsSelected && Trials.HasSelection; }
		}

		public int SaveableSubCount
		{
			// Example: a selected jump with 3 of 5 trials selected gives 3, and a deselected jump
			// gives 0 whatever the trials hold.
			get { return IsSelected ? Trials.SelectedCount : 0; }
		}

		private void Trials_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HasSelection")
			{
				OnPropertyChanged("IsSaveable");
			}
			if (e.PropertyName == "SelectedCount")
			{
				OnPropertyChanged("SaveableSubCount");
			}
		}

		/// <summary>
		/// Raising the two dependent names re-enters this override, but it does not loop, because
		/// only IsSelected triggers them.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == "IsSelected")
			{
				OnPropertyChanged("IsSaveable");
				OnPropertyChanged("SaveableSubCount");
			}
		}

		public string GetInfo(bool verbose)
		{
			var selected = Trials.SelectedCount;

			if (verbose)
			{
				var str = "";

				// Example: with 2 of 5 trials selected, the verbose text starts "2 of 5 Trials in
				// a" and the short form ends "(2 of 5)". With all 5 selected, these become "5
				// Trials" and "(5)".
				if (selected != Trials.Count)
					str += selected + " of ";
				return string.Format("{0}{1} Trials in a {2}", str, Trials.Count, ItemData.JumpType);
			}

			var info = ItemData.JumpTypeId + " (";
			if (selected != Trials.Count)
				info += selected + " of ";

			return info + Trials.Count + ")";
		}

		public override string ToString()
		{
			return "Jump Select: " + GetInfo(false);
		}
	}
}
