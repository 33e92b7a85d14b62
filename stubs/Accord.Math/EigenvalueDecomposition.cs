// Stand-in for Accord.Math's EigenvalueDecomposition (Accord.NET): a small replacement written from
// this project's callers (017 CovarianceEllipse), handing the work on to MathNet.Numerics.
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace Accord.Math.Decompositions
{
    /// <summary>
    /// Eigenvalues and eigenvectors of a square matrix. For a symmetric matrix the eigenvalues come
    /// in ascending order and the eigenvectors are the columns of <see cref="Eigenvectors"/>.
    /// </summary>
    public sealed class EigenvalueDecomposition
    {
        public EigenvalueDecomposition(double[,] value, bool assumeSymmetric, bool inPlace)
        {
            // The input is copied by MathNet, so inPlace needs no handling.
            Evd<double> evd = Matrix<double>.Build.DenseOfArray(value)
                .Evd(assumeSymmetric ? Symmetricity.Symmetric : Symmetricity.Unknown);
            RealEigenvalues = evd.EigenValues.Select(v => v.Real).ToArray();
            Eigenvectors = evd.EigenVectors.ToArray();
        }

        public double[] RealEigenvalues { get; }

        public double[,] Eigenvectors { get; }
    }
}
