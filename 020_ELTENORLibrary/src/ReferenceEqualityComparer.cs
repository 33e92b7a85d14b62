using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ELTENOR.Library
{
  /// <summary>Used to establish dictionaries of instances with no regard to IEquatable actions.</summary>
  public class ReferenceEqualityComparer<T> : IEqualityComparer<T>
  {
    /// <summary>
    /// A Dictionary using this comparer keys on object identity, ignoring any Equals or GetHashCode
    /// override.
    /// </summary>
    public bool Equals(T x, T y)
    {
      return ReferenceEquals(x, y);
    }

    public int GetHashCode(T obj)
    {
      // The identity-based hash, consistent with ReferenceEquals even when GetHashCode is
      // overridden.
      return RuntimeHelpers.GetHashCode(obj);
    }
  }

}
