/*
 * Declares how blob file values are produced for one document, which is keyed by tenant, company
 * code, iDoc, store code, billing point and document number. Each generator repeats that key and
 * adds its own content.
 */
using SYRERA.RalbevelApi.PAC.Models;

namespace SYRERA.PAC.Interfaces
{
    public interface IFeBlobFiles
    {
        /// <summary>
        /// Every content argument after documentNumber is optional and defaults to null, so callers
        /// pass only the parts they have.
        /// </summary>
        FeBlobFilesModel GenerateFeBlobFiles(int tenantId, string companyCode, string iDoc, string storeCode, string billingPoint,
            string documentNumber, string payload = null, string response = null, string pacResponse = null, string xml = null, 
            string notification = null, string qrcodeUrl = null, string barcodeUrl = null);

        string GenerateCafe(int tenantId, string companyCode, string iDoc, string storeCode, string billingPoint,
            string documentNumber, string cafe);

        string GenerateCfe(int tenantId, string companyCode, string iDoc, string storeCode, string billingPoint,
            string documentNumber, string cfe);

        string GenerateQrcode(int tenantId, string companyCode, string iDoc, string storeCode, string billingPoint, 
            string documentNumber, string urlCufe);

        /// <summary>
        /// Unlike the other generators, this takes no content argument beyond the document key.
        /// </summary>
        string GenerateBarcode(int tenantId, string companyCode, string iDoc, string storeCode, string billingPoint,
            string documentNumber);

        /// <summary>
        /// Takes a connection string and a BlobInfoModel instead of the document key.
        /// </summary>
        string getSas(string connectionString, BlobInfoModel blobInfo);
    }
}
