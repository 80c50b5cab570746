/*
 * Checks an XML string against a schema embedded in this assembly. It builds reader settings from
 * the schema resource and reads the whole document. Each validation or parse problem becomes one
 * message in the result, so an empty Errors list means the document is valid.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using SYRERA.XSD.Interfaces;

namespace SYRERA.XSD.Core
{
    /// <summary>
    /// Validacion de documentos contra los esquemas XSD que viajan con la libreria (Schemas/*.xsd).
    /// </summary>
    public class XSDValidate : IXSDValidate
    {
        public XSDValidateResult isValidXml(string xml, string schemaName)
        {
            XSDValidateResult result = new XSDValidateResult();

            XmlReaderSettings settings = new XmlReaderSettings();
            // The resource name is built from the schema name, so feRecepDGI resolves to
            // SYRERA.XSD.Schemas.feRecepDGI.xsd.
            using (Stream xsd = Assembly.GetExecutingAssembly().GetManifestResourceStream("SYRERA.XSD.Schemas." + schemaName + ".xsd"))
            {
                if (xsd == null)
                {
                    result.Errors.Add("Esquema no encontrado: " + schemaName);
                    return result;
                }
                // The schema is added while the stream is still open, before the using block
                // disposes it.
                settings.Schemas.Add(null, XmlReader.Create(xsd));
            }
            settings.ValidationType = ValidationType.Schema;
            // Warnings and errors both go to the list instead of throwing, so reading carries on
            // and collects every problem.
            settings.ValidationEventHandler += (sender, e) => result.Errors.Add(e.Severity + ": " + e.Message);

            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
                {
                    // Validation happens only as nodes are read, so the loop must reach the end.
                    while (reader.Read()) { }
                }
            }
            catch (XmlException ex)
            {
                // Malformed XML stops reading here, so later schema errors are not reported.
                result.Errors.Add(ex.Message);
            }

            return result;
        }
    }
}
