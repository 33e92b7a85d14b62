using System;
using System.Collections.Generic;

namespace ELTENOR.Library
{
    /// <summary>
    /// Compares sequences element by element; a sequence that is a prefix of the other sorts first.
    /// Elements of different types are compared by their text.
    /// </summary>
    public class EnumerableComparer<T> : IComparer<IEnumerable<T>>
    {
        public int Compare(IEnumerable<T> x, IEnumerable<T> y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            using (var ex = x.GetEnumerator())
            using (var ey = y.GetEnumerator())
            {
                while (true)
                {
                    bool hasX = ex.MoveNext(), hasY = ey.MoveNext();
                    if (!hasX || !hasY)
                        return hasX == hasY ? 0 : (hasX ? 1 : -1);
                    int result = CompareItems(ex.Current, ey.Current);
                    if (result != 0)
                        return result;
                }
            }
        }

        private static int CompareItems(T a, T b)
        {
            if (a != null && b != null && a.GetType() != b.GetType())
                return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
            return Comparer<T>.Default.Compare(a, b);
        }
    }
}
