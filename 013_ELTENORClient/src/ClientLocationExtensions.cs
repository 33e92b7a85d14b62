/*
 * Checks a location's service refs against offline upload storage. GetCheckedServiceRef picks the
 * first ref whose offline upload file exists, and GetIsUploadPending uses that ref to test the two
 * offline upload flags.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using ELTENOR.Library;
using ELTENOR.Model;




using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    public static class ClientLocationExtensions
    {
        public static string GetCheckedServiceRef(this ClientLocation location)
        {
            List<string> serviceRefs = location.GetServiceRefs();
            // A location with no ref list has no checked ref.
            if (serviceRefs == null) return null;
            foreach (var serviceRef in serviceRefs)
            {
                string path = ClientPersist.GetOfflineUploadPath(serviceRef);
                // Refs are tried in list order. A ref with a blank path or no file on disk is
                // skipped, and null means that no ref has a file.
                if (path.IsEmptyOrWhiteSpace() == false && File.Exists(path))
                {
                    return serviceRef;
                }
            }
            return null;
        }

        public static bool GetIsUploadPending(this ClientLocation location)
        {
            string serviceRef = GetCheckedServiceRef(location);
            // Without a checked ref, no upload can be pending.
            if (serviceRef.IsEmptyOrWhiteSpace() == true) return false;

            //~~

            if (ClientPersist.GetOfflineUploadFlag(serviceRef, true) == false 
                && ClientPersist.GetOfflineUploadFlag(serviceRef, false) == false)
            {
                return false;
            }

            //~~

            return true;
        }
    }
}
