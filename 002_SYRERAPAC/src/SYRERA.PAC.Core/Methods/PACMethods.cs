/*
 * Turns DGI responses and invoice payloads into new tblElectronicInvoice entities; none of the
 * methods changes its inputs or holds state between calls. setInvoiceStatus reads the per-item
 * result codes and picks a status, resolution text and response code through a fixed order of
 * checks. The two generate methods copy issuer, receiver, totals and dates from the EBillModel,
 * and take the CUFE, QR data and PAC reply from the dynamic response. Each method runs its
 * synchronous mapping inside Task.Run.
 */
using SYRERA.Core.Entities;
using SYRERA.Core.Models;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Builds a fresh entity and never writes to electronicInvoice, which only supplies the
        /// fallback Cufe. Any code in the list matches, so the else-if order decides the result:
        /// 0920, then 0260, then duplicate, then 0300. For example, codes ["0260", "0920"] produce
        /// Procesado. Only the fields set in the chosen branch are filled; the rest keep their
        /// defaults.
        /// </summary>
        public async Task<tblElectronicInvoice> setInvoiceStatus(ResponseDGIModel DGIresponse, string dProtAut, tblElectronicInvoice electronicInvoice)
        {
            return await Task.Run<tblElectronicInvoice>(() =>
            {
                tblElectronicInvoice entity = new tblElectronicInvoice();
                // Every path reassigns data before reading it, so this initial instance is never
                // used.
                ResponseDGIModel data = new ResponseDGIModel();

                //Response
                if (DGIresponse.Data.gResProcList != null && DGIresponse.Data.gResProcList.Count > 0)
                {
                    // The codes are only tested for membership, so their order in the DGI reply
                    // does not matter.
                    var list = DGIresponse.Data.gResProcList.Select(x => x.dCodRes).ToList();
                    if (list.Contains(Enums.DgiResponseCodeEnun.Factura_recibida_con_exito))
                    {
                        //Correcto 0920

                        entity.Auth_Protocol = dProtAut;
                        // Replace removes every "FE" in the string, not just a leading one. For
                        // example, "FE0120" becomes "0120". A null dCUFE keeps the stored Cufe.
                        entity.Cufe = DGIresponse.Data.dCUFE != null ? DGIresponse.Data.dCUFE.Replace("FE", "") : electronicInvoice.Cufe;
                        entity.InvoiceStatus = "Procesado";
                        entity.EInvoiceStatus = (int)DGIStatus.Procesado;
                        entity.Resolution = "Factura recibida con éxito";
                        entity.Response_Code = Enums.DgiResponseCodeEnun.Factura_recibida_con_exito;

                        // The JSON round trip makes a separate copy, so clearing LoteFE and FE
                        // below keeps them out of the stored Response without touching the
                        // caller's DGIresponse.
                        data = JsonConvert.DeserializeObject<ResponseDGIModel>(JsonConvert.SerializeObject(DGIresponse));
                        data.Data.LoteFE = null;
                        data.Data.FE = null;
                        entity.Response = JsonConvert.SerializeObject(data.Data);

                        return entity;
                    }
                    else if (list.Contains("0260"))
                    {
                        // The protocol comes from the first xProtFe entry, not from the dProtAut
                        // argument. That entry and its nested gInfProt must exist, or indexing
                        // throws.
                        entity.Auth_Protocol = DGIresponse.Data.xProtFe[0].rProtFe.gInfProt.dProtAut;
                        entity.Cufe = string.IsNullOrWhiteSpace(DGIresponse.Data.dCUFE) ? electronicInvoice.Cufe : DGIresponse.Data.dCUFE.Replace("FE", "");
                        // The status stays Autorizado either way; only the text depends on whether
                        // gResProc carries a message.
                        entity.InvoiceStatus = DGIresponse.Data.gResProc.dMsgRes != null ? "Autorizado el uso de la FE" : "Reintentando el envío a DGI";
                        entity.EInvoiceStatus = (int)DGIStatus.Autorizado;
                        entity.Resolution = DGIresponse.Data.gResProc.dMsgRes != null ? "Autorizado el uso de la FE" : "Reintentando el envío a DGI";
                        entity.Response_Code = "0260";

                        data = JsonConvert.DeserializeObject<ResponseDGIModel>(JsonConvert.SerializeObject(DGIresponse));
                        data.Data.LoteFE = null;
                        data.Data.FE = null;
                        entity.Response = JsonConvert.SerializeObject(data.Data);

                        return entity;

                    }
                    else if (list.Contains(Enums.DgiResponseCodeEnun.Documento_Duplicado))
                    {
                        // Also reads the first xProtFe entry, so a duplicate reply must include
                        // protocol data.
                        entity.Auth_Protocol = DGIresponse.Data.xProtFe[0].rProtFe.gInfProt.dProtAut;
                        entity.Cufe = string.IsNullOrWhiteSpace(DGIresponse.Data.dCUFE) ? electronicInvoice.Cufe : DGIresponse.Data.dCUFE.Replace("FE", "");
                        entity.InvoiceStatus = "Error";
                        entity.EInvoiceStatus = (int)DGIStatus.Error;
                        entity.Resolution = "Documento duplicado - Ya fue autorizado otro documento con coincidencia simultánea.";
                        entity.Response_Code = Enums.DgiResponseCodeEnun.Documento_Duplicado;

                        data = JsonConvert.DeserializeObject<ResponseDGIModel>(JsonConvert.SerializeObject(DGIresponse));
                        data.Data.LoteFE = null;
                        data.Data.FE = null;
                        entity.Response = JsonConvert.SerializeObject(data.Data);

                        return entity;
                    }
                    else if (list.Contains("0300"))
                    {
                        // Batch-level state: Auth_Protocol and Cufe are left unset, and the
                        // message and code come from gResProcLote rather than from the item
                        // results.
                        entity.InvoiceStatus = "Procesando";
                        entity.EInvoiceStatus = (int)DGIStatus.Procesando;
                        entity.Resolution = DGIresponse.Data.gResProcLote.dMsgResLote;
                        entity.Response_Code = DGIresponse.Data.gResProcLote.dCodResLote;

                        data = JsonConvert.DeserializeObject<ResponseDGIModel>(JsonConvert.SerializeObject(DGIresponse));
                        data.Data.LoteFE = null;
                        data.Data.FE = null;
                        entity.Response = JsonConvert.SerializeObject(data.Data);

                        return entity;
                    }
                    else
                    {
                        entity.InvoiceStatus = "Error";
                        entity.EInvoiceStatus = (int)DGIStatus.Error;
                        // If gResProc has no message or code, a generic message and "A400" are
                        // stored instead. gResProc itself must be non-null.
                        entity.Resolution = DGIresponse.Data.gResProc.dMsgRes != null ? DGIresponse.Data.gResProc.dMsgRes : "Ha ocurrido un error inesperado en la respuesta de la DGI";
                        entity.Response_Code = DGIresponse.Data.gResProc.dCodRes != null ? DGIresponse.Data.gResProc.dCodRes : "A400";

                        data = JsonConvert.DeserializeObject<ResponseDGIModel>(JsonConvert.SerializeObject(DGIresponse));
                        data.Data.LoteFE = null;
                        data.Data.FE = null;
                        entity.Response = JsonConvert.SerializeObject(data.Data);

                        return entity;
                    }
                }

                // Reached only when gResProcList is null or empty. It stores the trimmed response
                // with no status.
                data = JsonConvert.DeserializeObject<ResponseDGIModel>(JsonConvert.SerializeObject(DGIresponse));
                data.Data.LoteFE = null;
                data.Data.FE = null;
                entity.Response = JsonConvert.SerializeObject(data.Data);
                return entity;
            });
        }

        /// <summary>
        /// Fields on the dynamic response (retRecepFormat, urlCufe, cufe, rProtFe) are resolved at
        /// runtime by name. The Auth_Protocol comes from that response, not from responseDGIModel.
        /// </summary>
        public async Task<tblElectronicInvoice> generateInvoiceStructure(string xmlUrl, dynamic response, EBillModel data, string qrUrl, string statusString, int statusNumber, Guid? electronicInvoiceId, string eventGridUrl, string notificationOnBlobUrl, ResponseDGIModel responseDGIModel, bool? IsForceTimeoutMaxDgi = null)
        {
            return await Task.Run<tblElectronicInvoice>(() =>
            {
                tblElectronicInvoice entity = new tblElectronicInvoice();

                // Uses the caller's id when given, so an existing record can be rebuilt under the
                // same key; otherwise a new Guid is generated.
                entity.ElectronicInvoiceId = electronicInvoiceId.HasValue ? electronicInvoiceId.Value : Guid.NewGuid();
                entity.QRcodeUrl = qrUrl;
                // Amount is assigned again with the same value further down. AmountWithTax is
                // later overwritten with dVTot, so the dVTotItems value here does not survive.
                entity.Amount = Convert.ToDecimal(data.gTot.dTotNeto);
                entity.AmountWithTax = Convert.ToDecimal(data.gTot.dVTotItems);
                entity.CustomerName = data.dGen.gDatRec.dNombRec;
                // Without a RUC block for the receiver, CustomerNumberId and ReceiverType keep
                // their defaults.
                if (data.dGen.gDatRec.gRucRec != null)
                {
                    entity.CustomerNumberId = data.dGen.gDatRec.gRucRec.dRuc;
                    entity.ReceiverType = data.dGen.gDatRec.gRucRec.dTipoRuc;
                }
                entity.DocumentSigned = null;
                entity.DocumentType = data.dGen.iDoc;
                entity.Bill_Number = data.dGen.dNroDF;
                entity.Xml = xmlUrl;
                // Unlike setInvoiceStatus, this stores the DGI data as is, including LoteFE and
                // FE.
                entity.Response = JsonConvert.SerializeObject(responseDGIModel.Data);
                entity.PacResponse = response.retRecepFormat;
                entity.QRcode = response.urlCufe;
                entity.Cufe = response.cufe;
                entity.Amount = Convert.ToDecimal(data.gTot.dTotNeto);
                entity.AmountWithTax = Convert.ToDecimal(data.gTot.dVTot);
                entity.CompanyId = data.gExtra.gCompanyId;
                entity.DocumentNumber = data.dGen.dNroDF;
                entity.EInvoiceStatus = statusNumber;
                entity.InvoiceStatus = statusString;

                // Only 0, 1 and 2 are mapped. Any other statusNumber leaves Response_Code and
                // Resolution unset. Case 1 needs gResProc to be non-null.
                switch (statusNumber)
                {
                    case 0: // Procesado
                        entity.Response_Code = "0920";
                        entity.Resolution = "Factura recibida con éxito";
                        break;
                    case 1: // Error
                        entity.Response_Code = responseDGIModel.Data.gResProc.dCodRes;
                        entity.Resolution = responseDGIModel.Data.gResProc.dMsgRes;
                        break;
                    case 2: // Autorizado
                        entity.Response_Code = "0260";
                        // A proccessDGIStatus of 0 selects the retry text; any other value selects
                        // the authorization text.
                        entity.Resolution = (short)responseDGIModel.proccessDGIStatus == 0 ? "Reintentando el envio a DGI" : "Autorización de uso de la FE";
                        break;
                }

                entity.Payload = JsonConvert.SerializeObject(data);
                entity.NotificationOnBlob = notificationOnBlobUrl;
                entity.DateIssue = data.dGen.dFechaEm;
                entity.BillingPoint = data.dGen.dPtoFacDF;
                // A missing iFormCAFE defaults to 1. A non-numeric value makes int.Parse throw.
                entity.CafeIssueType = data.dGen.iFormCAFE != null ? int.Parse(data.dGen.iFormCAFE) : 1;
                entity.StoreCode = data.dGen.gEmis.dSucEm;
                // The comparison ignores case, and cPaisRec must not be null. For "ZZ" the
                // free-text description dPaisRecDesc is stored instead of the code.
                entity.ReceiverCountry = data.dGen.gDatRec.cPaisRec.ToUpper() != "ZZ" ? data.dGen.gDatRec.cPaisRec : data.dGen.gDatRec.dPaisRecDesc;

                entity.TotalITBMS = Convert.ToDecimal(data.gTot.dTotITBMS);
                entity.TotalISC = Convert.ToDecimal(data.gTot.dTotISC);
                entity.TotalTaxes = Convert.ToDecimal(data.gTot.dTotGravado);
                // Treats whatever is left of dTotGravado after ITBMS and ISC as other taxes. For
                // example, 10.00 - (7.00 + 1.50) = 1.50.
                entity.TotalOTI = entity.TotalTaxes - (entity.TotalITBMS + entity.TotalISC);
                // gPedComGl is optional, so both codes become null when it is absent.
                entity.CustomerCode = data.gPedComGl?.dCodRec;
                entity.SystemSenderCode = data.gPedComGl?.dCodSisEm;
                entity.EventGridEventsUrl = eventGridUrl;
                entity.DateIssuedDateTime = data.dGen.dFechaEm;
                entity.IssuerRuc = data.dGen.gEmis.gRucEmi.dRuc;
                entity.IssuingType = data.dGen.iTpEmis;
                entity.Environment = data.dGen.iAmb;
                // Takes the first entry's protocol when the PAC response carries rProtFe;
                // otherwise stores null.
                entity.Auth_Protocol = response.rProtFe != null ? response.rProtFe[0].rProtFe.gInfProt.dProtAut : null;
                entity.ForceWaitOnEndpoints = IsForceTimeoutMaxDgi;

                return entity;
            });
        }

        /// <summary>
        /// Performs the same mapping as generateInvoiceStructure, but with a different parameter
        /// order (DGIresponse comes before qrUrl). The authorization protocol comes from the DGI
        /// response, with dProtAut as the fallback.
        /// </summary>
        public async Task<tblElectronicInvoice> generateOneTimeInvoiceStructure(string xmlUrl, dynamic response, EBillModel data, string statusString, int statusNumber, ResponseDGIModel DGIresponse, string qrUrl, string dProtAut, Guid? electronicInvoiceId, string eventGridUrl, string notificationOnBlobUrl, bool? IsForceTimeoutMaxDgi = null)
        {
            return await Task.Run<tblElectronicInvoice>(() =>
            {
                tblElectronicInvoice entity = new tblElectronicInvoice();

                entity.ElectronicInvoiceId = electronicInvoiceId.HasValue ? electronicInvoiceId.Value : Guid.NewGuid();
                entity.QRcodeUrl = qrUrl;
                // This value is overwritten below, where the DGI response is checked first.
                entity.Auth_Protocol = dProtAut;
                entity.Amount = Convert.ToDecimal(data.gTot.dTotNeto);
                entity.AmountWithTax = Convert.ToDecimal(data.gTot.dVTotItems);
                entity.CustomerName = data.dGen.gDatRec.dNombRec;
                if (data.dGen.gDatRec.gRucRec != null)
                {
                    entity.CustomerNumberId = data.dGen.gDatRec.gRucRec.dRuc;
                    entity.ReceiverType = data.dGen.gDatRec.gRucRec.dTipoRuc;
                }
                entity.DocumentSigned = null;
                entity.DocumentType = data.dGen.iDoc;
                entity.Bill_Number = data.dGen.dNroDF;
                entity.Xml = xmlUrl;
                entity.Response = JsonConvert.SerializeObject(DGIresponse.Data);
                entity.PacResponse = response.retRecepFormat;
                entity.QRcode = response.urlCufe;
                entity.Cufe = response.cufe;
                entity.Amount = Convert.ToDecimal(data.gTot.dTotNeto);
                entity.AmountWithTax = Convert.ToDecimal(data.gTot.dVTot);
                entity.CompanyId = data.gExtra.gCompanyId;
                entity.DocumentNumber = data.dGen.dNroDF;
                entity.EInvoiceStatus = statusNumber;
                // Each step is null-safe, so the dProtAut argument is used when Data, xProtFe, its
                // first entry or any nested part is missing, or when xProtFe is empty.
                entity.Auth_Protocol = DGIresponse.Data?.xProtFe?.FirstOrDefault()?.rProtFe?.gInfProt?.dProtAut ?? dProtAut;
                entity.InvoiceStatus = statusString;

                switch (statusNumber)
                {
                    case 0: // Procesado
                        entity.Response_Code = "0920";
                        entity.Resolution = "Factura recibida con éxito";
                        break;
                    case 1: // Error
                        // This branch still requires Data and gResProc to be non-null, although
                        // the protocol lookup above tolerates a null Data.
                        entity.Response_Code = DGIresponse.Data.gResProc.dCodRes;
                        entity.Resolution = DGIresponse.Data.gResProc.dMsgRes;
                        break;
                    case 2: // Autorizado
                        entity.Response_Code = "0260";
                        // A proccessDGIStatus of 0 means the text reports a retry rather than an
                        // authorization, as in generateInvoiceStructure.
                        entity.Resolution = (short)DGIresponse.proccessDGIStatus == 0 ? "Reintentando el envio a DGI" : "Autorización de uso de la FE";
                        break;
                }
                entity.Payload = JsonConvert.SerializeObject(data);
                entity.NotificationOnBlob = notificationOnBlobUrl;
                entity.DateIssue = data.dGen.dFechaEm;
                entity.BillingPoint = data.dGen.dPtoFacDF;
                // This has the same parsing rule as the sibling method: null gives 1, and
                // non-numeric text throws.
                entity.CafeIssueType = data.dGen.iFormCAFE != null ? int.Parse(data.dGen.iFormCAFE) : 1;
                entity.StoreCode = data.dGen.gEmis.dSucEm;
                entity.ReceiverCountry = data.dGen.gDatRec.cPaisRec.ToUpper() != "ZZ" ? data.dGen.gDatRec.cPaisRec : data.dGen.gDatRec.dPaisRecDesc;

                entity.TotalITBMS = Convert.ToDecimal(data.gTot.dTotITBMS);
                entity.TotalISC = Convert.ToDecimal(data.gTot.dTotISC);
                entity.TotalTaxes = Convert.ToDecimal(data.gTot.dTotGravado);
                // The other-tax total is derived after the three decimal totals are converted, so
                // all three source strings must be convertible.
                entity.TotalOTI = entity.TotalTaxes - (entity.TotalITBMS + entity.TotalISC);
                entity.CustomerCode = data.gPedComGl?.dCodRec;
                entity.SystemSenderCode = data.gPedComGl?.dCodSisEm;
                entity.EventGridEventsUrl = eventGridUrl;
                entity.DateIssuedDateTime = data.dGen.dFechaEm;
                entity.IssuerRuc = data.dGen.gEmis.gRucEmi.dRuc;
                entity.IssuingType = data.dGen.iTpEmis;
                entity.Environment = data.dGen.iAmb;
                entity.ForceWaitOnEndpoints = IsForceTimeoutMaxDgi;

                return entity;
            });
        }
    }
}
