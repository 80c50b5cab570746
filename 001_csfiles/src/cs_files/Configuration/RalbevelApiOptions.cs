using System.ComponentModel.DataAnnotations;

namespace Ralbevel.FE.Orchestrator.Configuration
{
    public class RalbevelApiOptions
    {
        public const string SectionName = "RalbevelApi";

        /// <summary>
        /// URL base del Backend.
        /// </summary>
        [Required]
        public string BaseUrl { get; set; } = string.Empty;

        /// <summary>
        /// Endpoint específico para Grupo Contribuyente.
        /// </summary>
        [Required]
        public string EndpointGrupoContribuyente { get; set; } = string.Empty;

        /// <summary>
        /// API Key para el header 'api-key'.
        /// </summary>
        [Required]
        public string ApiKey { get; set; } = string.Empty;

        /// <summary>
        /// Llave de suscripción APIM para el header 'ocp-apim-subscription-key'.
        /// </summary>
        [Required]
        public string SubscriptionKey { get; set; } = string.Empty;

        /// <summary>
        /// Versión de la API para el header 'api-version' (por defecto '2').
        /// </summary>
        public string ApiVersion { get; set; } = "2";
    }
}
