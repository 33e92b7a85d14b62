/*
 * Supply trace sources by name: the named factory returns the shared instance from
 * TraceSource.GetCreate, and the no-op factory returns null, which callers must handle.
 */
using ELTENOR.Library.Interfaces;


namespace ELTENOR.Library.Utils
{
  public abstract class NamedTraceSourceFactory : ITraceSourceFactory
  {
    protected abstract string Name { get; }
    public TraceSource CreateTraceSource() { return TraceSource.GetCreate(Name); }
    public override string ToString() { return Name; }
  }

  public class NoTraceSourceFactory : ITraceSourceFactory
  {
    public TraceSource CreateTraceSource() { return null; }
  }

}
