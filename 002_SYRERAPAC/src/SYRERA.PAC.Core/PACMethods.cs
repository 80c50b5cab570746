using SYRERA.Core.Entities;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Net.Http;

namespace SYRERA.PAC.Core;

public partial class PACMethods : IPACMethods
{
    /// <summary>
    /// Genera la estructura de la factura electrónica para un error, devolviendo un objeto tblElectronicInvoice.
    /// </summary>
    /// <param name="response">Respuesta del PAC.</param>
    /// <param name="data">Modelo de datos de la factura electrónica.</param>
    /// <param name="gResProc">Modelo de resultado del proceso.</param>
    /// <param name="eventGridUrl">URL de la suscripción de Event Grid.</param>
    /// <param name="notificationOnBlobUrl">URL de notificación en blob.</param>
    /// <param name="IsForceTimeoutMaxDgi">Indica si se debe forzar el timeout máximo.</param>
    /// <returns>Factura electrónica generada.</returns>
    public async Task<tblElectronicInvoice> generateInvoiceStructureToError(
        dynamic response,
        EBillModel data,
        gResProcModel gResProc,
        string eventGridUrl,
        string notificationOnBlobUrl,
        bool? IsForceTimeoutMaxDgi = null)
    {
        return await Task.Run(() =>
        {
            return new tblElectronicInvoice
            {
                ElectronicInvoiceId = Guid.NewGuid(),
                QRcodeUrl = null,
                QRcode = response.qrcode,
                Cufe = response.cufe,
                Amount = Convert.ToDecimal(data.gTot.dTotNeto),
                AmountWithTax = Convert.ToDecimal(data.gTot.dVTot),
                CompanyId = data.gExtra.gCompanyId,
                CustomerName = data.dGen.gDatRec.dNombRec,
                CustomerNumberId = data.dGen.gDatRec.gRucRec?.dRuc,
                DocumentSigned = null,
                DocumentNumber = data.dGen.dNroDF,
                DocumentType = data.dGen.iDoc,
                Bill_Number = data.dGen.dNroDF,
                Xml = null,
                Auth_Protocol = null,
                Payload = JsonConvert.SerializeObject(data),
                Resolution = gResProc.dMsgRes,
                Response_Code = gResProc.dCodRes,
                CustomerCode = data.gPedComGl?.dCodRec,
                SystemSenderCode = data.gPedComGl?.dCodSisEm,
                EventGridEventsUrl = eventGridUrl,
                NotificationOnBlob = notificationOnBlobUrl,
                DateIssuedDateTime = data.dGen.dFechaEm,
                IssuerRuc = data.dGen.gEmis?.gRucEmi?.dRuc,
                IssuingType = data.dGen.iTpEmis,
                Environment = data.dGen.iAmb,
                InvoiceStatus = "Error",
                EInvoiceStatus = 1,
                ForceWaitOnEndpoints = IsForceTimeoutMaxDgi
            };
        });
    }
}
