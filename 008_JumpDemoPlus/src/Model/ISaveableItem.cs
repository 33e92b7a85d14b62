/*
 * Reports whether an item can be saved and how many sub-items it contributes.
 */
namespace JumpDemoPlus.Model
{
	public interface ISaveableItem
	{
		bool IsSaveable { get; }
		int SaveableSubCount { get; }
	}
}
