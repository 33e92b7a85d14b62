/*
 * Reads a SamplePoint once, in the constructor, and records which optional groups it carries and a
 * count for each group, for use when laying out the CSV. All properties are get-only, so the
 * result is fixed after construction. A count stays zero when its group is absent, and the custom
 * name lists stay null then.
 */
using ELTENOR.Library;
using ELTENOR.Sample;
using ELTENOR.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace ELTENOR.ImportExport
{
  /// <summary>
  /// Determines the content of a forces CSV file
  /// </summary>
  public class CsvDataWriterConfig
  {
    /// <summary>
    /// Gets the sample point
    /// </summary>
    SamplePoint Point { get; }

    public bool IsX { get; }
    public bool IsY { get; }
    public bool IsCOP { get; }
    public bool IsOnlyZ { get; }

    public bool IsComponents { get; }
    public int ComponentsCount { get; }

    public bool IsCustom { get; }
    public int CustomCount { get; }
    public List<string> CustomLeftNames { get; }
    public List<string> CustomRightNames { get; }

    public bool IsAuxA { get; }
    public bool IsAuxAX { get; }
    public bool IsAuxAY { get; }
    public bool IsAuxACOP { get; }
    public int AuxACount { get; }

    public bool IsAuxB { get; }
    public bool IsAuxBX { get; }
    public bool IsAuxBY { get; }
    public bool IsAuxBCOP { get; }
    public int AuxBCount { get; }

    public bool IsAux { get; }

    public bool IsPerfGraphs { get; }

    public CsvDataWriterConfig(SamplePoint point, bool isPerfGraphs = false)
    {
      Point = point;

      IsX = point.HasXValues;
      IsY = point.HasYValues;
      IsCOP = point.HasCOPValues;
      // True only when none of X, Y or COP values are present.
      IsOnlyZ = !IsX && !IsY && !IsCOP;

      IsComponents = point.HasForceComponents;
      // The count is 8, plus 4 for X and 4 for Y; e.g. X and Y both present gives 16, neither
      // gives 8.
      if (IsComponents)
        ComponentsCount = 8 + (IsX ? 4 : 0) + (IsY ? 4 : 0);

      IsCustom = point.HasCustomComponents;
      if (IsCustom)
      {
        // Suffixes keep left and right names apart, and CustomCount is the sum of both list
        // lengths.
        CustomLeftNames = point.CustomLeft.Names.Select(n => n + " Left").ToList();
        CustomRightNames = point.CustomRight.Names.Select(n => n + " Right").ToList();
        CustomCount = CustomLeftNames.Count + CustomRightNames.Count;
      }

      IsAuxA = point.HasAuxA;
      if (IsAuxA)
      {
        IsAuxAX = point.ForceAuxA.HasXValue;
        IsAuxAY = point.ForceAuxA.HasYValue;
        IsAuxACOP = point.ForceAuxA.HasCOPValues;
        // Starts at 1 and adds 1 for X, 1 for Y and 2 for COP; e.g. X and COP present gives 4.
        AuxACount = 1 + (IsAuxAX ? 1 : 0) + (IsAuxAY ? 1 : 0) + (IsAuxACOP ? 2 : 0);
      }
      IsAuxB = point.HasAuxB;
      if (IsAuxB)
      {
        IsAuxBX = point.ForceAuxB.HasXValue;
        IsAuxBY = point.ForceAuxB.HasYValue;
        IsAuxBCOP = point.ForceAuxB.HasCOPValues;
        // Same rule as AuxACount, applied to ForceAuxB.
        AuxBCount = 1 + (IsAuxBX ? 1 : 0) + (IsAuxBY ? 1 : 0) + (IsAuxBCOP ? 2 : 0);
      }
      // True when either aux group is present.
      IsAux = IsAuxA || IsAuxB;


      // Passed through unchanged; false unless the caller sets it.
      IsPerfGraphs = isPerfGraphs;
    }
  }
}
