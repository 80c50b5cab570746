/*
 * Carries the result of checking a RUC and its DV, holding the RUC, result value and RUC type
 * alongside environment, form version and company identifiers.
 */
using Microsoft.Extensions.Configuration;
using System;

namespace SYRERA.PAC.Models.FEModels
{
    /// <summary>
    /// Modelo para retornar la validación de un RUC y DV
    /// </summary>
    public class EBillRalbevelRucDvModel
    {
        public string Version { get; set; }

        public short iAmb { get; set; }

        public decimal dVerForm { get; set; }

        public string dId { get; set; }

        public short Environment { get; set; }

        public long FEIdentifier { get; set; }

        public string dRuc { get; set; }

        public string iValRes { get; set; }

        public int dTipoRuc { get; set; }

        /// <summary>
        /// Nullable, so a result can exist without a linked company.
        /// </summary>
        public Guid? gCompanyId { get; set; }

        public string gCompanyCode { get; set; }
    }
}
