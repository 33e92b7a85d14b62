using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ELTENOR.Library;

namespace ELTENOR.Data
{
	/// <summary>
	/// This static class provides LINQ extension methods for the active database class.
	/// </summary>
	public static class DatabaseLinqExtensions
	{
		#region Set filtering

		/// <summary>
		/// Returns the records within a queryable collection that have a value from a collection of values.
		///	This is a LINQ ANY test for certain values.
		///	See http://stackoverflow.com/q/106415 for a discussion of this technique.
		/// </summary>
		/// <typeparam name="TSource">The type of the queryable collection</typeparam>
		/// <typeparam name="TKey">The type of the key to compare.</typeparam>
		/// <param name="source">The queryable collection.</param>
		/// <param name="from">The collection of values to look for.</param>
		/// <param name="toKey">A function to extract the key comparison value from a source record.</param>
		/// <returns>The sub-set of records with values contained within.</returns>
		public static IEnumerable<TSource> WhereContains<TSource, TKey>(this IQueryable<TSource> source,
			ISet<TKey> from, Func<TSource, TKey> toKey)
		{
			// AsEnumerable moves filtering into memory, so every source row is fetched and toKey
			// runs as a delegate rather than being translated into the query. Rows are read only
			// when the result is enumerated.
			return source.AsEnumerable().Where(item =>
				{
					TKey key = toKey.Invoke(item);
					return from.Contains(key);
				});
		}

		/// <summary>
		/// Returns the records within a queryable collection that have a value from a collection of values.
		///	This is a LINQ ANY test for certain values.
		///	See http://stackoverflow.com/q/106415 for a discussion of this technique.
		/// </summary>
		/// <typeparam name="TSource">The type of the queryable collection</typeparam>
		/// <typeparam name="TKey">The type of the key to compare.</typeparam>
		/// <param name="source">The queryable collection.</param>
		/// <param name="from">The collection of values to look for.</param>
		/// <param name="toKey">A function to extract the key comparison value from a source record.</param>
		/// <returns>The sub-set of records with values contained within.</returns>
		public static IEnumerable<TSource> WhereContains<TSource, TKey>(
			this IQueryable<TSource> source, IList<TKey> from, Func<TSource, TKey> toKey)
		{
			// The list is turned into a set so each membership test is a hash lookup rather than a
			// list scan; duplicate keys in the list collapse to one entry.
			return WhereContains(source, from.ToHash(), toKey);
		}

		/// <summary>
		/// The keys themselves are the records here, so no key selector is needed; like
		/// WhereContains, the filtering happens in memory after AsEnumerable.
		/// </summary>
		public static IEnumerable<TSource> WhereContains<TSource, TKey>(
			this IEnumerable<TSource> source, IList<TKey> from, Func<TSource, TKey> toKey)
		{
			// The same in-memory filter for a query already typed as a sequence.
			return WhereContains(source.AsQueryable(), from, toKey);
		}

		public static IEnumerable<TKey> WhereContainsKey<TKey>(this IQueryable<TKey> source, ISet<TKey> from)
		{
			// An empty set yields an empty result, because Contains never matches.
			return source.AsEnumerable().Where(key => 
			{
				return from.Contains(key);
			});
		}

		#endregion
	}
}
