// Stand-in for Firebase Storage (a game's server, not rebuilt): uploaded bytes are kept as files
// under firebase-storage/BUCKET/PATH in the data folder; a download URL is that file's file:// URI.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        static readonly FirebaseStorage instance = new FirebaseStorage();

        FirebaseStorage()
        {
        }

        public static FirebaseStorage DefaultInstance
        {
            get { return instance; }
        }

        /// <summary>A gs://BUCKET/PATH address.</summary>
        public StorageReference GetReferenceFromUrl(string fullUrl)
        {
            Uri uri;
            if (!Uri.TryCreate(fullUrl, UriKind.Absolute, out uri) || uri.Scheme != "gs" || uri.Host.Length == 0)
                throw new ArgumentException("The storage Uri could not be parsed: " + fullUrl);
            return new StorageReference(uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).Trim('/'));
        }
    }

    public sealed class StorageReference
    {
        readonly string bucket;
        readonly string path;

        internal StorageReference(string bucket, string path)
        {
            this.bucket = bucket;
            this.path = path;
        }

        string FilePath
        {
            get { return Path.Combine(Engine.DataPath, "firebase-storage", bucket, path.Replace('/', Path.DirectorySeparatorChar)); }
        }

        public StorageReference Child(string pathString)
        {
            string more = (pathString ?? "").Trim('/');
            return new StorageReference(bucket, path.Length == 0 ? more : more.Length == 0 ? path : path + "/" + more);
        }

        /// <summary>Stores the bytes (the metadata is not kept).</summary>
        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, MetadataChange customMetadata)
        {
            if (path.Length == 0)
                return Done.Fail<StorageMetadata>("An object can not be stored at the bucket's root.");
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllBytes(FilePath, bytes);
            return Done.Ok(new StorageMetadata(this));
        }

        /// <summary>The stored file's file:// URI.</summary>
        public Task<Uri> GetDownloadUrlAsync()
        {
            if (!File.Exists(FilePath))
                return Done.Fail<Uri>("Object does not exist at location.");
            return Done.Ok(new Uri(Path.GetFullPath(FilePath)));
        }
    }

    public sealed class StorageMetadata
    {
        internal StorageMetadata(StorageReference reference)
        {
            Reference = reference;
        }

        public StorageReference Reference { get; private set; }
    }

    public sealed class MetadataChange
    {
        public string CacheControl { get; set; }
        public string ContentType { get; set; }
    }
}
