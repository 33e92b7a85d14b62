using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Joins the plate information services of several providers; the services are taken once,
    /// in the order given, when the instance is made.
    /// </summary>
    public class CombinedPlateInfoService : IPlateInfoService
    {
        private readonly IPlateInfoService[] _services;

        public CombinedPlateInfoService(IEnumerable<IPlateInfoService> services)
        {
            _services = services?.Where(s => s != null).ToArray() ?? new IPlateInfoService[0];
            PlateInfoList = _services.SelectMany(s => s.PlateInfoList ?? new IPlateInfo[0]).ToArray();
        }

        /// <summary>
        /// Gets the plates of all the services, in service order.
        /// </summary>
        public IPlateInfo[] PlateInfoList { get; }

        /// <summary>
        /// The first service that knows the lookup string answers.
        /// </summary>
        public IPlateInfo GetPlateInfo(string lookupString)
        {
            foreach (var service in _services)
            {
                var plateInfo = service.GetPlateInfo(lookupString);
                if (plateInfo != null)
                    return plateInfo;
            }
            return null;
        }
    }
}
