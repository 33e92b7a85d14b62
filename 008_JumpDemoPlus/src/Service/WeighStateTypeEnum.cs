/*
 * Weighing states 0 to 4, which IDataService.WeighState reports.
 */
namespace JumpDemoPlus.Service
{
	public enum WeighStateTypeEnum
	{
		Inactive = 0,
		Active = 1,
		Stopped = 2,
		Partial = 3,
		Complete = 4,
	}
}
