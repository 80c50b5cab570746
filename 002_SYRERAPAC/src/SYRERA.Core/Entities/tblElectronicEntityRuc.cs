/*
 * Holds one taxpayer record found by RUC: its type, name, check digit, electronic-billing
 * affiliation flag, creator and status.
 */
using System;

namespace SYRERA.Core.Entities
{
    /// <summary>
    /// Contribuyente (RUC) consultado en la DGI
    /// </summary>
    public class tblElectronicEntityRuc
    {
        public string Ruc { get; set; }
        public int RucType { get; set; }
        public string Nombre { get; set; }
        public int Dv { get; set; }
        public bool AfilFE { get; set; }
        public Guid CreatedBy { get; set; }
        public bool Status { get; set; }
    }
}
