/*
 * Declares result wrappers for DGI calls and the input for a RUC query. The constructors create
 * their nested members, so a new ResponseQrCodeModel already has Data.rRetConsRucDV with gResRucDV
 * and gResProc in place, and callers can set deep fields without null checks. Status and Info are
 * untyped, and the raw XML reply is held as an XmlDocument.
 */
using System;
using System.Xml;
using SYRERA.Core.Models;
using Newtonsoft.Json;
using static SYRERA.PAC.Enums.GenericEnums;

namespace SYRERA.PAC.Models.FEModels
{
    public class ResponseDGIModel
    {
        public StandartDGIModel Data { get; set; }

        /// <summary>
        /// Pre-creates Data so callers can write its fields at once; the StandartDGIModel
        /// constructor in turn creates its own nested groups.
        /// </summary>
        public ResponseDGIModel()
        {
            Data = new StandartDGIModel();
        }
        public object Status { get; set; }
        public object Info { get; set; }
        public XmlDocument ResponseDGI { get; set; }
        public bool SendToQueue { get; set; }
        /// <summary>
        /// Starts at the zero value of ProccessDGIStatusType until set.
        /// </summary>
        public ProccessDGIStatusType proccessDGIStatus { get; set; }

    }



    public class ResponseQrCodeModel
    {
        public rootRetQrCodeDGIModel Data { get; set; }
        public ResponseQrCodeModel()
        {
            Data = new rootRetQrCodeDGIModel();
        }
        public object Status { get; set; }
        public object Info { get; set; }

    }

    public class rootRetQrCodeDGIModel
    {
        public rRetConsRucDVModel rRetConsRucDV { get; set; }
        /// <summary>
        /// The constructor does not create this, so it stays null until a reply document is
        /// assigned.
        /// </summary>
        public XmlDocument xmlResponse { get; set; }

        public rootRetQrCodeDGIModel()
        {
            rRetConsRucDV = new rRetConsRucDVModel();
        }
    }

    public class rRetConsRucDVModel
    {
        public string dVerForm { get; set; }
        public string dId { get; set; }
        public string iAmb { get; set; }
        public string dFecProc { get; set; }
        public string dVerApl { get; set; }
        public gResRucDVModel gResRucDV { get; set; }
        public gResProcModel gResProc { get; set; }

        public rRetConsRucDVModel()
        {
            gResRucDV = new gResRucDVModel();
            gResProc = new gResProcModel();
        }
    }


    public class ConsQrCodeDGIModel
    {
        /// <summary>
        /// A decimal here, while rRetConsRucDVModel keeps dVerForm as a string.
        /// </summary>
        public decimal dVerForm { get; set; }
        public string dId { get; set; }
        public string iAmb { get; set; }
        public string iTipSol { get; set; }
        public string dRuc { get; set; }
        public string dTipoRuc { get; set; }
        public string dDV { get; set; }
        public string PfxBat64 { get; set; }
        public string PfxPass { get; set; }

        /// <summary>
        /// Nullable, so a request can leave the company unset.
        /// </summary>
        public Guid? gCompanyId { get; set; }
        public string gCompanyCode { get; set; }
    }
}
