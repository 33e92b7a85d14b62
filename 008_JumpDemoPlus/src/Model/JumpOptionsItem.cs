/*
 * Holds one numbered jump option: a chosen jump type id, a parameter value and a limb, plus a set
 * of test attributes. Changing the type id reloads the parameter from the dashboard's jump type,
 * and changing the parameter writes it back to that type. Each change to type, value or limb
 * rebuilds DetectJumpTypeParam through JumpTypeParam.FromValue, and IsDetectJumpType,
 * IsDetectJumpParam and Name are read from that derived value. Changes inside TestAttributes are
 * raised again on this object with a "TestAttributes." prefix.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
	public class JumpOptionsItem : BindableBase
	{
		private Dashboard _Dashboard;
		private string _DetectJumpTypeId;
		private JumpTypeParam _DetectJumpTypeParam;
		private double? _JumpParamValue;
		private ResultLimb _DetectLimb;

		public int Index { get; }
		/// <summary>
		/// One-based for display, so Index 0 shows as "1: " in GetInfo.
		/// </summary>
		public int Number => Index + 1;

		public string DetectJumpTypeId
		{
			get => _DetectJumpTypeId;
			set
			{
				// Assigning the same id returns here, so the current parameter value is not
				// replaced by the jump type's stored one.
				if (!SetPropertyWithDependants(ref _DetectJumpTypeId, value, "DetectJumpType", "DetectJumpTypeId")) return;
				// Loads the jump type's stored value at slot 0 straight into the field, so it is
				// not written back to the type; an id with no matching type gives null.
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
				if (!SetProperty(ref _JumpParamValue, value, "JumpParamValue")) return;
				// Stores the value in the dashboard jump type at slot 0, so selecting this type
				// again later restores it through the DetectJumpTypeId setter.
				DetectJumpType?.SetJumpParamValue(0, value);
				_UpdateDetectJumpTypeParam();
			}
		}

		/// <summary>
		/// Differs from the JumpParamValue setter only in leaving the dashboard jump type's stored
		/// value unchanged.
		/// </summary>
		public void SetJumpParamValueNoDefault(double? value)
		{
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
			// Must run after every change to type, value or limb; when FromValue gives null,
			// IsDetectJumpType turns false and GetInfo shows the auto text.
			DetectJumpTypeParam = JumpTypeParam.FromValue(DetectJumpType?.JumpType, JumpParamValue, DetectLimb);
		}

		public ResultLimb DetectLimb
		{
			get => _DetectLimb;
			set
			{
				if (!SetPropertyWithDependants(ref _DetectLimb, value, "IsDetectLimb,Name", "DetectLimb")) return;
				_UpdateDetectJumpTypeParam();
			}
		}
		public bool IsDetectLimb => DetectLimb != ResultLimb.Both;

		public string Name => this.GetInfo(true, false, true, false, false, null, false);

		public Attributes TestAttributes { get; } = new Attributes();

		public JumpOptionsItem(Dashboard dashboard, int index)
		{
			_Dashboard = dashboard;
			Index = index;
			TestAttributes.PropertyChanged += TestAttributes_PropertyChanged;
		}

		/// <summary>
		/// With a type param set, any of verbose, param or limb gives the param's Info, otherwise
		/// its TypeId; without one it gives "Auto Detect" when verbose, else "Auto". Attribute
		/// names follow in load order, with "???" for an empty value. Example: Index 0, no type,
		/// num true, verbose false gives "1: Auto".
		/// </summary>
		public string GetInfo(bool num, bool param, bool limb, bool attr, bool platform, IPlatformName platformName, bool verbose)
		{
			return
				(num ? $"{Number}: " : "") +
				(
					IsDetectJumpType
					? (verbose || param || limb
						? DetectJumpTypeParam.Info
						: verbose
						? DetectJumpTypeParam.JumpType.TypeName
						: DetectJumpTypeParam.JumpType.TypeId
					  )
					: (verbose ? "Auto Detect" : "Auto")
				) +
				(attr && TestAttributes.LoadedCount > 0
					? ", " + string.Join(", ", TestAttributes.OrderedLoadedItems.Select(i => i.Value?.Name ?? "???"))
					: ""
				);
		}

		public override string ToString()
		{
			return GetInfo(true, true, true, true, true, null, true);
		}

		private void TestAttributes_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("TestAttributes." + e.PropertyName);
		}

		public void SetDefault(bool resetDetectJumpType, bool resetAttributes)
		{
			// Goes through the setter, so the parameter value and derived param are refreshed too;
			// the limb is left as it is.
			if (resetDetectJumpType) DetectJumpTypeId = null;
			if (resetAttributes) TestAttributes.ClearLoaded();
		}
		/// <summary>
		/// Each flag adds one check; with both false the result is true.
		/// </summary>
		public bool IsDefault(bool checkDetectJumpType, bool checkAttributes)
		{
			return
				(!checkDetectJumpType || DetectJumpTypeId == null) &&
				(!checkAttributes || TestAttributes.LoadedCount == 0);
		}
	}
}
