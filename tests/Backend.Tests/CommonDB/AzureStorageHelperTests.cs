/*
 * Exercises AzureStorageHelper against a local Azurite blob emulator. Each test builds a helper
 * from ConnectionString and creates containers under random keys. It uploads files from a
 * temporary folder named after a key, then checks what listing, download and delete return. The
 * folder is removed in finally; no step here removes the containers from the emulator.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DALRINOR.Common.AzureStorage;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// AzureStorageHelper against Azurite, which stubs/start-azurite.sh starts on 127.0.0.1 and
    /// names through AZURITE_BLOB_PORT.
    /// </summary>
    public class AzureStorageHelperTests
    {
        /// <summary>
        /// Fails the test at once with a setup hint when AZURITE_BLOB_PORT is missing, rather than
        /// letting the helper fail later on a broken endpoint. The account name appears both as
        /// AccountName and as the blob endpoint's path segment.
        /// </summary>
        internal static string ConnectionString()
        {
            var port = Environment.GetEnvironmentVariable("AZURITE_BLOB_PORT");
            Assert.False(string.IsNullOrEmpty(port), "AZURITE_BLOB_PORT is not set: source stubs/start-azurite.sh first");
            return "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;" +
                "AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;" +
                $"BlobEndpoint=http://127.0.0.1:{port}/devstoreaccount1;";
        }

        [Fact]
        public async Task ContainerUploadListDownloadDelete()
        {
            var helper = new AzureStorageHelper(ConnectionString());
            // "test-" plus the first 12 hex digits of a new Guid names both the container and the
            // local work folder, so parallel or repeated runs never share either.
            var key = "test-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var work = Path.Combine(Path.GetTempPath(), key);
            Directory.CreateDirectory(work);
            try
            {
                await helper.CreateContainer(key, "Agency A", "");
                Assert.True(helper.ContainerKeyIsValid(key));

                var file = Path.Combine(work, "posting.xml");
                File.WriteAllText(file, "<JobPosting/>");
                // The empty third argument uploads to the container root; the later tests pass
                // "postings/" to place the blob under that virtual folder.
                await helper.UploadFileToContainer(key, file, "");
                File.WriteAllText(Path.Combine(work, "notes.txt"), "x");
                await helper.UploadFileToContainer(key, Path.Combine(work, "notes.txt"), "");

                // With "XML" the listing must leave out notes.txt. Without a filter, as below,
                // every blob is listed.
                Assert.Equal(new[] { "posting.xml" }, await helper.GetBlobList(key, "XML"));

                var target = Path.Combine(work, "down");
                // The blob is written under its own name inside target, which the read below
                // relies on.
                await helper.DownloadFileFromContainer(key, "posting.xml", target);
                Assert.Equal("<JobPosting/>", File.ReadAllText(Path.Combine(target, "posting.xml")));

                await helper.DeleteFileFromContainer(key, "posting.xml");
                Assert.Equal(new[] { "notes.txt" }, await helper.GetBlobList(key));
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        [Fact]
        public async Task StreamDownloadKeepsALocalFileOfTheSameName()
        {
            var helper = new AzureStorageHelper(ConnectionString());
            var key = "test-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var work = Path.Combine(Path.GetTempPath(), key);
            Directory.CreateDirectory(work);
            try
            {
                await helper.CreateContainer(key, "Agency A", "");
                var file = Path.Combine(work, "posting.xml");
                File.WriteAllText(file, "<JobPosting/>");
                await helper.UploadFileToContainer(key, file, "postings/");

                // Changes the local file after the upload, so the test can tell whether the
                // download filled the stream or overwrote the file.
                File.WriteAllText(file, "<LocalEdit/>");
                using (var data = new MemoryStream())
                {
                    // The stream overload reads the blob from "postings/" into data and must leave
                    // the same-named file in work untouched.
                    await helper.DownloadFileFromContainer(data, key, "posting.xml", work, "postings/");
                    Assert.Equal("<JobPosting/>", System.Text.Encoding.UTF8.GetString(data.ToArray()));
                }
                Assert.Equal("<LocalEdit/>", File.ReadAllText(file));
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        [Fact]
        public async Task DownloadsABlobInAVirtualFolderFromAnotherContainerThanTheOneListed()
        {
            var helper = new AzureStorageHelper(ConnectionString());
            var listed = "test-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var other = "test-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var work = Path.Combine(Path.GetTempPath(), other);
            Directory.CreateDirectory(work);
            try
            {
                await helper.CreateContainer(listed, "Agency A", "");
                await helper.CreateContainer(other, "Agency B", "");
                var file = Path.Combine(work, "posting.xml");
                File.WriteAllText(file, "<JobPosting/>");
                await helper.UploadFileToContainer(other, file, "postings/");

                // The other container is empty, so the download below must locate the blob by
                // container and full blob name alone.
                Assert.Empty(await helper.GetBlobList(listed));
                var target = Path.Combine(work, "down");
                await helper.DownloadFileFromContainer(other, "postings/posting.xml", target);
                // The virtual folder prefix becomes a real subfolder under target.
                Assert.Equal("<JobPosting/>", File.ReadAllText(Path.Combine(target, "postings", "posting.xml")));
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }
    }
}
