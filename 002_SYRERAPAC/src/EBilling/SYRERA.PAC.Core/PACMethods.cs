/*
 * Fills a NotificationGeneralModel for an electronic billing document. It first sets fixed Spanish
 * labels and defaults. It then copies issuer data, the document number and the issue date from the
 * rFEModel, and takes Cufe, XML, QR and image URLs from the stored invoice record and the uploaded
 * images. Finally it overrides labels, colors and links with the first entry of the billing
 * settings. A branch-name lookup starts on a background task at the top and is awaited only inside
 * the settings block. Any exception in that block returns the model as filled so far.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.RalbevelModels;
using SYRERA.PAC.Models.FEModels;
using Newtonsoft.Json;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {

        #region FlujoRalbevelConCorreo & Teléfono

        /// <summary>
        /// eBillModel with dGen, gEmis, gRucEmi, gItem and gTot must be non-null, because most
        /// reads here dereference them directly despite the null-conditional reads on a few lines.
        /// Exceptions thrown before the try block propagate to the caller; only the settings
        /// section is guarded.
        /// </summary>
        public NotificationGeneralModel generateToSender(rFEModel eBillModel, dynamic tblElectronicInvoice, List<PACBlobUploadModel> docImages, EbillSettingsModel ebillSettings, List<dynamic> branchs)
        {
            NotificationGeneralModel notification = new NotificationGeneralModel();

            // The lookup runs on the thread pool so it overlaps with filling the model. Its result
            // is read only when ebillSettings and its Data are non-null; otherwise nothing waits
            // for it.
            Task<string> branchName = Task.Run(() => GetBranchOfficeName(eBillModel?.dGen?.gEmis?.dSucEm, branchs));

            // Codes "01" through "09" each select a title. Any other value, including null, falls
            // to the default "Factura Electrónica", so an unknown type still gets a usable title.
            switch (eBillModel.dGen.iDoc)
            {
                case "01":
                    notification.DocumentTitle = "Factura Electrónica";
                    break;
                case "02":
                    notification.DocumentTitle = "Factura de importación";
                    break;
                case "03":
                    notification.DocumentTitle = "Factura de exportación";
                    break;
                case "04":
                    notification.DocumentTitle = "Nota de Crédito";
                    break;
                case "05":
                    notification.DocumentTitle = "Nota de Débito";
                    break;
                case "06":
                    notification.DocumentTitle = "Nota de Crédito genérica";
                    break;
                case "07":
                    notification.DocumentTitle = "Nota de Débito genérica";
                    break;
                case "08":
                    notification.DocumentTitle = "Factura de Zona Franca";
                    break;
                case "09":
                    notification.DocumentTitle = "Reembolso";
                    break;
                default:
                    notification.DocumentTitle = "Factura Electrónica";
                    break;
            }

            // These are defaults. Every field reassigned in the settings block below is replaced
            // whenever Data has at least one entry, even when the setting itself is null.
            notification.Logo = null;
            notification.CompanyName = eBillModel.dGen.gEmis.dNombEm;
            // RUC and check digit are joined with one space, so dRuc "A" and dDV "B" give "A B".
            notification.CompanyIdNumber = eBillModel.dGen.gEmis.gRucEmi.dRuc + " " + eBillModel.dGen.gEmis.gRucEmi.dDV;
            notification.CompanyAddress = eBillModel.dGen.gEmis.dDirecEm;
            notification.CompanyAddress2 = eBillModel.dGen.gEmis.dSucEm;
            notification.PhoneTitle = "Teléfono";
            notification.CompanyTelTitle = null;
            notification.CompanyTel = null;
            notification.FaxTitle = "Fax";
            notification.CompanyFax = "";
            notification.ExternalCodeTitle = "Código externo";
            notification.ExternalCode = "Demo";
            notification.Number = eBillModel.dGen.dNroDF;
            notification.DateTitle = "Fecha";
            notification.PhoneCustomer = null;
            notification.PaymentMethodTitle = "Métodos de Pago";
            notification.CreatedDateTitle = "Fecha de creación";
            notification.PaymentMethod = null;

            notification.StoreTitle = "Tienda";
            notification.CompanyStoreTitle = "Sucursal";
            notification.CompanyStore = "PANAMA, ";
            notification.ToTitle = "Demo";
            notification.CodeCustomer = "Codigo de cliente";
            notification.To = "Para";
            notification.CustomerAddressTitle = "Dirección";
            notification.CustomerAddress = "S/D";
            notification.Salesman_title = "Vendedor";
            notification.CodeSalesman = "Codigo de vendedor";
            notification.Salesman = null;

            notification.QuantityHeader = "Cantidad";
            notification.ItemExternalcodeHeader = "ExternalCode";
            notification.DescriptionHeader = "Articulo";
            notification.UnitCostHeader = "Costo Unitario";
            notification.SubTotalTitle = "Subtotal";
            notification.TaxTitle = "Impuesto";
            notification.TotalTitle = "Total";
            notification.CustomerTitle = "Cliente";
            notification.CustomerNameTitle = "Nombre del Cliente";
            notification.CustomerSignatureTitle = null;
            notification.CustomerSignature = null;
            notification.CustomerIdNumberTitle = "Cedula del Cliente";
            notification.CustomerIdNumber = "demo";
            notification.Comments = "Comentarios";
            notification.Email = "demo@company.example";
            notification.UrlImageCufe = null;
            notification.AuthProtocol_header = "Protocolo de autorización";
            notification.Totalwithtax = null;
            notification.RucTitle = "RUC";
            notification.DiscountHeader = "descuento";
            notification.ItemDiscountHeader = null;
            notification.PhoneTitleCustomer = "Teléfono";
            notification.ChangeHeader = "Cambio";
            notification.Change = null;
            notification.ViewCufeTitle = "Ver Factura";
            notification.TotalNeto = "Total Neto";
            notification.TotalPagado = "Total Pagado";
            notification.FormaPago = "Forma de Pago";
            notification.txtDescuento = "Descuento";
            notification.txtReferencia = "Referencia";
            notification.txtPrecio = "Monto";
            notification.txtFecha = "Fecha";
            notification.txtHora = "Hora";
            notification.txtQTY = "Cantidad";
            notification.ColorPrimary = "#242b3d";
            notification.ColorHeader = "#126de5";
            notification.ColorFooter = "#dbe5ea";
            notification.RazonSocialTitle = "Razon Social";
            notification.CompanyTitle = "Compañia";
            notification.NoFactura = "No de Factura:";
            notification.FacturaNumero = eBillModel.dGen.dNroDF;
            notification.NroPed = null;
            notification.InfEmPedGl = null;
            notification.CodRec = null;
            notification.Unidad = null;
            notification.CodProd = null;
            notification.UrlTitleArea = "Visita nuestro sitio web";
            notification.UrlArea = null;
            notification.HeaderTitle1 = "Comprobante Auxiliar de ";
            // HeaderTitle2 and TextMsg2 copy DocumentTitle, so they depend on the switch above
            // having already run.
            notification.HeaderTitle2 = notification.DocumentTitle;

            notification.TextMsg1 = "Este es tu comprobante auxiliar de ";
            notification.TextMsg2 = notification.DocumentTitle;
            notification.WhatsappTitleArea = "Whatsapp";
            notification.WhatsappPhone = null;
            notification.EmailTitleArea = "Email";
            notification.EmailContacto = null;
            notification.ThankYouMsg = "¡GRACIAS POR TU COMPRA!";
            notification.ViewCufeTitle = "Ver Factura";
            notification.PrAcarItem = 0;
            notification.PrSegItem = 0;
            notification.IcoFb = null;
            notification.UrlFb = null;
            notification.IcoIn = null;
            notification.UrlIn = null;
            notification.IcoTw = null;
            notification.UrlTw = null;
            notification.IcoYt = null;
            notification.UrlYt = null;
            notification.TxtConsCufe = "Consulte por la clave de acceso en:";
            // A fixed public lookup address where the recipient can check the document by its
            // access key.
            notification.UrlConsCufe = "https://dgi-fep.mef.gob.pa/Consultas/FacturasPorCUFE";
            notification.BranchOfficeName = eBillModel?.dGen?.gEmis?.dSucEm;
            // Only the first settings entry is ever used, here and in the override block; an empty
            // or missing list leaves Signature null.
            notification.Signature = ebillSettings?.Data != null && ebillSettings.Data.Count > 0 ? ebillSettings.Data[0].Signature : null;

            if (tblElectronicInvoice != null)
            {
                // Only row 0 of the stored record is read. The Cufe gets an "FE" prefix unless it
                // already has one: "ABC" becomes "FEABC", while "FE123" is kept. A null Cufe
                // throws on StartsWith, and this happens outside the try block.
                notification.Cufe = !((string)tblElectronicInvoice[0].Cufe).StartsWith("FE") ? "FE" + tblElectronicInvoice[0].Cufe : tblElectronicInvoice[0].Cufe;
                notification.ElectronicInvoiceId = tblElectronicInvoice[0].ElectronicInvoiceId;
                notification.CFE = tblElectronicInvoice[0].Xml;
                notification.Urlcufe = tblElectronicInvoice[0].QRcode;
                notification.AuthProtocol = tblElectronicInvoice[0].Auth_Protocol;
            }

            // Images are positional: index 0 is the QR code and index 1 the barcode. With fewer
            // than two images only Qrcode is cleared, and Barcode keeps whatever the model already
            // held.
            if (docImages != null && docImages.Count >= 2)
            {
                notification.Qrcode = docImages[0] != null ? docImages[0].FileUrl : null;
                notification.Barcode = docImages[1] != null ? docImages[1].FileUrl : null;
            }
            else
            {
                notification.Qrcode = null;
            }

            // Parsed with Convert.ToDateTime in the current culture. The date has a two-digit day
            // and an unpadded month. The hour uses a 12-hour clock with an AM/PM designator.
            notification.CreatedDate = Convert.ToDateTime(eBillModel.dGen.dFechaEm).ToString("dd/M/yyyy");
            notification.CreatedHour = Convert.ToDateTime(eBillModel.dGen.dFechaEm).ToString("hh:mm:ss tt");
            notification.FElectronica = eBillModel;
            // Order data is copied only when the order group is present; otherwise NroPed,
            // InfEmPedGl and CodRec stay null from the defaults.
            if (eBillModel.gPedComGl != null)
            {
                notification.NroPed = eBillModel.gPedComGl.dNroPed;
                notification.InfEmPedGl = eBillModel.gPedComGl.dInfEmPedGl;
                notification.CodRec = eBillModel.gPedComGl.dCodRec;
            }

            // Each pass overwrites the same fields, so after the loop CodProd and the haulage and
            // insurance prices hold the last item's values. Unidad keeps the last non-null
            // cUnidad. An empty gItem leaves the null and 0 defaults.
            foreach (EBillItemsModel item in eBillModel.gItem)
            {
                if (item.cUnidad != null)
                {
                    notification.Unidad = item.cUnidad;
                }
                notification.CodProd = item.dCodProd;
                notification.PrAcarItem = item.gPrecios.dPrAcarItem;
                notification.PrSegItem = item.gPrecios.dPrSegItem;
            }

            // generateTaxToSender returns the tax section and also outputs a string, which is
            // stored as SeguroAcarreoItem and added to the net total. For example, dTotNeto 100.00
            // plus "5.50" gives a Subtotal of "105.50". Both conversions use the current culture.
            notification.Impuestos = generateTaxToSender(eBillModel, out string dPrSegItem);
            notification.SeguroAcarreoItem = dPrSegItem;
            notification.Subtotal = Convert.ToString(Convert.ToDecimal(eBillModel.gTot.dTotNeto) + Convert.ToDecimal(notification.SeguroAcarreoItem));
            // "#0.00" always shows two decimals and at least one integer digit, so 3.5 becomes
            // "3.50" and 0 becomes "0.00".
            notification.dTotAcar = eBillModel.gTot.dTotAcar.ToString("#0.00");
            notification.dTotSeg = eBillModel.gTot.dTotSeg.ToString("#0.00");

            // The guarded section covers the settings overrides and the wait for the branch task.
            // A failure partway leaves some fields overridden and the rest at their defaults.
            try
            {
                if (ebillSettings != null && ebillSettings.Data != null)
                {
                    if (ebillSettings.Data.Count > 0)
                    {
                        // A logo is kept only if it begins with "http"; anything else clears the
                        // default so the template shows no logo. EmailTemplate and Titles of entry
                        // 0 are dereferenced directly, so a null one jumps to the catch.
                        notification.Logo = ebillSettings.Data[0].EmailTemplate.Logo != null && ebillSettings.Data[0].EmailTemplate.Logo.StartsWith("http") ? ebillSettings.Data[0].EmailTemplate.Logo : null;
                        notification.PhoneTitle = ebillSettings.Data[0].Titles.PhoneTitle;
                        notification.ExtraHtml = ebillSettings.Data[0].ExtraHtml;
                        notification.DateTitle = ebillSettings.Data[0].Titles.DateTitle;
                        notification.StoreTitle = ebillSettings.Data[0].Titles.StoreTitle;
                        notification.CompanyStoreTitle = ebillSettings.Data[0].Titles.CompanyStoreTitle;
                        notification.CompanyStore = ebillSettings.Data[0].Titles.CompanyStore;
                        notification.CustomerAddressTitle = ebillSettings.Data[0].Titles.CustomerAddressTitle;
                        notification.QuantityHeader = ebillSettings.Data[0].Titles.QuantityHeader;
                        notification.ItemExternalcodeHeader = ebillSettings.Data[0].Titles.ItemExternalcodeHeader;
                        notification.DescriptionHeader = ebillSettings.Data[0].Titles.DescriptionHeader;
                        notification.UnitCostHeader = ebillSettings.Data[0].Titles.UnitCostHeader;
                        notification.SubTotalTitle = ebillSettings.Data[0].Titles.SubTotalTitle;
                        notification.TaxTitle = ebillSettings.Data[0].Titles.TaxTitle;
                        notification.TotalTitle = ebillSettings.Data[0].Titles.TotalTitle;
                        notification.CustomerTitle = ebillSettings.Data[0].Titles.CustomerTitle;
                        notification.CustomerNameTitle = ebillSettings.Data[0].Titles.CustomerNameTitle;
                        notification.CustomerIdNumberTitle = ebillSettings.Data[0].Titles.CustomerIdNumberTitle;
                        notification.Comments = ebillSettings.Data[0].EmailTemplate.Comment;
                        notification.AuthProtocol_header = ebillSettings.Data[0].Titles.AuthProtocolHeader;
                        notification.DiscountHeader = ebillSettings.Data[0].Titles.DiscountHeader;
                        notification.ItemDiscountHeader = ebillSettings.Data[0].Titles.ItemDiscountHeader;
                        notification.PhoneTitleCustomer = ebillSettings.Data[0].Titles.PhoneTitleCustomer;
                        // TotalPagado is given the TotalTitle setting, so both labels show the
                        // same text when settings exist.
                        notification.TotalPagado = ebillSettings.Data[0].Titles.TotalTitle;
                        // The colors come from differently named settings: the header uses
                        // Colorbackground and the footer uses Colortext.
                        notification.ColorHeader = ebillSettings.Data[0].EmailTemplate.Colorbackground;
                        notification.ColorFooter = ebillSettings.Data[0].EmailTemplate.Colortext;
                        notification.ColorPrimary = ebillSettings.Data[0].EmailTemplate.Colorprimary;
                        notification.EmailContacto = ebillSettings.Data[0].Titles.EmailContacto;
                        // Icon and link settings become Uri values only when they start with
                        // "http". A value such as "http//x" passes that check but is not an
                        // absolute URI, so the constructor throws and control goes to the catch
                        // with the remaining fields unset.
                        notification.IcoFb = ebillSettings.Data[0].Titles.IcoFb != null && ebillSettings.Data[0].Titles.IcoFb.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.IcoFb) : null;
                        notification.IcoIn = ebillSettings.Data[0].Titles.IcoIn != null && ebillSettings.Data[0].Titles.IcoIn.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.IcoIn) : null;
                        notification.IcoTw = ebillSettings.Data[0].Titles.IcoTw != null && ebillSettings.Data[0].Titles.IcoTw.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.IcoTw) : null;
                        notification.IcoYt = ebillSettings.Data[0].Titles.IcoYt != null && ebillSettings.Data[0].Titles.IcoYt.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.IcoYt) : null;
                        notification.UrlArea = ebillSettings.Data[0].Titles.UrlArea != null && ebillSettings.Data[0].Titles.UrlArea.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.UrlArea) : null;
                        notification.UrlFb = ebillSettings.Data[0].Titles.UrlFb != null && ebillSettings.Data[0].Titles.UrlFb.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.UrlFb) : null;
                        notification.UrlIn = ebillSettings.Data[0].Titles.UrlIn != null && ebillSettings.Data[0].Titles.UrlIn.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.UrlIn) : null;
                        notification.UrlTw = ebillSettings.Data[0].Titles.UrlTw != null && ebillSettings.Data[0].Titles.UrlTw.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.UrlTw) : null;
                        notification.UrlYt = ebillSettings.Data[0].Titles.UrlYt != null && ebillSettings.Data[0].Titles.UrlYt.StartsWith("http") ? new Uri(ebillSettings.Data[0].Titles.UrlYt) : null;
                        notification.WhatsappPhone = ebillSettings.Data[0].Titles.WhatsappPhone;
                        notification.Footer = ebillSettings?.Data[0]?.Footer;
                        // This replaces the default demo address with the template's sender
                        // address, or with null when the template has none.
                        notification.Email = ebillSettings?.Data[0]?.EmailTemplate?.EmailFrom;
                        notification.BackgroundHeaderColor = ebillSettings?.Data[0]?.EmailTemplate?.BackgroundHeaderColor;
                        notification.BackgroundBodyColor = ebillSettings?.Data[0]?.EmailTemplate?.BackgroundBodyColor;
                        notification.BackgroundBodyDecorationColor = ebillSettings?.Data[0]?.EmailTemplate.BackgroundBodyDecorationColor;
                        notification.TextPrimaryColor = ebillSettings?.Data[0]?.EmailTemplate?.TextPrimaryColor;
                        notification.TextSegundaryColor = ebillSettings?.Data[0]?.EmailTemplate?.TextSegundaryColor;
                        notification.ButtonRedirectEivoiceColor = ebillSettings?.Data[0]?.EmailTemplate?.ButtonRedirectEivoiceColor;
                        notification.ButtonRedirectWebSiteColor = ebillSettings?.Data[0]?.EmailTemplate?.ButtonRedirectWebSiteColor;
                        notification.TextButtonRedirectEivoiceColor = ebillSettings?.Data[0]?.EmailTemplate?.TextButtonRedirectEivoiceColor;
                        notification.TextButtonRedirectWebSiteColor = ebillSettings?.Data[0]?.EmailTemplate?.TextButtonRedirectWebSiteColor;
                        notification.BackgroundFooterColor = ebillSettings?.Data[0]?.EmailTemplate?.BackgroundFooterColor;
                        notification.SendGridFooter = ebillSettings?.Data[0]?.EmailTemplate?.Footer;

                        // Equal creation and update timestamps are read as settings never edited
                        // since creation, and a warning text is placed in Settings for the
                        // template to show.
                        if (ebillSettings.Data[0].CreatedAt == ebillSettings.Data[0].UpdatedAt)
                        {
                            notification.Settings = "La configuraciones de la compañía no están completas.";
                        }
                    }

                    // Blocks until the lookup finishes. GetResult rethrows the task's own
                    // exception, not an AggregateException, and the catch below handles it. This
                    // line is reached even when Data is empty, as long as it is non-null.
                    var data = branchName.GetAwaiter().GetResult();
                    // BranchOfficeName was set from dSucEm earlier. When that is non-empty, both
                    // parts are combined, e.g. "0001" and "Central" give "0001, Central";
                    // otherwise the looked-up name is used alone.
                    if (!string.IsNullOrEmpty(notification.BranchOfficeName))
                    {
                        notification.BranchOfficeName = String.Format("{0}, {1}", eBillModel?.dGen?.gEmis?.dSucEm, data);
                    }
                    else
                    {
                        notification.BranchOfficeName = data;
                    }
                }
            }
            catch (Exception)
            {
                // Returns the partly filled model rather than failing the caller, so a settings
                // problem still yields a notification with the defaults set above.
                return notification;
            }

            return notification;
        }
        #endregion
    }
}
