/*
 * End-to-end tests of FacturaOrchestrator.ProcesarFacturaAsync with a configuration whose API base
 * URL has no listener, so every API call fails in transport. Each test writes a PFX into its own
 * new temp directory and passes that directory and the password through configuration. The tests
 * check the result codes for local signing, automatic contingency, bad JSON, an unreadable
 * certificate, schema rejection, and the case where the API and local signing both fail.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Ralbevel.FE.Orchestrator;
using Xunit;

namespace TorroNia.Tests
{
    // O1: FacturaOrchestrator.ProcesarFacturaAsync, firma local, contingencia automatica y sus codigos propios
    public class OrchestratorTests
    {
        // Nada escucha en este puerto: la API de Ralbevel no se alcanza
        private const string ApiCaida = "http://127.0.0.1:5089";

        /// <summary>
        /// A null pfx writes the test certificate exported with PfxPassword, which matches
        /// PAC:KeyUid. Each call gets a fresh directory, so tests never share certificate files.
        /// </summary>
        private static FacturaOrchestrator Orchestrator(byte[] pfx = null)
        {
            string dir = Directory.CreateTempSubdirectory("orq").FullName;
            // The orchestrator is only given the directory, so the file name firma.pfx is part of
            // what it must find.
            File.WriteAllBytes(Path.Combine(dir, "firma.pfx"), pfx ?? TestSupport.Certificate().Export(X509ContentType.Pfx, TestSupport.PfxPassword));
            return new FacturaOrchestrator(TestSupport.Config(new Dictionary<string, string>
            {
                ["PAC:KeyUid"] = TestSupport.PfxPassword,
                ["PAC:SecretJWT"] = TestSupport.SecretJwt,
                ["PAC:CertBaseDir"] = dir,
                ["RalbevelApi:BaseUrl"] = ApiCaida,
                ["RalbevelApi:ApiKey"] = "api-key-pruebas",
                ["RalbevelApi:SubscriptionKey"] = "sub-key-pruebas",
            }));
        }

        [Fact]
        public async Task ConsumidorFinal_SignedLocally()
        {
            var result = await Orchestrator().ProcesarFacturaAsync(TestSupport.InvoiceJson("factura_consumidor"));

            // A consumer-final invoice does not go through the API and is signed locally with
            // emission type 03.
            Assert.Equal("0000", result.CodRes);
            Assert.Equal("Firma local", result.Modo);
            Assert.Equal("03", result.TipoEmision);
            Assert.Contains("<iTpEmis>03</iTpEmis>", result.Xml);
            Assert.Contains("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">", result.Xml);
        }

        [Fact]
        public async Task Contribuyente_ApiUnreachable_AutomaticContingency()
        {
            // A taxpayer invoice goes through the API first. The transport failure switches
            // emission to type 02, and ApiErrorRaw keeps the transport error.
            var result = await Orchestrator().ProcesarFacturaAsync(TestSupport.InvoiceJson("factura_contribuyente"));

            Assert.Equal("0000", result.CodRes);
            Assert.Equal("02", result.TipoEmision);
            // The contingency date and reason must follow iTpEmis directly and in this order,
            // since the check matches one contiguous string.
            Assert.Contains("<iTpEmis>02</iTpEmis><dFechaCont>2026-12-10T09:30:00-05:00</dFechaCont><dMotCont>", result.Xml);
            Assert.StartsWith("Fallo de transporte", result.ApiErrorRaw);
        }

        [Theory]
        [InlineData("")]
        [InlineData("{ \"dGen\": ")]
        public async Task EmptyOrInvalidJson_GivesJSON(string json)
        {
            // An empty body and a truncated object both end as CodRes "JSON".
            var result = await Orchestrator().ProcesarFacturaAsync(json);

            Assert.Equal("JSON", result.CodRes);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task CertificateCannotBeOpened_GivesCERT(bool garbage)
        {
            // This covers two ways the certificate can fail to open: bytes that are not a PFX, or
            // a valid PFX exported with a password other than PAC:KeyUid.
            byte[] pfx = garbage ? new byte[] { 1, 2, 3 } : TestSupport.Certificate().Export(X509ContentType.Pfx, "otra-clave");

            var result = await Orchestrator(pfx).ProcesarFacturaAsync(TestSupport.InvoiceJson("factura_consumidor"));

            Assert.Equal("CERT", result.CodRes);
        }

        // iAmb 3 pasa las validaciones del PAC pero el esquema solo admite 1 o 2
        [Fact]
        public async Task SchemaRejects_GivesXSDWithErrors()
        {
            // Replace needs the fixture to contain exactly "\"iAmb\": 2". If the formatting
            // differed, the JSON would stay unchanged and the XSD assertion would fail.
            string json = TestSupport.InvoiceJson("factura_consumidor").Replace("\"iAmb\": 2", "\"iAmb\": 3");

            var result = await Orchestrator().ProcesarFacturaAsync(json);

            Assert.Equal("XSD", result.CodRes);
            Assert.Contains(result.XsdErrors, e => e.Contains("iAmb"));
        }

        [Fact]
        public async Task ApiAndLocalSigningFail_GivesDUAL()
        {
            // With the API unreachable and the certificate unreadable, contingency cannot sign
            // either, so the result is DUAL with CERT in its failure chain.
            var result = await Orchestrator(new byte[] { 1, 2, 3 }).ProcesarFacturaAsync(TestSupport.InvoiceJson("factura_contribuyente"));

            Assert.Equal("DUAL", result.CodRes);
            Assert.Contains("CERT", result.FailureChain);
        }
    }
}
