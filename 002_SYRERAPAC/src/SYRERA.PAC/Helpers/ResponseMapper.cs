/*
 * Builds a DGI-style response from a PAC response and the invoice, always reporting authorisation
 * code "0260".
 */
using SYRERA.PAC.Enums;
using SYRERA.PAC.Models.FEModels;
using System;
using System.Collections.Generic;
namespace SYRERA.PAC.Helpers
{
    public static class ResponseMapper
    {
        /// <summary>
        /// Metodo que mapea la respuesta del PAC al objeto del DGI para enviar a la cola
        /// </summary>
        public static ResponseDGIModel PacResponseToResponseDgiModel0260(PACResponse pacResponse, EBillModel eBill, GenericEnums.ProccessDGIStatusType dgiStatus, bool sendToQueue, bool sendFail)
        {
            // A nested initializer without new sets properties on the Data object the constructor
            // created, so ResponseDGIModel must never leave Data null.
            var response = new ResponseDGIModel
            {
                Data =
                {
                    dVerApl = "1.0",
                    dVerForm = "1.0",
                    dCUFE = pacResponse.cufe,
                    dFecProc = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssK"),
                    electronicId = pacResponse.electronicInvoiceId
                }
            };

            // When the PAC sends no gResProc, a default authorisation text is used; otherwise the
            // first entry's message is taken.
            var gResProc = new gResProcModel
            {
                dMsgRes = pacResponse.gResProc is null ? "Autorizado el uso de la FE" : pacResponse.gResProc[0].dMsgRes,
                dCodRes = "0260"
            };

            response.Data.gResProc = gResProc;

            // The single gResProc, the list and the protocol info all share one instance, so
            // changing one of them changes every view.
            response.Data.gResProcList = new List<gResProcModel> { gResProc };

            response.Data.iAmb = eBill.dGen.iAmb.ToString();

            response.Data.urlCufe = pacResponse.urlCufe;

            response.Data.xProtFe = new List<ProtFormatModel>();

            var protFormat = new ProtFormatModel();

            var rProtFe = new RProtFeModel() { dCufe = pacResponse.cufe, dVerForm = "1.0" };

            // DateTime.Now is read again here, so this timestamp can differ from the one in Data
            // when a second boundary passes between the two reads.
            var gInfProt = new InfoProtModel()
            {
                dCUFE = pacResponse.cufe,
                dFecProc = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssK"),
                dId = pacResponse.cufe,
                gResProc = gResProc,
                iAmb = eBill.dGen.iAmb.ToString(),
            };

            rProtFe.gInfProt = gInfProt;

            protFormat.rProtFe = rProtFe;

            // This assigns the same list reference as Data, not a copy.
            protFormat.rProtFe.gInfProt.gResProcList = response.Data.gResProcList;

            response.Data.xProtFe.Add(protFormat);

            response.proccessDGIStatus = dgiStatus;
            response.SendToQueue = sendToQueue;

            response.Data.sendFail = sendFail;

            return response;
        }

    }
}
