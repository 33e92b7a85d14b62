/*
 * Implements IPlatformName on top of an IDataService, always resolving by physical index. Unknown
 * indexes get a one-based name, prefixed "Platform-" before any physical platform list exists and
 * "Invalid-" after.
 */
using ELTENOR.Client;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using ELTENOR.Measurement;
using ELTENOR.Sample;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.Platform;
using System.Windows.Threading;


#region DataService<T>

namespace JumpDemoPlus.Service
{
    public partial class DataService
    {
        private class _PlatformName : JumpDemoPlus.Model.IPlatformName
        {
            private IDataService DataService { get; }

            public _PlatformName(IDataService dataService)
            {
                DataService = dataService;
            }

            public string GetPlatformName(int index)
            {
                // For example, index 2 with no known platform yields "Platform-3" before platforms
                // are listed and "Invalid-3" once they are.
                return DataService.GetPlatformName(index, physical:true, initUnknownPre: "Invalid-", bareUnknownPre:"Platform-");
            }

            public bool IsPlatformValid(int index)
            {
                return DataService.IsPlatformValid(index, physical: true);
            }
                    
            public PlatformPowerStatus GetPowerStatus(int index)
            {
                return DataService.GetPlatformPowerStatus(index, physical: true);
            }
        }
    }

}
#endregion DataService<T>
