using System.Xml.Serialization;

namespace SYRERA.PAC.Models.FEModels
{
    /// <summary>
    /// Documento rFE de la DGI deserializado desde el XML (gDGen se pasa a dGen despues de leerlo)
    /// </summary>
    [XmlRoot(ElementName = "rFE", Namespace = "http://dgi-fep.mef.gob.pa")]
    public class rFEModel : EBillModel
    {
    }
}
