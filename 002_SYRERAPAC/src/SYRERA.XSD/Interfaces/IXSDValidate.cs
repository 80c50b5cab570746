using System.Collections.Generic;

namespace SYRERA.XSD.Interfaces
{
    public interface IXSDValidate
    {
        /// <summary>
        /// Valida el XML contra el esquema indicado por nombre (ej. feRecepDGI).
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="schemaName"></param>
        /// <returns>Errors vacio cuando el documento es valido</returns>
        XSDValidateResult isValidXml(string xml, string schemaName);
    }

    public class XSDValidateResult
    {
        public List<string> Errors { get; set; } = new List<string>();
    }
}
