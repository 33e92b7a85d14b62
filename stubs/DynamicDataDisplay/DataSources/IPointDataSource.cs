// Stand-in for DynamicDataDisplay's IPointDataSource (a WPF chart renderer, not served), written
// from this project's callers (026 JumpGraphPoints): a source of chart points that tells its graph
// when they change.
using System;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        event EventHandler DataChanged;
    }
}
