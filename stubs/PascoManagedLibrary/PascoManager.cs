// Stand-in for PASCO's PascoManagedLibrary, holding only the members that LorreTra.PascoProvider
// calls. It stands for the plates in PascoManager.Plates (by default the two plates of one PASCO
// dual platform, sharing a SensorId). Once started it makes one sample set (one point per plate)
// per resample period of its 1 kHz clock, counted from the time elapsed since the start; every
// plate's four load cells read CellLoads. No device is opened and no licence is involved.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PascoManagedLibrary
{
  /// <summary>
  /// A plate found on the PASCO network: its product and the sensor (platform) it belongs to.
  /// </summary>
  public class PascoPlatform
  {
    public int ProductId { get; set; }
    public string SensorId { get; set; }
  }

  /// <summary>
  /// One reading of one plate: the time in seconds, the total vertical force and its four
  /// load cell components, in N.
  /// </summary>
  public class PascoPoint
  {
    public double Time { get; set; }
    public double Z { get; set; }
    public double ZComponents0 { get; set; }
    public double ZComponents1 { get; set; }
    public double ZComponents2 { get; set; }
    public double ZComponents3 { get; set; }
  }

  public class PascoManager
  {
    /// <summary>
    /// The plates the stand-in finds on Initialize.
    /// </summary>
    public static List<PascoPlatform> Plates { get; set; } = new List<PascoPlatform>
    {
      new PascoPlatform { ProductId = 2, SensorId = "PS-2141-1" },
      new PascoPlatform { ProductId = 2, SensorId = "PS-2141-1" },
    };

    /// <summary>
    /// The load read by each of the four load cells of every plate, in N.
    /// </summary>
    public static double[] CellLoads { get; set; } = { 100, 100, 100, 100 };

    private readonly TraceSource _trace;
    private readonly object _locker = new object();
    private readonly Stopwatch _clock = new Stopwatch();
    private int _period;
    private long _nextSample;
    private bool _paused;

    public PascoManager(TraceSource trace)
    {
      _trace = trace;
    }

    public PascoPlatform[] PlatformInfo { get; private set; } = new PascoPlatform[0];

    public int PlatformCount => PlatformInfo.Length;

    public bool IsSampling { get; private set; }

    public bool SyncOnStartup { get; set; }

    public bool Initialize()
    {
      PlatformInfo = Plates.ToArray();
      _trace?.TraceInformation("PASCO stand-in: {0} plate(s)", PlatformInfo.Length);
      return true;
    }

    /// <summary>
    /// Starts sampling with one sample set every <paramref name="resamplePeriod"/> ms.
    /// </summary>
    public bool StartSampling(int resamplePeriod)
    {
      lock (_locker)
      {
        if (PlatformCount == 0 || resamplePeriod < 1)
          return false;
        _period = resamplePeriod;
        _nextSample = 0;
        _paused = false;
        _clock.Restart();
        IsSampling = true;
        return true;
      }
    }

    public bool StopSampling()
    {
      lock (_locker)
      {
        IsSampling = false;
        _clock.Stop();
        return true;
      }
    }

    public void ResetPerformanceCounters()
    {
    }

    /// <summary>
    /// Pauses or resumes the sample clock; with <paramref name="discardSamples"/> the sample sets
    /// not yet fetched are dropped.
    /// </summary>
    public void PauseSampling(bool pause, bool discardSamples)
    {
      lock (_locker)
      {
        if (discardSamples)
          _nextSample = _clock.ElapsedMilliseconds / _period;
        if (pause) _clock.Stop(); else if (IsSampling) _clock.Start();
        _paused = pause;
      }
    }

    /// <summary>
    /// Gets the sample sets made since the last call, oldest first.
    /// </summary>
    public List<PascoPoint[]> GetSamples()
    {
      var samples = new List<PascoPoint[]>();
      lock (_locker)
      {
        if (!IsSampling || _paused)
          return samples;
        long due = _clock.ElapsedMilliseconds / _period;
        for (; _nextSample < due; _nextSample++)
        {
          double time = _nextSample * _period / 1000.0;
          samples.Add(PlatformInfo.Select(p => new PascoPoint
          {
            Time = time,
            Z = CellLoads.Sum(),
            ZComponents0 = CellLoads[0],
            ZComponents1 = CellLoads[1],
            ZComponents2 = CellLoads[2],
            ZComponents3 = CellLoads[3],
          }).ToArray());
        }
      }
      return samples;
    }
  }
}
