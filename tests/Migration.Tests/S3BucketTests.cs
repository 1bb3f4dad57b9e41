/*
 * Exercises S3Bucket against the bucket named in the program's config.json, reading each stored
 * object back over HTTP at RootUrl/BucketName/key and comparing bytes. One test moves documents of
 * an already migrated target through StandIn.Main in uploadDocsOnly mode, first as a test run and
 * then in full. The others call Upload or Create directly and check the resulting Url, or check
 * that a failing upload is logged and then rethrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Amazon.S3;
using Dapper;
using Microsoft.Extensions.Configuration;
using Migration.DataBase;
using Migration.Models;
using Xunit;

namespace Migration.Tests
{
    public class S3BucketTests
    {
        /// <summary>
        /// The program's own config file is used, so the tests reach the same bucket and root URL
        /// as the program does.
        /// </summary>
        static readonly string ConfigFile = Path.Combine(StandIn.Root, "src", "config.json");

        static IConfigurationRoot Config(string bucketName = null)
        {
            var builder = new ConfigurationBuilder().AddJsonFile(ConfigFile);
            if (bucketName != null)
                builder.AddInMemoryCollection(new[] { new System.Collections.Generic.KeyValuePair<string, string>("s3bucket:BucketName", bucketName) });
            return builder.Build();
        }

        /// <summary>
        /// Every stored Url is expected to begin with this prefix, and objects are fetched from it
        /// by key.
        /// </summary>
        static readonly string BucketUrl = $"{Config()["s3bucket:RootUrl"]}/{Config()["s3bucket:BucketName"]}/";

        /// <summary>
        /// DownloadData throws WebException on an error status, so a missing object fails the test
        /// instead of comparing empty data.
        /// </summary>
        static byte[] Get(string url) => new WebClient().DownloadData(url);

        [Fact]
        public void UploadDocsOnlyMovesLegacyDocumentsToTheBucket()
        {
            var db = new StandIn();
            StandIn.Main(db.Config(all: true, execute: true));
            var config = db.Config();
            config["args"]["uploadDocsOnly"] = true;
            // A test run moves exactly one document. That leaves one Url in the bucket and three
            // still pointing at the legacy API, as checked below.
            config["args"]["isTestRun"] = true;

            StandIn.Main(config);
            Assert.Equal(1, db.Count($"select count(*) from Documents where Url like '{BucketUrl}%'"));
            Assert.Equal(3, db.Count("select count(*) from Documents where Url like '/api/legacy?%'"));

            config["args"]["isTestRun"] = false;
            string output = StandIn.Main(config);
            Assert.Contains("Uploading done", output);
            using (var target = new System.Data.SqlClient.SqlConnection(db.Target))
            using (var source = new System.Data.SqlClient.SqlConnection(db.Source))
            {
                var docs = target.Query<DocumentModel>("select Url, OldId from Documents").ToList();
                Assert.Equal(4, docs.Count);
                foreach (var doc in docs)
                {
                    Assert.StartsWith(BucketUrl, doc.Url);
                    // Each object in the bucket must hold the same bytes as the source row the
                    // document came from, found through OldId.
                    Assert.Equal(source.ExecuteScalar<byte[]>($"select Data from Documents where Id={doc.OldId}"), Get(doc.Url));
                }
            }
        }

        [Fact]
        public void UploadOverFiveMegabytesArrivesWhole()
        {
            // This is 12 MiB plus 7 bytes: larger than 5 MiB, the smallest part S3 accepts in a
            // multipart upload except the last, and not a multiple of it. A lost or cut final part
            // would therefore change the bytes. The fixed seed keeps the data the same on every
            // run.
            var data = new byte[12 * 1024 * 1024 + 7];
            new Random(5).NextBytes(data);
            string key = $"big/{Guid.NewGuid()}.bin";

            new S3Bucket(Config()).Upload(new DocumentModel { Data = data }, key);

            Assert.Equal(data, Get(BucketUrl + key));
        }

        [Fact]
        public void CreateUploadsAFolderTreeUnderFolderPathKeys()
        {
            var top = new DocumentModel { Name = "top.txt", Data = new byte[] { 1, 2, 3 } };
            var nested = new DocumentModel { Name = "nested.txt", Data = new byte[] { 4, 5 } };
            var root = new ProgramFolderModel
            {
                Name = "Root" + Guid.NewGuid().ToString("N"),
                Documents = new[] { top },
                Folders = new[] { new ProgramFolderModel { Name = "Sub", Documents = new[] { nested } } }
            };

            new S3Bucket(Config()).Create(root);

            // Create sets each document's Url to its folder path followed by a 36-character GUID,
            // an underscore and the file name.
            Assert.Matches("^" + Regex.Escape(BucketUrl + root.Name + "/") + "[0-9a-f-]{36}_top\\.txt$", top.Url);
            Assert.Matches("^" + Regex.Escape(BucketUrl + root.Name + "/Sub/") + "[0-9a-f-]{36}_nested\\.txt$", nested.Url);
            Assert.Equal(new byte[] { 1, 2, 3 }, Get(top.Url));
            Assert.Equal(new byte[] { 4, 5 }, Get(nested.Url));
        }

        [Fact]
        public void FailedUploadIsLoggedAndRethrown()
        {
            string log = $"{AppDomain.CurrentDomain.BaseDirectory}\\logs.txt";
            // The log is deleted first, so the text found afterwards can only come from this
            // failing upload.
            File.Delete(log);

            Assert.ThrowsAny<AmazonS3Exception>(() =>
                new S3Bucket(Config("no-such-bucket-" + Guid.NewGuid().ToString("N"))).Upload(new DocumentModel { Data = new byte[] { 1 } }, "a.bin"));

            Assert.Contains("s3 buket error", File.ReadAllText(log));
        }
    }
}
