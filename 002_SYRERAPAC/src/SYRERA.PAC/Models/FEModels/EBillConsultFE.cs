/*
 * Declares a query request shape with issuer and receiver RUC groups, date bounds and paging kept
 * as strings, a nested RUC list and company fields. Small helper types follow: the xRucDV, rRucDV
 * and gRucDV chain, lot and order-line records, and XmlData, which wraps one XML string and is the
 * element type of StandartDGIModel.LoteFE.
 */
using System;

namespace SYRERA.PAC.Models.FEModels
{

    public class EBillConsultFE
    {
        public decimal dVerForm { get; set; }
        public string dId { get; set; }
        public short iAmb { get; set; }
        public EBillGRucEmisModel gRucEmi { get; set; }
        public EBillGRucRecModel gRucRec { get; set; }
        public string iDoc { get; set; }
        public string dSucEm { get; set; }
        public string iTipEv { get; set; }
        public string iTipoRec { get; set; }
        public string dFechaEmDesde { get; set; }
        public string dFechaEmHasta { get; set; }
        public string iTipoCon { get; set; }
        public string dPag { get; set; }
        /// <summary>
        /// No constructor builds this chain, so xRucDV, its rRucDV and the gRucDV list each start
        /// null and must be created before items are added.
        /// </summary>
        public xRucDVModel xRucDV { get; set; }

        public Guid? gCompanyId { get; set; }
        public string gCompanyCode { get; set; }
        public string dCUFE { get; set; }

        /// <summary>
        /// Empty constructor: all references start null, and dVerForm and iAmb start at zero.
        /// </summary>
        public EBillConsultFE()
        {
        }

    }

    public class xRucDVModel
    {
        public rRucDVModel rRucDV { get; set; }
    }
    public class rRucDVModel
    {
        public System.Collections.Generic.List<gRucDVModel> gRucDV { get; set; }
    }
    public class gRucDVModel
    {
        public string dRuc { get; set; }
        public string dTipoRuc { get; set; }
    }


    public class EBillGMedicinaModel
    {
        public string dNroLote { get; set; }
        public string dCtLote { get; set; }
    }

    public class gPedComIrModel
    {
        public string dNroPed { get; set; }
        public string dSecItemPed { get; set; }
        public string dInfEmPedIt { get; set; }
    }

    public class XmlData
    {
        public string Xml { get; set; }
    }

}
