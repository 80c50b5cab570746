using System;

namespace SYRERA.Core.Entities
{
    /// <summary>
    /// Filtro de fecha de los totales lineales del dashboard
    /// </summary>
    public class tblDashboardElectronicLinearTotals
    {
        public DateTime? OrderDate { get; set; }
    }

    /// <summary>
    /// Filtro de fecha de los totales del backup de facturas
    /// </summary>
    public class tblElectronicInvoiceBackupTotals
    {
        public DateTime? OrderDate { get; set; }
    }
}
