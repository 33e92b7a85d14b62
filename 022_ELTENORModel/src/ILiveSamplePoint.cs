/*
 * Extends ISample with left, right and combined Z values, plus two optional auxiliary channels.
 */
using ELTENOR.Sample;

namespace ELTENOR.Model
{
	public interface ILiveSamplePoint : ISample
	{
		double ZLeft { get; }
		double ZRight { get; }
		double Z { get; }

		bool HasAuxA { get; }
		bool HasAuxB { get; }

		double ZAuxA { get; }
		double ZAuxB { get; }
	}
}
