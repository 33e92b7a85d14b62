namespace Prirarel.ForceDevice.Core
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Extension methods to allow for timeseries data manipulations.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>
		/// Return a 'slice' from a list, as index and count.
		/// </summary>
		public static IList<T> Slice<T>(this IList<T> list, int index, int count)
		{
			// A List<T> goes through GetRange, which throws when the range runs past the end;
			// other lists are clipped silently by Skip/Take.
			return (list is List<T> sampleList)
				? sampleList.GetRange(index, count)
				: list.Skip(index).Take(count).ToList();
		}
	}
}
