/*
 * Shapes the JSON of a company's electronic-billing settings. Data carries the signature, footer
 * and timestamps, plus nested EmailTemplate and Titles objects for the notification email. Status
 * and Info have no members. Converter holds one shared JsonSerializerSettings instance that
 * deserialization calls can pass in, so dates are read the same way everywhere.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SYRERA.PAC.Models.RalbevelModels
{
    /// <summary>
    /// Configuracion de la compañia para la facturacion electronica
    /// </summary>
    public class Data
    {
        public string Signature { get; set; }
        public string ExtraHtml { get; set; }
        public string Footer { get; set; }
        /// <summary>
        /// Nullable, so JSON without the timestamp still deserializes.
        /// </summary>
        public DateTimeOffset? CreatedAt { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }
        /// <summary>
        /// Null when the JSON has no emailTemplate object, so readers must check before using the
        /// colours or the logo.
        /// </summary>
        public EmailTemplate EmailTemplate { get; set; }
        public Titles Titles { get; set; }
    }

    /// <summary>
    /// Plantilla del correo de la notificacion
    /// </summary>
    public class EmailTemplate
    {
        /// <summary>
        /// Colours are free strings, and no format such as hex is checked here.
        /// </summary>
        public string BackgroundBodyColor { get; set; }
        public string BackgroundBodyDecorationColor { get; set; }
        public string BackgroundFooterColor { get; set; }
        public string BackgroundHeaderColor { get; set; }
        public string ButtonRedirectEivoiceColor { get; set; }
        public string ButtonRedirectWebSiteColor { get; set; }
        public string Colorbackground { get; set; }
        public string Colorprimary { get; set; }
        public string Colortext { get; set; }
        public string Comment { get; set; }
        public string EmailFrom { get; set; }
        public string Footer { get; set; }
        public string Logo { get; set; }
        public string TextButtonRedirectEivoiceColor { get; set; }
        public string TextButtonRedirectWebSiteColor { get; set; }
        public string TextPrimaryColor { get; set; }
        /// <summary>
        /// The property name must match the JSON key for binding, so it stays as written.
        /// </summary>
        public string TextSegundaryColor { get; set; }
    }

    /// <summary>
    /// Titulos de la notificacion
    /// </summary>
    public class Titles
    {
        /// <summary>
        /// Each title is label text for the notification, and an absent key leaves it null.
        /// </summary>
        public string AuthProtocolHeader { get; set; }
        public string CompanyStore { get; set; }
        public string CompanyStoreTitle { get; set; }
        public string CustomerAddressTitle { get; set; }
        public string CustomerIdNumberTitle { get; set; }
        public string CustomerNameTitle { get; set; }
        public string CustomerTitle { get; set; }
        public string DateTitle { get; set; }
        public string DescriptionHeader { get; set; }
        public string DiscountHeader { get; set; }
        public string EmailContacto { get; set; }
        public string IcoFb { get; set; }
        public string IcoIn { get; set; }
        public string IcoTw { get; set; }
        public string IcoYt { get; set; }
        public string ItemDiscountHeader { get; set; }
        public string ItemExternalcodeHeader { get; set; }
        public string PhoneTitle { get; set; }
        public string PhoneTitleCustomer { get; set; }
        public string QuantityHeader { get; set; }
        public string StoreTitle { get; set; }
        public string SubTotalTitle { get; set; }
        public string TaxTitle { get; set; }
        public string TotalTitle { get; set; }
        public string UnitCostHeader { get; set; }
        public string UrlArea { get; set; }
        public string UrlFb { get; set; }
        public string UrlIn { get; set; }
        public string UrlTw { get; set; }
        public string UrlYt { get; set; }
        public string WhatsappPhone { get; set; }
    }

    /// <summary>
    /// Has no members, so any JSON fields mapped onto it are dropped, because Json.NET ignores
    /// unknown members by default.
    /// </summary>
    public class Status
    {
    }

    public class Info
    {
    }

    /// <summary>
    /// Internal, so only code in this assembly can use these settings.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// MetadataPropertyHandling.Ignore skips special reading of $type and $id properties.
        /// DateParseHandling.None keeps date-like strings as strings in untyped targets. The ISO
        /// converter with AssumeUniversal reads a date without an offset as UTC, so
        /// "2020-01-01T10:00:00" becomes 10:00 at offset +00:00.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = { new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal } },
        };
    }
}
