// Stand-in for the client factory of the older AWS SDK, which no registry here serves.
// It only hands on to AWSSDK.S3's own client; compiled into the program by src/Migration.csproj.
using Amazon.S3;

namespace Amazon
{
    public static class AWSClientFactory
    {
        public static AmazonS3Client CreateAmazonS3Client(string awsAccessKey, string awsSecretKey, AmazonS3Config config)
        {
            return new AmazonS3Client(awsAccessKey, awsSecretKey, config);
        }
    }
}
