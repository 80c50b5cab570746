namespace SYRERA.AzureBlobStorage.Models
{
    /// <summary>
    /// Archivo subido a Blob Storage
    /// </summary>
    public class BlobUploadModel
    {
        public string FileUrl { get; set; }
    }
}
