/*
 * Defines a named sequence of jump steps, each step a SequenceDefnItem with the same type,
 * parameter and limb logic as a single jump option, plus optional test attributes. An Id of
 * Guid.Empty marks the shared None instances, whose setters and mutating methods do nothing.
 * AddItem and RemoveItem keep the step count between 1 and 16 and raise Items, plus IsSingle and
 * SingleItem when the count moves between one and more. DeepCopy keeps the Ids of the sequence and
 * its steps, and IndexOf matches by Id, so a copied step is found in its source and the reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
	public class SequenceDefn : BindableBase, IDeepCopyable<SequenceDefn>
	{
		private Dashboard _Dashboard;
		private string _Name = string.Empty;

		public Guid Id { get; }
		public bool IsNone => Id == Guid.Empty;

		public string Name
		{
			// Empty or whitespace names read as a placeholder; the stored field is left unchanged.
			get { return _Name.IsEmptyOrWhiteSpace() ? "** NO NAME **" : _Name; }
			set
			{
				// The None sequence keeps its name.
				if (IsNone) return;
				SetProperty(ref _Name, value, "Name");
			}
		}

		private List<SequenceDefnItem> _Items { get; } = new List<SequenceDefnItem>();
		public IReadOnlyList<SequenceDefnItem> Items => _Items;

		public bool IsSingle => _Items.Count == 1;
		public SequenceDefnItem SingleItem => IsSingle ? _Items.FirstItem() : null;

		public Attributes TestAttributes { get; }

		public SequenceDefn(Dashboard dashboard, string name)
		{
			_Dashboard = dashboard;
			Id = Guid.NewGuid();
			_Name = name ?? string.Empty;
			TestAttributes = new Attributes();
			// A new sequence always starts with one default step, so IsSingle is true from the
			// start.
			_Items.Add(new SequenceDefnItem(_Dashboard));
		}
		/// <summary>
		/// Used for copies and None: the given id is reused, attributes are dropped to null for an
		/// empty id, and with no item the list stays empty until the caller fills it.
		/// </summary>
		public SequenceDefn(Dashboard dashboard, string name, Guid id, Attributes attributes, SequenceDefnItem item = null)
		{
			_Dashboard = dashboard;
			Id = id;
			_Name = name ?? string.Empty;
			TestAttributes = IsNone ? null : attributes;
			if (item != null) _Items.Add(item);
		}

		/// <summary>
		/// Step numbers are dropped when there are fewer than two steps. With no joiner given,
		/// parts are joined by newlines when items or verbose is set, else by ", ". Example: name
		/// and items on, two steps, num on, joiner null gives "Name\n1: ...\n2: ...".
		/// </summary>
		public string GetInfo(bool name, bool items, bool attr, bool num, bool param, bool limb, bool platform, IPlatformName platformName, bool verbose, string joiner)
		{
			var strList = new List<string>();
			if (name) strList.Add(Name);

			if (items && Items.Count > 0)
			{
				if (num && Items.Count < 2) num = false;
				for (int i = 0; i < Items.Count; i++)
				{
					strList.Add((num ? $"{i + 1}: " : "") + Items[i].GetInfo(param, limb, platform, platformName, verbose));
				}
			}
			if (attr && TestAttributes != null && TestAttributes.LoadedCount > 0)
			{
				strList.Add(string.Join(", ", TestAttributes.OrderedLoadedItems.Select(i => i.Value?.Name ?? "???")));
			}

			return string.Join(joiner ?? (items || verbose ? "\n" : ", "), strList);
		}

		public override string ToString()
		{
			return GetInfo(true, true, true, true, true, true, true, null, true, ", ");
		}

		public bool AddItem(SequenceDefnItem item)
		{
			if (item == null) return false;
			if (IsNone) return false;
			// At most 16 steps per sequence.
			if (_Items.Count >= 16) return false;
			_Items.Add(item);
			OnPropertyChanged("Items");
			// Reaching a count of 2 means the sequence just stopped being single; a count of 1
			// means it was empty before, as after the second constructor.
			if (_Items.Count <= 2) OnPropertiesChanged("IsSingle,SingleItem");
			return true;
		}

		public bool RemoveItem(SequenceDefnItem item)
		{
			if (item == null) return false;
			if (IsNone) return false;
			// The last step cannot be removed, so Items is never left empty here.
			if (_Items.Count <= 1) return false;
			if (!_Items.Remove(item)) return false;
			OnPropertyChanged("Items");
			if (_Items.Count == 1) OnPropertiesChanged("IsSingle,SingleItem");
			return true;
		}

		public bool ClearItems()
		{
			if (IsNone) return false;

			int count = Items.Count;
			// A lone default step means there is nothing to clear; returning false avoids raising
			// any events.
			if (count == 1 && Items[0].IsDefault) return false;

			_Items.Clear();
			// The list is refilled with a fresh default step that has a new Id, so SingleItem
			// changes even when the count stays 1.
			_Items.Add(new SequenceDefnItem(_Dashboard));
			OnPropertyChanged("Items");
			// With a previous count of 1 the sequence was already single; the item object differs,
			// so only SingleItem is raised.
			if (count != 1) OnPropertiesChanged("IsSingle,SingleItem");
			else OnPropertyChanged("SingleItem");

			return true;
		}

		public void Clear()
		{
			if (IsNone) return;
			// Attributes are cleared even when ClearItems reports nothing to do.
			ClearItems();
			TestAttributes?.ClearLoaded();
		}

		public int IndexOf(SequenceDefnItem item)
		{
			if (item == null) return -1;
			// Compares by Id rather than by reference, so an item from a deep copy matches the
			// item it was copied from.
			return _Items.FindIndex(src => src != null && src.Id == item.Id);
		}
		public SequenceDefnItem ItemAt(int index)
		{
			return _Items.IndexedItem(index);
		}

		/// <summary>
		/// Same condition under which ClearItems returns false.
		/// </summary>
		public bool IsClearItems => Items.Count == 1 && Items[0].IsDefault;
		public bool IsClearAttributes => TestAttributes == null || TestAttributes.LoadedCount == 0;
		public bool IsClear => IsClearItems && IsClearAttributes;

		public SequenceDefn DeepCopy()
		{
			// Passes no item so the list starts empty, then fills it with copies of each step;
			// null attributes stay null.
			var copy = new SequenceDefn(_Dashboard, _Name, Id, TestAttributes?.DeepCopy(), null);
			copy._Items.DeepCopyFrom(Items);
			return copy;
		}

		/// <summary>
		/// Shared empty sequence: empty Id, no dashboard, no attributes and SequenceDefnItem.None
		/// as its one step, none of which can be changed.
		/// </summary>
		public static SequenceDefn None { get; } = new SequenceDefn(null, "None", Guid.Empty, null, SequenceDefnItem.None);
	}

	/// <summary>
	/// One step of a sequence; it mirrors the jump option's type, parameter and limb handling, with
	/// every setter ignoring changes when Id is empty.
	/// </summary>
	public class SequenceDefnItem : BindableBase, IDeepCopyable<SequenceDefnItem>
	{
		private Dashboard _Dashboard;
		private string _DetectJumpTypeId;
		private JumpTypeParam _DetectJumpTypeParam;
		private double? _JumpParamValue;
		private ResultLimb _DetectLimb;

		public Guid Id { get; }
		public bool IsNone => Id == Guid.Empty;

		public string DetectJumpTypeId
		{
			get => _DetectJumpTypeId;
			set
			{
				if (IsNone) return;
				if (!SetPropertyWithDependants(ref _DetectJumpTypeId, value, "DetectJumpType", "DetectJumpTypeId")) return;
				// Same reload as the option class: the jump type's stored slot-0 value, without
				// writing it back.
				SetProperty(ref _JumpParamValue, DetectJumpType?.GetJumpParamValue(0), "JumpParamValue");
				_UpdateDetectJumpTypeParam();
			}
		}

		public DashboardJumpType DetectJumpType => _Dashboard?.FindJumpType(DetectJumpTypeId);

		public double? JumpParamValue
		{
			get => _JumpParamValue;
			set
			{
				if (IsNone) return;
				if (!SetProperty(ref _JumpParamValue, value, "JumpParamValue")) return;
				// Saves the value in the dashboard jump type so reselecting the type restores it.
				DetectJumpType?.SetJumpParamValue(0, value);
				_UpdateDetectJumpTypeParam();
			}
		}

		public void SetJumpParamValueNoDefault(double? value)
		{
			if (IsNone) return;
			if (!SetProperty(ref _JumpParamValue, value, "JumpParamValue")) return;
			_UpdateDetectJumpTypeParam();
		}

		public JumpTypeParam DetectJumpTypeParam
		{
			get => _DetectJumpTypeParam;
			private set
			{
				SetPropertyWithDependants(ref _DetectJumpTypeParam, value, "IsDetectJumpType,IsDetectJumpParam,Name", "DetectJumpTypeParam");
			}
		}

		public bool IsDetectJumpType => DetectJumpTypeParam != null;
		public bool IsDetectJumpParam => DetectJumpTypeParam?.HasJumpParamValue == true;

		private void _UpdateDetectJumpTypeParam()
		{
			DetectJumpTypeParam = JumpTypeParam.FromValue(DetectJumpType?.JumpType, JumpParamValue, DetectLimb);
		}

		public ResultLimb DetectLimb
		{
			get => _DetectLimb;
			set
			{
				if (IsNone) return;
				if (!SetPropertyWithDependants(ref _DetectLimb, value, "IsDetectLimb,Name", "DetectLimb")) return;
				_UpdateDetectJumpTypeParam();
			}
		}
		public bool IsDetectLimb => DetectLimb != ResultLimb.Both;

		/// <summary>
		/// Passes limb true, so with a type set the name is the param's full Info.
		/// </summary>
		public string Name => this.GetInfo(false, true, false, null, false);

		/// <summary>
		/// The parameter value is not part of the default check.
		/// </summary>
		public bool IsDefault => DetectJumpTypeId == null && DetectLimb == ResultLimb.Both;

		public SequenceDefnItem(Dashboard dashboard)
		{
			_Dashboard = dashboard;
			Id = Guid.NewGuid();
		}
		public SequenceDefnItem(Dashboard dashboard, Guid id)
		{
			_Dashboard = dashboard;
			Id = id;
		}

		/// <summary>
		/// Any of verbose, param or limb gives the param's Info, otherwise its TypeId; with no type
		/// it is "Auto Detect", and a null Info becomes an empty string.
		/// </summary>
		public string GetInfo(bool param, bool limb, bool platform, IPlatformName platformName, bool verbose)
		{
			var strPart = IsDetectJumpType
				? (verbose || param || limb
					? DetectJumpTypeParam.Info
					: verbose
					? DetectJumpTypeParam.JumpType.TypeName
					: DetectJumpTypeParam.JumpType.TypeId
				  )
				: "Auto Detect";
			return strPart ?? "";
		}

		public override string ToString()
		{
			return GetInfo(true, true, true, null, true);
		}

		public SequenceDefnItem DeepCopy()
		{
			// Fields are set directly so the setters' reload from and write-back to the dashboard
			// jump type do not run; the derived param is then rebuilt from the copied values.
			var copy = new SequenceDefnItem(_Dashboard, Id)
			{
				_DetectJumpTypeId = DetectJumpTypeId,
				_JumpParamValue = JumpParamValue,
				_DetectLimb = DetectLimb,
			};
			copy._UpdateDetectJumpTypeParam();
			return copy;
		}

		public static SequenceDefnItem None { get; } = new SequenceDefnItem(null, Guid.Empty);

	}
}
