/*
 * Wraps Azure blob storage for one connection string: it creates, deletes and describes
 * containers, and lists, uploads, downloads and deletes blobs. A new blob client is parsed from
 * the stored string whenever one is needed, and none is kept. Two caches are shared across calls.
 * One is a dictionary of the last listed container's blobs, which file delete and download fill on
 * demand. The other is a ContainerInfo list, built lazily, that container creation and metadata
 * updates keep in step once it exists. Container metadata uses the keys Agency and sf_url.
 */
using DALRINOR.Common.Extensions.PCL;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace VELVATEC.Common.AzureStorage
{
    public class AzureStorageHelper
    {
        private string _ConnectionString;
        /// <summary>
        /// Holds blobs of whichever container was listed last; delete and download reuse it only
        /// when it was listed for the same container key.
        /// </summary>
        private Dictionary<string, CloudBlockBlob> _CloudBlockBlobList;
        /// <summary>
        /// Container key the blob dictionary was listed for, compared with ordinal string equality,
        /// so a key differing only in case forces a new listing.
        /// </summary>
        private string _CloudBlockBlobListKey;
        /// <summary>
        /// Stays null until RetrieveContainerInfoList builds it; other methods touch it only when
        /// it is not null.
        /// </summary>
        private BindingList<ContainerInfo> _ContainerInfoList;

        /// <summary>
        /// Returns an empty string for a valid key and the full rules text otherwise, so callers
        /// test the result for emptiness rather than a flag.
        /// </summary>
        public static string ValidateContainerKeyFormat(string key)
        {
            const string rules = "* Key must start with a letter or number.\r\n" +
                                 "* Key can contain only letters, numbers or the dash (-) character.\r\n" +
                                 "* All letters must be lowercase.\r\n" +
                                 "* Key must be from 3 through 63 characters long\r\n" +
                                 "* Consecutive dashes are not permitted";
            bool isOK = true;

            // Cheap checks come first: "Abc" fails the lowercase test, "ab--c" the double-dash
            // test, "ab" the length test.
            if (key.ToLower() != key || key.Contains("--") || key.Length < 3 || key.Length > 63 || key.StartsWith("-"))
            {
                isOK = false;
            }
            else
            {
                // Only lowercase letters, digits and dash pass, so "ab_c" is rejected here while
                // "abc" passes and yields the empty string.
                Regex r = new Regex(@"^[a-z0-9-]*$");
                isOK = r.Match(key).Success;
            }
            if (isOK)
            {
                return string.Empty;
            }
            else
            {
                return rules;
            }
        }

        public AzureStorageHelper(string connectionString)
        {
            // throw an exception if we can't actually do anything
            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString), "Parameter '" + nameof(connectionString) + "' can not be null.");
            }

            // The string is not parsed here, so a malformed value first fails inside GetBlobClient
            // or RetrieveContainerInfoList.
            _ConnectionString = connectionString;
        }

        public void CreateContainer(string key, string agency, string salesforceURL)
        {
            CloudBlobContainer container = GetBlobClient().GetContainerReference(key);
            // Create, not CreateIfNotExists, so an existing key makes this request fail before any
            // metadata is written.
            container.Create();

            if (!agency.IsNullOrEmpty()) container.Metadata.Add("Agency", agency);
            // A null or empty agency or URL is left out of the metadata; the cached ContainerInfo maps
            // null or empty to UNKNOWN.
            if (!salesforceURL.IsNullOrEmpty()) container.Metadata.Add("sf_url", salesforceURL);

            // Metadata goes out in a second request, which needs the container to exist already.
            container.SetMetadata();

            // A new container is cached with an item count of 0.
            var info = new ContainerInfo(key, 0, agency, salesforceURL);
            if (_ContainerInfoList != null)
            {
                _ContainerInfoList.Add(info);
            }
        }

        public void CreateContainer(ContainerInfo info)
        {
            CreateContainer(info.Key, info.Agency, info.URL);
        }

        public void CreateContainer(string key, string agency)
        {
            CreateContainer(key, agency, string.Empty);
        }

        public void CreateContainer(string key)
        {
            // Uses a fixed default agency and no URL.
            CreateContainer(key, "DALRINOR", string.Empty);
        }

        public bool ContainerKeyIsValid(string key)
        {
            // Only checks that the container exists; the key's format is checked by
            // ValidateContainerKeyFormat.
            return GetBlobClient().GetContainerReference(key).Exists();
        }

        public void DeleteContainer(string key)
        {
            CloudBlobContainer container = GetBlobClient().GetContainerReference(key);
            // Delete a container
            if (container.Exists())
            {
                // The cached ContainerInfo list keeps its entry for this key.
                container.Delete();
            }
        }

        public void DeleteContainer(ContainerInfo info)
        {
            DeleteContainer(info.Key);
        }

        public void DeleteFileFromContainer(string containerKey, string fileName)
        {
            // Lists only when nothing is cached for this container.
            if (_CloudBlockBlobList == null || _CloudBlockBlobListKey != containerKey)
                GetBlobList(containerKey);

            if (!_CloudBlockBlobList.ContainsKey(fileName)) throw new ArgumentException("Invalid file name");

            _CloudBlockBlobList[fileName].Delete();
        }

        public void DownloadFileFromContainer(string containerKey, string fileName, string destinationPath)
        {
            if (_CloudBlockBlobList == null || _CloudBlockBlobListKey != containerKey)
                GetBlobList(containerKey);

            if (!_CloudBlockBlobList.ContainsKey(fileName)) throw new ArgumentException("Invalid file name");

            Trace.WriteLine("Downloading " + fileName, typeof(AzureStorageHelper).Name);

            var basePath = Path.GetFullPath(destinationPath);
            var toFilePath = Path.GetFullPath(Path.Combine(basePath, fileName));
            var basePrefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            // A name resolving outside the destination folder is rejected; the trailing separator
            // keeps "C:\out" from accepting "C:\outer\x".
            if (!toFilePath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("Invalid file name");

            if (!Directory.Exists(Path.GetDirectoryName(toFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(toFilePath));
            }
            var blob = _CloudBlockBlobList[fileName];
            if (File.Exists(toFilePath))
            {
                // File.OpenWrite does not truncate, so without this delete a shorter download
                // would leave old bytes at the end of an existing file.
                File.Delete(toFilePath);
            }
            var blobRequestOptions = new BlobRequestOptions()
            {
                RetryPolicy = new ExponentialRetry(TimeSpan.FromSeconds(2), 1)
            };
            using (var fileStream = File.OpenWrite(toFilePath))
            {
                blob.DownloadToStream(fileStream, null, blobRequestOptions, null);
            }
        }

        private CloudBlobClient GetBlobClient()
        {
            try
            {
                var account = CloudStorageAccount.Parse(_ConnectionString);
                return account.CreateCloudBlobClient();
            }
            catch (Exception e)
            {
                // Any parse or client failure is rethrown as a general Exception with the original
                // as inner exception.
                throw new Exception("Exception connecting to cloud storage", e);
            }
        }

        public List<string> GetBlobList(string containerKey, string extension)
        {
            if (!extension.IsNullOrEmpty())
            {
                // "txt" becomes ".txt" to match what Path.GetExtension returns.
                extension = "." + extension;
            }
            
            _CloudBlockBlobList = new Dictionary<string, CloudBlockBlob>();
            // The key is set even when an extension filter applies, so later deletes and downloads
            // for this container see only the matching blobs.
            _CloudBlockBlobListKey = containerKey;
            var container = GetBlobClient().GetContainerReference(containerKey);
            // Flat listing returns blobs in virtual folders too, with names such as "dir/a.txt"
            // that become dictionary keys.
            var items = container.ListBlobs(null, true);
            foreach (IListBlobItem item in items)
            {
                // Exact type check: page and append blobs are left out.
                if (item.GetType() == typeof(CloudBlockBlob))
                {
                    CloudBlockBlob blob = (CloudBlockBlob)item;
                    
                    if (extension.IsNullOrEmpty() || Path.GetExtension(blob.Name).EqualsIgnoreCase(extension))
                    {
                        _CloudBlockBlobList.Add(blob.Name, blob);
                    }
                }
            }
            return _CloudBlockBlobList.Keys.ToList();
        }

        public List<string> GetBlobList(string containerKey)
        {
            return GetBlobList(containerKey, string.Empty);
        }

        public BindingList<ContainerInfo> RetrieveContainerInfoList()
        {
            if (_ContainerInfoList == null)
            {
                _ContainerInfoList = new BindingList<ContainerInfo>();
                // Parses the connection string directly, so a bad string throws unwrapped here,
                // unlike GetBlobClient.
                var account = CloudStorageAccount.Parse(_ConnectionString);
                var blobClient = account.CreateCloudBlobClient();
                foreach (var container in blobClient.ListContainers())
                {
                    string name = container.Name;
                    string agency = string.Empty;
                    string sfURL = string.Empty;

                    // Metadata is not filled by the listing; this fetch loads it for each
                    // container.
                    container.FetchAttributes();

                    foreach (var metadata in container.Metadata)
                    {
                        if (metadata.Key.EqualsIgnoreCase("agency")) { agency = metadata.Value; }
                        else if (metadata.Key.EqualsIgnoreCase("sf_url")) { sfURL = metadata.Value; }
                    }

                    // Counts by enumerating the container's full flat listing, one listing per
                    // container.
                    int itemCount = container.ListBlobs(null, true).Count();
                    var containerInfo = new ContainerInfo(name, itemCount, agency, sfURL);
                    _ContainerInfoList.Add(containerInfo);
                }
            }
            return _ContainerInfoList;
        }

        public void UpdateContainerMetadata(string key, string agency, string salesforceURL)
        {
            CloudBlobContainer container = GetBlobClient().GetContainerReference(key);
            // SetMetadata replaces the whole metadata set, so fetching first keeps keys other than
            // Agency and sf_url.
            container.FetchAttributes();

            if (agency.EqualsIgnoreCase(ContainerInfo.UNKNOWN) || agency.IsNullOrEmpty())
            {
                // The UNKNOWN placeholder or an empty value deletes the key instead of storing it;
                // removing an absent key is a no-op.
                container.Metadata.Remove("Agency");
            }
            else
            {
                container.Metadata["Agency"] = agency;
            }

            if (salesforceURL.EqualsIgnoreCase(ContainerInfo.UNKNOWN) || salesforceURL.IsNullOrEmpty())
            {
                container.Metadata.Remove("sf_url");
            }
            else
            {
                container.Metadata["sf_url"] = salesforceURL;
            }

            container.SetMetadata();

            if (_ContainerInfoList != null)
            {
                // The cache lookup ignores case.
                var info = _ContainerInfoList.Where(c => c.Key.EqualsIgnoreCase(key)).FirstOrDefault();
                if (info != null)
                {
                    if (agency.IsNullOrEmpty())
                    {
                        // Mirrors the ContainerInfo constructor: empty becomes UNKNOWN, while a
                        // value already equal to UNKNOWN is kept unchanged.
                        agency = ContainerInfo.UNKNOWN;
                    }
                    info.Agency = agency;
                    if (salesforceURL.IsNullOrEmpty())
                    {
                        salesforceURL = ContainerInfo.UNKNOWN;
                    }
                    info.URL = salesforceURL;
                }
            }
        }

        public void UpdateContainerMetadata(ContainerInfo info)
        {
            UpdateContainerMetadata(info.Key, info.Agency, info.URL);
        }

        public void UploadFileToContainer(string containerKey, string fileToUpload)
        {
            CloudBlobContainer container = GetBlobClient().GetContainerReference(containerKey);

            Trace.WriteLine("Blob Name: " + Path.GetFileName(fileToUpload), typeof(AzureStorageHelper).Name);
            // Only the file name becomes the blob name: "C:\data\a.csv" uploads as "a.csv",
            // replacing any blob of that name.
            CloudBlockBlob blob = container.GetBlockBlobReference(Path.GetFileName(fileToUpload));

            int cpus = Environment.ProcessorCount;

            // Caps parallel block uploads at 4 threads: 8 CPUs give 4, 2 CPUs give 2.
            if (cpus > 4)
            {
                cpus = 4;
            }

            using (FileStream fileStream = System.IO.File.OpenRead(fileToUpload))
            {
                // Files are sent in 256 KB blocks.
                blob.StreamWriteSizeInBytes = 256 * 1024;
                var options = new BlobRequestOptions();
                options.ParallelOperationThreadCount = cpus;
                options.RetryPolicy = new ExponentialRetry(TimeSpan.FromSeconds(2), 5);
                // Each request gets two minutes on the server, and the whole upload, retries
                // included, gets three minutes.
                options.MaximumExecutionTime = TimeSpan.FromMinutes(3);
                options.ServerTimeout = TimeSpan.FromMinutes(2);
                // Neither the blob dictionary nor a cached ItemCount is updated after upload.
                blob.UploadFromStream(fileStream, null, options);
            }
        }
    }
}
