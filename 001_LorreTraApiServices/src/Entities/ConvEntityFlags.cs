using System;

namespace LorreTra.ApiServices.Entities
{
    /// <summary>
    /// How a server record is converted: Load marks it as loaded (else matched), Embedded builds
    /// the embedded children (a test's trials) into the record, Data also converts their data
    /// (trial results).
    /// </summary>
    [Flags]
    public enum ConvEntityFlags
    {
        None = 0,
        Load = 1,
        Embedded = 2,
        Data = 4,
    }
}
