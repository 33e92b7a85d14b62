/*
 * Configuration data for the client's service endpoints: a version number plus an array of
 * regions, each holding a code, a display name and base addresses for five services.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;

namespace LorreTra.ClientModel
{
    public class ApiConfig
    {
        public int Version { get; set; }
        public ApiRegionConfig[] Regions { get; set; }
    }

    public class ApiRegionConfig
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string IdentityApiBaseAddress { get; set; }
        public string TeamsApiBaseAddress { get; set; }
        public string PermissionsApiBaseAddress { get; set; }
        public string AthletesApiBaseAddress { get; set; }
        public string LorreTraDataServerBaseAddress { get; set; }
    }
}
