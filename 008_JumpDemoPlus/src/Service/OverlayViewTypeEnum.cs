/*
 * Overlay view kinds numbered 0 to 8. None is zero and the default.
 */
namespace JumpDemoPlus.Service
{
	public enum OverlayViewTypeEnum
	{
		None = 0,
		CreateAthlete = 1,
		StartCheck = 2,
		Starting = 3,
		UpdateTrial = 4,
		JumpOptions = 5,
		SequenceManage = 6,
		SequenceDefn = 7,
		Message = 8,
	}
}
