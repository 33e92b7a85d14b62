using System;
using System.Linq;

namespace ELTENOR.Sample
{
  /// <summary>
  /// Represents the force output in the recording files.
  /// </summary>
  [Flags]
  public enum RecordingOutput : byte
  {
    /// <summary>
    /// No force output.
    /// </summary>
    None = 0x00,

    /// <summary>
    /// Output the vertical component of the Z force (measured in [N]).
    /// </summary>
    ForceZ = 0x01,

    /// <summary>
    /// Output the horizontal component of the X force (measured in [N]).
    /// </summary>
    ForceX = 0x02,

    /// <summary>
    /// Output the horizontal component of the Y force (measured in [N]).
    /// </summary>
    ForceY = 0x04,

    /// <summary>
    /// Output the horizontal component of the X centre of pressure
    /// (measured in [mm]).
    /// </summary>
    CentreOfPressureX = 0x08,

    /// <summary>
    /// Output the horizontal component of the Y centre of pressure
    /// (measured in [mm]).
    /// </summary>
    CentreOfPressureY = 0x10,

    /// <summary>
    /// Output the components of the forces measured on the platform.
    /// </summary>
    ForceComponents = 0x20,

    /// <summary>
    /// Output custom components.
    /// </summary>
    CustomComponents = 0x40,
  }

  /// <summary>
  /// Represents selected forces and centre of pressure outputs.
  /// </summary>
  public static class RecordingOutputs
  {
    /// <summary>
    /// All the three forces
    /// combined together using <see cref="RecordingOutput.ForceZ"/>,
    /// <see cref="RecordingOutput.ForceX"/>, and
    /// <see cref="RecordingOutput.ForceY"/> elements.
    /// </summary>
    public const RecordingOutput AllForces =
      RecordingOutput.ForceZ | RecordingOutput.ForceX | RecordingOutput.ForceY;

    /// <summary>
    /// All the forces and centre of pressure outputs
    /// combined together using <see cref="RecordingOutput.ForceZ"/>,
    /// <see cref="RecordingOutput.ForceX"/>,
    /// <see cref="RecordingOutput.ForceY"/>,
    /// <see cref="RecordingOutput.CentreOfPressureX"/> and
    /// <see cref="RecordingOutput.CentreOfPressureY"/> elements.
    /// </summary>
    public const RecordingOutput AllCombined = RecordingOutput.ForceZ |
      RecordingOutput.ForceX | RecordingOutput.ForceY |
      RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY;

    /// <summary>
    /// All output from the platform.
    /// </summary>
    public const RecordingOutput All = RecordingOutput.ForceZ |
      RecordingOutput.ForceX | RecordingOutput.ForceY |
      RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY |
      RecordingOutput.ForceComponents | RecordingOutput.CustomComponents;
  }
}
