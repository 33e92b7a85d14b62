using System.Linq;

namespace ELTENOR.Sample
{
  /// <summary>
  /// Interface to instances (file rows) in forceplate recordings.
  /// </summary>
  public interface ISample
  {
    /// <summary>
    /// Gets the time in seconds [s] from the start of the recording, at which
    /// this sample has been acquired.
    /// </summary>
    double Time { get; }
  }
}
