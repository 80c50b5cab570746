using SYRERA.PAC.Models.InvoiceModels;
using SYRERA.Core.Entities;
using SYRERA.PAC.Enums;

namespace SYRERA.PAC.Interfaces
{
    public interface IinvoiceMethods
    {
        /// <summary>
        /// Retorna el total de cada uno de las columnas
        /// </summary>
        /// <param name="values"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        dahsboardLinealTotalModel dateFilterDashboardLinearTotals(dynamic values, tblDashboardElectronicLinearTotals entity);

        /// <summary>
        /// Retorna los totales del dasboard de backup de facturas
        /// </summary>
        /// <param name="values"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        dahsboardBackupAnualTotal dateFilterBackupAnualTotals(dynamic values, tblElectronicInvoiceBackupTotals entity);


        /// <summary>
        /// Retorna los totales para Lista de Backup de facturas
        /// </summary>
        /// <param name="values"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        dahsboardBackupAnualTotal dateFilterBackupListAnualTotals(dynamic values, tblElectronicInvoiceBackupTotals entity);
    }
}
