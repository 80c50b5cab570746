/*
 * Declares data shapes for processing results, their verification, an XML-derived result, an event
 * envelope with authentication data, and an XML invoice payload. The classes contain no logic:
 * _EventGridModel has an empty constructor and one initializer, and all other members are plain
 * properties. Json.NET attributes decide how members serialize. Members without a JsonProperty
 * name use their C# names as keys, so renaming such a member changes the JSON it reads and writes.
 */
using SYRERA.Core.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SYRERA.PAC.Models.FEModels
{
    public class PACResponseVerify
    {
        /// <summary>
        /// The checked result is nested whole here, next to the response code, document type,
        /// response text and validity flag.
        /// </summary>
        public PACResponse request { get; set; }
        public string responseCode { get; set; }
        public string docType { get; set; }
        public string response { get; set; }
        public bool valid { get; set; }

    }
    public class PACResponse
    {
        public string data { get; set; }
        public string qrcode { get; set; }
        public string cufe { get; set; }
        /// <summary>
        /// Nullable, so an absent id can be told apart from a set one; PacInvoiceXml below uses a
        /// non-nullable Guid instead.
        /// </summary>
        public Guid? electronicInvoiceId { get; set; }
        public string urlCufe { get; set; }
        public string urlCufeAlternative { get; set; }
        public string documentNumber { get; set; }
        /// <summary>
        /// With Json.NET this member is left out of the output when null instead of being written
        /// as null; digestValue below behaves the same way.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public signatureResponseModel signatureResponse { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string digestValue { get; set; }
        public string retRecepFormat { get; set; }
        /// <summary>
        /// Neither list is created here, so both stay null until a caller assigns them.
        /// </summary>
        public List<ProtFormatModel> rProtFe { get; set; }
        public List<gResProcModel> gResProc { get; set; }
    }

    public class signatureResponseModel
    {
        public string signature { get; set; }
        public string docSigned { get; set; }
    }

    public class PACResponseFromXml
    {
        /// <summary>
        /// Unlike PACResponse, this variant keeps the signature as a plain string and adds the
        /// parsed document model in ebillData.
        /// </summary>
        public rFEModel ebillData { get; set; }

        public string data { get; set; }
        public string qrcode { get; set; }
        public string signature { get; set; }
        public string digestValue { get; set; }
        public string cufe { get; set; }
        public Guid? electronicInvoiceId { get; set; }
        public string urlCufe { get; set; }
        public string urlCufeAlternative { get; set; }
        public string documentNumber { get; set; }
        public string retRecepFormat { get; set; }
        public List<ProtFormatModel> rProtFe { get; set; }
    }
    public class _EventGridModel
    {
        public _EventGridModel()
        {
        }

        public Guid id { get; set; }
        public bool searchOnHistory { get; set; }
        public string eventType { get; set; }
        public string subject { get; set; }
        public DateTime eventTime { get; set; }
        public EventDEFGridModel data { get; set; }
        public string dataVersion { get; set; }
        /// <summary>
        /// Explicitly set to 0, which is also the int default, so a missing JSON field and an
        /// explicit 0 give the same value.
        /// </summary>
        public int typeTransaction { get; set; } = 0;

    }
    public class EventDEFGridModel
    {
        [JsonProperty("AuthenticationInfo")]
        public AuthenticationInfo AuthenticationInfo { get; set; }

        [JsonProperty("SenderId")]
        public object SenderId { get; set; }

        [JsonProperty("NotificationOnBlob")]
        public string NotificationOnBlob { get; set; }

        [JsonProperty("Payload")]
        public object Payload { get; set; }

        [JsonProperty("ElectronicInvoiceId")]
        public Guid? ElectronicInvoiceId { get; set; }

        [JsonProperty("gExtra")]
        public EBILLgExtra gExtra { get; set; }

    }

    /// <summary>
    /// UserId and CompanyId are non-nullable Guids and TenantId is a long, while Token,
    /// SubscriptionKey, Email and Environment are untyped objects.
    /// </summary>
    public class AuthenticationInfo
    {
        [JsonProperty("UserId")]
        public Guid UserId { get; set; }

        [JsonProperty("TenantId")]
        public long TenantId { get; set; }

        [JsonProperty("Tenant")]
        public string Tenant { get; set; }

        [JsonProperty("CompanyId")]
        public Guid CompanyId { get; set; }

        [JsonProperty("ApiKey")]
        public string ApiKey { get; set; }

        [JsonProperty("Token")]
        public object Token { get; set; }

        [JsonProperty("SubscriptionKey")]
        public object SubscriptionKey { get; set; }

        [JsonProperty("Email")]
        public object Email { get; set; }

        [JsonProperty("Environment")]
        public object Environment { get; set; }
    }

    public class PacInvoiceXml
    {
        /// <summary>
        /// JsonRequired makes Json.NET throw a JsonSerializationException when the XML key is
        /// missing or null, on reading and on writing.
        /// </summary>
        [JsonProperty("XML")]
        [JsonRequired]
        public string Xml { get; set; }

        [JsonProperty("qrcodeImage")]
        public object QrcodeImage { get; set; }

        [JsonProperty("cufe")]
        public string Cufe { get; set; }

        [JsonProperty("electronicInvoiceId")]
        public Guid ElectronicInvoiceId { get; set; }

        /// <summary>
        /// Bound to the JSON key urlCafe, not urlCufe as in PACResponse.
        /// </summary>
        [JsonProperty("urlCafe")]
        public string UrlCafe { get; set; }

        [JsonProperty("documentNumber")]
        public string DocumentNumber { get; set; }
        public EBILLgExtra gExtra { get; set; }

        /// <summary>
        /// Members from here down have no JsonProperty attribute and use their C# names as keys;
        /// dTipoRuc is an int and dVerForm a decimal, so their JSON values must convert to numbers.
        /// </summary>
        public string dRuc { get; set; }
        public int dTipoRuc { get; set; }
        public string dDv { get; set; }
        public string dId { get; set; }
        public decimal dVerForm { get; set; }
    }
}
