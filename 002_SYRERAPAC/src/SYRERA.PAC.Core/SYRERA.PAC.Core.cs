/*
 * Builds sections of an XML document from an EBillModel and computes a key string with a check
 * digit. Each section builder takes the shared XDocument, adds one element under its root and
 * returns a GenerateFeModel pointing at that same document, so the order in which callers invoke
 * the builders fixes the order of sections in the output. Decimal fields pass through
 * ValidateDecimal.ValidationDecimal with a per-field decimal count before being written.
 * GenerateCufe joins header fields with a security code like the one GetDseg derives, maps
 * non-digits to digits via GetDecimalASCII and appends a Luhn check digit from GetDVNumber.
 */
using SYRERA.PAC.Component;
using SYRERA.PAC.Components;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Adds one gItem element per entry of data.gItem under the root, in list order, changing
        /// rFE in place. There is no try/catch here, so a null gItem list, gPrecios or gITBMSItem
        /// surfaces as a raw NullReferenceException, and anything ValidationDecimal throws
        /// propagates unchanged.
        /// </summary>
        private GenerateFeModel dItemDocument(XDocument rFE, EBillModel data) 
        {
            GenerateFeModel response = new GenerateFeModel();
            ValidateDecimal validateDecimal = new ValidateDecimal();
            response.xDocument = rFE;

            foreach (var item in data.gItem)
            {

                // XElement skips null content, so each ternary that yields null drops that
                // optional tag, while unconditional children such as dSecItem and dCantCodInt are
                // always written, even when empty. The gOTIItem projection yields an array that
                // XElement flattens into sibling gOTIItem elements; a null list adds nothing.
                // Child order here is the order in the output, and most prices keep 6 decimals
                // while freight and insurance keep 2.
                XElement source = new XElement("gItem",
                        new XElement("dSecItem", item.dSecItem),
                        new XElement("dDescProd", item.dDescProd),
                        string.IsNullOrWhiteSpace(item.dCodProd) ? null : new XElement("dCodProd", item.dCodProd),
                        string.IsNullOrWhiteSpace(item.cUnidad) ? null : new XElement("cUnidad", item.cUnidad),
                        new XElement("dCantCodInt", item.dCantCodInt),
                        string.IsNullOrWhiteSpace(item.dFechaFab) ? null : new XElement("dFechaFab", item.dFechaFab),
                        string.IsNullOrWhiteSpace(item.dFechaCad) ? null : new XElement("dFechaCad", item.dFechaCad),
                        string.IsNullOrWhiteSpace(item.dCodCPBSabr) ? null : new XElement("dCodCPBSabr", item.dCodCPBSabr),
                        string.IsNullOrWhiteSpace(item.dCodCPBScmp) ? null : new XElement("dCodCPBScmp", item.dCodCPBScmp),
                        string.IsNullOrWhiteSpace(item.cUnidadCPBS) ? null : new XElement("cUnidadCPBS", item.cUnidadCPBS),
                        string.IsNullOrWhiteSpace(item.dInfEmFE) ? null : new XElement("dInfEmFE", item.dInfEmFE),
                        new XElement("gPrecios",
                            new XElement("dPrUnit", validateDecimal.ValidationDecimal(item.gPrecios.dPrUnit, "dPrUnit", item.dSecItem, 6)),
                            string.IsNullOrWhiteSpace(item.gPrecios.dPrUnitDesc) ? null : new XElement("dPrUnitDesc", validateDecimal.ValidationDecimal(item.gPrecios.dPrUnitDesc, "dPrUnitDesc", item.dSecItem, 6)),
                            new XElement("dPrItem", validateDecimal.ValidationDecimal(item.gPrecios.dPrItem, "dPrItem", item.dSecItem, 6)),
                            new XElement("dPrAcarItem", validateDecimal.ValidationDecimal(item.gPrecios.dPrAcarItem.ToString(), "dPrAcarItem", item.dSecItem, 2)),
                            new XElement("dPrSegItem", validateDecimal.ValidationDecimal(item.gPrecios.dPrSegItem.ToString(), "dPrSegItem", item.dSecItem, 2)),
                            new XElement("dValTotItem", validateDecimal.ValidationDecimal(item.gPrecios.dValTotItem, "dValTotItem", item.dSecItem, 6))
                            ),
                        item.gCodItem == null ? null : new XElement("gCodItem",
                            new XElement("dGTINCom", item.gCodItem.dGTINCom),
                            new XElement("dCantGTINCom", item.gCodItem.dCantGTINCom),
                            new XElement("dGTINInv", item.gCodItem.dGTINInv),
                            new XElement("dCantComInvent", item.gCodItem.dCantComInvent)
                            ),
                        new XElement("gITBMSItem",
                            new XElement("dTasaITBMS", item.gITBMSItem.dTasaITBMS),
                            new XElement("dValITBMS", validateDecimal.ValidationDecimal(item.gITBMSItem.dValITBMS, "dValITBMS", item.dSecItem, 6))
                            ),
                        item.gISCItem == null ? null : new XElement("gISCItem",
                            item.gISCItem.dTasaISC != 0M ? new XElement("dTasaISC", validateDecimal.ValidationDecimal(item.gISCItem.dTasaISC.ToString(), "dTasaISC", item.dSecItem, 4)) : null,
                            new XElement("dValISC", validateDecimal.ValidationDecimal(item.gISCItem.dValISC.ToString(), "dValISC", item.dSecItem, 6))
                            ),
                        item.gOTIItem?.Select(o => new XElement("gOTIItem",
                                new XElement("dCodOTI", o.dCodOTI),
                                new XElement("dValOTI", validateDecimal.ValidationDecimal( o.dValOTI, "dValOTI", item.dSecItem, 6)))).ToArray(),
                        item.gMedicina == null ? null : new XElement("gMedicina",
                            new XElement("dNroLote", item.gMedicina.dNroLote),
                            new XElement("dCtLote", item.gMedicina.dCtLote)
                            ),
                        item.gPedComIr == null ? null : new XElement("gPedComIr",
                            new XElement("dNroPed", item.gPedComIr.dNroPed),
                            new XElement("dSecItemPed", item.gPedComIr.dSecItemPed),
                            new XElement("dInfEmPedIt", item.gPedComIr.dInfEmPedIt)
                            )
                        );
                // Items go after whatever the root already holds, so the sections that precede
                // them must be added first.
                rFE.Root.Add(source);
            }

            response.xDocument = rFE;
            // MethodName records which builder produced the result; Error stays null on success
            // because failures throw instead of being returned.
            response.MethodName = "dItemDocument";
            response.Error = null;

            return response;
        }

        /// <summary>
        /// Builds a stand-alone gISCItem after checking both values with
        /// PACValidations.ValidateDecimals, throwing an Exception tagged with the field name on the
        /// first failure. Unlike the inline gISCItem in dItemDocument, it always writes dTasaISC,
        /// even when it is zero. The EBillGISCItemModel only holds the checked values, and a null
        /// item.gISCItem throws NullReferenceException.
        /// </summary>
        private XElement dGISCItem(EBillItemsModel item)
        {
            EBillGISCItemModel response = new EBillGISCItemModel();

            // The arguments 11 and 4 here, and 9 and 6 below, are the limits passed to
            // ValidateDecimals; their meaning is set by that method.
            if (PACValidations.Instance.ValidateDecimals(11, 4, item.gISCItem.dTasaISC.ToString()))
                response.dTasaISC = item.gISCItem.dTasaISC;
            else
                throw new Exception("Tasa del ISC aplicable al ítem no valida. [dTasaISC]");

            if (PACValidations.Instance.ValidateDecimals(9, 6, item.gISCItem.dValISC.ToString()))
            {
                response.dValISC = item.gISCItem.dValISC;
            }
            else
            {
                throw new Exception("Monto del ISC del ítem no valida. [dValISC]");
            }

            XElement dGISCItemDocument = new XElement("gISCItem",
                                    new XElement("dTasaISC", response.dTasaISC),
                                    new XElement("dValISC", response.dValISC)
            );

            return dGISCItemDocument;
        }

        /// <summary>
        /// Builds the gTot totals element, appends it under the root after everything already
        /// there, and returns the shared document.
        /// </summary>
        private GenerateFeModel dGTotalDocument(XDocument rFE, EBillModel data)
        {
            GenerateFeModel response = new GenerateFeModel();
            try
            {
                ValidateDecimal validateDecimal = new ValidateDecimal();
                response.xDocument = rFE;


                // dTotISC, dTotAcar and dTotSeg are left out when zero or negative because the
                // test is > 0. A null dTotDesc is written as "0.00" rather than omitted, and
                // dVuelto appears only when non-blank. Every total here is validated to 2
                // decimals.
                XElement source = new XElement("gTot",
                                        new XElement("dTotNeto", validateDecimal.ValidationDecimal(data.gTot.dTotNeto, "dTotNeto", "", 2)),
                                        new XElement("dTotITBMS", validateDecimal.ValidationDecimal(data.gTot.dTotITBMS, "dTotITBMS", "", 2)),
                                        data.gTot.dTotISC > 0.00M ? new XElement("dTotISC", validateDecimal.ValidationDecimal(data.gTot.dTotISC.ToString(), "dTotISC", "", 2)) : null,
                                        new XElement("dTotGravado", validateDecimal.ValidationDecimal(data.gTot.dTotGravado, "dTotGravado", "", 2)),
                                        new XElement("dTotDesc", validateDecimal.ValidationDecimal(data.gTot.dTotDesc == null ? "0.00" : data.gTot.dTotDesc, "dTotDesc", "", 2)),
                                        data.gTot.dTotAcar > 0.00M ? new XElement("dTotAcar", validateDecimal.ValidationDecimal(data.gTot.dTotAcar.ToString(), "dTotAcar", "", 2)) : null,
                                        data.gTot.dTotSeg > 0.00M ? new XElement("dTotSeg", validateDecimal.ValidationDecimal(data.gTot.dTotSeg.ToString(), "dTotSeg", "", 2)) : null,
                                        new XElement("dVTot", validateDecimal.ValidationDecimal(data.gTot.dVTot, "dVTot", "", 2)),
                                        new XElement("dTotRec", validateDecimal.ValidationDecimal(data.gTot.dTotRec, "dTotRec", "", 2)),
                                        string.IsNullOrWhiteSpace(data.gTot.dVuelto) ? null : new XElement("dVuelto", validateDecimal.ValidationDecimal(data.gTot.dVuelto, "dVuelto", "", 2)),
                                        new XElement("iPzPag", data.gTot.iPzPag),
                                        new XElement("dNroItems", data.gTot.dNroItems),
                                        new XElement("dVTotItems", validateDecimal.ValidationDecimal(data.gTot.dVTotItems, "dVTotItems", "", 2))
                                        );

                // The repeating groups are appended after dVTotItems in this fixed sequence:
                // gDescBonif, gFormaPago, gRetenc, gPagPlazo, gOTITotal. Moving a block changes
                // the element order in the output, and a null list skips its group.
                if (data.gTot.gDescBonif != null)
                    foreach (EBillGDescBonif desc in data.gTot.gDescBonif)
                    {
                        XElement desct = new XElement("gDescBonif",
                                new XElement("dDetalDesc", desc.dDetalDesc),
                                new XElement("dValDesc", validateDecimal.ValidationDecimal(desc.dValDesc, "dValDesc", "", 2))
                            );

                        source.Add(desct);
                    }

                if (data.gTot.gFormaPago != null)
                    foreach (EBillGFormaPagoModel formaPago in data.gTot.gFormaPago)
                    {
                        XElement formaPagoItem = new XElement("gFormaPago",
                                    new XElement("iFormaPago", formaPago.iFormaPago),
                                    string.IsNullOrWhiteSpace(formaPago.dFormaPagoDesc) ? null : new XElement("dFormaPagoDesc", formaPago.dFormaPagoDesc),
                                    new XElement("dVlrCuota", validateDecimal.ValidationDecimal( formaPago.dVlrCuota, "dVlrCuota", "", 2))
                                );

                        source.Add(formaPagoItem);
                    }

                if (data.gTot.gRetenc != null)
                {
                    // gRetenc is a single object rather than a list, so at most one such element
                    // is written.
                    XElement retencItem = new XElement("gRetenc",
                            new XElement("cCodRetenc", data.gTot.gRetenc.cCodRetenc),
                            new XElement("cValRetenc", validateDecimal.ValidationDecimal( data.gTot.gRetenc.cValRetenc, "dValOTITotal", "", 2))
                        );

                    source.Add(retencItem);
                }

                if (data.gTot.gPagPlazo != null)
                    foreach (EBillGPagPlazoModel pagPlazo in data.gTot.gPagPlazo)
                    {
                        // dInfPagPlazo is written only when non-blank; the other three children
                        // are always present.
                        XElement pagPlazoItem = new XElement("gPagPlazo",
                                    new XElement("dSecItem", pagPlazo.dSecItem),
                                    new XElement("dFecItPlazo", pagPlazo.dFecItPlazo),
                                    new XElement("dValItPlazo", validateDecimal.ValidationDecimal(pagPlazo.dValItPlazo, "dValItPlazo", "", 2)),
                                    !string.IsNullOrWhiteSpace(pagPlazo.dInfPagPlazo) ? new XElement("dInfPagPlazo", pagPlazo.dInfPagPlazo) : null
                                );

                        source.Add(pagPlazoItem);
                    }

                if (data.gTot.gOTITotal != null)
                    foreach (EBillGOTITotal oti in data.gTot.gOTITotal)
                    {
                        XElement oTItem = new XElement("gOTITotal",
                                new XElement("dCodOTITotal", oti.dCodOTITotal),
                                new XElement("dValOTITotal", validateDecimal.ValidationDecimal( oti.dValOTITotal, "dValOTITotal", "", 2))
                            );

                        source.Add(oTItem);
                    }

                response.xDocument.Root.Add(source);
                response.MethodName = "dGTotalDocument";
                response.Error = null;
               
                return response;

            }
            catch (Exception ex)
            {
                // Any failure, including a null data.gTot, is rethrown as a plain Exception whose
                // message starts with "dGTotalDocument, " followed by the original message; the
                // original exception type is not kept.
                if (ex.Message != null)
                { throw new Exception("dGTotalDocument, " + ex.Message); }
                else
                {
                    throw new Exception("dGTotalDocument, " + "se ha generado un error en el metodo dGTotalDocument: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Adds a gPedComGl element in which dNroPed is always written and the four other fields
        /// only when they hold a non-whitespace character. A null data.gPedComGl throws inside the
        /// try and ends up as the exception built by ErrorComponent.ExceptionObjectPAC.
        /// </summary>
        private GenerateFeModel dGPedComGlDocument(XDocument rFE, EBillModel data)
        {
            GenerateFeModel response = new GenerateFeModel();

            try
            { 
            XElement dNroPed = new XElement("dNroPed", data.gPedComGl.dNroPed);

            // Together the two checks keep the element only when the value contains a
            // non-whitespace character; the same test is repeated for the next three fields.
            XElement dNumAcept = !string.IsNullOrEmpty(data.gPedComGl.dNumAcept) && !string.IsNullOrWhiteSpace(data.gPedComGl.dNumAcept) ? new XElement("dNumAcept", data.gPedComGl.dNumAcept) : null;

            XElement dCodRec = !string.IsNullOrEmpty(data.gPedComGl.dCodRec) && !string.IsNullOrWhiteSpace(data.gPedComGl.dCodRec) ? new XElement("dCodRec", data.gPedComGl.dCodRec) : null;

            XElement dCodSisEm = !string.IsNullOrEmpty(data.gPedComGl.dCodSisEm) && !string.IsNullOrWhiteSpace(data.gPedComGl.dCodSisEm) ? new XElement("dCodSisEm", data.gPedComGl.dCodSisEm) : null;

            XElement dInfEmPedGl = !string.IsNullOrEmpty(data.gPedComGl.dInfEmPedGl) && !string.IsNullOrWhiteSpace(data.gPedComGl.dInfEmPedGl) ? new XElement("dInfEmPedGl", data.gPedComGl.dInfEmPedGl) : null;

            response.xDocument = rFE;
                XElement source = new XElement("gPedComGl",
                                dNroPed,
                                dNumAcept,
                                dCodRec,
                                dCodSisEm,
                                dInfEmPedGl);
            response.xDocument.Root.Add(source);
            // MethodName is set with a lowercase g, matching the name used in the error path
            // below.
            response.MethodName = "dgPedComGlDocument";
            response.Error = null;

            return response;
            }
            catch (Exception ex)
            {
                // The exception built by ExceptionObjectPAC is thrown, tagged with this method's
                // name and the original message.
                ErrorComponent apiError = new ErrorComponent();
                throw apiError.ExceptionObjectPAC("dgPedComGlDocument", "Se ha generado un error en el metodo dgPedComGlDocument. " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a gInfoLog element in which every field is always written, so null values become
        /// empty elements instead of being left out. A null gInfoLog or gRucTransp raises an
        /// exception that the catch wraps.
        /// </summary>
        private GenerateFeModel dDeliverLogistic(XDocument rFE, EBillModel data)
        {
            GenerateFeModel response = new GenerateFeModel();

            try
            { 
            response.xDocument = rFE;
                XElement source = new XElement("gInfoLog",
                     new XElement("dNroVols", data.gInfoLog.dNroVols),
                        new XElement("dPesoTot", data.gInfoLog.dPesoTot),
                        new XElement("dUnPesoTot", data.gInfoLog.dUnPesoTot),
                        new XElement("dLicCamion", data.gInfoLog.dLicCamion),
                        new XElement("dNomTransp", data.gInfoLog.dNomTransp),
                     new XElement("gRucTransp",
                             new XElement("dTipoRuc", data.gInfoLog.gRucTransp.dTipoRuc),
                             new XElement("dRuc", data.gInfoLog.gRucTransp.dRuc),
                             new XElement("dDV", data.gInfoLog.gRucTransp.dDV)
                        ),
                        new XElement("dInfEmLog", data.gInfoLog.dInfEmLog)
                );

            response.xDocument.Root.Add(source);
            response.MethodName = "dDeliverLogistic";
            response.Error = null;

            return response;
            }
            catch (Exception ex)
            {
                ErrorComponent apiError = new ErrorComponent();
                throw apiError.ExceptionObjectPAC("dDeliverLogistic", "Se ha generado un error en el metodo dDeliverLogistic. " + ex.Message);
            }
        }

        /// <summary>
        /// Adds gLcEntr only when data.gLcEntr is set. Otherwise it returns the document unchanged
        /// with the same MethodName and a null Error, so callers can invoke it unconditionally.
        /// Inside, gRucLcEntr and gUbiLcEntr must be non-null, or the catch wraps the
        /// NullReferenceException.
        /// </summary>
        private GenerateFeModel dDeliverLocation(XDocument rFE, EBillModel data)
        {
            try
            { 
            GenerateFeModel response = new GenerateFeModel();
            response.xDocument = rFE;

            if (data.gLcEntr != null)
            {
                // All children are always written, so null strings such as a missing extra phone
                // number produce empty elements.
                XElement source = new XElement("gLcEntr",
                    new XElement("gRucLcEntr",
                            new XElement("dTipoRuc", data.gLcEntr.gRucLcEntr.dTipoRuc),
                            new XElement("dRuc", data.gLcEntr.gRucLcEntr.dRuc),
                            new XElement("dDV", data.gLcEntr.gRucLcEntr.dDV)
                        ),
                        new XElement("dNombLcEntr", data.gLcEntr.dNombLcEntr),
                        new XElement("dDirecLcEntr", data.gLcEntr.dDirecLcEntr),
                        new XElement("gUbiLcEntr",
                            new XElement("dCodUbi", data.gLcEntr.gUbiLcEntr.dCodUbi),
                            new XElement("dCorreg", data.gLcEntr.gUbiLcEntr.dCorreg),
                            new XElement("dDistr", data.gLcEntr.gUbiLcEntr.dDistr),
                            new XElement("dProv", data.gLcEntr.gUbiLcEntr.dProv)
                        ),
                        new XElement("dTfnLcEntr", data.gLcEntr.dTfnLcEntr),
                        new XElement("dTfnAdLcEntr", data.gLcEntr.dTfnAdLcEntr)
                    );

                response.xDocument.Root.Add(source);
                response.MethodName = "dDeliverLocation";
                response.Error = null;

                return response;
            }

            response.xDocument = rFE;
            response.MethodName = "dDeliverLocation";
            response.Error = null;

            return response;
            }
            catch (Exception ex)
            {
                ErrorComponent apiError = new ErrorComponent();
                throw apiError.ExceptionObjectPAC("dDeliverLocation", "Se ha generado un error en el metodo dDeliverLocation. " + ex.Message);
            }
        }
        
        /// <summary>
        /// Builds the key from header fields plus dSeg, then appends one check digit computed on a
        /// digits-only copy. The returned key keeps its original letters and hyphen; only the
        /// appended digit comes from the converted form.
        /// </summary>
        private string GenerateCufe(EBillModel data, string dSeg)
        {
            try
            {
                // The RUC is left-padded with zeros to 20 characters and followed by a literal
                // hyphen before the DV. dFechaEm must have at least 10 characters, and a
                // YYYY-MM-DD prefix becomes YYYYMMDD. A shorter date makes Substring throw, which
                // the catch wraps.
                string response = 
                            data.dGen.iDoc.ToString() + 
                            data.dGen.gEmis.gRucEmi.dTipoRuc.ToString() + 
                            data.dGen.gEmis.gRucEmi.dRuc.ToString().PadLeft(20, '0') + "-" +
                            data.dGen.gEmis.gRucEmi.dDV.ToString() +
                            data.dGen.gEmis.dSucEm.ToString() +
                            data.dGen.dFechaEm.Substring(0,10).Replace("-", "") +
                            data.dGen.dNroDF.ToString() +
                            data.dGen.dPtoFacDF.ToString() +
                            data.dGen.iTpEmis.ToString() +
                            data.dGen.iAmb.ToString() +
                            dSeg;
                string seq = response;
                // Each non-digit other than '-' is turned into one digit by GetDecimalASCII, and
                // String.Replace swaps every occurrence at once, so a repeated letter is already
                // converted when the loop reaches it again; for example 'E' (byte 69) becomes '9'.
                // The loop covers every character except the last, which is left as is.
                for (int i = 0; i < seq.Length - 1; i++)
                {
                    if (!Char.IsNumber(seq[i]) && !seq[i].Equals('-'))
                    {
                        string str = seq[i].ToString();
                        char c = GetDecimalASCII(str);
                        seq = seq.Replace(seq[i], c);
                    }
                }
                // The hyphen counts as the digit 5 only for the check digit calculation; response
                // itself still contains '-'.
                string cufeDVNumberFormatedToData = seq.Replace("-", "5");
                string DVNumber = GetDVNumber(cufeDVNumberFormatedToData);
                response += DVNumber;
                return response;
            }
            catch (Exception ex)
            {
                ErrorComponent apiError = new ErrorComponent();
                throw apiError.ExceptionObjectPAC("GenerateCufe", "Se ha generado un error en el metodo GenerateCufe. " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the second character of the decimal ASCII code of the first character: 'A' (65)
        /// gives '6' and 'z' (122) gives '2'. Encoding.ASCII turns characters outside ASCII into
        /// '?' (63), which gives '3'.
        /// </summary>
        private char GetDecimalASCII(string seq)
        {
            string str = System.Text.Encoding.ASCII.GetBytes(seq)[0].ToString();
            return (str[1]);
        }

        /// <summary>
        /// Derives a nine-digit security code deterministically. The Random seed comes from iDoc,
        /// the digit-converted dSucEm and dPtoFacDF, so the same three values yield the same code
        /// on a given runtime.
        /// </summary>
        private string GetDseg(EBillModel data)
        {
            try
            {
                string serie = data.dGen.gEmis.dSucEm;
                // Uses the same digit conversion as GenerateCufe, again leaving the last character
                // unconverted, so a trailing letter makes int.Parse below fail.
                for (int i = 0; i < serie.Length - 1; i++)
                {
                    if (!Char.IsNumber(serie[i]))
                    {
                        char c = GetDecimalASCII(serie[i].ToString());
                        serie = serie.Replace(serie[i], c);
                    }
                }
                // The three parts are joined as text and parsed; for example "01" + "001" + "001"
                // gives the seed 1001001. A result above int.MaxValue makes int.Parse throw
                // OverflowException, and the catch wraps it under the name GetSeg.
                var rnd = new Random(int.Parse((data.dGen.iDoc + serie + data.dGen.dPtoFacDF)));
                string response;
                do
                {
                    // The upper bound of Next is exclusive, so values run from 1 to 999999998 and
                    // are zero-padded to nine digits, with 4321 becoming "000004321". A draw equal
                    // to dNroDF is discarded and the next value from the same sequence is taken.
                    response = rnd.Next(1, 999999999).ToString().PadLeft(9, '0');
                } while (response == "000000000" || response == data.dGen.dNroDF);
                return response;
            }
            catch (Exception ex)
            {
                ErrorComponent apiError = new ErrorComponent();
                throw apiError.ExceptionObjectPAC("GetSeg", "Se ha generado un error en el metodo GetSeg. " + ex.Message);
            }
        }

        /// <summary>
        /// Computes a Luhn check digit. Walking left from the rightmost digit, every other digit
        /// (starting with the rightmost) is doubled, and doubled values above 9 lose 9; the result
        /// is the amount needed to reach the next multiple of 10. For "7992739871" the sum is 67,
        /// so 10 - 7 gives 3. A non-digit makes Convert.ToInt32 throw, and an empty string gives 0.
        /// </summary>
        private string GetDVNumber(string data)
        {
            int a;
            int count = 0;
            int parity = 0;
            for (int i = 0; i < data.Length; i++)
            {
                a = (Convert.ToInt32(data.Substring(data.Length - 1 - i, 1)));
                if (count % 2 == 0)
                    a *= 2;
                if (a > 9)
                    a -= 9;
                parity += a;
                count++;
            }
            // A sum already divisible by 10 would give 10, which is folded to 0 so the result is
            // always a single digit.
            int response = 10 - (parity % 10);
            response = response == 10 ? 0 : response;

            return (response.ToString());
        }
    }

}
