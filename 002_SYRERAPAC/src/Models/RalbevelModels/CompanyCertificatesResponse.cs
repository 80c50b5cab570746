/*
 * Holds one certificate record of a company: two Guid ids, a path, several string fields for key,
 * certificate and blueprint material, and a status flag. With no JsonProperty attributes, Json.NET
 * uses the names as written, underscores included.
 */
using System;
using Newtonsoft.Json;

namespace SYRERA.PAC.Models.RalbevelModels
{
    public class CompanyCertificatesResponse
    {
        public Guid CertificateId { get; set; }
        public Guid CompanyId { get; set; }
        public string HasId { get; set; }
        public string Path { get; set; }
        public string Secret_Jwt { get; set; }
        public string Certificate_Key { get; set; }
        public string Blueprint_Sign { get; set; }
        public string Blueprint_Auth { get; set; }
        public string Certificate_Sig { get; set; }
        public string Certificate_Auth { get; set; }
        public bool Status { get; set; }
    }
}
