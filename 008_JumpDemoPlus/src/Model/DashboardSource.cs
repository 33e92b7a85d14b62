using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;

namespace JumpDemoPlus.Model
{
	/// <summary>
	/// One result term a jump type can show on the dashboard. The counts tell how many list
	/// entries and charts of the jump type use this source.
	/// </summary>
	public class DashboardSource : BindableBase
	{
		private int _ListedCount;
		private int _ChartedCount;

		public string JumpTypeId { get; }
		public ResultTerm ResultTerm { get; }
		public Result Result => ResultTerm.Result;
		public ResultLimb ResultLimb => ResultTerm.ResultLimb;
		public string ResultName => ResultTerm.ResultName;

		/// <summary>
		/// The heading the source is grouped under, and that heading's place in the fixed heading
		/// order (the same headings as the result term selector).
		/// </summary>
		public string GroupHeading { get; }
		public int GroupHeadingOrder { get; }

		public int ListedCount
		{
			get => _ListedCount;
			set => SetPropertyWithDependants(ref _ListedCount, value, "IsListed", "ListedCount");
		}
		public bool IsListed => ListedCount > 0;

		public int ChartedCount
		{
			get => _ChartedCount;
			set => SetPropertyWithDependants(ref _ChartedCount, value, "IsCharted", "ChartedCount");
		}
		public bool IsCharted => ChartedCount > 0;

		public DashboardSource(JumpType jumpType, ResultTerm resultTerm)
		{
			JumpTypeId = jumpType.TypeId;
			ResultTerm = resultTerm;
			GroupHeading = resultTerm.ResultDefinition.ResultGroup.HeadingString(resultTerm.ResultLimb, jumpType.IsJumpTest);
			GroupHeadingOrder = ResultTermSelectViewModel.FindHeadingOrder(GroupHeading);
		}

		public bool IsSource(Result result, ResultLimb limb) => Result == result && ResultLimb == limb;

		public override string ToString() => $"{JumpTypeId}: {ResultTerm}";
	}
}
