/*
 * Plain data holders with no behavior that describe one document in a transaction.
 * EBillRalbevelDataModel carries the header, company, customer and totals, and nests lists of
 * EBillRalbevelItemsModel lines, EBillDiscountTotalModel discounts, EBillRalbevelGFormaPagoModel
 * payments and EBillEmailList recipients. None of these classes creates its lists, so each list
 * property is null until a caller assigns one. Nullable Guid and decimal fields can stay unset,
 * while non-nullable ones read as Guid.Empty or zero.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SYRERA.PAC.Models.FEModels
{
    /// <summary>
    /// Data de transaccion con ralbevel
    /// </summary>
    public class EBillRalbevelDataModel
    {
        public string DocumentType { get; set; }

        public string Operation { get; set; }

        public string OperationType { get; set; }

        /// <summary>
        /// Nullable, so a model can be filled before any invoice header exists, unlike CompanyId
        /// below, which reads as Guid.Empty when unset.
        /// </summary>
        public Guid? InvoiceHeaderId { get; set; }

        public Guid CompanyId { get; set; }

        public string CompanyCode { get; set; }

        public string CompanyRUC { get; set; }

        public string CompanyDV { get; set; }

        public string RUCType { get; set; }

        public string StoreCode { get; set; }

        public string Cellphone_Number { get; set; }

        public string DocumentNumber { get; set; }

        public string Reference { get; set; }

        public string DocumentSerie { get; set; }

        /// <summary>
        /// Both dates are kept as strings, so this model checks or parses no date format.
        /// </summary>
        public string DocumentDate { get; set; }

        public string DeliveryDate { get; set; }

        /// <summary>
        /// The header Quantity is a nullable decimal, while each line's Quantity is a string, so
        /// code copying between them has to convert.
        /// </summary>
        public decimal? Quantity { get; set; }

        public decimal? Amount { get; set; }

        public decimal? AmountWithTax { get; set; }

        public decimal? Tax { get; set; }

        public string CustomerTypeName { get; set; }

        public string CompanyName { get; set; }

        public string CustomerFullName { get; set; }

        public string CustomerNumberId { get; set; }

        public string CustomerExternalCode { get; set; }

        public string CustomerEmailAddress { get; set; }

        /// <summary>
        /// Null until assigned, so callers must create the list before adding recipients.
        /// </summary>
        public List<EBillEmailList> EMailList { get; set; }

        public string CustomerType { get; set; }

        public string CustomerTypeRUC { get; set; }

        public Guid? CustomerId { get; set; }

        public string CustomerDV { get; set; }

        public string CustomerAddress { get; set; }

        public string CustomerProvince { get; set; }

        public string CustomerTownship { get; set; }

        public string CustomerDistrict { get; set; }

        public string CustomerAddressCode { get; set; }

        public string CustomerCountry { get; set; }

        /// <summary>
        /// The lines, extra discounts and payment methods lists all start null, so code that walks
        /// them must handle the unset case.
        /// </summary>
        public List<EBillRalbevelItemsModel> Lines { get; set; }

        public List<EBillDiscountTotalModel> ExtraDiscounts { get; set; }

        public List<EBillRalbevelGFormaPagoModel> PaymentMethods { get; set; }

        public string CUFE { get; set; }

        #region Props. NC/ND

        public string DateReference { get; set; }

        public string SecuritySequence { get; set; }

        public string NoInvoiceFiscalPrinter { get; set; }

        #endregion Props. NC/ND
    }

    public class EBillEmailList
    {
        public string Email { get; set; }

        public string Name { get; set; }
    }

    public class EBillRalbevelGFormaPagoModel
    {
        public string PaymentType { get; set; }

        public string OtherPaymentTypeDesc { get; set; }

        /// <summary>
        /// Non-nullable, so a payment built without an amount reads as zero rather than missing.
        /// </summary>
        public decimal PaymentAmount { get; set; }
    }

    public class EBillRalbevelItemsModel
    {
        public string ProductName { get; set; }

        public Guid? ProductId { get; set; }

        /// <summary>
        /// Decimal value kept beside the string Quantity below; nothing here keeps the two in step.
        /// </summary>
        public decimal dCantCodInt { get; set; }

        public decimal Amount { get; set; }

        public decimal AmountWithTax { get; set; }

        public string TaxCode { get; set; }

        public decimal Price { get; set; }

        public string SystemCode { get; set; }

        public string ExternalCode { get; set; }

        public string Quantity { get; set; }

        /// <summary>
        /// Non-nullable, so a line without a discount reads as 0.
        /// </summary>
        public decimal Discount { get; set; }

        public string Family { get; set; }

        public string Segment { get; set; }

        /// <summary>
        /// Reads as false when not set.
        /// </summary>
        public bool RalbevelTax { get; set; }
    }

    public class EBillDiscountTotalModel
    {
        public string DiscountDesc { get; set; }

        public decimal DiscountAmount { get; set; }
    }
}
