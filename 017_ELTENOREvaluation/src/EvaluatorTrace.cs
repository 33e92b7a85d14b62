using ELTENOR.Library;

namespace ELTENOR.Evaluation
{
  public static class EvaluatorTrace
  {
    /// <summary>
    /// Gets the evaluator trace Source.
    /// </summary>
    public static TraceSource Source { get; } = TraceSource.GetCreate("ELTENOR.Evaluation");
  }
}
