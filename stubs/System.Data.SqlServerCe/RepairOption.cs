// Stand-in for SQL Server Compact (System.Data.SqlServerCe) that hands the work to SQLite: how
// SqlCeEngine.Repair treats damaged rows.
namespace System.Data.SqlServerCe
{
    public enum RepairOption
    {
        RecoverAllPossibleRows
    }
}
