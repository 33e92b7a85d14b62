/*
 * Plain data holder with no logic: for one athlete (by Guid), jump type and result term, it
 * carries a trial count with min, max, average, StdDev and CoV values.
 */
using System;

namespace ELTENOR.Model;

public class BaselineResult
{
    public Guid AthleteId { get; set; }
    public JumpType JumpType { get; set; }
    public ResultTerm ResultTerm { get; set; }
    public int TrialCount { get; set; }
    public double MinResult { get; set; }
    public double MaxResult { get; set; }
    public double AverageResult { get; set; }
    public double StdDev { get; set; }
    public double CoV { get; set; }
}
