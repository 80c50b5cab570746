/*
 * Signs the sample taxpayer invoice with generarxFe and validates the result against the
 * feRecepDGI schema, once as produced and once with the required iDoc element removed from gDGen.
 */
using System.Xml.Linq;
using SYRERA.PAC.Core;
using SYRERA.XSD.Core;
using Xunit;

namespace TorroNia.Tests
{
    // L17: XSDValidate.isValidXml con el esquema feRecepDGI sobre el rFE que escribe generarxFe
    public class XSDValidateTests
    {
        private static readonly XNamespace Dgi = "http://dgi-fep.mef.gob.pa";

        private static string SignedRfe()
        {
            // Each call signs again with a new certificate, so the two tests never share a
            // document.
            return new PACMethods(TestSupport.Config()).generarxFe(TestSupport.Invoice("factura_contribuyente"), TestSupport.Certificate(), TestSupport.SecretJwt).data;
        }

        [Fact]
        public void ValidRfe_NoErrors()
        {
            Assert.Empty(new XSDValidate().isValidXml(SignedRfe(), "feRecepDGI").Errors);
        }

        [Fact]
        public void MissingRequiredElement_GivesSchemaErrors()
        {
            XDocument xml = XDocument.Parse(SignedRfe());
            // Only this one element is removed, so any schema error can be tied to its absence.
            xml.Root.Element(Dgi + "gDGen").Element(Dgi + "iDoc").Remove();

            var errors = new XSDValidate().isValidXml(xml.ToString(), "feRecepDGI").Errors;

            // The error text must mention both 'dNroDF' and iDoc.
            Assert.Contains(errors, e => e.Contains("'dNroDF'") && e.Contains("iDoc"));
        }
    }
}
