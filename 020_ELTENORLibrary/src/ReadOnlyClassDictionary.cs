using System.Collections.Generic;

namespace ELTENOR.Library
{
  /// <summary>
  /// Using returned values only, hides any mutating interface.
  /// Provides safe access to a dictionary whose values' type is required to define the default value
  /// ...not sure if there's a way to provide this but allow mutation of the contents, use with caution.
  /// </summary>
  public class ReadOnlyClassDictionary<TKey, TValue> where TValue : class
  {
    /// <summary>
    /// Wraps the caller's dictionary without copying it, so later changes by the owner show
    /// through.
    /// </summary>
    private Dictionary<TKey, TValue> _dictionary;

    public ReadOnlyClassDictionary(Dictionary<TKey, TValue> dictionary)
    {
      _dictionary = dictionary;
    }

    public int Count { get { return _dictionary.Count; } }
    
    public IEnumerable<TValue> Values { get { return _dictionary.Values; } }

    public TValue this[TKey key]
    {
      get
      {
        // A missing key gives null instead of throwing; a stored null reads the same as a missing
        // key. A null key still throws.
        return (_dictionary.TryGetValue(key, out var ret)) ? ret : null;
      }
    }
  }
}
