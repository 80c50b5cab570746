/*
 * Integration tests that drive PACMethods' calls to the DGI services against the DgiStub process
 * on port 5081. xUnit builds a new instance for every test, so each test signs the consumer-final
 * invoice again and builds the PAC authorization document from that signing's CUFE. The signed
 * rFE, the certificate and the authorization document are then shared by the calls inside that
 * test. Tests that query, download or register events first send the invoice to reception, so the
 * invoice is already received when the later call is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml.Linq;
using SYRERA.PAC.Core;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using Xunit;

namespace TorroNia.Tests
{
    /// <summary>
    /// Llamadas de PACMethods a los servicios de la DGI (stand-in stubs/DgiStub en 127.0.0.1:5081).
    /// </summary>
    public class DgiServicesTests
    {
        /// <summary>
        /// Namespace used to build every element name in the XML assertions.
        /// </summary>
        private static readonly XNamespace Dgi = "http://dgi-fep.mef.gob.pa";
        /// <summary>
        /// Issuer RUC used in the download, RUC, QR and event requests. The names and check digit
        /// the tests expect are the ones answered for this RUC.
        /// </summary>
        private const string RucEmisor = "155704849-2-2021";
        private readonly IPACMethods pac;
        private readonly X509Certificate2 cert = TestSupport.Certificate();
        private readonly PACResponse fe;
        private readonly XDocument auth;

        public DgiServicesTests()
        {
            // Runs before PACMethods is built, so the stub is in place before the first call in
            // the constructor or the test.
            StubProcess.Ensure("DgiStub", 5081);
            pac = new PACMethods(TestSupport.Config());
            EBillModel invoice = TestSupport.Invoice("factura_consumidor");
            fe = pac.generarxFe(invoice, cert, TestSupport.SecretJwt);
            // Built from the same invoice and CUFE as the signing, so its dProtAut is the protocol
            // the later responses are expected to echo.
            auth = pac.xmlResponseFormatToDGI(invoice, fe.cufe).xmlResponse;
        }

        /// <summary>
        /// Single throws unless the authorization document holds exactly one dProtAut, so this
        /// property also checks the document's shape.
        /// </summary>
        private string ProtocoloPAC => auth.Descendants(Dgi + "dProtAut").Single().Value;

        // L3: el mensaje rEnviFeDGI sin enviar, y el envio a la recepcion con su respuesta leida
        [Fact]
        public async Task FeRecepFEDGI_ReturnsMessageAndSendsToReception()
        {
            // With true the call only returns the rEnviFeDGI message in messageToValidate. The
            // second call, with false, sends it and returns the parsed reception answer.
            var message = await pac.feRecepFEDGIAsync(auth, fe.data, cert, true);
            XElement envi = XElement.Parse(message.Data.messageToValidate);
            Assert.Equal(Dgi + "rEnviFeDGI", envi.Name);
            // generarxFe returns the CUFE without the "FE" prefix, so every comparison with a DGI
            // identifier adds it.
            Assert.Equal("FE" + fe.cufe, envi.Element(Dgi + "rFE").Element(Dgi + "dId").Value);

            var sent = await pac.feRecepFEDGIAsync(auth, fe.data, cert, false);
            Assert.Equal("0920", sent.Data.gResProc.dCodRes);
            Assert.Equal("FE" + fe.cufe, sent.Data.dCUFE);
            // The reception answer must carry the same protocol that the PAC authorization
            // document holds.
            Assert.Equal(ProtocoloPAC, sent.ResponseDGI.GetElementsByTagName("dProtAut")[0].InnerText);
        }

        // L3: el envio con 0.3 s de espera vence; el envio al puerto 00000 no llega a la recepcion
        [Fact]
        public async Task FeRecepFEDGI_ErrorVariantsThrow()
        {
            // Assert.ThrowsAsync matches the exact type Exception, not a subclass. The failure
            // details are read from the exception's Data entries "Message" and "Method".
            var timeout = await Assert.ThrowsAsync<Exception>(() => pac.feRecepFEDGIAsyncErrorTimeOut(auth, fe.data, cert));
            Assert.Contains("Timeout", (string)timeout.Data["Message"]);

            var reception = await Assert.ThrowsAsync<Exception>(() => pac.feRecepFEDGIAsyncErrorReception(auth, fe.data, cert));
            Assert.Equal("SendToDGIfeRecepFEDGIAsync", reception.Data["Method"]);
            // Without this check, a reception failure reported as a timeout would still pass.
            Assert.DoesNotContain("Timeout", (string)reception.Data["Message"]);
        }

        // L4: consulta por CUFE y descarga de la FE recibida
        [Fact]
        public async Task FeConsFEAndFeDescFE_FindReceivedInvoice()
        {
            // Reception comes first, so the consult and the download look for an invoice that has
            // been sent.
            await pac.feRecepFEDGIAsync(auth, fe.data, cert, false);

            var consult = await pac.feConsFEAsync(new EBillBatch { dCUFE = "FE" + fe.cufe }, cert);
            Assert.Equal("0422", consult.Data.gResProc.dCodRes);
            Assert.Equal("FE" + fe.cufe, consult.Data.dCUFEAut);
            Assert.Equal(ProtocoloPAC, consult.Data.dProtAut);

            // The range covers the whole of December 2026, which includes the invoice's emission
            // day of 10/12/2026 that the notification test expects.
            var download = await pac.feDescFEAsync(new EBillConsultFE
            {
                gRucEmi = new EBillGRucEmisModel { dRuc = RucEmisor },
                dFechaEmDesde = "2026-12-01T00:00:00-05:00",
                dFechaEmHasta = "2026-12-31T23:59:59-05:00",
                iTipoCon = "1",
                dPag = "1"
            }, cert);
            // Passes if any downloaded content string contains the prefixed CUFE.
            Assert.Contains(download.Data.xContenFEList, x => x.Contains("FE" + fe.cufe));
        }

        // L5: RUC, lote de RUC y codigo de seguridad QR segun el registro del stand-in
        [Fact]
        public async Task RucAndQrQueries_AnswerFromRegistry()
        {
            var ruc = await pac.feConsRucDvAsync(RucEmisor, 2, cert);
            Assert.Equal("0680", ruc.Data.gResRucDV.gResProc.dCodRes);
            Assert.Equal("DORTADEX TECH S.A.", ruc.Data.gResRucDV.dNomb);
            Assert.Equal("32", ruc.Data.gResRucDV.dDV);

            var lote = await pac.feConsLoteRucDv(new EBillConsultFE
            {
                xRucDV = new xRucDVModel { rRucDV = new rRucDVModel { gRucDV = new List<gRucDVModel>
                {
                    new gRucDVModel { dRuc = "8-888-1234", dTipoRuc = "1" },
                    new gRucDVModel { dRuc = "8-000-0000", dTipoRuc = "1" }
                } } }
            }, cert);
            // Result codes come back in the same order as the requested gRucDV entries, one per
            // RUC.
            Assert.Equal(new[] { "0724", "0723" }, lote.Data.xResRucDV.rResRucDV.Select(r => r.gResRucDV.gResProc.dCodRes));
            Assert.Equal("MARIA ELENA PEREZ GOMEZ", lote.Data.xResRucDV.rResRucDV[0].gResRucDV.dNomb);

            var qr = await pac.feConsCodSegQRAsync(new ConsQrCodeDGIModel { iTipSol = "1", dRuc = RucEmisor, dTipoRuc = "2", dDV = "32" }, cert);
            Assert.Equal("0821", qr.Data.rRetConsRucDV.gResProc.dCodRes);
            Assert.Equal("DORTADEX TECH S.A.", qr.Data.rRetConsRucDV.gResRucDV.dNomb);
            // Only the length of the QR security code is checked, since its value is not fixed.
            Assert.Equal(32, qr.Data.rRetConsRucDV.gResRucDV.dCodSegQR.Length);
        }

        // L6: anulacion y manifiesto de recepcion firmados sobre la FE recibida
        [Theory]
        [InlineData("Anular")]
        [InlineData("Manifestar")]
        public async Task FeRecepEventoDGI_RegistersSignedEvent(string eventType)
        {
            // The theory runs twice, and each run signs and sends its own invoice before
            // registering the event.
            await pac.feRecepFEDGIAsync(auth, fe.data, cert, false);
            // One model carries both the annulment fields and the manifest fields. Only eventType
            // tells the two cases apart.
            var evento = new EBillAnnulationModel
            {
                eventType = eventType,
                dIdFirma = "FIRMA0001",
                dCufe = "FE" + fe.cufe,
                gRucEm = new EBillGRucEmModel { dTipContEm = "01", dRucEm = RucEmisor, dDvEm = "32" },
                dMotivoAn = "Datos del receptor equivocados",
                dRucRec = "8-888-1234",
                dManifRecep = "1",
                dMotManif = "Mercancia recibida conforme"
            };

            // The same certificate is passed for both certificate parameters.
            var result = await pac.feRecepEventoDGIAsync(evento, cert, false, cert);

            Assert.Equal("0600", result.Data.gResProc.dCodRes);
            // Single requires exactly one rProtEv in the returned XML.
            XElement protocolo = XDocument.Parse(result.Data.xmlResponse).Descendants(Dgi + "rProtEv").Single();
            Assert.Equal("FE" + fe.cufe, protocolo.Element(Dgi + "dCufe").Value);
            Assert.NotEmpty(protocolo.Element(Dgi + "dProtAut").Value);
        }
    }
}
