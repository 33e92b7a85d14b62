namespace LorreTra.PascoProvider
{
  using PascoManagedLibrary;
  using ELTENOR.Sample;
  using ELTENOR.Platform;
  using LorreTra.PascoProvider.Properties;

  /// <summary>
  /// Represents a single Pasco force platform sub-provider object, which handles a single platform's physical force plates (1, 2 or 4 plates)
  /// This is meant for internal consumption by PascoProvider and the sub-provider objects should not be handled by the provider consumer directly
  /// </summary>
  public class PascoPlatform
  {
    #region Properties

    /// <summary>
    /// The left force plate. All platforms will have at least 1 plate.
    /// </summary>
    public PascoPlate PlateLeft { get; private set; }

    /// <summary>
    /// The right plate if present
    /// </summary>
    public PascoPlate PlateRight { get; internal set; }

    /// <summary>
    /// The aux A plate if present
    /// </summary>
    public PascoPlate PlateAuxA { get; internal set; }

    /// <summary>
    /// The auxiliary B plate if present
    /// </summary>
    public PascoPlate PlateAuxB { get; internal set; }

    /// <summary>
    /// The platform type
    /// </summary>
    public RecordingType PlatformType
    {
      get
      {
        // The two parts are OR-ed together: Dual or Single for the primary plates, plus AuxDual when
        // AuxB is set, or AuxSingle when only AuxA is set.
        return (PlateRight != null ? RecordingType.Dual : RecordingType.Single) |
          (PlateAuxB != null ? RecordingType.AuxDual : PlateAuxA != null ? RecordingType.AuxSingle : RecordingType.None);
      }
    }

    /// <summary>
    /// Gets the platform output type
    /// </summary>
    public RecordingOutput PlatformOutput
    {
      get
      {
        return RecordingOutput.ForceZ |
               RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY |
               RecordingOutput.ForceComponents;
      }
    }

    /// <summary>
    /// Gets the current sample set value used as the zeroing values for the plate load
    /// </summary>
    public SamplePoint CurrentZero
    {
      get
      {
        SamplePoint zeroSample = new SamplePoint();

        // Copies are taken so that later changes to the platform zero or to this sample cannot
        // affect each other.
        zeroSample.ForceLeft = PlateLeft.ZeroForce.DeepCopy();
        zeroSample.ComponentsLeft = PlateLeft.ZeroComponents.DeepCopy();

        if (PlateRight != null)
        {
          zeroSample.ForceRight = PlateRight.ZeroForce.DeepCopy();
          zeroSample.ComponentsRight = PlateRight.ZeroComponents.DeepCopy();
        }
        else
        {
          // Create a copy of the sample data and half the left plate values to ensure that they remain in sync
          // Minimal impact on performance here as this mode is Force-only.
          zeroSample.ForceLeft.Fz /= 2.0;
          // Both sides share one instance here, so a change to either side changes both.
          zeroSample.ForceRight = zeroSample.ForceLeft;
          zeroSample.ComponentsLeft /= 2.0;
          zeroSample.ComponentsRight = zeroSample.ComponentsLeft;
        }

        if (PlateAuxA != null)
        {
          zeroSample.ForceAuxA = PlateAuxA.ZeroForce.DeepCopy();
        }
        if (PlateAuxB != null)
        {
          zeroSample.ForceAuxB = PlateAuxB.ZeroForce.DeepCopy();
        }

        return zeroSample;
      }
    }

    /// <summary>
    /// The serial number for this platform is a concatenation of the platform IDs of the destination platforms
    /// </summary>
    public string SerialNumber
    {
      get
      {
        // Plate indices are joined with "-", e.g. left 0, right 1 and aux 2 give "0-1-2".
        string serial = PlateLeft.PlatformIdx.ToString();
        if (PlateRight != null)
        {
          serial += "-" + PlateRight.PlatformIdx.ToString();
        }

        if (PlateAuxA != null)
        {
          serial += "-" + PlateAuxA.PlatformIdx.ToString();
        }

        if (PlateAuxB != null)
        {
          serial += "-" + PlateAuxB.PlatformIdx.ToString();
        }

        return serial;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="leftPlate">The left plate</param>
    /// <param name="rightPlate">The right plate</param>
    /// <param name="auxAPlate">The auxiliary A plate</param>
    /// <param name="auxBPlate">The auxiliary B plate</param>
    public PascoPlatform(PascoPlate leftPlate, PascoPlate rightPlate, PascoPlate auxAPlate, PascoPlate auxBPlate)
    {
      if (auxAPlate == null && auxBPlate != null)
      {
        throw new PascoException("An Auxiliary A plate must be specified in addition to a B plate");
      }

      // Every member dereferences PlateLeft without a check, so a null left plate must never be
      // passed.
      this.PlateLeft = leftPlate;
      // A right plate with the same index as the left is dropped, which turns the platform into a
      // single plate.
      if (rightPlate != null && rightPlate.PlatformIdx != leftPlate.PlatformIdx)
      {
        this.PlateRight = rightPlate;
      }
      this.PlateAuxA = auxAPlate;
      this.PlateAuxB = auxBPlate;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Decodes a sample buffer into force data
    /// </summary>
    /// <param name="sample">The array of Pasco force platforms being sampled from one platform. We set up these sample objects within the provider object and then pass them here</param>
    /// <param name="includeForceComponents">Include the individual vertical force component decode (only required for instrumented treadmills)</param>
    /// <returns>Sample decoded as <see cref="SamplePoint">SamplePoint</see></returns>
    public SamplePoint DecodeSample(PascoPoint[] sample, bool includeForceComponents)
    {
      // Sample time is taken from the first plate point; all plates in one set share that
      // timestamp.
      SamplePoint sp = new SamplePoint(sample[0].Time,
        0, 0, double.NaN, double.NaN, double.NaN, double.NaN,
        null, null, null, null);

      sp.ForceLeft = this.PlateLeft.DecodeSample(sample);

      if (this.PlateRight != null)
      {
        sp.ForceRight = this.PlateRight.DecodeSample(sample);
      }
      else
      {
        // Single-plate mode splits the left plate's force evenly into two halves. Fz is halved
        // before ForceRight is assigned, and both fields reference the same object.
        sp.ForceLeft.DivideFz(2.0);
        sp.ForceRight = sp.ForceLeft;
      }

      if (this.PlateAuxA != null)
      {
        sp.ForceAuxA = this.PlateAuxA.DecodeSample(sample);
      }
      if (this.PlateAuxB != null)
      {
        sp.ForceAuxB = this.PlateAuxB.DecodeSample(sample);
      }

      if (includeForceComponents)
      {
        sp.ComponentsLeft = this.PlateLeft.DecodeForceComponents(sample);

        if (this.PlateRight != null)
        {
          sp.ComponentsRight = this.PlateRight.DecodeForceComponents(sample);
        }
        else
        {
          sp.ComponentsLeft.DivideFz(2.0);
          // Here the right side gets its own copy, unlike the forces above.
          sp.ComponentsRight = sp.ComponentsLeft.DeepCopy();
        }
      }

      return sp;
    }

    #endregion
  }
}
