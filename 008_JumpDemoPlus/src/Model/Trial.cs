/*
 * Provides helpers for trial time ranges, limb labels and result lookups, and TrialSelect, a
 * selectable wrapper around one Trial that ties it to its Jump, dashboard jump type and platform.
 * TrialSelect subscribes to the jump type's property changes and its Listed collection in the
 * constructor and unsubscribes in Dispose, turning those events into change notices for its result
 * properties and tooltip. For repeat tests it counts repetitions from the trial's result container
 * and keeps a clamped selected repetition; each result getter tries that repetition first and
 * falls back to the plain lookup. Titles and tooltips are rebuilt on each read.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using m = System.Math;

namespace JumpDemoPlus.Model
{
	public static class TrialExtensions
	{
		public static Timebase TimeRange(this Trial trial, double mult = 1)
		{
			// An empty or reversed range gives null.
			if (trial.EndTime <= trial.StartTime) return null;
			if (mult == 1) return new Timebase(trial.StartTime, trial.EndTime);

			double start = trial.StartTime;
			double end = trial.EndTime;
			// Scales the range about its centre: start 2, end 6, mult 1.5 gives centre 4 and half
			// width 3, so 1 to 7.
			double ctr = (start + end) * 0.5;
			double half = (end - start) * 0.5 * mult;
			double s = ctr - half;
			double e = ctr + half;
			return new Timebase(s, e);
		}

		public static string ShortName(this ResultLimb limb)
		{
			// First letter of the enum name, e.g. Left gives "L".
			return limb.ToString().Substring(0, 1);
		}
		public static bool IsLeftRight(this ResultLimb limb)
		{
			return limb == ResultLimb.Left || limb == ResultLimb.Right;
		}

		public static EvaluationResult FindResult(this EvaluationResultContainer self, DashboardSource src, int? resultRepeat = null)
		{
			// A null source returns null without touching the container; a null repeat is passed
			// through to the container lookup.
			return src == null ? null : self.FindResult(src.Result, src.ResultLimb, resultRepeat);
		}
		public static EvaluationResult FindResult(this EvaluationResultContainer self, DashboardItem item, int? resultRepeat = null)
		{
			return item == null ? null : FindResult(self, item.Src, resultRepeat);
		}

		public static List<EvaluationResult> FindRepeatResults(this EvaluationResultContainer self, DashboardSource src)
		{
			return src == null ? null : self.FindRepeatResults(src.Result, src.ResultLimb);
		}
	}


	public class TrialSelectCollection : SelectableItemCollection<TrialSelect>
	{
		/// <summary>
		/// The collection's own property changes (SelectedCount ...), public for its listeners.
		/// </summary>
		public new event PropertyChangedEventHandler PropertyChanged { add { base.PropertyChanged += value; } remove { base.PropertyChanged -= value; } }
	}

	public class TrialSelect : SelectableItem<Trial>, IDisposable
	{
		/// <summary>
		/// -1 marks an index that has not been set.
		/// </summary>
		private int _TrialIdx = -1;
		private int _PlatformIdx = -1;
		private int _RepeatIdx = -1;
		/// <summary>
		/// Built on first read and discarded when the platform changes.
		/// </summary>
		private PlatformJumpTrial _PlatformJumpTrial;
		private bool _disposed;

		public int TrialIdx
		{
			get { return _TrialIdx; }
			set { SetPropertyWithDependants(ref _TrialIdx, value, "TrialTitle,SaveTitle,TipInfo", "TrialIdx"); }
		}
		public int PlatformIdx
		{
			get { return _PlatformIdx; }
			set
			{
				// Returning early keeps the cached platform trial when the same platform is
				// assigned again.
				if (value == _PlatformIdx) return;
				_PlatformJumpTrial = null;
				SetPropertyWithDependants(ref _PlatformIdx, value, "PlatformJumpTrial", "PlatformIdx");
			}
		}
		public PlatformJumpTrial PlatformJumpTrial
		{
			get
			{
				if (_PlatformJumpTrial == null)
				{
					_PlatformJumpTrial = new PlatformJumpTrial(PlatformIdx, Jump, ItemData);
				}
				return _PlatformJumpTrial;
			}
		}

		public Jump Jump { get; }
		public DashboardJumpType JumpType { get; }

		public int RepeatCount { get; }
		public bool IsRepeat => RepeatCount > 0;
		public bool IsRepeatRange => RepeatCount > 1;
		public int RepeatIdx
		{
			get { return _RepeatIdx; }
			set
			{
				// Clamps the index: -1 when there are no repetitions, otherwise into 0 to
				// RepeatCount-1; with RepeatCount 3, setting 5 stores 2.
				if (!IsRepeat) value = -1;
				else if (value < 0) value = 0;
				else if (value >= RepeatCount) value = RepeatCount - 1;

				SetPropertyWithDependants(ref _RepeatIdx, value, "RepeatNum,SingleResult,TipInfo,ListedResults", "RepeatIdx");
			}
		}
		public int RepeatNum
		{
			get { return IsRepeat ? RepeatIdx + 1 : 0; }
			// Setting 0 asks for index -1, which the RepeatIdx setter clamps to 0 for repeat
			// trials.
			set { RepeatIdx = value - 1; }
		}




		/// <summary>
		/// The base title joins the type id, a limb letter for left or right, and the zero-based
		/// trial index, e.g. "&lt;TypeId&gt;-L 0".
		/// </summary>
		public TrialSelect(int trialIdx, int platformIdx, Trial trial, Jump jump, DashboardJumpType jumpType)
			: base(_Title(jump.JumpType, trial.Limb) + " " + trialIdx, true, trial)
		{
			_TrialIdx = trialIdx;
			_PlatformIdx = platformIdx;
			Jump = jump;
			JumpType = jumpType;

			// Without a jump type nothing is subscribed and RepeatCount stays 0, so the trial is
			// treated as non-repeat.
			if (JumpType == null) return;

			JumpType.PropertyChanged += JumpType_PropertyChanged;
			JumpType.Listed.CollectionChanged += Listed_CollectionChanged;

			if (!Jump.JumpType.IsRepeatTest) return;

			int maxRepeat = 0;
			var ic = trial?.ResultContainer?.MaxResultRepeat();
			// The count is one more than the container's MaxResultRepeat value; a value of 2 gives
			// 3 repetitions, and no container gives 0.
			RepeatCount = m.Max(maxRepeat, (ic ?? -1) + 1);

			// Starts on the last repetition.
			RepeatIdx = RepeatCount - 1;
		}

		public void Dispose()
		{
			// A second call does nothing, so handlers are removed once.
			if (_disposed) return;
			if (JumpType != null)
			{
				JumpType.Listed.CollectionChanged -= Listed_CollectionChanged;
				JumpType.PropertyChanged -= JumpType_PropertyChanged;
			}
			_disposed = true;
		}


		private void JumpType_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SingleSource")
			{
				// The single source decides SingleResult, the per-repetition results and the
				// tooltip, so all three are announced.
				OnPropertiesChanged("SingleResult,RepSelectList,TipInfo");
			}
		}

		private void Listed_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("ListedResults");
		}


		private static string _Title(JumpType type, ResultLimb limb)
		{
			string title = type.TypeId;
			if (limb.IsLeftRight()) title += "-" + limb.ShortName();
			return title;
		}

		public string TrialTitle => "Trial " + SaveTitle;
		public string JumpTitle => _Title(Jump.JumpType, ItemData.Limb);
		public string SaveTitle
		{
			get
			{
				// One-based index, then a limb letter, then the repeat count result: TrialIdx 0 on
				// the left limb gives "1L", and TrialTitle "Trial 1L".
				string title = (TrialIdx + 1).ToString();
				if (ItemData.Limb.IsLeftRight()) title += ItemData.Limb.ShortName();
				if (RepeatCountResult != null) title += "-" + RepeatCountResult;
				return title;
			}
		}
		public string TipInfo
		{
			get
			{
				string tip = $"Trial {TrialIdx + 1} - {Jump.JumpTypeNameWithParam}";
				if (ItemData.Limb.IsLeftRight()) tip += " - " + ItemData.Limb.ToString();

				var repCount = RepeatCountResult;
				if (repCount != null)
				{
					tip += "\n" + repCount.ResultName + " = " + repCount.ResultValueWithUnitString;
				}

				var single = SingleResult;
				// The single result is left out when it is the same result as the repeat count
				// line already shown.
				if (single != null && (repCount == null || repCount.Result != single.Result))
				{
					tip += "\n" + single.ResultName + " = " + single.ResultValueWithUnitString;

					if (RepeatNum > 0)
					{
						tip += $" (Rep {RepeatNum})";
					}
				}

				return tip;
			}
		}

		public List<EvaluationResult> ListedResults
		{
			get
			{
				var container = ItemData.ResultContainer;
				var list = new List<EvaluationResult>();
				if (JumpType == null || container == null) return list;

				// Sources with no result are skipped, so the list can be shorter than Listed.
				foreach (var src in JumpType.Listed)
				{
					EvaluationResult result = null;
					if (IsRepeat)
					{
						result = container.FindResult(src, RepeatIdx);
					}

					if (result == null)
					{
						result = container.FindResult(src);
					}

					if (result != null) list.Add(result);
				}
				return list;
			}
		}
		public EvaluationResult SingleResult
		{
			get
			{
				var container = ItemData.ResultContainer;
				if (JumpType == null || container == null) return null;
				EvaluationResult result = null;

				if (IsRepeat)
					result = container.FindResult(JumpType.SingleSource, RepeatIdx);

				if (result == null)
					result = container.FindResult(JumpType.SingleSource);

				return result;
			}
		}

		public EvaluationResult RepeatCountResult
		{
			get
			{
				if (!Jump.JumpType.IsRepeatTest) return null;
				// The repeat count is looked up for both limbs with no repetition index.
				return ItemData.ResultContainer?.FindResult(Result.REPEAT_COUNT, ResultLimb.Both);
			}
		}

		public List<RepSelect> RepSelectList
		{
			get
			{
				// One entry per repetition index, each holding the single-source result for that
				// index, which can be null; non-repeat trials give null.
				return IsRepeat
					? Enumerable.Range(0, RepeatCount)
						.Select(i => new RepSelect(this, i, ItemData.ResultContainer?.FindResult(JumpType?.SingleSource, i))).ToList()
					: null;
			}
		}

		public override string ToString()
		{
			return "Trial Select: " + JumpTitle + " " + SaveTitle + (IsSelected ? " *" : "");
		}

	}
}
