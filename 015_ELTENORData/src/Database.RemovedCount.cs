/*
 * Counts stored data-update rows with action 3 or 11 that belong to the query's non-embedded
 * tables, optionally only those after a given update order.
 */
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.SqlTypes;
using System.IO.MemoryMappedFiles;
using System.Linq;

namespace ELTENOR.Data
{
	public partial class Database : IDisposable
	{
		public int GetDataUpdateEntityRemovedCount(DatabaseEntityQueryInput input)
		{
			// Empty and filtered queries report zero removals without touching the database.
			if (input.IsNone) { return 0; }
			if (input.IsFiltered) { return 0; }
			var tables = input.NonEmbeddedTables;
			var after_order = input.AfterOrder;

			using var _ = ProtectDB(false, false);
			// A negative after_order counts every order; for example, 5 counts only rows with
			// UpdateOrder 6 and above.
			return after_order >= 0
				? DB.DataUpdates.Where(u => (u.Action == 3 || u.Action == 11) && u.UpdateOrder > after_order && tables.Contains(u.Table)).Select(u => u.Action).Count()
				: DB.DataUpdates.Where(u => (u.Action == 3 || u.Action == 11) && tables.Contains(u.Table)).Select(u => u.Action).Count();
		}
	}
}
