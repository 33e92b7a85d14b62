/*
 * Four internal states for live data: Stable, Append, Dirty and Redraw.
 */
namespace JumpDemoPlus.Model
{
	internal enum LiveDataState
	{
		Stable,
		Append,
		Dirty,
		Redraw,
	}
}
