using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Common.AzureStorage {
	/// <summary>
	///  This class provides an API to Microsoft Azure Storage.
	/// </summary>
	public class AzureStorageHelper {
		/// <summary>
		/// Every storage call builds a new service client from this string; it is never null once
		/// the constructor has run.
		/// </summary>
		private string _ConnectionString;
		/// <summary>
		/// Filled only by GetBlobList, keyed by full blob name. The download and metadata methods
		/// rely on it, so a later listing of another container replaces what they see.
		/// </summary>
		private Dictionary<string, BlobClient> _BlobClientList;
		/// <summary>
		/// Container key of an unfiltered listing held in _BlobClientList; null after a filtered
		/// listing.
		/// </summary>
		private string _BlobClientListContainerKey;
		/// <summary>
		/// Stays null until RetrieveContainerInfoList runs; the create and update methods change it
		/// only after that.
		/// </summary>
		private BindingList<ContainerInfo> _ContainerInfoList;

		/// <summary>
		///  Return an error message appropriate for the failed container key,
		///  string.Empty if the key is valid.
		/// </summary>
		/// <param name="key"></param>
		public static string ValidateContainerKeyFormat(string key) {
			var errorMsg = "* Key must start with a letter or number.\r\n" +
				"* Key can contain only letters, numbers or the dash (-) character.\r\n"+
				"* All letters must be lowercase.\r\n" +
				"* Key must be from 3 through 63 characters long\r\n" +
				"* Consecutive dashes are not permitted";
			bool isValid = true;

			// Length is checked before the regex, so "ab" fails even though its characters are
			// allowed. A null key throws here rather than returning a message.
			if(key.ToLower() != key || key.Contains("--") || key.Length < 3 || key.Length > 63 || key.StartsWith("-")) {
				isValid = false;
			}
			else {
				// Only lowercase letters, digits and dashes pass; for example "my-key1" is valid
				// and "my_key" is not.
				var regex = new Regex(@"^[a-z0-9-]*$");
				var match = regex.Match(key);

				isValid = match.Success;
			}

			return (isValid ? string.Empty : errorMsg);
		}

		/// <summary>
		///  Initializes the class with the required connection string value.
		/// </summary>
		/// <param name="connectionString"></param>
		public AzureStorageHelper(string connectionString) {
			if(connectionString == null) {
				throw new ArgumentNullException("connectionString", "Parameter 'connectionString' can not be null.");
			}

			_ConnectionString = connectionString;
		}

		/// <summary>
		/// The container must not exist yet, because CreateAsync fails on an existing name.
		/// Metadata is set in a second call after creation.
		/// </summary>
		public async Task CreateContainer(string key, string agency, string salesforceURL) {
			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(key);

			await container.CreateAsync();

			var metadata = new Dictionary<string, string>() { { "Agency", agency }, { "sf_url", salesforceURL } };

			await container.SetMetadataAsync(metadata);

			var info = new ContainerInfo(key, 0, agency, salesforceURL);

			// The cached list gets an item count of 0, and a missing agency or URL becomes UNKNOWN
			// through the ContainerInfo constructor.
			_ContainerInfoList?.Add(info);
		}

		public void CreateContainer(ContainerInfo info) {
			// The task is waited on off the caller's context, so this returns after the container
			// exists, its errors reach the caller, and a UI thread caller does not deadlock.
			Task.Run(() => CreateContainer(info.Key, info.Agency, info.URL)).GetAwaiter().GetResult();
		}

		public void CreateContainer(string key, string agency) {
			Task.Run(() => CreateContainer(key, agency, string.Empty)).GetAwaiter().GetResult();
		}

		public void CreateContainer(string key) {
			// With no agency given, the container is tagged "DALRINOR" rather than UNKNOWN.
			Task.Run(() => CreateContainer(key, "DALRINOR", string.Empty)).GetAwaiter().GetResult();
		}

		public bool ContainerKeyIsValid(string key) {
			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(key);

			// Returns whether the container exists; it does not check the key format. This blocks
			// the calling thread until the service answers.
			return container.ExistsAsync().Result;
		}

		public void DeleteContainer(string key) {
			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(key);

			if(container.ExistsAsync().Result) {
				// The delete is waited on, so its errors reach the caller.
				container.DeleteAsync().GetAwaiter().GetResult();
			}
		}

		public void DeleteContainer(ContainerInfo info) {
			DeleteContainer(info.Key);
		}

		public async Task DeleteFileFromContainer(string containerKey, string fileName) {
			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(containerKey);
			var blob = container.GetBlobClient(fileName);

			await blob.DeleteIfExistsAsync();
		}

		/// <summary>
		///  This method retrieves the specified file from the storage container.
		/// </summary>
		/// <param name="containerKey"></param>
		/// <param name="fileName"></param>
		/// <param name="destinationPath"></param>
		public async Task DownloadFileFromContainer(string containerKey, string fileName, string destinationPath) {
			// The cached list is rebuilt when it is null or does not hold an unfiltered listing of
			// this container, and a file missing from it gives "Invalid file name".
			if(_BlobClientList == null || _BlobClientListContainerKey != containerKey) {
				await GetBlobList(containerKey);
			}

			if(!_BlobClientList.ContainsKey(fileName)) {
				throw new ArgumentException("Invalid file name");
			}

			Trace.WriteLine("Downloading " + fileName, typeof(AzureStorageHelper).Name);

			if(!Directory.Exists(destinationPath)) {
				Directory.CreateDirectory(destinationPath);
			}

			var blob = _BlobClientList[fileName];
			var localFileName = Path.Combine(destinationPath, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(localFileName));

			// Any existing local file is removed first, so the download replaces it completely.
			if(File.Exists(localFileName)) {
				File.Delete(localFileName);
			}

			using(var fileStream = File.OpenWrite(localFileName)) {
				await blob.DownloadToAsync(fileStream);
			}
		}

		private BlobServiceClient GetBlobClient() {
			try {
				return new BlobServiceClient(_ConnectionString);
			}
			catch(Exception ex) {
				// A malformed connection string shows up here on first use, not in the
				// constructor.
				throw new Exception("Exception connecting to cloud storage", ex);
			}
		}

		/// <summary>
		///  Get a list of blobs that exist for a given container key
		///  with a specific extension on the end. (wmv for instance)
		/// </summary>
		/// <param name="containerKey"></param>
		/// <param name="extension"></param>
		public async Task<List<string>> GetBlobList(string containerKey, string extension) {
			// Accepts "wmv" or ".wmv". The comparison with Path.GetExtension ignores case, so
			// ".WMV" also matches.
			if(!extension.IsNullOrEmpty() && extension[0] != '.') {
				extension = "." + extension;
			}

			// The shared cache is replaced on every call, even when an extension filter leaves
			// only some of the blobs in it.
			_BlobClientList = new Dictionary<string, BlobClient>();
			_BlobClientListContainerKey = null;

			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(containerKey);

			await foreach(var item in GetAllBlobs(container)) {
				if(extension.IsNullOrEmpty() || Path.GetExtension(item.Name).EqualsIgnoreCase(extension)) {
					_BlobClientList.Add(item.Name, item);
				}
			}

			_BlobClientListContainerKey = extension.IsNullOrEmpty() ? containerKey : null;

			return _BlobClientList.Keys.ToList();
		}

		private async IAsyncEnumerable<BlobClient> GetAllBlobs(BlobContainerClient container) {
			var items = container.GetBlobsAsync();

			await foreach(var item in items) {
				var blob = container.GetBlobClient(item.Name);

				yield return blob;
			}
		}

		/// <summary>
		/// Pages through every blob in the container, so the time it takes grows with the number of
		/// blobs.
		/// </summary>
		private async Task<int> GetBlobCount(string containerKey) {
			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(containerKey);
			var count = 0;
			var items = container.GetBlobsAsync();

			await foreach(var item in items) {
				count++;
			}

			return count;
		}

		public async Task<IDictionary<string, string>> GetMetadata(string blobName) {
			BlobClient blob = null;

			// Looks the name up only in the cached list. If the name is not there, blob stays null
			// and the next line throws.
			await Task.Run(() => _BlobClientList.TryGetValue(blobName, out blob));

			var properties = await blob.GetPropertiesAsync();

			return properties.Value.Metadata;
		}

		/// <summary>
		///  Get a list of blobs that exist for a given container key.
		/// </summary>
		/// <param name="containerKey"></param>
		public async Task<List<string>> GetBlobList(string containerKey) {
			var blobs = await GetBlobList(containerKey, string.Empty);

			return blobs;
		}

		/// <summary>
		///  Get a list of containers that exist in the Azure storage account.
		/// </summary>
		public async Task<BindingList<ContainerInfo>> RetrieveContainerInfoList() {
			if(_ContainerInfoList == null) {
				_ContainerInfoList = new BindingList<ContainerInfo>();

				// Builds the client directly instead of going through GetBlobClient, so a
				// connection error here is not wrapped.
				var blobClient = new BlobServiceClient(_ConnectionString);
				var containerQueryPages = blobClient.GetBlobContainersAsync(BlobContainerTraits.Metadata).AsPages();

				await foreach(var page in containerQueryPages) {
					foreach(BlobContainerItem container in page.Values) {
						var key = container.Name;
						var agency = string.Empty;
						var url = string.Empty;

						// Keys match without regard to case, because the platform can return
						// metadata names in a different case than "Agency" was set.
						foreach(var pair in container.Properties.Metadata) {
							if(pair.Key.EqualsIgnoreCase("agency")) {
								agency = pair.Value;
							}
							else if(pair.Key.EqualsIgnoreCase("sf_url")) {
								url = pair.Value;
							}
						}

						// One full listing per container, so the first call grows with the total
						// number of blobs in the account. Later calls return the cached list.
						var itemCount = await GetBlobCount(key);
						var info = new ContainerInfo(key, itemCount, agency, url);

						_ContainerInfoList.Add(info);
					}
				}
			}

			return _ContainerInfoList;
		}

		public void UpdateContainerMetadata(string key, string agency, string salesforceURL) {
			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(key);
			var properties = container.GetProperties();

			// UNKNOWN or empty removes the key instead of storing the placeholder text.
			if(agency.EqualsIgnoreCase(ContainerInfo.UNKNOWN) || agency.IsNullOrEmpty()) {
				properties.Value.Metadata.Remove("Agency");
			}
			else {
				properties.Value.Metadata["Agency"] = agency;
			}

			if(salesforceURL.EqualsIgnoreCase(ContainerInfo.UNKNOWN) || salesforceURL.IsNullOrEmpty()) {
				properties.Value.Metadata.Remove("sf_url");
			}
			else {
				properties.Value.Metadata["sf_url"] = salesforceURL;
			}

			// Writing back the full dictionary keeps any other metadata keys the container already
			// had.
			container.SetMetadata(properties.Value.Metadata);

			if(_ContainerInfoList != null) {
				var info = _ContainerInfoList.Where(c => c.Key.EqualsIgnoreCase(key)).FirstOrDefault();

				if(info != null) {
					if(agency.IsNullOrEmpty()) {
						agency = ContainerInfo.UNKNOWN;
					}

					info.Agency = agency;

					if(salesforceURL.IsNullOrEmpty()) {
						salesforceURL = ContainerInfo.UNKNOWN;
					}

					info.URL = salesforceURL;
				}
			}
		}

		public void UpdateContainerMetadata(ContainerInfo info) {
			UpdateContainerMetadata(info.Key, info.Agency, info.URL);
		}

		/// <summary>
		///  This method uploads a file to a azure storage container using the path given
		///  NOTE: Make sure that there is a container already created.
		/// </summary>
		/// <param name="containerKey"></param>
		/// <param name="fileToUpload"></param>
		/// <param name="blobMetadata"></param>
		public async Task UploadFileToContainer(string containerKey, string fileToUpload, Dictionary<string, string> blobMetadata) {
			if(blobMetadata == null) {
				blobMetadata = new Dictionary<string, string>();
			}

			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(containerKey);

			Trace.WriteLine("Blob Name: " + Path.GetFileName(fileToUpload), typeof(AzureStorageHelper).Name);

			var blockBlob = container.GetBlobClient(Path.GetFileName(fileToUpload));

			using(var fileStream = File.OpenRead(fileToUpload)) {
				await blockBlob.UploadAsync(fileStream, true);
			}

			if(blobMetadata.Any()) {
				await blockBlob.SetMetadataAsync(blobMetadata);
			}
		}

		public async Task DownloadFileFromContainer(Stream dataStream, string containerKey, string fileName, string destinationPath, string blobPathToFile) {
			if(_BlobClientList == null || _BlobClientListContainerKey != containerKey) {
				await GetBlobList(containerKey);
			}

			// The cache key is the prefix joined directly to the name, so the prefix must end with
			// "/", for example "docs/" + "a.pdf".
			if(!_BlobClientList.ContainsKey($"{blobPathToFile}{fileName}")) {
				throw new ArgumentException("Invalid file name");
			}

			Trace.WriteLine($"Downloading {blobPathToFile}{fileName}", typeof(AzureStorageHelper).Name);

			if(!Directory.Exists(destinationPath)) {
				Directory.CreateDirectory(destinationPath);
			}

			var blob = _BlobClientList[$"{blobPathToFile}{fileName}"];
			var localFileName = Path.Combine(destinationPath, fileName);

			// Writes to the caller's stream only; a local file of that name is left as it is.
			await blob.DownloadToAsync(dataStream);
		}

		/// <summary>
		///  This method uploads a file to a azure storage container using the path given
		///  NOTE: Make sure that there is a container already created.
		/// </summary>
		/// <param name="containerKey"></param>
		/// <param name="fileToUpload"></param>
		/// <param name="blobPathToFile"></param>
		public async Task UploadFileToContainer(string containerKey, string fileToUpload, string blobPathToFile = "") {
			var blobClient = GetBlobClient();
			var container = blobClient.GetBlobContainerClient(containerKey);

			Trace.WriteLine("Blob Name: " + Path.GetFileName(fileToUpload), typeof(AzureStorageHelper).Name);

			var blob = container.GetBlobClient(blobPathToFile + Path.GetFileName(fileToUpload));

			using(var fileStream = File.OpenRead(fileToUpload)) {
				// Without the overwrite flag, uploading over an existing blob fails, unlike the
				// metadata overload.
				await blob.UploadAsync(fileStream);
			}
		}
	}
}
