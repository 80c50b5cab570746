namespace SYRERA.PAC.Models.FEModels
{
    /// <summary>
    /// Configuracion del administrador de la PAC
    /// </summary>
    public class PacManagerModel
    {
    }

    /// <summary>
    /// Actualizacion de la configuracion del administrador de la PAC
    /// </summary>
    public class UpdatePacManagerModel
    {
    }
}
