using System.Linq;

namespace ELTENOR.Sample
{
  /// <summary>
  /// Interface to sample components of platforms other than forces and centre of pressure.
  /// </summary>
  public interface ICustomComponents
  {
    /// <summary>
    /// Gets the array of names of the all the components included in the <see cref="Values"/> array.
    /// </summary>
    string[] Names { get; }

    /// <summary>
    /// Gets the array of values of the all the components with their names given in <see cref="Names"/>.
    /// </summary>
    double[] Values { get; }

    /// <summary>
    /// Gets a deep copy of the instance.
    /// </summary>
    /// <returns>An instance that has exactly the same contents, 
    /// but is distinct from the instance in other aspects.</returns>
    ICustomComponents DeepCopy();
  }
}
