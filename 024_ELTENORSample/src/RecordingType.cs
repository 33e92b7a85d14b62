using System;

namespace ELTENOR.Sample
{
  /// <summary>
  /// Represents the type of channels used in the recording file.
  /// </summary>
  [Flags]
  public enum RecordingType : byte
  {
    /// <summary>
    /// No channels described in the recording file.
    /// </summary>
    None = 0x00,

    /// <summary>
    /// The recording that uses the primary, single-channel mode.
    /// </summary>
    Single = 0x01,

    /// <summary>
    /// The recording that uses the primary, dual-channel mode.
    /// </summary>
    Dual = 0x02,

    /// <summary>
    /// The recording that uses the auxiliary, single-channel mode.
    /// </summary>
    AuxSingle = 0x04,

    /// <summary>
    /// The recording that uses the auxiliary, dual-channel mode.
    /// </summary>
    AuxDual = 0x08,
  }

  /// <summary>
  /// Represents groupings of channel types.
  /// </summary>
  public static class RecordingTypes
  {
    /// <summary>
    /// All primary channel configurations.
    /// </summary>
    public const RecordingType PrimaryMask = RecordingType.Single | RecordingType.Dual;

    /// <summary>
    /// All auxiliary channel configurations.
    /// </summary>
    public const RecordingType AuxMask = RecordingType.AuxSingle | RecordingType.AuxDual;
  }
}
