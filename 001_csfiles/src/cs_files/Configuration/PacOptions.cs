using System.ComponentModel.DataAnnotations;

namespace Ralbevel.FE.Orchestrator.Configuration
{
    public class PacOptions
    {
        public const string SectionName = "PAC";

        /// <summary>
        /// Contraseña del archivo PFX del certificado de firma.
        /// </summary>
        [Required]
        public string KeyUid { get; set; } = string.Empty;

        /// <summary>
        /// Secreto JWT usado por el motor PAC al generar el documento.
        /// </summary>
        [Required]
        public string SecretJWT { get; set; } = string.Empty;

        /// <summary>
        /// Directorio base donde se encuentra el archivo PFX (ej. dist/certs).
        /// </summary>
        public string CertBaseDir { get; set; } = string.Empty;

        /// <summary>
        /// Nombre del archivo PFX del certificado de firma (por defecto: firma.pfx).
        /// </summary>
        public string CertPath { get; set; } = "firma.pfx";
    }
}
