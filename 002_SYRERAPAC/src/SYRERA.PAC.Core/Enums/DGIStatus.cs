using SYRERA.PAC.Controller.Enums.FEStatusesEnum;

namespace SYRERA.PAC.Core
{
    /// <summary>
    /// Estado de la factura segun la respuesta de la DGI (mismos numeros que FEStatusesEnumNumber)
    /// </summary>
    public enum DGIStatus
    {
        Procesado = FEStatusesEnumNumber.PROCESSED,
        Error = FEStatusesEnumNumber.FAILED,
        Autorizado = FEStatusesEnumNumber.ON_QUEUE,
        Procesando = FEStatusesEnumNumber.PROCESSING
    }
}
