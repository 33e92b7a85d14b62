using ELTENOR.Library;

// ReSharper disable once CheckNamespace
namespace ELTENOR.Measurement
{
  /// <summary>
  /// Contains the user-defined settings related to a particular platform provider
  /// </summary>
  public class ProviderConfigSettings : SerializableDictionary<string, string>
  {
    /// <summary>
    /// Initialises a new instance of the class.
    /// </summary>
    public ProviderConfigSettings()
    { }
  }
}
