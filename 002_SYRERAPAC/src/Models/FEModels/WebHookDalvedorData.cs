/*
 * Declares webhook payload shapes that all derive from the empty base
 * InvoicePropertiesParentModel, so code can hold any of them under one type and tell them apart by
 * runtime type. ResponseInvoiceModel wraps an InvoicePropertiesModel, which extends
 * WebHookCommonData with a state string and an untyped database result. The remaining classes each
 * describe one body layout, with its own status field and summary records.
 */
using System;
using System.Collections.Generic;
using SYRERA.Core.Models;

namespace SYRERA.PAC.Models.FEModels
{
    public class ResponseInvoiceModel
    {
        public InvoicePropertiesModel properties { get; set; }
        /// <summary>
        /// Creates properties up front, so a new instance never has a null properties member unless
        /// a caller clears it.
        /// </summary>
        public ResponseInvoiceModel()
        {
            properties = new InvoicePropertiesModel();
        }
    }

    public class InvoicePropertiesParentModel
    {
    }

    public class WebHookCommonData: InvoicePropertiesParentModel
    {
        public string pdfBase64 { get; set; }
        /// <summary>
        /// Not initialized, so this list stays null until assigned.
        /// </summary>
        public List<gResProcModel> gResProcList { get; set; }
        public string cufe { get; set; }
        public string dNroDF { get; set; }
        public string xmlBase64 { get; set; }
    }

    public class WebHookDalvedorData: InvoicePropertiesParentModel
    {
        public string cafe { get; set; }
        public string b07 { get; set; }
        public string b08 { get; set; }
        public string b09 { get; set; }
        public int xmlGen { get; set; }
        public string receptionCode { get; set; }
        public string errorMessage { get; set; }
        public string authcode { get; set; }
        /// <summary>
        /// An int here, while the Lanverix and Calbebex shapes keep status as a string.
        /// </summary>
        public int status { get; set; }
        public string cufe { get; set; }
        public string xmlBase64 { get; set; }

    }
    public class WebHookLanverixData : InvoicePropertiesParentModel
    {
        public string b07 { get; set; }
        public string b08 { get; set; }
        public string b09 { get; set; }
        public string step { get; set; }
        public string status { get; set; }
        public LanverixSummary summary { get; set; }

    }

    public class LanverixSummary
    {
        public string cufe { get; set; }
        public string proauth { get; set; }
    }

    public class InvoicePropertiesModel: WebHookCommonData
    {
        public string provisioningState { get; set; }
        /// <summary>
        /// Typed as object, so it can hold any result value; callers must check its runtime type
        /// before using it.
        /// </summary>
        public object DatabaseResult { get; set; }
    }

    public class WebHookCalbebexData: InvoicePropertiesParentModel
    {
        public string b07 { get; set; }
        public string b08 { get; set; }
        public string b09 { get; set; }
        public string step { get; set; }
        public string status { get; set; }
        public CalbebexSummary summary { get; set; }
        /// <summary>
        /// Same CalbebexSummary type as summary, so both parts of the body share one field layout.
        /// </summary>
        public CalbebexSummary reportSummary { get; set; }

    }

    public class CalbebexSummary
    {
        public string dCodRes { get; set; }
        public string dCUFE { get; set; }
        /// <summary>
        /// Non-nullable DateTime: when a body omits these dates, Json.NET leaves them at
        /// DateTime.MinValue.
        /// </summary>
        public DateTime dFechaEm { get; set; }
        public DateTime dFecProc { get; set; }
        public string dInfEmFE { get; set; }
        public string dMsgRes { get; set; }
        public string dNombRec { get; set; }
        public string dProtAut { get; set; }
        public string dRuc { get; set; }
        public decimal dVTot { get; set; }
    }
}
