/*
 * Holds one container's key, blob count, agency and URL, replacing a null or empty agency or URL
 * with UNKNOWN. The parameterless constructor marks an entry as new.
 */
using DALRINOR.Common.Extensions.PCL;

namespace VELVATEC.Common.AzureStorage
{
    public class ContainerInfo
    {
        /// <summary>
        /// UpdateContainerMetadata treats this placeholder as no value and removes the metadata
        /// key.
        /// </summary>
        public static readonly string UNKNOWN = "{unknown}";

        public string Agency { get; set; }

        public bool IsNew { get; internal set; }

        /// <summary>
        /// Fixed at construction; changes to the container do not update it.
        /// </summary>
        public int ItemCount { get; private set; }

        public string Key { get; set; }

        public string URL { get; set; }

        public ContainerInfo(string key, int itemCount, string agency, string url)
        {
            Key = key;
            ItemCount = itemCount;

            if (agency.IsNullOrEmpty())
            {
                agency = UNKNOWN;
            }
            Agency = agency;

            if (url.IsNullOrEmpty())
            {
                url = UNKNOWN;
            }
            URL = url;
        }

        public ContainerInfo()
        {
            IsNew = true;
        }
    }
}
