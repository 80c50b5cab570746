/*
 * Holds one invoice uploaded as XML, with its amount, customer, CAFE and CUFE codes, the raw XML,
 * response and payload, without logic.
 */
using System;

namespace SYRERA.Core.Entities
{
    /// <summary>
    /// Factura electronica subida en XML
    /// </summary>
    public class tblElectronicInvoiceUploaded
    {
        public Guid ElectronicInvoiceId { get; set; }
        /// <summary>
        /// Nullable, so an upload need not belong to a company.
        /// </summary>
        public Guid? CompanyId { get; set; }
        public decimal Amount { get; set; }
        public string CustomerName { get; set; }
        public string CustomerNumberId { get; set; }
        public string Xml { get; set; }
        public string Response { get; set; }
        public string Cafe { get; set; }
        public string Cufe { get; set; }
        public string DocumentNumber { get; set; }
        public string Payload { get; set; }
    }
}
