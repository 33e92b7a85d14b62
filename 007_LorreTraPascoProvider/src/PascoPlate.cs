namespace LorreTra.PascoProvider
{
  using PascoManagedLibrary;
  using ELTENOR.Sample;

  /// <summary>
  /// Represents a single Pasco force plate
  /// </summary>
  public class PascoPlate
  {
    #region Constants

    // Force plate physical dimensions
    private const double PLATE_WIDTH = 302;
    /// <summary>
    /// Nominal plate size passed to ToCOP. It is used as a constant rather than read from the
    /// hardware.
    /// </summary>
    private const double PLATE_DEPTH = 302;

    #endregion

    #region Fields

    private Force _zeroForce;
    private ForceComponents _zeroComponents;

    #endregion

    #region Properties

    /// <summary>
    /// The platform index for this plate
    /// </summary>
    public int PlatformIdx { get; private set; }

    /// <summary>
    /// The zero force load for this force plate (0 until setup occurs)
    /// </summary>
    public Force ZeroForce
    {
      get
      {
        return _zeroForce;
      }
    }

    /// <summary>
    /// Platform info string
    /// </summary>
    public string PlateInfo
    {
      get; set;
    }

    /// <summary>
    /// The zero component loads for this force plate (0 until setup occurs)
    /// </summary>
    public ForceComponents ZeroComponents
    {
      get
      {
        return _zeroComponents;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="platformIdx">Platform index</param>
    public PascoPlate(int platformIdx)
    {
      this.PlatformIdx = platformIdx;
      this.InitTare();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initialise/Reset the zeroing information for this plate
    /// </summary>
    public void InitTare()
    {
      // Fz starts at 0 so BufferTare can sum into it. The last field stays NaN because only Fz is
      // accumulated.
      _zeroForce = new Force(0, 0, 0, 0, double.NaN);
      _zeroComponents = new ForceComponents(0, 0, 0, 0);
    }

    /// <summary>
    /// Buffers the sample prior to setting the zero force tare value 
    /// </summary>
    /// <param name="sample">The sample records</param>
    public void BufferTare(PascoPoint[] sample)
    {
      // These samples have already been decoded so only the force values are required at this stage
      Force f = new Force(sample[PlatformIdx].Z, double.NaN, double.NaN, double.NaN, double.NaN);
      // Running sum over the tare window; CompleteTare turns it into a mean. InitTare must run
      // first or the old zero is added in.
      _zeroForce += f;

      ForceComponents c = new ForceComponents(
        sample[PlatformIdx].ZComponents0,
        sample[PlatformIdx].ZComponents1,
        sample[PlatformIdx].ZComponents2,
        sample[PlatformIdx].ZComponents3);
      _zeroComponents += c;
    }

    /// <summary>
    /// Completes the zeroing phase by averaging out the buffered zeroing samples
    /// </summary>
    /// <param name="zeroSampleCount">The number of buffered zeroing samples</param>
    public void CompleteTare(int zeroSampleCount)
    {
      // Divides the accumulated sums by the sample count, e.g. 2000 summed readings totalling 4000
      // give a zero of 2. A zero count is never passed, because Tare throws before calling this
      // when too few samples arrived.
      _zeroForce /= zeroSampleCount;
      _zeroComponents /= zeroSampleCount;
    }

    /// <summary>
    /// Decodes the force data from the array of Pasco sample points
    /// </summary>
    /// <param name="sample">The array of Pasco sample data</param>
    /// <returns>The decoded force data</returns>
    public Force DecodeSample(PascoPoint[] sample)
    {
      // COP is computed from the zeroed component forces, so it is only meaningful once the tare
      // has completed.
      COP cop = this.DecodeForceComponents(sample).ToCOP(PLATE_WIDTH, PLATE_DEPTH);

      // Add in the force data
      Force force = new Force(0, double.NaN, double.NaN, double.NaN, double.NaN)
      {
        Fz = sample[PlatformIdx].Z - ZeroForce.Fz,
        COPx = cop.COPx,
        COPy = cop.COPy
      };

      return force;
    }

    /// <summary>
    /// Decodes the force component values from a Pasco data sample
    /// </summary>
    /// <param name="sample">The array of the Pasco sample data</param>
    /// <returns>The sample decoded as the four vertical force components</returns>
    public ForceComponents DecodeForceComponents(PascoPoint[] sample)
    {
      // Each sensor channel has its own zero subtracted, with ZComponents0 to 3 mapping to Fz1 to
      // Fz4.
      ForceComponents components = new ForceComponents(
        sample[PlatformIdx].ZComponents0 - this._zeroComponents.Fz1,
        sample[PlatformIdx].ZComponents1 - this._zeroComponents.Fz2,
        sample[PlatformIdx].ZComponents2 - this._zeroComponents.Fz3,
        sample[PlatformIdx].ZComponents3 - this._zeroComponents.Fz4);

      return components;
    }

    #endregion
  }
}
