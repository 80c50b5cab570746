/*
 * Holds the string constants for invoice orchestration: HTTP header names and the JSON media type,
 * two-digit emission and receiver type codes, short result codes, and the labels reported as
 * execution mode.
 */
namespace Ralbevel.FE.Orchestrator.Constants
{
    public static class OrchestratorConstants
    {
        public static class HttpHeaders
        {
            public const string ApiKey = "api-key";
            public const string SubscriptionKey = "ocp-apim-subscription-key";
            public const string ApiVersion = "api-version";
            public const string MediaTypeJson = "application/json";
        }

        /// <summary>
        /// Emission type codes written to iTpEmis; the contingency codes, 02 and 04, are the ones
        /// that need a contingency date and reason.
        /// </summary>
        public static class TiposEmision
        {
            public const string PreviaNormal = "01";
            public const string PreviaContingencia = "02";
            public const string PosteriorNormal = "03";
            public const string PosteriorContingencia = "04";
        }

        /// <summary>
        /// Receiver type codes as two-digit strings; codes 02 and 04 take the local-signing path.
        /// </summary>
        public static class TiposReceptor
        {
            public const string Contribuyente = "01";
            public const string ConsumidorFinal = "02";
            public const string Gobierno = "03";
            public const string Extranjero = "04";
        }

        /// <summary>
        /// Result codes placed in CodRes when a stage fails, or when the API accepts without
        /// returning XML.
        /// </summary>
        public static class CodigosError
        {
            public const string JsonInvalido = "JSON";
            public const string ErrorCritico = "ERR";
            public const string FalloFirmaLocal = "PAC";
            public const string FalloXsd = "XSD";
            public const string FalloCertificado = "CERT";
            public const string FalloDoble = "DUAL";
            public const string AdvertenciaApi = "WARN";
        }

        public static class ModosEjecucion
        {
            public const string FirmaLocal = "Firma local";
            public const string EnLinea = "En línea";
            public const string ContingenciaAutomatica = "Contingencia automática";
        }
    }
}
