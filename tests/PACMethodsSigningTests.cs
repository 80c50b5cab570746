/*
 * Signs the sample consumer invoice through generarxFe and checks the signed XML, then checks that
 * one bad field comes back as a gResProc error with no XML. Each test builds its own PACMethods
 * from the test configuration and a freshly generated certificate.
 */
using System.Linq;
using System.Xml.Linq;
using SYRERA.PAC.Core;
using SYRERA.PAC.Interfaces;
using Xunit;

namespace TorroNia.Tests
{
    public class PACMethodsSigningTests
    {
        /// <summary>
        /// Namespace of the invoice XML elements; an Element lookup without it finds nothing and
        /// returns null.
        /// </summary>
        private static readonly XNamespace Dgi = "http://dgi-fep.mef.gob.pa";

        // L1: factura de consumidor final firmada, con CUFE y URL QR con JWT
        [Fact]
        public void GenerarxFe_SignsConsumidorFinalInvoice()
        {
            IPACMethods pac = new PACMethods(TestSupport.Config());

            var response = pac.generarxFe(TestSupport.Invoice("factura_consumidor"), TestSupport.Certificate(), TestSupport.SecretJwt);

            // The failure message joins every returned code and text, so a rejected invoice shows
            // why it failed and not only that the list was not empty.
            Assert.True(response.gResProc == null || response.gResProc.Count == 0, string.Join("; ", response.gResProc?.Select(e => e.dCodRes + " " + e.dMsgRes) ?? new string[0]));
            XDocument xml = XDocument.Parse(response.data);
            // The document id must be the response CUFE prefixed with "FE", the XML-DSig Signature
            // element must be present, and the QR URL must carry "&jwt=".
            Assert.Equal("FE" + response.cufe, xml.Root.Element(Dgi + "dId").Value);
            Assert.NotNull(xml.Root.Element(XName.Get("Signature", "http://www.w3.org/2000/09/xmldsig#")));
            Assert.Contains("&jwt=", xml.Root.Element(Dgi + "gNoFirm").Element(Dgi + "dQRCode").Value);
        }

        // L1: una factura con un campo invalido vuelve con errores gResProc y sin XML
        [Fact]
        public void GenerarxFe_InvalidField_ReturnsErrorsWithoutXml()
        {
            IPACMethods pac = new PACMethods(TestSupport.Config());
            var invoice = TestSupport.Invoice("factura_consumidor");
            // Only iDoc changes from the valid sample, so code 1510 can be tied to that one field.
            invoice.dGen.iDoc = "11";

            var response = pac.generarxFe(invoice, TestSupport.Certificate(), TestSupport.SecretJwt);

            Assert.Contains(response.gResProc, e => e.dCodRes == "1510");
            Assert.Null(response.data);
        }
    }
}
