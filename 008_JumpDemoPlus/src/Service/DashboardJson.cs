/*
 * Flat snapshots of dashboard items and charts that keep only the result, limb, chart type and
 * multi flag from their sources; parameterless constructors let Newtonsoft.Json create instances
 * before filling properties.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using Newtonsoft.Json;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using System;

namespace JumpDemoPlus.Service
{
  public class DashboardItemJson
  {
    public Result Result { get; set; }
    public ResultLimb Limb { get; set; }

    public DashboardItemJson() { }
    /// <summary>
    /// Precondition: item and its Src must be non-null, since both are dereferenced.
    /// </summary>
    public DashboardItemJson(DashboardItem item)
    {
      Result = item.Src.Result;
      Limb = item.Src.ResultLimb;
    }

    public DashboardItemJson(DashboardSource src)
    {
      Result = src.Result;
      Limb = src.ResultLimb;
    }
  }

  public class DashboardChartJson
  {
    public DashboardChartEnum Type { get; set; }
    public Result Result { get; set; }
    public ResultLimb Limb { get; set; }
    public bool IsMulti { get; set; }

    public DashboardChartJson() { }
    public DashboardChartJson(DashboardChart chart)
    {
      Type = chart.Type;
      Result = chart.Src.Result;
      Limb = chart.Src.ResultLimb;
      IsMulti = chart.IsMulti;
    }
  }

}
