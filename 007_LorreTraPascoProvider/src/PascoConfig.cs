namespace LorreTra.PascoProvider
{
  using System;
  using ELTENOR.Platform;
  using ELTENOR.Sample;
  using Newtonsoft.Json;

  /// <summary>
  /// Serializable class containing Pasco platform configuration information.
  /// </summary>
  public class PascoConfig : ELTENOR.Library.IDeepCopyable<PascoConfig>, ELTENOR.Platform.IProviderConfig
  {
    #region Properties

    /// <summary>
    /// The recording type for the Pasco configuration target platform
    /// </summary>
    public RecordingType TargetPlatformType { get; set; } = RecordingType.Dual;

    #endregion

    #region Methods

    public string Serialize()
    {
      return Serialize(this);
    }

    public static string Serialize(PascoConfig config)
    {
      try
      {
        // Indented JSON keeps the stored configuration readable and hand-editable. Any
        // serialisation failure is traced and yields null rather than throwing, so callers must
        // handle null.
        return JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented);
      }
      catch (Exception ex)
      {
        PlatformTrace.Source.TraceError("Failure serialising Pasco configuration - {0}", ex.Message);
        return null;
      }
    }

    public static PascoConfig Deserialize(string data)
    {
      // Empty or whitespace input returns null without tracing. RegisterProvider treats null as
      // "use the default config".
      if (string.IsNullOrWhiteSpace(data))
      {
        return null;
      }

      try
      {
        // Malformed JSON is traced and returns null. Properties missing from the JSON keep their
        // initialiser defaults, so TargetPlatformType falls back to DualPlate.
        return JsonConvert.DeserializeObject<PascoConfig>(data);
      }
      catch (Exception ex)
      {
        PlatformTrace.Source.TraceError("Failure deserialising Pasco configuration - {0}", ex.Message);
        return null;
      }
    }

    #endregion

    #region IDeepCopyable

    /// <summary>
    /// Copy all of this instance' properties to another instance
    /// </summary>
    /// <param name="copy">The target instance to copy this instance into</param>
    public void DeepCopyTo(PascoConfig copy)
    {
      // Only TargetPlatformType exists today; any new property must be copied here too or DeepCopy
      // will silently drop it.
      copy.TargetPlatformType = this.TargetPlatformType; 
    }

    /// <summary>
    /// Create a copy of this instance.
    /// </summary>
    /// <returns>The new instance of the cloned data</returns>
    public PascoConfig DeepCopy()
    {
      var copy = new PascoConfig();
      this.DeepCopyTo(copy);
      return copy;
    } 

    #endregion
  }
}
