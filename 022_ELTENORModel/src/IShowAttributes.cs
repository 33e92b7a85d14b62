namespace ELTENOR.Model
{
	/* this is used to add an "All" item to the top of the attributes
	 */
	public interface IShowAttributes
	{
		/// <summary>
		/// When true, an "All" item goes above the attributes in the overview.
		/// </summary>
		bool IsShowAllAttributesInOverview { get; }
	}
}
