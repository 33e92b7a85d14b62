/*
 * Wraps names looked up through GetNamedResourceString, with an optional prefix and assembly, as
 * StringResource values.
 */
namespace ELTENOR.Library
{
  using System.Reflection;

  public class NamedStringResource : StringResource
  {
    public NamedStringResource (string name, string prefix = null, Assembly assembly = null) 
      : base(name.GetNamedResourceString(prefix, assembly)) {  }
  }

  public class DualNamedStringResource : StringResource
  {
    /// <summary>
    /// Each name uses its own prefix but both share one assembly, and the two results are joined by
    /// a single space.
    /// </summary>
    public DualNamedStringResource(string name1, string name2, string prefix1 = null, string prefix2 = null, Assembly assembly = null) 
      : base(name1.GetNamedResourceString(prefix1, assembly) + " " + name2.GetNamedResourceString(prefix2, assembly)) { }
  }
}
