/*
 * Uploads and deletes images in an S3 bucket and builds their public URLs. Each object key is
 * prefixed with the database name (Initial Catalog) from the "DefaultConnection" connection
 * string. Endpoint, bucket and credentials are read once into static fields from app settings, and
 * a new client is created for each upload or delete. SaveFile strips a data-URI image header,
 * decodes the base64 text, uploads the object as publicly readable and returns its URL, or null on
 * any failure. DeleteFile reports success as a bool.
 */
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

namespace ralmelio.biz.infra
{
   public class AmazonS3
    {
       
       public static string AccessKey = System.Configuration.ConfigurationManager.AppSettings["accessKey"];
       public static string SecretKey = System.Configuration.ConfigurationManager.AppSettings["secretKey"];

       public static string ServiceUrl = System.Configuration.ConfigurationManager.AppSettings["s3ServiceUrl"] ?? "https://s3.amazonaws.com";
       public static string ExistingBucketName = System.Configuration.ConfigurationManager.AppSettings["s3Bucket"] ?? "calvoza-core";
       public static string Url = ServiceUrl.TrimEnd('/') + "/" + ExistingBucketName + "/";

       // Path-style addressing on the configured endpoint (Amazon S3 or a compatible server).
       private static IAmazonS3 CreateClient()
       {
           var config = new AmazonS3Config { ServiceURL = ServiceUrl, ForcePathStyle = true, UseHttp = ServiceUrl.StartsWith("http://") };
           return new AmazonS3Client(AccessKey, SecretKey, config);
       }

       public static string directoryPath = "CalvoZa";

       public static string GetBaseUrl()
       {
           string conn = System.Configuration.ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;
           var builder = new SqlConnectionStringBuilder(conn);
           // The catalog name becomes a folder under the bucket, e.g. Initial Catalog "Shop" gives
           // Url + "Shop/".
           return AmazonS3.Url + builder.InitialCatalog + "/";
       }

        public static string GetUrl(string idImagem,string fileExtension = "jpeg")
        {
            string baseUrl = GetBaseUrl();

            // Uses the same catalog/id.extension pattern as the upload and delete keys, e.g. id
            // "abc" gives ".../Shop/abc.jpeg", so the URL points at the stored object.
            return "" + baseUrl + idImagem + "." + fileExtension;
        }

        public static Stream Base64ToStream(string src)
        {
            // Invalid base64 throws FormatException; inside SaveFile this is caught and becomes a
            // null result.
            byte[] data = Convert.FromBase64String(src);
            return new MemoryStream(data);
        }

        public static string StreamToBase64(Stream src)
        {
            using (var memoryStream = new MemoryStream())
            {
                // Copies from the stream's current position to its end; the stream is not rewound
                // first.
                src.CopyTo(memoryStream);
                var bytes = memoryStream.ToArray();
                string base64 = Convert.ToBase64String(bytes);
                return base64;
            }
          
        }



        public static string SaveFile(string fileBase64, string idImagem, string fileExtension = "jpeg")
        {
            try
            {
                string conn = System.Configuration.ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;
                var builder = new SqlConnectionStringBuilder(conn);
                using (IAmazonS3 client = CreateClient())
                {
                    // Only a leading "data:image/<letters>;base64," header is removed; plain
                    // base64 passes through unchanged.
                    Stream inputStream = Base64ToStream(Regex.Replace(fileBase64, "^data:image\\/[a-zA-Z]+;base64,", String.Empty));
                    PutObjectRequest request = new PutObjectRequest()
                    {
                        BucketName = ExistingBucketName,
                        InputStream = inputStream,
                        Key = builder.InitialCatalog + "/" + idImagem + "." + fileExtension,
                        CannedACL = S3CannedACL.PublicRead,
                        UseChunkEncoding = false // plain signed body: S3-compatible servers such as s3rver don't take aws-chunked uploads
                    };// tipo de acesso - se esta publico ou n

                    // Written as local time in the current culture's default date format.
                    request.Metadata.Add("Last-Modified", System.DateTime.Now.ToString());

                    client.PutObject(request); // comando para fazer upload de um arquivo 
                }
                // The URL is rebuilt from configuration rather than taken from the upload
                // response.
                return GetUrl(idImagem,fileExtension);
            }
            catch (Exception)
            {
                // Configuration, decoding and upload failures all collapse to null, so callers
                // must check for it.
                return null;
            }
        }

        public static bool DeleteFile(string idImagem, string fileExtension = "jpeg")
        {

            try
            {
                string conn = System.Configuration.ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;
                var builder = new SqlConnectionStringBuilder(conn);
                using (IAmazonS3 client = CreateClient())
                {
                    DeleteObjectRequest request = new DeleteObjectRequest()
                    {
                        BucketName = ExistingBucketName,
                        Key = builder.InitialCatalog + "/" + idImagem + "." + fileExtension
                    };
                    client.DeleteObject(request); // comando para excluir um arquivo 
                }
                return true;
            }
            catch
            {
                // Any failure, including a missing connection string, yields false rather than an
                // exception.
                return false;
            }
        }
    }
}
