namespace Ralbevel.FE.Orchestrator.Configuration
{
    public class OrchestratorOptions
    {
        public const string SectionName = "Orchestrator";

        /// <summary>
        /// URL de sondeo de conectividad. Null desactiva el probe.
        /// Definir como "" simula desconexión manual.
        /// </summary>
        public string InternetProbeUrl { get; set; }

        public int HttpTimeoutSeconds { get; set; } = 30;
        public int ProbeTimeoutSeconds { get; set; } = 3;
        public string DefaultContingenciaReason { get; set; } = "Falla de conectividad.";
        public string XsdSchemaName { get; set; } = "feRecepDGI";

        /// <summary>
        /// Código de éxito asignado cuando la API retorna protAut sin dCodRes.
        /// Por defecto: "0920".
        /// </summary>
        public string DefaultApiSuccessCode { get; set; } = "0920";
        
        /// <summary>
        /// Código asignado cuando la firma local del documento es exitosa.
        /// Por defecto: "0000".
        /// </summary>
        public string DefaultLocalSuccessCode { get; set; } = "0000";
    }
}
