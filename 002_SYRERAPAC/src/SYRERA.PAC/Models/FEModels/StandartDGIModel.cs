/*
 * Holds in one flat shape the codes, messages, RUC data, CUFE and protocol values, XML text and
 * nested result groups that the response wrappers carry. All members except xmlIn and sendFail
 * have NullValueHandling.Ignore, so with Json.NET only the fields a caller filled are written. The
 * constructor creates the nested group objects and both lists, so these always appear in the
 * output, at least as empty objects or lists, unless a caller sets them back to null. The helper
 * types below give the RUC result nesting and the lot result codes.
 */
using System;
using System.Collections.Generic;
using SYRERA.Core.Models;
using Newtonsoft.Json;
using static SYRERA.PAC.Enums.GenericEnums;

namespace SYRERA.PAC.Models.FEModels
{
    public class StandartDGIModel
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string codigo { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string mensaje { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dCodRes { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dMsgRes { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string nombre { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ructype { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ruc { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dv { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dVerForm { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string afiliadoFE { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string iAmb { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dVerApl { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dCUFE { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dFecProc { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dProtAut { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dDigVal { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dProtConsLote { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string xmlEnviado { get; set; }

        /// <summary>
        /// Each XmlData item wraps one XML string; the constructor does not create this list, so it
        /// is omitted from output until assigned.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<XmlData> LoteFE { get; set; }

        /// <summary>
        /// Untyped, so any value or JSON structure can be stored here; callers must check its
        /// runtime type.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public object FE { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid? electronicId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string xContenFE { get; set; }
        /// <summary>
        /// Neither the constructor nor an initializer creates this list, so it is omitted until
        /// assigned; xContenFE above holds a single string instead.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> xContenFEList { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dCUFEAut { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dPag { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dTotPag { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dTotdoc { get; set; }
        /// <summary>
        /// Pre-created by the constructor, but its rResRucDV list is not and has no null-handling
        /// attribute, so a default instance writes "xResRucDV":{"rResRucDV":null} under default
        /// Json.NET settings.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public xResRucDVModel xResRucDV { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string iAfilFE { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Signature { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public gResRucDVModel gResRucDV { get; set; }
        /// <summary>
        /// Also pre-created; gResProcLoteModel has no attributes, so a default instance writes
        /// "gResProcLote":{"dCodResLote":null,"dMsgResLote":null}.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public gResProcLoteModel gResProcLote { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public gResProcModel gResProc { get; set; }
        /// <summary>
        /// The constructor sets this list and xProtFe to empty lists, so a default instance writes
        /// both as [] instead of omitting them.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<gResProcModel> gResProcList { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ProtFormatModel> xProtFe { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string messageToValidate { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string urlCufe { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string urlCufeAlternative { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string xmlResponse { get; set; }

        /// <summary>
        /// These two have no JsonProperty attribute: under default settings xmlIn is written as
        /// null when unset, and sendFail is always written, false by default.
        /// </summary>
        public string xmlIn { get; set; }
        public bool sendFail { get; set; } 
        /// <summary>
        /// Creates nested members so callers can set deep values such as gResProc fields without
        /// null checks; LoteFE, xContenFEList and FE stay null.
        /// </summary>
        public StandartDGIModel()
        {
            gResRucDV = new gResRucDVModel();
            xResRucDV = new xResRucDVModel();
            gResRucDV = new gResRucDVModel();
            gResProcLote = new gResProcLoteModel();
            gResProc = new gResProcModel();
            gResProcList = new List<gResProcModel>();
            xProtFe = new List<ProtFormatModel>();
        }
    }

    public class xResRucDVModel
    {
        public List<rResRucDVModel> rResRucDV { get; set; }

    }

    public class rResRucDVModel
    {
        /// <summary>
        /// Each list entry wraps one gResRucDVModel, giving the nesting xResRucDV, then
        /// rResRucDV[i], then gResRucDV.
        /// </summary>
        public gResRucDVModel gResRucDV { get; set; }

    }

    /// <summary>
    /// Every member is dropped from output when null, and its gResProc is not created here, so a
    /// fresh instance serializes as {}.
    /// </summary>
    public class gResRucDVModel
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dTipoRuc { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dRuc { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dNomb { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dDV { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string iAfilFE { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dTipoRec { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string iRestAut { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public gResProcModel gResProc { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dCodSegQR { get; set; }
    }


    public class gResProcLoteModel
    {
        public string dCodResLote { get; set; }
        public string dMsgResLote { get; set; }
    }

}
