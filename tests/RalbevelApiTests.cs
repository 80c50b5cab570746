/*
 * Runs the invoice orchestrator against a local API stub on port 5082 and checks three outcomes:
 * authorization on line, rejection with the API's own error list, and automatic contingency when
 * the API answers 503. Each call to Orchestrator starts the stub if needed and writes a new
 * certificate to a new temporary folder. It passes the credentials and the base URL as
 * configuration overrides.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ralbevel.FE.Orchestrator;
using Xunit;

namespace TorroNia.Tests
{
    /// <summary>
    /// P2, P4 y la contingencia por 5xx: FacturaOrchestrator contra el stand-in RalbevelApiStub (stubs/RalbevelApiStub).
    /// </summary>
    public class RalbevelApiTests
    {
        private static readonly XNamespace Dgi = "http://dgi-fep.mef.gob.pa";

        // Llaves que el stand-in trae en ralbevelstub.json
        private static FacturaOrchestrator Orchestrator(string subscriptionKey = "suscripcion-pruebas")
        {
            StubProcess.Ensure("RalbevelApiStub", 5082);
            // A new temporary folder per orchestrator keeps the certificate files of separate
            // tests apart; nothing here deletes it.
            string certDir = Directory.CreateTempSubdirectory("ralbevel-").FullName;
            // The PFX is protected with the same password that is passed as PAC:KeyUid below.
            File.WriteAllBytes(Path.Combine(certDir, "firma.pfx"), TestSupport.Certificate().Export(X509ContentType.Pfx, TestSupport.PfxPassword));

            // Only the subscription key varies between tests: the default one is used for the
            // on-line and rejection cases, the out-of-service one for the 503 case.
            return new FacturaOrchestrator(TestSupport.Config(new Dictionary<string, string>
            {
                ["PAC:KeyUid"] = TestSupport.PfxPassword,
                ["PAC:SecretJWT"] = TestSupport.SecretJwt,
                ["PAC:CertBaseDir"] = certDir,
                ["RalbevelApi:BaseUrl"] = "http://127.0.0.1:5082",
                ["RalbevelApi:ApiKey"] = "api-key-pruebas",
                ["RalbevelApi:SubscriptionKey"] = subscriptionKey,
            }));
        }

        // P2: contribuyente en linea, XML y protocolo de la API, 0260
        [Fact]
        public async Task Contribuyente_AuthorizedOnLine()
        {
            var result = await Orchestrator().ProcesarFacturaAsync(TestSupport.InvoiceJson("factura_contribuyente"));

            // Mode, emission type and result code are compared as one tuple, so a mismatch shows
            // all three.
            Assert.Equal(("En línea", "01", "0260"), (result.Modo, result.TipoEmision, result.CodRes));
            Assert.False(string.IsNullOrWhiteSpace(result.ProtAut));
            string dId = XDocument.Parse(result.Xml).Root.Element(Dgi + "dId").Value;
            // The QR URL must carry the XML's document id as the chFE value followed by "&", which
            // ties the URL to the returned XML.
            Assert.Contains("chFE=" + dId + "&", result.UrlCufe);
        }

        // P4: la API rechaza la factura (400 con errors): sus codigos y mensajes, sin XML
        [Fact]
        public async Task Contribuyente_RejectedByApi()
        {
            // Replace depends on the exact JSON spacing of the sample; if the file formatting
            // differs, nothing is replaced and the invoice keeps its correct total.
            string invoice = TestSupport.InvoiceJson("factura_contribuyente").Replace("\"dVTot\": \"10.70\"", "\"dVTot\": \"99.99\"");

            var result = await Orchestrator().ProcesarFacturaAsync(invoice);

            Assert.Equal("", result.Xml);
            // The API errors are compared in order, and CodRes is expected to hold the code of the
            // first one.
            Assert.Equal(new[] { "2507 dVTot: Valor total de la factura inválido", "2511 dVuelto: Vuelto entregado al cliente inválido" },
                result.ApiErrors.Select(e => e.CodRes + " " + e.MsgRes));
            Assert.Equal("2507", result.CodRes);
        }

        // P3 por 5xx: la API responde 503 y la factura se firma en contingencia (iTpEmis 02)
        [Fact]
        public async Task Contribuyente_ApiUnavailable_FallsBackToContingencia()
        {
            var result = await Orchestrator("suscripcion-fuera-de-servicio").ProcesarFacturaAsync(TestSupport.InvoiceJson("factura_contribuyente"));

            Assert.Equal(("Contingencia automática", "02", "0000"), (result.Modo, result.TipoEmision, result.CodRes));
            Assert.Contains("503", result.ApiErrorRaw);
        }
    }
}
