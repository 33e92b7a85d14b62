namespace ELTENOR.Sample
{
  /// <summary>
  /// Interface to actions (events) described in a force-plate recording.
  /// </summary>
  public interface ISampleAction : ISample
  {
    /// <summary>
    /// Gets the name of this action.
    /// </summary>
    string Name { get; } 

    /// <summary>
    /// Gets the value (state) indicating whether the action indicates
    /// a start of the output, as opposed to a stop.
    /// </summary>
    bool IsStart { get; }

    /// <summary>
    /// Gets the value (state) indicating whether the action indicates
    /// a stop of the output, as opposed to a start.
    /// </summary>
    bool IsStop { get; }

    /// <summary>
    /// Gets the value (state) indicating that this action is
    /// the very first one in the file. The action need not be a
    /// start action.
    /// </summary>
    bool IsFirst { get; }

    /// <summary>
    /// Gets the value (state) indicating that this action is
    /// the very last one in the file. The action need not be a
    /// stop action.
    /// </summary>
    bool IsLast { get; }
  }
}
