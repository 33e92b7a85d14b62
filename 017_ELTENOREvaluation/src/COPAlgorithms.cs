using System.Linq;

using Accord.Math.Decompositions;

using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Static class providing other methods supporting COP analysis and ellipse generation.
    /// </summary>
    public static class COPAlgorithms
    {
        /// <summary>
        /// Calculates the area of the 95% confidence ellipse for a given set of COP points.
        /// </summary>
        /// <param name="copPoints">The set of COP points.</param>
        /// <param name="limb">The limb.</param>
        /// <returns>The ellipse area in m^2</returns>
        public static double Calculate95EllipseArea(ISampleList<COPPoint> copPoints, ResultLimb limb)
        {
            // Only the left and right limbs have their own COP; any other limb value gives 0.
            if (limb == ResultLimb.Left)
            {
                var ellipse = new CovarianceEllipse().Calculate95Ellipse(copPoints.Select(p => p.COPLeft.X).ToArray(),
                    copPoints.Select(p => p.COPLeft.Y).ToArray());
                // An empty point list gives a null ellipse, and this is reported as area 0.
                return ellipse?.Area ?? 0.0;
            }

            if (limb == ResultLimb.Right)
            {
                var ellipse = new CovarianceEllipse().Calculate95Ellipse(copPoints.Select(p => p.COPRight.X).ToArray(),
                    copPoints.Select(p => p.COPRight.Y).ToArray());
                return ellipse?.Area ?? 0.0;
            }

            return 0.0;
        }

        /// <summary>
        /// Calculates the area of the 95% confidence ellipse for a given set of COP points.
        /// </summary>
        /// <param name="copPoints">The set of COP points.</param>
        /// <returns>The ellipse area in m^2</returns>
        public static (double left, double right) Calculate95EllipseArea(ISampleList<COPPoint> copPoints)
        {
            // Each side is computed separately, so the points are read twice.
            return (Calculate95EllipseArea(copPoints, ResultLimb.Left), Calculate95EllipseArea(copPoints, ResultLimb.Right));
        }
    }
}
