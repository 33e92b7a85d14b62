using System;

namespace ELTENOR.Library
{

  /// <summary>
  /// Allows an action to be disabled by reference counting, ensuring a single attempted action to occur when it would otherwise be enabled.
  /// Potentially to set the final state from multiple children BEGUN calls.
  /// </summary>
  public class RefCountAction
  {
    public Action Action { get; }
    public bool IsAction { get { return Action != null; } }
    public int RefCount { get; private set; }
    /// <summary>
    /// Enabled only while no Disable is still open.
    /// </summary>
    public bool IsEnabled { get { return (RefCount == 0); } }
    public bool IsAttempted { get; private set; }

    public RefCountAction(Action action)
    {
      Action = action;
    }

    /// <summary>Call when another caller is ready to have the action complete/continue.
    /// Matches a disabled call. The last enable from multiple disables will performed any attempted action.
    /// Returns true if ref count has reached 0 AND an attempted action has been made.
    /// </summary>
    public bool Enable()
    {
      // An Enable with no matching Disable is ignored, so the count never goes negative.
      if (RefCount == 0) return false;

      if (--RefCount != 0) return false;
      // Any number of Run calls made while disabled collapse into one invoke here. The flag is
      // cleared before the invoke, so the action can call Run again.
      if (!IsAttempted) return false;
      IsAttempted = false;
      Action?.Invoke();
      return true;
    }

    /// <summary>Call when a caller is expecting to make changes which we don't want to invoke the target action with.
    /// Matches an enabled call. Next attempted call will be deferred until enabled.
    /// Delays invocation of the enclosed action as long as this is called until matched with corresponding Enable call (cummulative).
    /// </summary>
    public void Disable()
    {
      ++RefCount;
    }

    /// <summary>
    /// Disposing the returned object calls the matching Enable, which may run the deferred action.
    /// </summary>
    public IDisposable Protect()
    {
      Disable();
      return new DisposeAction(() => Enable());
    }

    /// <summary>
    /// If IsEnabled: immediately call the action.
    /// If !IsEnabled: hold until IsEnabled.
    /// </summary>
    /// <returns></returns>
    public bool Run()
    {
      if (!IsEnabled)
      {
        IsAttempted = true;
        return false;
      }
      IsAttempted = false;
      Action?.Invoke();
      return true;
    }

    public override string ToString()
    {
      return (IsEnabled ? "Enabled" : "Disabled" + (RefCount > 1 ? $" ({RefCount})" : "") + (IsAttempted ? " - Attempted" : "")) + (IsAction ? "" : " - NOOP");
    }

  }
}
