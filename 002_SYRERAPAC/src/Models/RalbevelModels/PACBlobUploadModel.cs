/*
 * Extends BlobUploadModel with one extra Type string.
 */
using SYRERA.AzureBlobStorage.Models;

namespace SYRERA.PAC.Models.RalbevelModels
{
    public class PACBlobUploadModel : BlobUploadModel
    {
        public string Type { get; set; }
    }
}
