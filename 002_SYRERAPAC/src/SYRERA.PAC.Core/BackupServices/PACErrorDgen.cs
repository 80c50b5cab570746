/*
 * Checks the general header of an electronic bill model and its receiver block. Every failure is
 * gathered as a gResProcModel code and message, and checking does not stop at the first one.
 * DgnDataChecker is the entry point: it copies its input through a JSON round trip and adds the
 * blank-field results of dGenTopChecker. It then runs format checks on header, issuer and receiver
 * fields through the PACValidations singleton, and branches on gDatRec.iTipoRec to one of three
 * receiver-specific checkers whose lists it appends. No member here assigns to the model, and the
 * returned list is empty when every check passes.
 */
using SYRERA.PAC.Models.FEModels;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SYRERA.PAC.Core
{
    /// <summary>
    /// Reached through the lazily created Instance property. The constructor is public, so separate
    /// instances can also be made; the class keeps no data between calls either way.
    /// </summary>
    public class PACErrorDgen
    {
        #region "Singleton"
        /// <summary>
        /// Lock object guarding the first creation of instance, so concurrent callers of Instance
        /// share one object.
        /// </summary>
        private static readonly object padlock = new object();

        private static PACErrorDgen instance = null;

        public PACErrorDgen()
        {
        }

        public static PACErrorDgen Instance
        {
            get
            {
                // The lock is taken on every read, not only on first creation. The null test
                // inside it means only one instance is built, even when two threads arrive
                // together.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new PACErrorDgen();
                    }

                    return instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// Recibe el objeto con los datos del JSON y los procesa con las validaciones correspondientes de Fase II DGI.
        /// </summary>
        /// <param name="dGenOri">Objeto dGen recibido en el JSON</param>
        /// <returns></returns>
        public List<gResProcModel> DgnDataChecker(EBillGenModel dGenOri)
        {
            // Results accumulate in this order: blank-field checks, format checks, the
            // receiver-type branch, then the e-mail check. A failing check appends an entry and
            // processing moves on to the next one.
            List<gResProcModel> errorList = new List<gResProcModel>();
            // Serializing and deserializing with Newtonsoft.Json builds a separate object graph,
            // so the checks below read a copy and dGenOri is left as received.
            EBillGenModel dGen = JsonConvert.DeserializeObject<EBillGenModel>(JsonConvert.SerializeObject(dGenOri));

            // Presence checks run first, so a blank field can be listed here and again by its
            // format check below. For example, an empty iDoc that also fails ValidateNumberCodes
            // yields two 1510 entries.
            errorList.AddRange(dGenTopChecker(dGen));

            /* VERIFICACIONES GENERALES*/
            bool tipoDocBool = PACValidations.Instance.ValidateNumberCodes("0", "10", dGen.iDoc);
            if (!tipoDocBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "1510", dMsgRes = "Tipo de documento inválido. [iDoc]" });
            }

            // The number is left-padded with zeros to ten characters before the series check, so
            // "123" is checked as "0000000123". PadLeft never shortens, so a value longer than ten
            // characters reaches ValidateSeries unchanged.
            bool dNroDFBool = PACValidations.Instance.ValidateSeries(dGen.dNroDF.PadLeft(10,'0'), "10");
            if (!dNroDFBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "1512", dMsgRes = "Número del documento fiscal inválido. [dNroDF]" });
            }

            // The billing point gets the same padding, to three characters: "1" is checked as
            // "001" and "12" as "012".
            bool dPtoFacDFBool = PACValidations.Instance.ValidateSeries(dGen.dPtoFacDF.PadLeft(3,'0'), "3");
            if (!dPtoFacDFBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "1515", dMsgRes = "Punto de Facturación del documento fiscal inválido. [dPtoFacDF]" });
            }

            // Both dates go through ValidateTZDates: the issue date passes true and the exit date
            // false as the second argument. Both report code A400 on failure.
            bool dFechaEmBool = PACValidations.Instance.ValidateTZDates(dGen.dFechaEm, true);
            if (!dFechaEmBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Fecha de emisión con formato inválido. [dFechaEm]" });
            }

            bool dFechaSalidaBool = PACValidations.Instance.ValidateTZDates(dGen.dFechaSalida, false);
            if (!dFechaSalidaBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Fecha de salida con formato inválido. [dFechaSalida]" });
            }

            bool iNatOpBool = PACValidations.Instance.ValidateOperation(dGen.iNatOp);
            if (!iNatOpBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "1524", dMsgRes = "Naturaleza de la Operación inválida. [iNatOp]" });
            }

            bool iTipoOpBool = PACValidations.Instance.ValidateOneDigit("1", "2", dGen.iTipoOp);
            if (!iTipoOpBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "1525", dMsgRes = " Tipo de Operación inválida. [iTipoOp]" });
            }

            // The issuer block gEmis and its gRucEmi are read here without a null test, so they
            // must be present for the issuer checks to run.
            bool dNombEmBool = PACValidations.Instance.ValidateStringLength(2, 100, dGen.gEmis.dNombEm);
            if (!dNombEmBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Nombre del emisor con longitud inválida. [dNombEm]" });
            }

            // dSucEm is length checked with minimum and maximum both set to 4. A failure has its
            // own code, 1566, instead of the generic A400.
            bool dSucEmBool = PACValidations.Instance.ValidateStringLength(4, 4, dGen.gEmis.dSucEm);
            if (!dSucEmBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "1566", dMsgRes = "Código de sucursal inválido. [dSucEm]" });
            }

            bool dTipoRucGEmiBool = PACValidations.Instance.ValidateOneDigit("1", "2", dGen.gEmis.gRucEmi.dTipoRuc);
            if (!dTipoRucGEmiBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Tipo de contribuyente inválido. [gRucEmi.dTipoRuc]" });
            }

            bool dRucGEmiBool = PACValidations.Instance.ValidateCID(dGen.gEmis.gRucEmi.dRuc);
            if (!dRucGEmiBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Ruc del emisor con formato inválido. [gRucEmi.dRuc]" });
            }

            // The check digit is length checked with both bounds set to 2, so "5" is judged
            // against the same limits as "05".
            bool dDVBool = PACValidations.Instance.ValidateStringLength(2, 2, dGen.gEmis.gRucEmi.dDV);
            if (!dDVBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Dígito verificador del emisor con formato inválido. [gRucEmi.dDV]" });
            }

            // iTipoRec is checked against the bounds "0" and "4" here. The switch below then reads
            // it again and accepts only the exact strings "01" to "04".
            bool iTipoRecBool = PACValidations.Instance.ValidateNumberCodes("0", "4", dGen.gDatRec.iTipoRec);
            if (!iTipoRecBool)
            {
                errorList.Add(new gResProcModel() { dCodRes = "1600", dMsgRes = "Tipo de receptor inválido. [gDatRec.iTipoRec]" });
            }

            // The phone is optional: a null dTfnRec skips the check, while an empty string is
            // still passed to ValidatePhoneNumber.
            if (dGen.gDatRec.dTfnRec != null)
            {
                bool dTfnRecBool = PACValidations.Instance.ValidatePhoneNumber(dGen.gDatRec.dTfnRec);
                if (!dTfnRecBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Teléfono del receptor con formato inválido. [dTfnRec]" });
                }
            }

            // The receiver type chooses the extra checks: "01" and "03" share
            // isContribOrGobernment, "02" goes to isFinalConsumer, and "04" goes to isForeigner.
            // Matching is exact, so "1" or " 01" falls to the default case and adds a 1600 entry
            // on top of whatever the bounds check above produced.
            switch (dGen.gDatRec.iTipoRec)
            {
                case "01":
                    errorList.AddRange(isContribOrGobernment(dGen));
                    break;
                case "02":
                    errorList.AddRange(isFinalConsumer(dGen));
                    break;
                case "03":
                    errorList.AddRange(isContribOrGobernment(dGen));
                    break;
                case "04":
                    errorList.AddRange(isForeigner(dGen));
                    break;
                default:
                    errorList.Add(new gResProcModel() { dCodRes = "1600", dMsgRes = "Tipo de receptor inválido . [gDatRec.iTipoRec]" });
                    break;
            }

            // The e-mail is optional in the same way as the phone: only a null value skips
            // ValidateEmail.
            if (dGen.gDatRec.dCorElectRec != null)
            {
                bool dCorElectRecBool = PACValidations.Instance.ValidateEmail(dGen.gDatRec.dCorElectRec, 1050);
                if (!dCorElectRecBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Correo electrónico del receptor con formato inválido. [gDatRec.dCorElectRec]" });
                }
            }

            return errorList;
        }

        /// <summary>
        /// Validaciones de datos de entrada en el nivel dGen, validaciones generales.
        /// </summary>
        /// <param name="dGen">Objeto dGen</param>
        /// <returns></returns>
        public List<gResProcModel> dGenTopChecker(EBillGenModel dGen)
        {
            // Flags each listed header field that is null, empty or whitespace only, without
            // looking at its format. iTpEmis gets no other check in DgnDataChecker, so this is the
            // only place it is examined.
            List<gResProcModel> errorList = new List<gResProcModel>();

            if (string.IsNullOrWhiteSpace(dGen.iDoc))
            {
                errorList.Add(new gResProcModel() { dCodRes = "1510", dMsgRes = "Tipo de documento inválido. [iDoc]" });
            }

            if (string.IsNullOrWhiteSpace(dGen.dNroDF))
            {
                errorList.Add(new gResProcModel() { dCodRes = "1512", dMsgRes = "Número del documento fiscal inválido. [dNroDF]" });
            }

            if (string.IsNullOrWhiteSpace(dGen.iTpEmis))
            {
                errorList.Add(new gResProcModel() { dCodRes = "1503", dMsgRes = "Tipo de emisión inválida. [iTpEmis]" });
            }

            if (string.IsNullOrWhiteSpace(dGen.dPtoFacDF))
            {
                errorList.Add(new gResProcModel() { dCodRes = "1515", dMsgRes = "Punto de facturación del documento fiscal inválido. [dPtoFacDF]" });
            }

            if (string.IsNullOrWhiteSpace(dGen.dFechaEm))
            {
                errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Fecha de emisión inválida. [dFechaEm]" });
            }

            if (string.IsNullOrWhiteSpace(dGen.iNatOp))
            {
                errorList.Add(new gResProcModel() { dCodRes = "1524", dMsgRes = "Naturaleza de la Operación inválida. [iNatOp]" });
            }

            if (string.IsNullOrWhiteSpace(dGen.iTipoOp))
            {
                errorList.Add(new gResProcModel() { dCodRes = "1525", dMsgRes = "Tipo de operación inválido. [iTipoOp]" });
            }

            return errorList;
        }

        /// <summary>
        /// Validación a ejecutar cuando el iTipoRec  == 01 (Contribuyente) || == 03 (Gobierno)
        /// </summary>
        /// <param name="dGen">Objeto dGen</param>
        /// <returns></returns>
        public List<gResProcModel> isContribOrGobernment(EBillGenModel dGen)
        {
            // Every check here depends on input being present. With no address and no gUbiRec, the
            // returned list is empty.
            List<gResProcModel> errorList = new List<gResProcModel>();
            

            // IsNullOrEmpty is used here, so a whitespace-only address is still length checked.
            // isFinalConsumer skips the same value through IsNullOrWhiteSpace.
            if (!string.IsNullOrEmpty(dGen.gDatRec.dDirecRec))
            {
                bool dDirecRecBool = PACValidations.Instance.ValidateStringLength(1, 100, dGen.gDatRec.dDirecRec);
                if (!dDirecRecBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Dirección del receptor con longitud inválida. [gDatRec.dDirecRec]" });
                }
            }

            // When the location block exists, each of its four fields is passed to the length
            // check without any blank skip. The bounds are 5 and 8 for dCodUbi, and 1 and 50 for
            // the corregimiento, district and province.
            if (dGen.gDatRec.gUbiRec != null)
            {
                bool dCodUbiBool = PACValidations.Instance.ValidateStringLength(5, 8, dGen.gDatRec.gUbiRec.dCodUbi);
                if (!dCodUbiBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Código de ubicación del receptor con longitud inválida. [gUbiRec.dCodUbi]" });
                }

                bool dCorregBool = PACValidations.Instance.ValidateStringLength(1, 50, dGen.gDatRec.gUbiRec.dCorreg);
                if (!dCorregBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Corregimiento donde se ubica el receptor con longitud inválida. [gUbiRec.dCorreg]" });
                }

                bool dDistrBool = PACValidations.Instance.ValidateStringLength(1, 50, dGen.gDatRec.gUbiRec.dDistr);
                if (!dDistrBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Distrito donde se ubica el receptor con longitud inválida. [gUbiRec.dDistr]" });
                }

                bool dProvBool = PACValidations.Instance.ValidateStringLength(1, 50, dGen.gDatRec.gUbiRec.dProv);
                if (!dProvBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Provincia donde se ubica el receptor con longitud inválida. [gUbiRec.dProv]" });
                }
            }

            return errorList;
        }

        /// <summary>
        /// Validación a ejecutar cuando el iTipoRec == 02 (Consumidor Final)
        /// </summary>
        /// <param name="dGen">Objeto dGen</param>
        /// <returns></returns>
        public List<gResProcModel> isFinalConsumer(EBillGenModel dGen)
        {
            // For a final consumer, the RUC block, name and address are each checked only when
            // supplied, so an empty receiver block adds no entries.
            List<gResProcModel> errorList = new List<gResProcModel>();

            if (dGen.gDatRec.gRucRec != null)
            {
                if (dGen.gDatRec.iTipoRec.Equals("01") && dGen.gDatRec.gRucRec.dTipoRuc.Equals("2"))
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Tipo de receptor Jurídico no compatible con consumidor final. [gRucRec.dTipoRuc]" });
                }

                // A RUC that fails ValidateCID is reported only when it is 30 characters or
                // longer. For example, a 12-character value failing ValidateCID adds nothing,
                // while a failing 30-character value adds A400.
                if (!string.IsNullOrWhiteSpace(dGen.gDatRec.gRucRec.dRuc))
                {
                    if (!PACValidations.Instance.ValidateCID(dGen.gDatRec.gRucRec.dRuc))
                    {
                        if (!(dGen.gDatRec.gRucRec.dRuc.Length < 30))
                        {
                            errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Ruc del receptor con formato inválido. [gRucRec.dRuc]" });
                        }
                    }
                }
            }

            // Name and address use IsNullOrWhiteSpace here, so whitespace-only values are skipped
            // rather than length checked.
            if (!string.IsNullOrWhiteSpace(dGen.gDatRec.dNombRec))
            {
                bool dNombRecBool = PACValidations.Instance.ValidateStringLength(2, 100, dGen.gDatRec.dNombRec);
                if (!dNombRecBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Nombre del receptor con longitud inválida. [gDatRec.dNombRec]" });
                }
            }


            if (!string.IsNullOrWhiteSpace(dGen.gDatRec.dDirecRec))
            {
                bool dDirecRecBool = PACValidations.Instance.ValidateStringLength(1, 100, dGen.gDatRec.dDirecRec);
                if (!dDirecRecBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Dirección del receptor con longitud inválida. [gDatRec.dDirecRec]" });
                }
            }

            return errorList;
        }

        /// <summary>
        /// Validación a ejecutar cuando el iTipoRec == 04 (Extranjero)
        /// </summary>
        /// <param name="dGen">Objeto dGen</param>
        /// <returns></returns>
        public List<gResProcModel> isForeigner(EBillGenModel dGen)
        {
            // Unlike the other receiver types, a foreign receiver must carry gIdExt: its absence
            // alone adds an A400 entry, whatever the other fields hold.
            List<gResProcModel> errorList = new List<gResProcModel>();

            if (!string.IsNullOrWhiteSpace(dGen.gDatRec.dNombRec))
            {
                bool dNombRecBool = PACValidations.Instance.ValidateStringLength(2, 100, dGen.gDatRec.dNombRec);
                if (!dNombRecBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Nombre del receptor con longitud inválida . [gDatRec.dNombRec]" });
                }
            }

            // When gIdExt is present, dIdExt is checked with bounds 1 and 50 and dPaisExt with 1
            // and 100. Neither is skipped when blank.
            if (dGen.gDatRec.gIdExt != null)
            {
                bool dIdExtBool = PACValidations.Instance.ValidateStringLength(1, 50, dGen.gDatRec.gIdExt.dIdExt);
                if (!dIdExtBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Identificación del receptor con longitud inválida. [gIdExt.dIdExt]" });
                }

                bool dPaisExtBool = PACValidations.Instance.ValidateStringLength(1, 100, dGen.gDatRec.gIdExt.dPaisExt);
                if (!dPaisExtBool)
                {
                    errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Pais del receptor con longitud inválida. [gIdExt.dPaisExt]" });
                }
            }
            else
            {
                errorList.Add(new gResProcModel() { dCodRes = "A400", dMsgRes = "Identificación del receptor es requerida. [gDatRec.gIdExt]" });
            }

            return errorList;
        }
    }
}
