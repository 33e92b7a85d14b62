using System;
using System.Linq;
using Accord.Math.Decompositions;
using ELTENOR.Model;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Class to incrementally calculate the covariance ellipse.
    /// </summary>
    public class CovarianceEllipse
    {
        private double _numValues;
        private double _sumX;
        private double _sumY;
        private double _sumXSquared;
        private double _sumYSquared;
        private double _sumXY;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CovarianceEllipse()
        {
        }

        /// <summary>
        /// Processes a new sample to provide the updated ellipse calculation.
        /// </summary>
        public void ProcessSample(double x, double y)
        {
            // just ignore all-zero values
            if (x == 0.0 && y == 0.0)
                return;

            var xSquared = x * x;
            var ySquared = y * y;

            _sumX += x;
            _sumY += y;
            _sumXSquared += xSquared;
            _sumYSquared += ySquared;
            _sumXY += x * y;
            // Raw sums are kept so the ellipse can be computed at any time without storing the
            // samples.
            _numValues++;
        }

        /// <summary>
        /// Resets all data for this ellipse.
        /// </summary>
        public void Reset()
        {
            _sumX = 0.0;
            _sumY = 0.0;
            _sumXSquared = 0.0;
            _sumYSquared = 0.0;
            _sumXY = 0.0;
            _numValues = 0.0;
        }

        /// <summary>
        /// Calculate the 95% covariance ellipse based on the values contained within this object.
        /// </summary>
        /// <returns>The ellipse.</returns>
        public COPEllipse Calculate95Ellipse()
        {
            // With no samples there is no mean, so null is returned instead of dividing by zero.
            if (_numValues == 0.0)
                return null;

            var meanX = _sumX / _numValues;
            var meanY = _sumY / _numValues;

            var meanXSquared = meanX * meanX;
            var meanYSquared = meanY * meanY;

            // matrix values are a sum over all i of ((Xi - MuX)^2) and ((Xi - MuX)(Yi - MuY)) and ((Yi - MuY)^2)
            var sumSquaredDiffsX = _sumXSquared - 2.0 * meanX * _sumX + _numValues * meanXSquared;
            var sumSquaredDiffsY = _sumYSquared - 2.0 * meanY * _sumY + _numValues * meanYSquared;
            var sumSquaredDiffsXY = _sumXY - meanX * _sumY - meanY * _sumX + _numValues * meanX * meanY;

            return Calculate95EllipseFromMatrix(_numValues, meanX, meanY, sumSquaredDiffsX, sumSquaredDiffsY, sumSquaredDiffsXY);
        }

        /// <summary>
        /// Calculate the 95% covariance ellipse based on a set of coordinates.
        /// </summary>
        /// <param name="xValues">The set of X values.</param>
        /// <param name="yValues">The set of Y values.</param>
        /// <returns>The ellipse.</returns>
        public COPEllipse Calculate95Ellipse(double[] xValues, double[] yValues)
        {
            // The x and y arrays are paired by index, so their lengths must match.
            if (xValues.Length != yValues.Length)
                throw new ArgumentException("Point array size mismatch");

            var numValues = xValues.Length;
            if (numValues == 0)
                return null;

            // calculate mean x and y
            var centreX = xValues.Average();
            var centreY = yValues.Average();

            // center data
            var centredX = xValues.Select(x => x - centreX).ToList();
            var centredY = yValues.Select(y => y - centreY).ToList();

            // correlation
            var sumSquaredDiffsX = 0.0;
            var sumSquaredDiffsY = 0.0;
            var sumSquaredDiffsXY = 0.0;
            for (var index = 0; index < numValues; index++)
            {
                sumSquaredDiffsX += centredX[index] * centredX[index];
                sumSquaredDiffsY += centredY[index] * centredY[index];
                sumSquaredDiffsXY += centredX[index] * centredY[index];
            }

            return Calculate95EllipseFromMatrix(numValues, centreX, centreY, sumSquaredDiffsX, sumSquaredDiffsY, sumSquaredDiffsXY);
        }

        /// <summary>
        /// Calculates a 95% ellipse from a 2x2 2D matrix.
        /// </summary>
        /// <param name="numValues">The number of values used to generate the matrix.</param>
        /// <param name="centreX">The center X value.</param>
        /// <param name="centreY">The center Y value.</param>
        /// <param name="sumXSquared">The X square matrix value.</param>
        /// <param name="sumYSquared">The Y square matrix value.</param>
        /// <param name="sumXY">The X-Y matrix value.</param>
        /// <returns></returns>
        private COPEllipse Calculate95EllipseFromMatrix(double numValues, double centreX, double centreY,
            double sumXSquared, double sumYSquared, double sumXY)
        {
            // 2x2 covariance matrix where [0][0] = variance of X = Sum (Xi - MuX)^2, [0][1] = covariance of X on Y = Sum (Xi - MuX)(Yi - MuY), 
            // [1][0] = covariance of Y on X = Sum (Xi - MuX)(Yi - MuY), [1][1] = variance of Y = Sum (Yi - MuY)^2
            var decomp = new EigenvalueDecomposition(new[,] { { sumXSquared, sumXY }, { sumXY, sumYSquared } }, false, false);

            // calculate the radii, using the chi-square value for 95% confidence with 2 degrees of freedom
            var eigenValues = decomp.RealEigenvalues;
            // The eigenvalues are taken as ascending, so index 0 gives the minor radius; 5.991 is
            // the chi-square value for 95% with 2 degrees of freedom.
            var minorRadius = Math.Sqrt(5.991 * eigenValues[0] / numValues);
            var majorRadius = Math.Sqrt(5.991 * eigenValues[1] / numValues);
            // Area is pi times the two radii; radii of 0.02 and 0.01 give about 0.000628.
            var area = Math.PI * majorRadius * minorRadius;

            // determine the angle between major axis and X axis; the top row of the first eigenvector gives the cos -> angle between X axis and this vector
            // (the primary/major axis of the ellipse, since we've sorted his ascending order of variance)
            var angle = Math.Atan2(decomp.Eigenvectors[1, 1], decomp.Eigenvectors[0, 1]);

            return new COPEllipse() { CentreX = centreX, CentreY = centreY, Angle = angle, MinorRadius = minorRadius, MajorRadius = majorRadius, Area = area };
        }
    }
}
