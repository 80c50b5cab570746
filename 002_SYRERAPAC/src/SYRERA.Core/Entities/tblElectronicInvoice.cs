/*
 * Holds one stored electronic invoice as plain properties, with no logic. Amounts and tax totals
 * are decimals, while dates, codes and the XML, payload and responses are kept as strings, so
 * nothing in this class parses or checks them.
 */
using System;

namespace SYRERA.Core.Entities
{
    /// <summary>
    /// Factura electronica guardada por la PAC
    /// </summary>
    public class tblElectronicInvoice
    {
        public Guid ElectronicInvoiceId { get; set; }
        /// <summary>
        /// Nullable, so an invoice can exist without a company.
        /// </summary>
        public Guid? CompanyId { get; set; }
        public string Cufe { get; set; }
        public string QRcode { get; set; }
        public string QRcodeUrl { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountWithTax { get; set; }
        public string CustomerName { get; set; }
        public string CustomerNumberId { get; set; }
        public string CustomerCode { get; set; }
        public string ReceiverType { get; set; }
        public string ReceiverCountry { get; set; }
        public string DocumentSigned { get; set; }
        public string DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public string Bill_Number { get; set; }
        public string Xml { get; set; }
        public string Payload { get; set; }
        public string Response { get; set; }
        public string PacResponse { get; set; }
        public string Response_Code { get; set; }
        public string Resolution { get; set; }
        public string Auth_Protocol { get; set; }
        /// <summary>
        /// The text status and the numeric EInvoiceStatus below are separate values, and nothing in
        /// this class keeps them in step.
        /// </summary>
        public string InvoiceStatus { get; set; }
        public int EInvoiceStatus { get; set; }
        public string NotificationOnBlob { get; set; }
        public string EventGridEventsUrl { get; set; }
        /// <summary>
        /// Both issue dates are raw strings, so any format rules are left to whoever fills them.
        /// </summary>
        public string DateIssue { get; set; }
        public string DateIssuedDateTime { get; set; }
        public string BillingPoint { get; set; }
        public int CafeIssueType { get; set; }
        public string StoreCode { get; set; }
        public decimal TotalITBMS { get; set; }
        public decimal TotalISC { get; set; }
        public decimal TotalOTI { get; set; }
        public decimal TotalTaxes { get; set; }
        public string SystemSenderCode { get; set; }
        public string IssuerRuc { get; set; }
        public string IssuingType { get; set; }
        /// <summary>
        /// A short integer, not an enum, so any value in the short range is accepted.
        /// </summary>
        public short Environment { get; set; }
        /// <summary>
        /// Three states: null, which means not set, is distinct from false.
        /// </summary>
        public bool? ForceWaitOnEndpoints { get; set; }
    }
}
