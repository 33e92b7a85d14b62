/*
 * Configured by date range, JumpType and BatchCount before RequestDownload; BatchComplete carries
 * a List<Guid>.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;

namespace ELTENOR.Client
{
    public interface IClientDownloadTestService : IDisposable
    {
        DateTime FromDate { get; set; }

        DateTime? ToDate { get; set; }

        JumpType JumpType { get; set; }

        int BatchCount { get; set; }

        event ValueEventHandler<List<Guid>> BatchComplete;

        void RequestDownload();
    }
}
