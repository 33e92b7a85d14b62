using ELTENOR.Library;

namespace JumpDemoPlus.Model
{
	/// <summary>
	/// One chart of a jump type: its kind, the result it shows and whether it is also shown in the
	/// multi-panel view (IsMulti); charts without it show only in a single panel.
	/// </summary>
	public class DashboardChart : BindableBase
	{
		private DashboardChartEnum _Type;
		private bool _IsMulti;

		public DashboardChartEnum Type
		{
			get => _Type;
			set => SetProperty(ref _Type, value);
		}

		public DashboardSource Src { get; }

		public bool IsMulti
		{
			get => _IsMulti;
			set => SetProperty(ref _IsMulti, value);
		}

		public DashboardChart(DashboardChartEnum type, DashboardSource src, bool isMulti)
		{
			_Type = type;
			Src = src;
			_IsMulti = isMulti;
		}

		public override string ToString() => $"{Type} {Src}{(IsMulti ? " (multi)" : "")}";
	}
}
