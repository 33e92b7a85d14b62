/*
 * Two predicates over ActivityTypeEnum. Every value IsEllipsys accepts also passes IsDisplayed, so
 * IsEllipsys picks a subset of the displayed activities.
 */
namespace JumpDemoPlus.Model
{
	public static class ActivityTypeEnumExtensions
	{
		/// <summary>
		/// False only for None, Running, Stopped and Completed.
		/// </summary>
		public static bool IsDisplayed(this ActivityTypeEnum activity)
		{
			return activity != ActivityTypeEnum.None
				   && activity != ActivityTypeEnum.Running
				   && activity != ActivityTypeEnum.Stopped
				   && activity != ActivityTypeEnum.Completed;
		}

		public static bool IsEllipsys(this ActivityTypeEnum activity)
		{
			return activity == ActivityTypeEnum.Initialising
				   || activity == ActivityTypeEnum.Zeroing
				   || activity == ActivityTypeEnum.Starting
				   || activity == ActivityTypeEnum.Loading;
		}
	}
}
