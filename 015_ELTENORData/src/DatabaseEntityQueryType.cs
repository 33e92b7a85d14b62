using System.Data.SqlServerCe;
using System.Data.Linq;

using ELTENOR.Model;
using ELTENOR.ImportExport;
using ELTENOR.Data.Properties;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.Sample;

namespace ELTENOR.Data
{
    /// <summary>
    /// Indicates the type of entity query used to select which entities 
    /// will be returned in an entity query.
    /// </summary>
    public enum DatabaseEntityQueryType
    {
        /// <summary>
        /// IsSync covers All and Incremental, and IsFiltered covers the last four types. None
        /// returns nothing.
        /// </summary>
        None,
        All, // all for entity type given
        Incremental, // all for entity type given, after or order (i.e. only later additions)
        Athletes, // tests for athletes given
        Tests, // athletes for tests given
        Remote, // local test given remote athlete Id, local athlete given remote athlete Ids, sets for remote trials, etc...
        Local // remote tests given local athlete Ids, remote athletes given local test id, remote trials given remote set id, etc...
    }
}
