/*
 * Holds one timed sample that carries a mean and a standard deviation together with the start and
 * end data points given to it, and formats them as text.
 */
using System;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
  public class StdDevPoint : ISample
  {
    public double Time { get; set; }

    public double Mean
    {
      get;
      set;
    }

    public double StdDev { get; set; }

    public DataPoint StartPoint { get; set; }

    public DataPoint EndPoint { get; set; }

    /// <summary>
    /// Stores all five values as given, with no checks, so null points are kept.
    /// </summary>
    public StdDevPoint(double time, double mean, double stdDev, DataPoint startPoint, DataPoint endPoint)
    {
      Time = time;
      Mean = mean;
      StdDev = stdDev;
      StartPoint = startPoint;
      EndPoint = endPoint;
    }

    #region Overrides

    /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
    /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
    public override string ToString()
    {
      // Mean and deviation print to one decimal place and time to three, e.g. mean 12.34, SD 0.56
      // at 1.2 gives "M:12.3, SD:0.6 @ 1.200".
      return string.Format("M:{0:F1}, SD:{1:F1} @ {2:F3}", Mean, StdDev, Time);
    }

    #endregion
  }
}
