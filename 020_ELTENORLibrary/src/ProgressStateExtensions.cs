/*
 * Sorts ProgressState values into overlapping groups for callers that react to a state; Success
 * counts both as a message and as done.
 */
namespace ELTENOR.Library
{
  public static class ProgressStateExtensions
  {
    public static bool IsMessage(this ProgressState self)
    {
      return self == ProgressState.Error || self == ProgressState.Warning || self == ProgressState.Success || self == ProgressState.Cancel;
    }
    public static bool IsDone(this ProgressState self)
    {
      // The default enum value counts as done, so a state that was never set reads as finished.
      return self == ProgressState.Done || self == ProgressState.Success || self == default(ProgressState) || self == ProgressState.Reset || self == ProgressState.None;
    }
    public static bool IsContinueable(this ProgressState self)
    {
      return self == ProgressState.Pending || self == ProgressState.Continue || self == ProgressState.Update || self == ProgressState.Info;
    }
    public static bool IsErrorWarningCancel(this ProgressState self)
    {
      // Same set as IsMessage without Success.
      return self == ProgressState.Error || self == ProgressState.Warning || self == ProgressState.Cancel;
    }
  }
}
