using System.Collections.Concurrent;
using System.Windows;

namespace JumpDemoPlus.Model
{
	/// <summary>
	/// Overall Dashboard mode
	/// </summary>
	public enum ModeTypeEnum
	{
		/// <summary>
		/// more than one platform/athlete
		/// </summary>
		Multiple = 0,

		/// <summary>
		/// one platform, multiple athletes
		/// </summary>
		Shared = 1,

		/// <summary>
		/// multiple platforms, one athlete
		/// </summary>
		Joined = 2,
	}
}
