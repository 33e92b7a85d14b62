namespace JumpDemoPlus.Model
{
	/// <summary>
	/// One entry of a jump type's result list.
	/// </summary>
	public class DashboardItem
	{
		public DashboardSource Src { get; }

		public DashboardItem(DashboardSource src)
		{
			Src = src;
		}

		public override string ToString() => Src?.ToString() ?? "";
	}
}
