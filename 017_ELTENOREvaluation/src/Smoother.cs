/*
 * Smooths, filters and cleans sampled force curves made of DataPoint samples that carry left,
 * right and combined values (ZLeft, ZRight, Z). SmoothCurve dispatches on SmoothingEnum to one of
 * the algorithms. Almost every algorithm first builds a new SampleList of copied DataPoints, then
 * changes only the copies, reading neighbours from the untouched input so earlier results never
 * feed into later points. The ResultLimb argument picks which of the three channels is smoothed;
 * the other channels are copied through. The Butterworth filter is reachable only through
 * LowPassFilter or a direct call, not through SmoothCurve.
 */
using ELTENOR.Model;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Evaluation
{
  public static class Smoother
  {
    /// <summary>
    /// Selects the algorithm that SmoothCurve runs; NoSmoothing and any undefined value return the
    /// input as is.
    /// </summary>
    public enum SmoothingEnum
    {
      NoSmoothing,
      Median,
      Average,
      Gaussian,
      RemoveDoubleTimePoints,
      Triangular,
      FlattenZero
    }

    #region API

    /// <summary>
    /// Every smoothing mode with a window (Median, Average, Gaussian) is called with a 50 ms
    /// half-range here. The threshold is used only by FlattenZero and Gaussian; other modes ignore
    /// it.
    /// </summary>
    public static ISampleList<DataPoint> SmoothCurve(ISampleList<DataPoint> curveToSmoothe, SmoothingEnum mode, ResultLimb coords, double samplingFrequency, double threshold = 100000d)
    {
      ISampleList<DataPoint> toReturn = null;

      switch (mode)
      {
        case SmoothingEnum.FlattenZero:
          toReturn = FlattenZero(curveToSmoothe, samplingFrequency, threshold);
          break;

        case SmoothingEnum.Median:
          toReturn = MedianSmoothing(curveToSmoothe, coords, samplingFrequency);
          break;

        case SmoothingEnum.Average:
          toReturn = AverageSmoothing(curveToSmoothe, coords, samplingFrequency);
          break;

        case SmoothingEnum.Gaussian:
          toReturn = GaussianBlur(curveToSmoothe, coords, samplingFrequency, 50, threshold);
          break;

        case SmoothingEnum.RemoveDoubleTimePoints:
          toReturn = RemoveDoubleTimePoints(curveToSmoothe);
          break;

        case SmoothingEnum.Triangular:
          toReturn = TriangularSmoothing(curveToSmoothe, coords);
          break;

        // This returns the caller's own list, not a copy, so later changes to the result also
        // change the input.
        case SmoothingEnum.NoSmoothing:
        default:
          toReturn = curveToSmoothe;
          break;
      }

      return toReturn;
    }

    /// <summary>
    /// Zeroes Z (the combined channel only) on a copy wherever it falls below zeroThreshold. Once
    /// inside a zeroed zone, points above the threshold keep being zeroed while a short look-ahead
    /// window still satisfies ForwardToBelowThreshold. Lists with fewer than two points come back
    /// as an unmodified copy.
    /// </summary>
    public static ISampleList<DataPoint> FlattenZero(ISampleList<DataPoint> curveToSmoothe, double samplingFrequency, double zeroThreshold)
    {
      int pointCount;
      SampleList<DataPoint> smoothedCurve;
      bool inZone;

      smoothedCurve = new SampleList<DataPoint>(curveToSmoothe.Select(dp => new DataPoint(dp.Time, dp.ZLeft, dp.ZRight, dp.Z)));

      if (curveToSmoothe.Count < 2)
      {
        return smoothedCurve;
      }

      // Look-ahead length in samples, for example 1000 Hz / 40 = 25 points; below 40 Hz it is 0.
      pointCount = ((int)samplingFrequency / 40);
      inZone = false;
      // iCount stops one short of the end, so the last point is never zeroed, and it also caps the
      // look-ahead window end.
      for (int iIndex = 0, iCount = smoothedCurve.Count - 1; iIndex < iCount; iIndex++)
      {
        DataPoint main = smoothedCurve[iIndex];

        if (main.Z < zeroThreshold)
        {
          main.Z = 0.0d;
          inZone = true;
        }
        else
        {
          // The window runs from the next point to iIndex + pointCount, clipped at iCount, and the
          // check only applies right after a below-threshold run.
          if (inZone && smoothedCurve.ForwardToBelowThreshold(zeroThreshold, iIndex + 1, Math.Min(iIndex + pointCount, iCount)) > 0)
          {
            main.Z = 0.0d;
          }
          else
          {
            // Leaving the zone means later above-threshold points are kept until Z drops below the
            // threshold again.
            inZone = false;
          }
        }
      }

      return smoothedCurve;
    }

    #endregion API

    #region Implementation

    /// <summary>
    /// Samples a Gaussian with the given sigma (in samples) centred on index size / 2; for size 51
    /// the peak is at index 25. The 1/(sqrt(2π)·sigma) factor cancels once Normalize divides by the
    /// sum.
    /// </summary>
    private static double[] CalculateGaussianWeights(int size, double sigma)
    {
      double[] weights = new double[size];
      int middle = size / 2;
      for (int i = 0; i < size; i++)
      {
        weights[i] = (1d / (Math.Sqrt(2d * Math.PI) * sigma)) * Math.Exp(-((double)(i - middle) * (i - middle)) / (2d * sigma * sigma));
      }
      return weights;
    }

    /// <summary>
    /// Scales the weights to sum to 1 so a blur keeps the signal level; a constant curve stays
    /// constant.
    /// </summary>
    private static double[] Normalize(double[] array)
    {
      double[] result;
      double total;

      result = new double[array.Length];
      total = 0.0;
      for (int i = 0; i < array.Length; i++)
      {
        total += array[i];
      }
      // With a zero sum the result stays all zeros, because new double arrays start at 0.
      if (total != 0.0)
      {
        for (int j = 0; j < array.Length; j++)
        {
          result[j] = array[j] / total;
        }
      }

      return result;
    }

    private static double[] CalculateNormalizedGaussianWeights(int size, double sigma)
    {
      return Normalize(CalculateGaussianWeights(size, sigma));
    }

    /// <summary>
    /// Weighted sum of the chosen channel around index, with weight i applied to sample index + i -
    /// size/2. Without renormalisation any skipped weights lower the sum, and an unknown limb gives
    /// 0.
    /// </summary>
    private static double GaussianProcessPoint(ISampleList<DataPoint> curve, int index, double[] weights, ResultLimb coords)
    {
      double total;
      int middle;

      total = 0.0d;
      middle = weights.Length / 2;

      for (int i = 0; i < weights.Length; i++)
      {
        int realIndex;
        realIndex = (index + i) - middle;

        // From GaussianBlur the window always stays inside the list, since it starts at least
        // rangeBeforeAfter points from either end and the kernel reaches only about half that far.
        if ((realIndex >= 0) && (realIndex < curve.Count))
        {
          switch (coords)
          {
            case ResultLimb.Left:
              total += curve[realIndex].ZLeft * weights[i];
              break;

            case ResultLimb.Right:
              total += curve[realIndex].ZRight * weights[i];
              break;

            case ResultLimb.Both:
              total += curve[realIndex].Z * weights[i];
              break;

            default:
              break;
          }
        }
      }

      return total;
    }

    /// <summary>
    /// Drops points whose Time equals that of the last kept point, so only runs of equal adjacent
    /// times collapse: times 0,0,1,1,0 become 0,1,0.
    /// </summary>
    public static ISampleList<DataPoint> RemoveDoubleTimePoints(ISampleList<DataPoint> curveToSmoothe)
    {
      SampleList<DataPoint> toReturn;
      DataPoint prevPoint;

      toReturn = new SampleList<DataPoint>(curveToSmoothe.Select(dp => new DataPoint(dp.Time, dp.ZLeft, dp.ZRight, dp.Z)));

      if (curveToSmoothe.Count < 2)
      {
        return toReturn;
      }

      // The copy is discarded here; for two or more points the result holds the input's own
      // DataPoint objects, not copies.
      toReturn.Clear();
      prevPoint = curveToSmoothe[0];
      toReturn.Add(prevPoint);

      for (int i = 1; i < curveToSmoothe.Count; i++)
      {
        DataPoint currentPoint;

        currentPoint = curveToSmoothe[i];
        if (prevPoint.Time != currentPoint.Time)
        {
          toReturn.Add(currentPoint);
          prevPoint = currentPoint;
        }
      }

      return toReturn;
    }

    /// <summary>
    /// Gaussian blur of one channel with sigma fixed at 2 samples. Only points whose combined Z is
    /// below smoothingThreshold are changed, whatever limb is chosen.
    /// </summary>
    public static ISampleList<DataPoint> GaussianBlur(ISampleList<DataPoint> curveToSmoothe, ResultLimb coords, double samplingFrequency, double rangeMS = 50, double smoothingThreshold = 100000)
    {
      int rangeBeforeAfter;
      double[] weights;
      SampleList<DataPoint> result;

      result = new SampleList<DataPoint>(curveToSmoothe.Select(dp => new DataPoint(dp.Time, dp.ZLeft, dp.ZRight, dp.Z)));

      // This count is the whole kernel length, not a half-width: 50 ms at 1000 Hz gives (int)50 +
      // 1 = 51 weights spanning ±25 samples.
      rangeBeforeAfter = ((int)(rangeMS * (0.001 * (double)samplingFrequency))) + 1;
      weights = CalculateNormalizedGaussianWeights(rangeBeforeAfter, 2);

      // The first and last rangeBeforeAfter points (51 in the example) keep their copied values.
      for (int i = rangeBeforeAfter; i < (curveToSmoothe.Count - rangeBeforeAfter); i++)
      {
        if (result[i].Z < smoothingThreshold)
        {
          switch (coords)
          {
            case ResultLimb.Left:
              result[i].ZLeft = GaussianProcessPoint(curveToSmoothe, i, weights, coords);
              break;

            case ResultLimb.Right:
              result[i].ZRight = GaussianProcessPoint(curveToSmoothe, i, weights, coords);
              break;

            case ResultLimb.Both:
              result[i].Z = GaussianProcessPoint(curveToSmoothe, i, weights, coords);
              break;

            default:
              break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Replaces one channel with the median of the 2r + 1 neighbouring samples, where r is rangeMS
    /// in samples; the other channels and Time come from the input point.
    /// </summary>
    public static ISampleList<DataPoint> MedianSmoothing(ISampleList<DataPoint> curveToSmoothe, ResultLimb coords, double samplingFrequency, double rangeMS = 50)
    {
      double time;
      List<double> neighborhood;
      double median;
      int rangeBeforeAfter;
      SampleList<DataPoint> result;

      result = new SampleList<DataPoint>(curveToSmoothe.Select(dp => new DataPoint(dp.Time, dp.ZLeft, dp.ZRight, dp.Z)));

      // 50 ms at 1000 Hz gives r = 50 and a 101-point window; the first and last r points are left
      // unchanged. At rates below 20 Hz r is 0 and the window is the point itself.
      rangeBeforeAfter = (int)(rangeMS * (0.001 * samplingFrequency));

      for (int i = rangeBeforeAfter; i < (curveToSmoothe.Count - rangeBeforeAfter); i++)
      {
        time = curveToSmoothe[i].Time;
        neighborhood = new List<double>();

        for (int j = -rangeBeforeAfter; j <= rangeBeforeAfter; j++)
        {
          switch (coords)
          {
            case ResultLimb.Left:
              neighborhood.Add(curveToSmoothe[i + j].ZLeft);
              break;

            case ResultLimb.Right:
              neighborhood.Add(curveToSmoothe[i + j].ZRight);
              break;
            case ResultLimb.Both:
              neighborhood.Add(curveToSmoothe[i + j].Z);
              break;
            default:
              break;
          }
        }

        neighborhood.Sort();
        // After sorting 2r + 1 values, index r is the middle one.
        median = neighborhood[rangeBeforeAfter];

        switch (coords)
        {
          case ResultLimb.Left:
            result[i] = new DataPoint(time, median, curveToSmoothe[i].ZRight, curveToSmoothe[i].Z);
            break;

          case ResultLimb.Right:
            result[i] = new DataPoint(time, curveToSmoothe[i].ZLeft, median, curveToSmoothe[i].Z);
            break;

          case ResultLimb.Both:
            result[i] = new DataPoint(time, curveToSmoothe[i].ZLeft, curveToSmoothe[i].ZRight, median);
            break;

          default:
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Weighted mean over five points with weights 1,2,3,2,1. The first two and the last two points
    /// keep their copied values.
    /// </summary>
    public static ISampleList<DataPoint> TriangularSmoothing(ISampleList<DataPoint> curveToSmoothe, ResultLimb coords)
    {
      SampleList<DataPoint> result;

      result = new SampleList<DataPoint>(curveToSmoothe.Select(dp => new DataPoint(dp.Time, dp.ZLeft, dp.ZRight, dp.Z)));

      for (int i = 2; i < curveToSmoothe.Count - 2; i++)
      {
        double median;

        median = 0;

        switch (coords)
        {
          case ResultLimb.Left:
            median += curveToSmoothe[i - 2].ZLeft;
            median += 2 * curveToSmoothe[i - 1].ZLeft;
            median += 3 * curveToSmoothe[i].ZLeft;
            median += 2 * curveToSmoothe[i + 1].ZLeft;
            median += curveToSmoothe[i + 2].ZLeft;
            // The weights sum to 9, so a spike 0,0,9,0,0 becomes 27/9 = 3 at its centre.
            median /= 9;

            result[i].ZLeft = median;
            break;

          case ResultLimb.Right:
            median += curveToSmoothe[i - 2].ZRight;
            median += 2 * curveToSmoothe[i - 1].ZRight;
            median += 3 * curveToSmoothe[i].ZRight;
            median += 2 * curveToSmoothe[i + 1].ZRight;
            median += curveToSmoothe[i + 2].ZRight;
            median /= 9;

            result[i].ZRight = median;
            break;

          case ResultLimb.Both:
            median += curveToSmoothe[i - 2].Z;
            median += 2 * curveToSmoothe[i - 1].Z;
            median += 3 * curveToSmoothe[i].Z;
            median += 2 * curveToSmoothe[i + 1].Z;
            median += curveToSmoothe[i + 2].Z;
            median /= 9;

            result[i].Z = median;
            break;

          default:
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Plain moving average of one channel over 2r + 1 points with r = rangeMS in samples (50 at
    /// 1000 Hz with the defaults); edge points within r of either end keep their values.
    /// </summary>
    public static ISampleList<DataPoint> AverageSmoothing(ISampleList<DataPoint> curveToSmoothe, ResultLimb coords, double samplingFrequency, double rangeMS = 50)
    {
      double time;
      double average;
      int rangeBeforeAfter;
      SampleList<DataPoint> result;

      result = new SampleList<DataPoint>(curveToSmoothe.Select(dp => new DataPoint(dp.Time, dp.ZLeft, dp.ZRight, dp.Z)));

      rangeBeforeAfter = (int)(rangeMS * (0.001 * samplingFrequency));

      for (int i = rangeBeforeAfter; i < (curveToSmoothe.Count - rangeBeforeAfter); i++)
      {
        time = curveToSmoothe[i].Time;
        average = 0;

        switch (coords)
        {
          case ResultLimb.Left:
            for (int j = -rangeBeforeAfter; j <= rangeBeforeAfter; j++)
            {
              average += curveToSmoothe[i + j].ZLeft;
            }
            break;

          case ResultLimb.Right:
            for (int j = -rangeBeforeAfter; j <= rangeBeforeAfter; j++)
            {
              average += curveToSmoothe[i + j].ZRight;
            }
            break;


          case ResultLimb.Both:
            for (int j = -rangeBeforeAfter; j <= rangeBeforeAfter; j++)
            {
              average += curveToSmoothe[i + j].Z;
            }
            break;
        }

        // The divisor is the window length, for example 101 for r = 50.
        average /= (rangeBeforeAfter * 2 + 1);

        switch (coords)
        {
          case ResultLimb.Left:
            result[i] = new DataPoint(time, average, curveToSmoothe[i].ZRight, curveToSmoothe[i].Z);
            break;

          case ResultLimb.Right:
            result[i] = new DataPoint(time, curveToSmoothe[i].ZLeft, average, curveToSmoothe[i].Z);
            break;

          case ResultLimb.Both:
            result[i] = new DataPoint(time, curveToSmoothe[i].ZLeft, curveToSmoothe[i].ZRight, average);
            break;

          default:
            break;
        }
      }

      return result;
    }

    #region LOW/HIGH PASS FILTER

    /// <summary>
    /// Runs Butterworth on a copy so the caller's curve stays unchanged.
    /// </summary>
    public static ISampleList<DataPoint> LowPassFilter(ISampleList<DataPoint> curveToSmoothe, ResultLimb coords, double samplingFrequency, double CutOff)
    {
      SampleList<DataPoint> toReturn;

      toReturn = new SampleList<DataPoint>(curveToSmoothe.Select(dp => new DataPoint(dp.Time, dp.ZLeft, dp.ZRight, dp.Z)));

      Butterworth(toReturn, coords, samplingFrequency, CutOff);

      return toReturn;
    }

    /// <summary>
    /// Second-order low-pass Butterworth, run forwards and then backwards so its phase shifts
    /// cancel, written in place into the chosen channel. A null curve or a zero CutOff leaves the
    /// data unchanged.
    /// </summary>
    public static void Butterworth(ISampleList<DataPoint> curveToSmoothe, ResultLimb limb, double samplingFrequency, double CutOff)
    {
      if (curveToSmoothe == null)
      {
        return;
      }

      if (CutOff == 0)
      {
        return;
      }

      // length is the index of the last point. Slots 2 to length+1 of data hold points 0 to
      // length-1, and two slots of padding at each end hold copies of the first and last values.
      int length = curveToSmoothe.Count - 1;
      double[] data = new double[length + 4];

      for (int i = 0; i < length; i++)
      {
        data[2 + i] = curveToSmoothe[i].GetLimbForce(limb);
      }

      data[1] = data[0] = curveToSmoothe[0].GetLimbForce(limb);
      data[length + 3] = data[length + 2] = curveToSmoothe[length].GetLimbForce(limb);

      // Cawc is tan(π·CutOff/samplingFrequency), the prewarped cutoff; for 10 Hz at 1000 Hz it is
      // about 0.0314, giving C0 ≈ 0.00094.
      double Cawc = Math.Tan(CutOff * 3.14159265358979 / samplingFrequency);
      double C0 = Cawc * Cawc / (1 + 1.414213562 * Cawc + Cawc * Cawc);
      double C1 = 2 * C0;
      double C2 = C0;
      double C3 = C1 / (Cawc * Cawc);
      double C4 = -2.0 * C0 + C3;
      // C4 and C5 are the feedback terms and are added as they stand. 1 - C4 - C5 equals 4·C0 = C0
      // + C1 + C2, so the gain at zero frequency is 1 and a constant curve passes unchanged.
      double C5 = 1.0 - 2.0 * C0 - C3;

      double[] dataLow = new double[length + 4];
      // Seeding the output history with the first value avoids a start-up transient when the curve
      // begins away from zero.
      dataLow[0] = dataLow[1] = curveToSmoothe[0].GetLimbForce(limb);

      for (long Iidx = 2; Iidx < length + 2; Iidx++)
      {
        dataLow[Iidx] = C0 * data[Iidx] + C1 * data[Iidx - 1] + C2 * data[Iidx - 2] + C4 * dataLow[Iidx - 1] + C5 * dataLow[Iidx - 2];
      }

      double[] BandPass;

      // Repeating the last forward output as padding gives the backward pass a settled starting
      // state.
      dataLow[length + 3] = dataLow[length + 2] = dataLow[length + 1];

      BandPass = new double[length + 2];
      BandPass[length] = dataLow[length + 2];
      BandPass[length + 1] = dataLow[length + 3];

      // -Iidx runs from length-1 down to 0, so this is the same recursion applied in reverse
      // order; dataLow[k + 2] lines up with sample k.
      for (long Iidx = -length + 1; Iidx <= 0; Iidx++)
      {
        BandPass[-Iidx] = C0 * dataLow[-Iidx + 2] + C1 * dataLow[-Iidx + 3] + C2 * dataLow[-Iidx + 4] + C4 * BandPass[-Iidx + 1] + C5 * BandPass[-Iidx + 2];
      }

      // Only points 0 to length-1 are written; the last point and any limb other than Left, Right
      // or Both stay as they were.
      for (int Iidx = 0; Iidx < length; Iidx++)
      {
        switch (limb)
        {
          case ResultLimb.Left:
            curveToSmoothe[Iidx].ZLeft = BandPass[Iidx];
            break;
          case ResultLimb.Right:
            curveToSmoothe[Iidx].ZRight = BandPass[Iidx];
            break;
          case ResultLimb.Both:
            curveToSmoothe[Iidx].Z = BandPass[Iidx];
            break;
          default:
            break;
        }
      }
    }

    #endregion LOW/HIGH PASS FILTER

    #endregion Implementation
  }

}
