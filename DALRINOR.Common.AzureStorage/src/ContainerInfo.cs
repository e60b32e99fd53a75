/*
 * Holds one storage container's key, blob count, agency and URL; the four-argument constructor
 * stores UNKNOWN for a null or empty agency or URL, and the parameterless one only sets IsNew.
 */
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.AzureStorage {
	public class ContainerInfo {
		public static readonly string UNKNOWN = "{unknown}";

		public string Agency { get; set; }
		public bool IsNew { get; internal set; }
		/// <summary>
		/// Set only by the four-argument constructor, so it stays 0 after the parameterless one.
		/// </summary>
		public int ItemCount { get; private set; }
		public string Key { get; set; }
		public string URL { get; set; }

		public ContainerInfo(string key, int itemCount, string agency, string url) {
			Key = key;
			ItemCount = itemCount;

			if(agency.IsNullOrEmpty()) {
				agency = UNKNOWN;
			}

			Agency = agency;

			if(url.IsNullOrEmpty()) {
				url = UNKNOWN;
			}

			URL = url;
		}

		public ContainerInfo() {
			IsNew = true;
		}
	}
}
