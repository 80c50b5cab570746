using SYRERA.RalbevelApi.PAC.Models;
using SYRERA.Core.Entities;
using SYRERA.PAC.Models.FEModels;
using System;

namespace SYRERA.PAC.Interfaces
{
    public interface IInvoiceStructure
	{
		/// <summary>
		/// Setear el estado de la factura electronica
		/// </summary>
		/// <param name="invoiceId"></param>
		/// <param name="gResProc"></param>
		/// <returns></returns>
		tblElectronicInvoice setInvoiceStatus(gResProcModel gResProc, Guid? invoiceId = null);

		/// <summary>
		/// Generar la estructura de la factura electronica en PAC
		/// </summary>
		/// <param name="blobFiles"></param>
		/// <param name="data"></param>
		/// <param name="gResProc"></param>
		/// <param name="cufe"></param>
		/// <param name="dProtAut"></param>
		/// <param name="urlCufe"></param>
		/// <param name="invoiceId"></param>
		/// <returns></returns>
		tblElectronicInvoice generateInvoiceStructure(FeBlobFilesModel blobFiles, EBillModel data, 
            gResProcModel gResProc, string cufe, string dProtAut, string urlCufe, Guid? invoiceId = null);
	}
}
