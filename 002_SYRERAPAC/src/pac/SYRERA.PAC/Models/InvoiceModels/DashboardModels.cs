using System.Collections.Generic;

namespace SYRERA.PAC.Models.InvoiceModels
{
    /// <summary>
    /// Totales lineales del dashboard: mes actual contra mes anterior
    /// </summary>
    public class dahsboardLinealTotalModel
    {
        public List<int?> CounterLastMonth { get; set; }
        public List<int> DayNumberLastMonth { get; set; }
        public List<int?> CounterThisMonth { get; set; }
        public List<int> DayNumberThisMonth { get; set; }
        public decimal? AnualTotals { get; set; }
        public decimal? ThisMonthTotal { get; set; }
        public decimal? LastMonthTotal { get; set; }
        public int? ThisMonthCounterTotal { get; set; }
        public int? LastMonthCounterTotal { get; set; }
        public decimal? percLastvsThisMonth { get; set; }
        public string ThisMonthName { get; set; }
        public string LastMonthName { get; set; }
    }

    /// <summary>
    /// Total de facturas de un dia
    /// </summary>
    public class dahsboardLinealPerDayModel
    {
        public string MonthName { get; set; }
        public int DayNumber { get; set; }
        public int? Counter { get; set; }
        public decimal? AmountPerDay { get; set; }
    }

    /// <summary>
    /// Totales anuales del backup de facturas por mes
    /// </summary>
    public class dahsboardBackupAnualTotal
    {
        public List<int?> monthCounter { get; set; }
        public List<decimal?> monthAmount { get; set; }
        public List<string> monthNames { get; set; }
        public decimal? AnualTotals { get; set; }
        public int? AnualCounterTotals { get; set; }
    }

    /// <summary>
    /// Total de facturas de un mes
    /// </summary>
    public class backupAnualTotalsModel
    {
        public string MonthName { get; set; }
        public int? MonthNumber { get; set; }
        public int? Counter { get; set; }
        public decimal? Amount { get; set; }
    }
}
