namespace SYRERA.RalbevelApi.PAC.Models
{
    /// <summary>
    /// Blob del que se genera la ruta de acceso (SAS)
    /// </summary>
    public class BlobInfoModel
    {
        public string url { get; set; }
        public string BlobContainerName { get; set; }
        public string BlobName { get; set; }
        public int AccessMonth { get; set; }
        public int AccessDays { get; set; }
        public int AccessHours { get; set; }
    }

    /// <summary>
    /// Archivos de la factura electronica en Blob Storage
    /// </summary>
    public class FeBlobFilesModel
    {
    }
}
