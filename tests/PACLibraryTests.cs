/*
 * Unit tests of the public PAC library calls, almost all built on the consumer-final invoice
 * signed by generarxFe. They cover reading the signed rFE back into models, re-signing, the PAC
 * authorization XML, the notification model, invoice status and entity mapping, RUC answers and
 * batches, a blob SAS URL, dashboard and backup totals, and helper and validation attributes. No
 * network service is used. Each test builds its own PACMethods from TestSupport.Config.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using SYRERA.Core.Entities;
using SYRERA.PAC.Core;
using SYRERA.PAC.Enums;
using SYRERA.PAC.Helpers;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using SYRERA.PAC.Models.RalbevelModels;
using SYRERA.RalbevelApi.PAC.Models;
using Xunit;
using static SYRERA.PAC.Enums.GenericEnums;

namespace TorroNia.Tests
{
    /// <summary>
    /// Llamadas publicas de la libreria PAC (L2, L7-L12, L15, L16) sobre la factura de consumidor final firmada.
    /// </summary>
    public class PACLibraryTests
    {
        /// <summary>
        /// Namespace used to reach elements of the rFE and rProtFe documents.
        /// </summary>
        private static readonly XNamespace Dgi = "http://dgi-fep.mef.gob.pa";
        /// <summary>
        /// Held as the concrete type because ConvertXmlDocumentToEbillModel is called on PACMethods
        /// directly. All other calls go through the interface property.
        /// </summary>
        private readonly PACMethods _pac = new PACMethods(TestSupport.Config());
        private IPACMethods Pac => _pac;

        /// <summary>
        /// Signs the consumer-final fixture. A caller that must verify the signature later passes
        /// its own certificate, so both steps use the same key.
        /// </summary>
        private PACResponse Signed(System.Security.Cryptography.X509Certificates.X509Certificate2 cert = null)
        {
            return Pac.generarxFe(TestSupport.Invoice("factura_consumidor"), cert ?? TestSupport.Certificate(), TestSupport.SecretJwt);
        }

        // L2: rFE firmado -> modelos -> de nuevo XML firmado, con la misma CUFE y firma valida
        [Fact]
        public void GenerarxFeXML_RoundTripsSignedRfe()
        {
            var cert = TestSupport.Certificate();
            PACResponse signed = Signed(cert);

            // The signed XML has its general data under dGen, so gDGen stays null in this model.
            // ConvertXmlDocumentToEbillModel, by contrast, fills gDGen.
            rFEModel model = Pac.GenerateEBillModel(signed.data);
            Assert.Null(model.gDGen);
            // dSeg must be exactly nine digits.
            Assert.Matches("^[0-9]{9}$", model.dGen.dSeg);
            Assert.Equal("CONSUMIDOR FINAL", model.dGen.gDatRec.dNombRec);
            Assert.Equal("10.70", model.gTot.dVTot);

            PACResponseFromXml parsed = Pac.StructureXmlResponse(signed.data);
            Assert.Equal(signed.cufe, parsed.cufe);
            Assert.Equal(signed.digestValue, parsed.digestValue);
            Assert.Equal(signed.qrcode, parsed.qrcode);
            Assert.Equal("0000000101", _pac.ConvertXmlDocumentToEbillModel(signed.data).gDGen.dNroDF);

            // Re-signing from the parsed model must give no processing errors and the same CUFE.
            // The check on the next lines shows that the security code in the new XML comes from
            // the model.
            PACResponse again = Pac.generarxFeXML(signed.data, cert, TestSupport.SecretJwt, model);
            Assert.Null(again.gResProc);
            Assert.Equal(signed.cufe, again.cufe);
            Assert.Equal(model.dGen.dSeg, XDocument.Parse(again.data).Root.Element(Dgi + "gDGen").Element(Dgi + "dSeg").Value);

            // La firma cubre el documento sin gNoFirm (se agrega despues de firmar)
            var doc = new XmlDocument { PreserveWhitespace = true };
            // PreserveWhitespace keeps the bytes that were signed. Without it, reformatting would
            // change the digest and CheckSignature would fail.
            doc.LoadXml(again.data);
            doc.DocumentElement.RemoveChild(doc.GetElementsByTagName("gNoFirm")[0]);
            var signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // The true argument verifies only the signature, not the certificate chain, because
            // the test certificate has no trusted chain.
            Assert.True(signedXml.CheckSignature(cert, true));
        }

        // L7: XML rProtFe con el protocolo de autorizacion del PAC (RUC del PAC + fecha)
        [Fact]
        public void XmlResponseFormatToDGI_BuildsRProtFe()
        {
            // The CUFE is given without "FE". The document must add the prefix in dCufe.
            var cufe = "0120000155704849-2-2021-3200012026121000000001010010128158741018";
            EBillResponseToXMLModel r = Pac.xmlResponseFormatToDGI(TestSupport.Invoice("factura_consumidor"), cufe);

            XElement inf = r.xmlResponse.Root.Element(Dgi + "gInfFE");
            Assert.Equal(Dgi + "rProtFe", r.xmlResponse.Root.Name);
            Assert.Equal("FE" + cufe, inf.Element(Dgi + "dCufe").Value);
            Assert.Equal("2", inf.Element(Dgi + "iAmb").Value);
            Assert.EndsWith("-05:00", inf.Element(Dgi + "dFecAuto").Value);
            string prot = inf.Element(Dgi + "dProtAut").Value;
            // The protocol is a fixed 20-digit prefix followed by 20 more digits.
            Assert.Matches("^15559671322015000000[0-9]{20}$", prot);
            Assert.Equal(prot, r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dProtAut);
            // The same protocol must appear both in the XML and in the object model used for the
            // API response, and the XML carries code 0260.
            Assert.Equal("0260", r.xmlResponse.Root.Element(Dgi + "gResProc").Element(Dgi + "dCodRes").Value);
        }

        // L8: modelo de la notificacion con la factura, la entidad guardada y la configuracion de la compania
        [Fact]
        public void GenerateToSender_FillsNotification()
        {
            PACResponse signed = Signed();
            rFEModel model = Pac.GenerateEBillModel(signed.data);
            // One stored invoice entity supplies the id, the URL and the protocol that the
            // notification copies.
            var invoice = new List<tblElectronicInvoice> { new tblElectronicInvoice { ElectronicInvoiceId = Guid.NewGuid(), Cufe = signed.cufe, Xml = "https://blob/x.xml", QRcode = signed.qrcode, Auth_Protocol = "P-1" } };
            var settings = EbillSettingsModel.FromJson(TestSupport.InvoiceJson("ebill_settings"));
            var branchs = JsonConvert.DeserializeObject<List<dynamic>>("[{\"Code\":\"0001\",\"Description\":\"Casa Matriz\"}]");

            // The null third argument is accepted, and every asserted field comes from the model,
            // the entity, the settings or the branches.
            NotificationGeneralModel n = Pac.generateToSender(model, invoice, null, settings, branchs);

            Assert.Equal("Factura Electrónica", n.DocumentTitle);
            // The company identifier joins the issuer RUC and its check digit with a space.
            Assert.Equal("155704849-2-2021 32", n.CompanyIdNumber);
            Assert.Equal("FE" + signed.cufe, n.Cufe);
            Assert.Equal(invoice[0].ElectronicInvoiceId, n.ElectronicInvoiceId);
            Assert.Equal("P-1", n.AuthProtocol);
            var tax = Assert.Single(n.Impuestos);
            // The ITBMS line works out as 7% of 10.00, giving 0.70, which matches the 10.70 total
            // asserted in the round-trip test.
            Assert.Equal(("ITBMS", "10.00", "0.70", "7%"), (tax.Nombre, tax.MontoBase, tax.MontoImpuesto, tax.Porcentaje));
            Assert.Equal("10.00", n.Subtotal);
            Assert.Equal("10/12/2026", n.CreatedDate);
            Assert.Equal(("Firma DORTADEX", "Tel.", "Total a pagar", "facturas@dortadex.example"), (n.Signature, n.PhoneTitle, n.TotalPagado, n.Email));
            Assert.Equal("https://cdn.example/logo.png", n.Logo);
            Assert.Equal(new Uri("https://cdn.example/fb.png"), n.IcoFb);
            Assert.Null(n.UrlFb);
            // This is the message expected for the ebill_settings fixture, together with a null
            // UrlFb.
            Assert.Equal("La configuraciones de la compañía no están completas.", n.Settings);
            // The branch is written as "Code, Description".
            Assert.Equal("0001, Casa Matriz", n.BranchOfficeName);
        }

        /// <summary>
        /// Writes straight into Data and its lists, so it assumes the ResponseDGIModel constructor
        /// creates them. It fills the invoice code, a lot code 0300 and a DGI protocol "PROT-DGI".
        /// </summary>
        private static ResponseDGIModel DgiAnswer(string code)
        {
            var r = new ResponseDGIModel();
            r.Data.dCUFE = "FE0120000155704849";
            r.Data.gResProc = new gResProcModel { dCodRes = code, dMsgRes = "mensaje " + code };
            r.Data.gResProcList.Add(r.Data.gResProc);
            r.Data.gResProcLote = new gResProcLoteModel { dCodResLote = "0300", dMsgResLote = "Lote en procesamiento" };
            r.Data.xProtFe.Add(new ProtFormatModel { rProtFe = new RProtFeModel { gInfProt = new InfoProtModel { dProtAut = "PROT-DGI" } } });
            return r;
        }

        // L9: estado de la factura segun el codigo de la DGI
        [Theory]
        [InlineData("0920", "Procesado", 0, "0920", "P-PAC")]
        [InlineData("0260", "Autorizado el uso de la FE", 2, "0260", "PROT-DGI")]
        [InlineData("1002", "Error", 1, "1002", "PROT-DGI")]
        [InlineData("0300", "Procesando", 3, "0300", null)]
        [InlineData("0501", "Error", 1, "0501", null)]
        public async Task SetInvoiceStatus_FollowsDgiCode(string code, string status, int statusNumber, string responseCode, string protocol)
        {
            // Results by code: 0920 keeps the PAC protocol passed in, 0260 and 1002 take PROT-DGI
            // from xProtFe, and 0300 and 0501 leave the protocol null. Response always holds the
            // answer as JSON with the code in it.
            tblElectronicInvoice e = await Pac.setInvoiceStatus(DgiAnswer(code), "P-PAC", new tblElectronicInvoice { Cufe = "X" });

            Assert.Equal((status, statusNumber, responseCode, protocol), (e.InvoiceStatus, e.EInvoiceStatus, e.Response_Code, e.Auth_Protocol));
            Assert.Contains("\"dCodRes\":\"" + code + "\"", e.Response);
        }

        // L9: entidad de la factura a partir de la respuesta del PAC, de la DGI y de un error
        [Fact]
        public async Task GenerateInvoiceStructures_MapInvoice()
        {
            PACResponse signed = Signed();
            EBillModel data = TestSupport.Invoice("factura_consumidor");
            // CompanyId in the entity is read from gExtra.gCompanyId, so the fixture needs one set
            // here.
            data.gExtra = new EBILLgExtra { gCompanyId = Guid.NewGuid() };
            ResponseDGIModel dgi = ResponseMapper.PacResponseToResponseDgiModel0260(signed, data, ProccessDGIStatusType.Success, false, false);
            Guid id = Guid.NewGuid();

            // The amounts come from the invoice totals: 10.00 base, 10.70 with tax, 0.70 ITBMS, no
            // other taxes, and environment 2.
            tblElectronicInvoice e = await Pac.generateInvoiceStructure("https://blob/x.xml", signed, data, signed.qrcode, "Autorizado el uso de la FE", 2, id, "https://grid", "https://blob/n.json", dgi);
            Assert.Equal((id, signed.cufe, "0260", "Autorización de uso de la FE"), (e.ElectronicInvoiceId, e.Cufe, e.Response_Code, e.Resolution));
            Assert.Equal((10.00m, 10.70m, 0.70m, 0m, (short)2), (e.Amount, e.AmountWithTax, e.TotalITBMS, e.TotalOTI, e.Environment));
            Assert.Equal((data.gExtra.gCompanyId, "PA", "155704849-2-2021", "0001"), (e.CompanyId, e.ReceiverCountry, e.IssuerRuc, e.StoreCode));

            // The one-time structure records code 0920 and the PAC protocol passed in, even though
            // the answer given to it is the 0260 one.
            tblElectronicInvoice one = await Pac.generateOneTimeInvoiceStructure("https://blob/x.xml", signed, data, "Procesado", 0, dgi, signed.qrcode, "P-PAC", id, null, null);
            Assert.Equal(("0920", "Factura recibida con éxito", "P-PAC"), (one.Response_Code, one.Resolution, one.Auth_Protocol));

            // The error entity copies the code and message of the given gResProc. The final true
            // becomes ForceWaitOnEndpoints.
            tblElectronicInvoice err = await Pac.generateInvoiceStructureToError(signed, data, new gResProcModel { dCodRes = "1513", dMsgRes = "Duplicado" }, null, null, true);
            Assert.Equal(("Error", 1, "1513", "Duplicado", signed.cufe, true), (err.InvoiceStatus, err.EInvoiceStatus, err.Response_Code, err.Resolution, err.Cufe, err.ForceWaitOnEndpoints));
        }

        // L10: XML guardado en Blob -> datos del emisor -> entidad subida; notificaciones sin canal se quitan
        [Fact]
        public void ProcessXmlToPAC_ReadsUploadedXml()
        {
            PACResponse signed = Signed();
            var data = new PacInvoiceXml { Xml = signed.data, UrlCafe = "https://cafe", gExtra = new EBILLgExtra { gCompanyId = Guid.NewGuid() } };

            // Reads the issuer RUC, the RUC type and the check digit out of the signed XML into
            // the model it returns.
            data = Pac.processXmlToData(signed.data, data);
            Assert.Equal(("155704849-2-2021", 2, "32"), (data.dRuc, data.dTipoRuc, data.dDv));

            // The third argument is serialized to JSON into Response.
            tblElectronicInvoiceUploaded up = Pac.processXmlToPAC(signed.data, data, new { ok = true });
            Assert.Equal((signed.cufe, 10.00m, "0000000101", "DORTADEX TECH S.A.", "155704849-2-2021"), (up.Cufe, up.Amount, up.DocumentNumber, up.CustomerName, up.CustomerNumberId));
            Assert.Equal("{\"ok\":true}", up.Response);
        }

        /// <summary>
        /// A name made only of a space is dropped, and gNotification becomes null once no channel
        /// is left. An empty name is dropped while "Email" is kept.
        /// </summary>
        [Theory]
        [InlineData(new[] { " " }, null)]
        [InlineData(new[] { "Email", "" }, "Email")]
        public void VerifyAndRemoveBadNotification_DropsChannelsWithoutName(string[] names, string kept)
        {
            var model = new rFEModel { gExtra = new EBILLgExtra { gNotification = new EBillDNotification { DChannels = names.Select(x => new DChannel { DChannelName = x }).ToList() } } };

            rFEModel r = Pac.VerifyAndRemoveBadNotification(model);

            Assert.Equal(kept, r.gExtra.gNotification?.DChannels.Single().DChannelName);
        }

        // L11: consulta de RUC (uno y lote) respondida con los datos de Ralbevel, y lotes para guardar
        [Fact]
        public void RucResponses_AndLotes()
        {
            var known = new tblElectronicEntityRuc { Ruc = "155704849-2-2021", RucType = 2, Nombre = "DORTADEX TECH S.A.", Dv = 32, AfilFE = true };
            // The list holds two entities. The lookup must pick the one whose RUC and type both
            // match the request.
            var response = new List<dynamic> { new tblElectronicEntityRuc { Ruc = "8-888-888", RucType = 1, Nombre = "OTRO", Dv = 1 }, known };

            ResponseDGIModel one = Pac.generateResponseFormatOne(new EBillRalbevelRucDvModel { dRuc = "155704849-2-2021", dTipoRuc = 2 }, response);
            Assert.Equal(("0680", "DORTADEX TECH S.A.", "32", "RUC afiliado al SFE"), (one.Data.gResRucDV.gResProc.dCodRes, one.Data.gResRucDV.dNomb, one.Data.gResRucDV.dDV, one.Data.gResRucDV.iAfilFE));
            // With RUC type 3, no entry matches both RUC and type, and the answer's codigo is
            // 0100.
            Assert.Equal("0100", Pac.generateResponseFormatOne(new EBillRalbevelRucDvModel { dRuc = "155704849-2-2021", dTipoRuc = 3 }, response).Data.codigo);

            var consult = new EBillConsultFE { xRucDV = new xRucDVModel { rRucDV = new rRucDVModel { gRucDV = new List<gRucDVModel> {
                new gRucDVModel { dRuc = "155704849-2-2021", dTipoRuc = "2" }, new gRucDVModel { dRuc = "1-2", dTipoRuc = "1" }, new gRucDVModel { dRuc = "8-999-1", dTipoRuc = "1" } } } } };
            var stored = new List<tblElectronicEntityRuc> { new tblElectronicEntityRuc { Ruc = "8-999-1", RucType = 1 } };
            ResponseDGIModel batch = Pac.generateResponseFormatRucBatch(consult, stored, response);
            // The first RUC is in the response data and gets 0724. "1-2" is in neither list, and
            // "8-999-1" appears only in stored, so both get 0723.
            Assert.Equal(new[] { "0724", "0723", "0723" }, batch.Data.xResRucDV.rResRucDV.Select(x => x.gResRucDV.gResProc.dCodRes));

            var creator = Guid.NewGuid();
            // Only the entry answered with 0724 becomes a lot to save, carrying its data and the
            // creator id.
            var lote = Assert.Single(Pac.generateLoteFromStandarDGIModel(batch.Data, creator));
            Assert.Equal(("155704849-2-2021", 2, 32, true, creator), (lote.Ruc, lote.RucType, lote.Dv, lote.AfilFE, lote.CreatedBy));
            // This overload keeps every requested RUC in order, with RucType parsed from its
            // string.
            Assert.Equal(new[] { "155704849-2-2021:2", "1-2:1", "8-999-1:1" }, Pac.generateLoteFromrRucDVModel(consult.xRucDV.rRucDV).Select(x => x.Ruc + ":" + x.RucType));
        }

        // L12: URL SAS de solo lectura firmada con la clave de la cuenta
        [Fact]
        public void GetSas_ReadOnlyUrlForBlob()
        {
            // The connection string needs a base64 account key, so any ASCII text encoded this way
            // is enough for signing.
            string key = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("clave-de-cuenta-de-pruebas-0123456789"));
            string conn = "DefaultEndpointsProtocol=https;AccountName=dortadex;AccountKey=" + key + ";EndpointSuffix=core.windows.net";

            // With AccessDays set to 1, the expiry se is expected between 47 and 48 hours from
            // now.
            string sas = Pac.getSas(conn, new BlobInfoModel { url = "https://dortadex.blob.core.windows.net/facturas/2026/FE0120.xml", AccessDays = 1 });

            var uri = new Uri(sas);
            Assert.Equal("https://dortadex.blob.core.windows.net/facturas/2026/FE0120.xml", uri.GetLeftPart(UriPartial.Path));
            var q = System.Web.HttpUtility.ParseQueryString(uri.Query);
            // sp=r grants read-only access, and sr=b scopes the token to a single blob.
            Assert.Equal(("r", "b"), (q["sp"], q["sr"]));
            Assert.NotEmpty(q["sig"]);
            Assert.InRange(DateTimeOffset.Parse(q["se"]) - DateTimeOffset.UtcNow, TimeSpan.FromHours(47), TimeSpan.FromHours(48));
        }

        // L15: totales del dashboard y del backup
        [Fact]
        public void InvoiceMethods_Totals()
        {
            var methods = new InvoiceMethods();
            // Month names come from DateTime formatting, so they follow the running culture
            // instead of fixed text.
            string march = new DateTime(2026, 3, 1).ToString("MMMM"), feb = new DateTime(2026, 2, 1).ToString("MMMM");
            var perDay = new[] { new { MonthName = feb, DayNumber = 28, Counter = 4, AmountPerDay = 200m }, new { MonthName = march, DayNumber = 2, Counter = 3, AmountPerDay = 250m } };

            var lineal = methods.dateFilterDashboardLinearTotals(perDay, new tblDashboardElectronicLinearTotals { OrderDate = new DateTime(2026, 3, 15) });
            // OrderDate 15 March 2026 gives 31 slots this month and 28 for February 2026. A day is
            // stored at index day-1, so day 2 is at index 1 and day 28 at index 27.
            Assert.Equal((31, 28, 3, 4), (lineal.CounterThisMonth.Count, lineal.CounterLastMonth.Count, lineal.CounterThisMonth[1], lineal.CounterLastMonth[27]));
            // The percentage is (250 - 200) / 200 * 100 = 25.00. The annual total sums both
            // months, 250 + 200 = 450.
            Assert.Equal((250m, 200m, 450m, 25.00m), (lineal.ThisMonthTotal, lineal.LastMonthTotal, lineal.AnualTotals, lineal.percLastvsThisMonth));

            var perMonth = new[] { new { MonthName = march, MonthNumber = 3, Counter = 7, Amount = 70.5m }, new { MonthName = "x", MonthNumber = 5, Counter = 1, Amount = 1m } };
            var anual = methods.dateFilterBackupAnualTotals(perMonth, new tblElectronicInvoiceBackupTotals());
            // The row with month number 3 lands at index 2. The row named "x" with month number 5
            // leaves index 4 at zero, so the annual totals place rows by month name.
            Assert.Equal((12, 7, 70.5m, 0), (anual.monthNames.Count, anual.monthCounter[2], anual.monthAmount[2], anual.monthCounter[4]));
            var list = methods.dateFilterBackupListAnualTotals(perMonth, new tblElectronicInvoiceBackupTotals());
            // The list variant still adds the "x" row: 70.5 + 1 = 71.5 and 7 + 1 = 8.
            Assert.Equal((71.5m, 8, 7), (list.AnualTotals, list.AnualCounterTotals, list.monthCounter[2]));
        }

        /// <summary>
        /// A model that exercises each custom validation attribute, with one passing and one
        /// failing value each.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// "5.00" passes and "5.5" fails, which gives the generic invalid-field message.
            /// </summary>
            [DecimalRange(3, 2, 2)] public string dPrUnit { get; set; }
            /// <summary>
            /// 12 passes, while 12345 has five digits and fails.
            /// </summary>
            [ExactNumberDigits(4, "dSecItem")] public int? dSecItem { get; set; }
            /// <summary>
            /// One payment form passes and an empty list fails.
            /// </summary>
            [ListCount(1, 2)] public List<string> gFormaPago { get; set; }
            public string iTipoRec { get; set; }
            /// <summary>
            /// dRuc is required only when iTipoRec is 01 or 03, so "02" passes without it and "01"
            /// fails.
            /// </summary>
            [RequiredIf("iTipoRec", "01", "03", ErrorMessage = "dRuc requerido")] public string dRuc { get; set; }
        }

        // L16: ayudas - respuesta 0260 del PAC, descripciones, traducciones, atributos de validacion y propiedades dinamicas
        [Fact]
        public void Helpers_MapDescribeAndValidate()
        {
            PACResponse signed = Signed();
            // The first boolean flag becomes SendToQueue, which is true here and false in the
            // invoice-structure test.
            ResponseDGIModel dgi = ResponseMapper.PacResponseToResponseDgiModel0260(signed, TestSupport.Invoice("factura_consumidor"), ProccessDGIStatusType.Success, true, false);
            Assert.Equal((signed.cufe, "0260", "Autorizado el uso de la FE", "2", true), (dgi.Data.dCUFE, dgi.Data.gResProcList.Single().dCodRes, dgi.Data.gResProc.dMsgRes, dgi.Data.iAmb, dgi.SendToQueue));
            Assert.Equal(signed.cufe, dgi.Data.xProtFe.Single().rProtFe.gInfProt.dCUFE);

            // A known code is returned as "code: text", and an unknown code gives an empty string.
            Assert.Equal("01: Factura de Operación Interna", Tools.GetDescription("01", "iDoc"));
            Assert.Equal("", Tools.GetDescription("99", "iDoc"));
            Assert.Equal("Documento fiscal duplicado", Tools.GetEnumDescription(ProccessDGIStatusType.Duplicate));
            string key = DictionaryTraductorFE.MensajeErrorJsonTrucidos.Keys.ElementAt(1);
            // The expected text shows the key's message with each placeholder filled by x. Text
            // without a known key comes back unchanged.
            Assert.Equal("Fin inesperado al leer JSON. Ruta 'x', línea x, posición x.", Tools.GetTraduccion(key + "{{x}}"));
            Assert.Equal("otro mensaje", Tools.GetTraduccion("otro mensaje"));

            var ok = new Item { dPrUnit = "5.00", dSecItem = 12, gFormaPago = new List<string> { "02" }, iTipoRec = "02" };
            Assert.True(Validator.TryValidateObject(ok, new ValidationContext(ok), new List<ValidationResult>(), true));
            var bad = new Item { dPrUnit = "5.5", dSecItem = 12345, gFormaPago = new List<string>(), iTipoRec = "01" };
            var errors = new List<ValidationResult>();
            Assert.False(Validator.TryValidateObject(bad, new ValidationContext(bad), errors, true));
            // The errors come back in the order the properties are declared in Item.
            Assert.Equal(new[] { "The field dPrUnit is invalid.", "El campo dSecItem debe igual o menor a 4 dígitos.", "La cantidad de elementos debe ser mayor que 1 y menor que 2", "dRuc requerido" }, errors.Select(e => e.ErrorMessage));

            var ruc = new tblElectronicEntityRuc { Ruc = "8-1-2", RucType = 1 };
            // A missing property gives 0 as an int, and a null target gives null as a string,
            // without throwing.
            Assert.Equal((1, "8-1-2", 0, null), (ruc.GetPropertyAsInt("RucType"), ruc.GetPropertyAsString("Ruc"), ruc.GetPropertyAsInt("NoExiste"), ((object)null).GetPropertyAsString("Ruc")));
        }
    }
}
