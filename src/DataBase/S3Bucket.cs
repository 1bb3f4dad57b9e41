/*
 * Uploads a tree of folders and documents to an S3 bucket and records on each document the URL it
 * was stored under. Create walks the tree and builds each folder's key prefix from its ancestors'
 * names. It passes every document to Upload, which sends data of up to 5 MB in one public-read PUT
 * and hands larger data to UploadInChunks for a multipart upload. Credentials, bucket, root URL
 * and proxy settings are read in the constructor into static fields, so all instances share the
 * values from the most recent construction.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.Extensions.Configuration;
using Migration.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Migration.DataBase
{
    public class S3Bucket
    {
        /// <summary>
        /// Static, so a new S3Bucket overwrites these values for every existing instance too.
        /// </summary>
        static string _awsAccessKey;
        static string _awsSecretKey;
        static string _bucketName;
        static string _proxyHost;
        static string _proxyPort;
        /// <summary>
        /// Kept as text and parsed with bool.Parse on each upload, so it must hold "true" or
        /// "false" or the upload throws.
        /// </summary>
        static string _proxyEnabled;
        static string _rootUrl;
        public IConfigurationRoot Configuration { get; }

        /// <summary>
        /// Upload appends to this file on every failure, so entries build up across runs.
        /// </summary>
        string logfile = $"{AppDomain.CurrentDomain.BaseDirectory}\\logs.txt";

        public S3Bucket(IConfigurationRoot configuration)
        {
            Configuration = configuration;
            _awsAccessKey = configuration["s3bucket:AccessKey"];
            _awsSecretKey = configuration["s3bucket:SecretKey"];
            _bucketName = configuration["s3bucket:BucketName"];
            _rootUrl = configuration["s3bucket:RootUrl"];

            _proxyHost = configuration["Proxy:Host"];
            _proxyPort = configuration["Proxy:Port"];
            _proxyEnabled = configuration["Proxy:IsEnabled"];
        }


        /// <summary>
        /// Subfolders are handled before this folder's documents. Each child's ParentKey becomes
        /// this folder's ParentKey plus its name and a slash. A root "A" with no ParentKey gives
        /// its child "B" the key "A/", and B's child "C" gets "A/B/". The order matters because
        /// parenKey is reused for document keys below, and children must get the parent prefix
        /// first.
        /// </summary>
        public void Create(ProgramFolderModel folder)
        {
            var parenKey = folder.ParentKey ?? "";
            if (folder.Folders != null)
                foreach (var item in folder.Folders)
                {
                    item.ParentKey = $"{parenKey}{folder.Name}/";
                    Create(item);
                }
            if (folder.Documents != null)
                foreach (var doc in folder.Documents)
                {
                    // A failed upload is shown and the loop goes on with the next document, which
                    // keeps its old Url and Body.
                    try
                    {
                        // A new GUID prefix on every call keeps documents with the same name in
                        // one folder from overwriting each other, but the key differs on each run.
                        // ParentKey, set above, already ends in a slash.
                        parenKey = !string.IsNullOrEmpty(folder.ParentKey) ? $"{folder.ParentKey}{folder.Name}/{Guid.NewGuid()}_{doc.Name}" : $"{folder.Name}/{Guid.NewGuid()}_{doc.Name}";
                        doc.Url = Upload(doc, parenKey);
                        doc.Body = null;
                    }
                    catch (Exception ex)
                    {

                        Helpers.ViewHelper.ShowError(ex);
                    }

                }
        }
        /// <summary>
        /// Returns the object's URL. Any exception is appended with its stack trace to the log file
        /// and then rethrown, so Create still sees it.
        /// </summary>
        public string Upload(DocumentModel model, string fileName)
        {
            try
            {
                // The limit is 5 × 2^20 = 5,242,880 bytes. Data of exactly that length still goes
                // in one PUT, and one byte more switches to multipart. MemoryStream rejects a null
                // Data buffer.
                using (var ms = new MemoryStream(model.Data))
                {
                    // 5 Mb max for one put S3 object without chunks
                    if (ms.Length > 5 * (long)Math.Pow(2, 20))
                        return UploadInChunks(model, fileName);

                    var config = new AmazonS3Config();
                    if (bool.Parse(_proxyEnabled))
                    {
                        config.ProxyHost = _proxyHost;
                        config.ProxyPort = Convert.ToInt32(_proxyPort);
                    }
                    config.RegionEndpoint = RegionEndpoint.USEast1;
                    using (var client = Amazon.AWSClientFactory.CreateAmazonS3Client(_awsAccessKey, _awsSecretKey, config))
                    {
                        var request = new PutObjectRequest
                        {
                            BucketName = _bucketName,
                            CannedACL = S3CannedACL.PublicRead,// permissions on Amazon S3
                            Key = fileName,
                            InputStream = ms
                        };

                        client.PutObject(request);

                        // Built from configuration as RootUrl/BucketName/key rather than taken
                        // from S3's response.
                        return $"{_rootUrl}/{_bucketName}/{fileName}";
                    }
                }
            }
            catch (Exception ex)
            {
                using (var outputFile = new StreamWriter(logfile, true))
                {
                    outputFile.WriteLine($"s3 buket error {ex.Message} ----------------------------/n------\n{ex.StackTrace}");
                }
                throw;
            }
        }
        /// <summary>
        /// Uploads 5 MB parts numbered from 1, each read from the same stream at its FilePosition.
        /// For 12 MB of data the loop runs three times, at positions 0, 5 MB and 10 MB, and the
        /// last part has 2 MB left. The URL returned is S3's Location, not the RootUrl form that
        /// Upload builds.
        /// </summary>
        string UploadInChunks(DocumentModel model, string keyName)
        {
            using (var ms = new MemoryStream(model.Data))
            {
                var config = new AmazonS3Config();
                if (bool.Parse(_proxyEnabled))
                {
                    config.ProxyHost = _proxyHost;
                    config.ProxyPort = Convert.ToInt32(_proxyPort);
                }
                config.RegionEndpoint = RegionEndpoint.USEast1;
                using (var client = Amazon.AWSClientFactory.CreateAmazonS3Client(_awsAccessKey, _awsSecretKey, config))
                {
                    List<UploadPartResponse> uploadResponses = new List<UploadPartResponse>();

                    InitiateMultipartUploadRequest initiateRequest = new InitiateMultipartUploadRequest
                    {
                        BucketName = _bucketName,
                        CannedACL = S3CannedACL.PublicRead,
                        Key = keyName
                    };

                    // This UploadId ties every part and the completion request to one multipart
                    // upload.
                    InitiateMultipartUploadResponse initResponse = client.InitiateMultipartUpload(initiateRequest);

                    long contentLength = ms.Length;
                    long partSize = 5 * (long)Math.Pow(2, 20); // 5 MB

                    long filePosition = 0;
                    // Stops once filePosition reaches the length, so no empty part is sent.
                    for (int i = 1; filePosition < contentLength; i++)
                    {
                        UploadPartRequest uploadRequest = new UploadPartRequest
                        {
                            BucketName = _bucketName,
                            Key = keyName,
                            UploadId = initResponse.UploadId,
                            PartNumber = i,
                            PartSize = partSize,
                            FilePosition = filePosition,
                            InputStream = ms,
                            Timeout = TimeSpan.FromMinutes(60)
                        };

                        // Upload part and add response to our list.  
                        uploadResponses.Add(client.UploadPart(uploadRequest));

                        filePosition += partSize;
                    }

                    // Step 3: complete.  
                    CompleteMultipartUploadRequest completeRequest = new CompleteMultipartUploadRequest
                    {
                        BucketName = _bucketName,
                        Key = keyName,
                        UploadId = initResponse.UploadId,

                    };
                    // Completion needs each part's number and ETag, taken from the collected part
                    // responses.
                    completeRequest.AddPartETags(uploadResponses);

                    var res = client.CompleteMultipartUpload(completeRequest);

                    return res.Location;
                }
            }
        }
    }
}
