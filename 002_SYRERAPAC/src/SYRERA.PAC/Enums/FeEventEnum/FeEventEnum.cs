namespace SYRERA.PAC.Enums.feEventEnum
{
    /// <summary>
    /// Clase utilizada para gestionar todos los eventos del FE
    /// Tarea #13868 - FUNCION PARA RECIBIR NOTIFICACION AUTORIZACION
    /// </summary>
    public  class feEventTypesEnum
    {
        /// <summary>
        ///dTipoEvento
        /// </summary>
        public const string Cancel = "Anular";

        /// <summary>
        ///dTipoEvento
        /// </summary>
        public const string Manifest = "Manifestar";

        

        /// <summary>
        ///Para la DGI
        /// </summary>
        public const string CancelEventDGI = "2";

        /// <summary>
        ///Para la DGI
        /// </summary>
        public const string ManifestEventDGI = "1";


    }
}
