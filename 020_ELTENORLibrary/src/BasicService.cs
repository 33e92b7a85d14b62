/*
 * A BindableBase that adds only a public parameterless constructor.
 */
namespace ELTENOR.Library
{
	public class BasicService : BindableBase
	{
		public BasicService()
		{
		}
	}
}
