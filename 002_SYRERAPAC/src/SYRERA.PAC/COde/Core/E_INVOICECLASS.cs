/*
 * Builds the general-data part of an electronic invoice as a LINQ to XML document. DGenDocument
 * creates the rFE root with a gDGen block holding the issue data, the issuer (gEmis) and the
 * receiver (gDatRec). It then appends optional blocks to that same gDGen: export data through
 * dGFExp, referenced documents for iDoc 04 to 07, and an authorized downloader through dGAutXML.
 * Both helpers take the document built so far and append to it, so the order of the Add calls sets
 * the order of children in gDGen. Any input that fails validation raises an Exception whose
 * message names the field in brackets.
 */
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// cufe is used only to form dId ("FE" + cufe), and dSeg is written unchanged. dRecData is
        /// inserted into gDatRec only in the cases described below. When isToGenerateUser is true,
        /// empresa must be non-null, because its members are read directly to rebuild gEmis.
        /// </summary>
        private GenerateFeModel DGenDocument(EBillModel data, string cufe, string dSeg, List<XElement> dRecData, bool isToGenerateUser = false, EBillGEmisModel empresa = null)

        {
            GenerateFeModel gFE = new GenerateFeModel();


            // LINQ to XML skips null content, so each ternary that yields null leaves its element
            // out, and a yielded XElement[] adds every element in it. dFechaCont and dMotCont
            // appear only when iTpEmis is "02" or "04". dPtoFacDF is left-padded to three
            // characters, so "7" becomes "007". Blank iFormCAFE and iEntCAFE default to "1", blank
            // dEnvFE defaults to "2", and iProGen is always 2.
            gFE.xDocument = new XDocument
            (
            new XElement("rFE",
            new XElement("dVerForm", "1.00"),
            new XElement("dId", "FE" + cufe),
            new XElement("gDGen",
            new XElement("iAmb", data.dGen.iAmb),
            new XElement("iTpEmis", data.dGen.iTpEmis),

           data.dGen.iTpEmis.Equals("02") || data.dGen.iTpEmis.Equals("04") ? new XElement[]
            {
            new XElement("dFechaCont", data.dGen.dFechaCont),
            new XElement("dMotCont", data.dGen.dMotCont),
            } : null,

            new XElement("iDoc", data.dGen.iDoc),

            new XElement("dNroDF", data.dGen.dNroDF),
            new XElement("dPtoFacDF", data.dGen.dPtoFacDF.PadLeft(3, '0')),
            new XElement("dSeg", dSeg),

            new XElement("dFechaEm", data.dGen.dFechaEm),
            !string.IsNullOrWhiteSpace(data.dGen.dFechaSalida) ? new XElement("dFechaSalida", data.dGen.dFechaSalida) : null,

            new XElement("iNatOp", data.dGen.iNatOp),
            new XElement("iTipoOp", data.dGen.iTipoOp),
            new XElement("iDest", data.dGen.iDest),

            new XElement("iFormCAFE", string.IsNullOrWhiteSpace(data.dGen.iFormCAFE) ? "1" : data.dGen.iFormCAFE),
            new XElement("iEntCAFE", string.IsNullOrWhiteSpace(data.dGen.iEntCAFE) ? "1" : data.dGen.iEntCAFE),

            new XElement("dEnvFE", string.IsNullOrWhiteSpace(data.dGen.dEnvFE) ? "2" : data.dGen.dEnvFE),
            new XElement("iProGen", 2),

            !string.IsNullOrWhiteSpace(data.dGen.iTipoTranVenta) && !string.IsNullOrEmpty(data.dGen.iTipoTranVenta) ? new XElement("iTipoTranVenta", data.dGen.iTipoTranVenta) : null,
            !string.IsNullOrWhiteSpace(data.dGen.iTipoSuc) && !string.IsNullOrEmpty(data.dGen.iTipoSuc) ? new XElement("iTipoSuc", data.dGen.iTipoSuc) : null,
            !string.IsNullOrWhiteSpace(data.dGen.dInfEmFE) && !string.IsNullOrEmpty(data.dGen.dInfEmFE) ? new XElement("dInfEmFE", data.dGen.dInfEmFE) : null,

            new XElement("gEmis",
            new XElement("gRucEmi",
            new XElement("dTipoRuc", data.dGen.gEmis.gRucEmi.dTipoRuc),
            new XElement("dRuc", data.dGen.gEmis.gRucEmi.dRuc),
            new XElement("dDV", data.dGen.gEmis.gRucEmi.dDV)
            ),
            new XElement("dNombEm", data.dGen.gEmis.dNombEm),

            new XElement("dSucEm", data.dGen.gEmis.dSucEm),
            new XElement("dCoordEm", data.dGen.gEmis.dCoordEm),
            new XElement("dDirecEm", data.dGen.gEmis.dDirecEm),

            new XElement("gUbiEm",
            new XElement("dCodUbi", data.dGen.gEmis.gUbiEm.dCodUbi),
            new XElement("dCorreg", data.dGen.gEmis.gUbiEm.dCorreg),
            new XElement("dDistr", data.dGen.gEmis.gUbiEm.dDistr),
            new XElement("dProv", data.dGen.gEmis.gUbiEm.dProv)
                         )
                         )
                         )
                         )
                         );

            // At this point gEmis is the last child of gDGen. Removing it and calling Add
            // therefore puts the replacement built from empresa back in the same position, ahead
            // of gDatRec, which is appended later.
            if (isToGenerateUser)
            {

                gFE.xDocument.Element("rFE").Element("gDGen").Element("gEmis").Remove();
                gFE.xDocument.Element("rFE").Element("gDGen").Add(

                new XElement("gEmis",
                new XElement("gRucEmi",
                new XElement("dTipoRuc", empresa.gRucEmi.dTipoRuc),
                new XElement("dRuc", empresa.gRucEmi.dRuc),
                new XElement("dDV", empresa.gRucEmi.dDV)
                ),
                new XElement("dNombEm", empresa.dNombEm),

                new XElement("dSucEm", empresa.dSucEm),
                new XElement("dCoordEm", empresa.dCoordEm),
                new XElement("dDirecEm", empresa.dDirecEm),

                new XElement("gUbiEm",
                new XElement("dCodUbi", empresa.gUbiEm.dCodUbi),
                new XElement("dCorreg", empresa.gUbiEm.dCorreg),
                new XElement("dDistr", empresa.gUbiEm.dDistr),
                new XElement("dProv", empresa.gUbiEm.dProv)
                             )
                             )
                             );
            }



            // The phone and e-mail values come from data.dGen.gEmis even when gEmis was rebuilt
            // from empresa. They are appended to whichever gEmis is currently in the document. A
            // phone that is whitespace only passes the null check but adds nothing, because
            // Add(null) is ignored.
            if (data.dGen.gEmis.dTfnEm != null)
            {
                gFE.xDocument.Element("rFE").Element("gDGen").Element("gEmis")
                    .Add(
                    string.IsNullOrWhiteSpace(data.dGen.gEmis.dTfnEm) ? null : new XElement("dTfnEm", data.dGen.gEmis.dTfnEm)
                    );
            }
            // Up to three dCorElectEmi elements are added in the order email1, email2, email3, and
            // each blank one is skipped. When dCorElectEmi itself is null, no e-mail element is
            // written.
            if (data.dGen.gEmis.dCorElectEmi != null)
            {
                if (!string.IsNullOrWhiteSpace(data.dGen.gEmis.dCorElectEmi.email1) && !string.IsNullOrEmpty(data.dGen.gEmis.dCorElectEmi.email1))
                {
                    gFE.xDocument.Element("rFE").Element("gDGen").Element("gEmis").Add(
                        new XElement("dCorElectEmi", data.dGen.gEmis.dCorElectEmi.email1)
                        );
                }

                if (!string.IsNullOrWhiteSpace(data.dGen.gEmis.dCorElectEmi.email2) && !string.IsNullOrEmpty(data.dGen.gEmis.dCorElectEmi.email2))
                {
                    gFE.xDocument.Element("rFE").Element("gDGen").Element("gEmis").Add(
                        new XElement("dCorElectEmi", data.dGen.gEmis.dCorElectEmi.email2)
                        );
                }

                if (!string.IsNullOrWhiteSpace(data.dGen.gEmis.dCorElectEmi.email3) && !string.IsNullOrEmpty(data.dGen.gEmis.dCorElectEmi.email3))
                {
                    gFE.xDocument.Element("rFE").Element("gDGen").Element("gEmis").Add(
                        new XElement("dCorElectEmi", data.dGen.gEmis.dCorElectEmi.email3)
                        );
                }
            }
            // gDatRec content depends on iTipoRec. "01" and "03" get a full gRucRec (dDV only when
            // not null) plus dNombRec and dDirecRec. "02" gets gRucRec with dTipoRuc fixed to "1"
            // and an optional dRuc, and only when gRucRec exists. For "04", gIdExt is read
            // unconditionally, so it must be set. dTfnRec and dCorElectRec are skipped only when
            // null, so an empty string still produces an empty element. cPaisRec and dPaisRecDesc
            // are skipped when blank.
            gFE.xDocument.Element("rFE").Element("gDGen")
                .Add(
                    new XElement("gDatRec",
                    new XElement("iTipoRec", data.dGen.gDatRec.iTipoRec),

                    data.dGen.gDatRec.iTipoRec.Equals("01") || data.dGen.gDatRec.iTipoRec.Equals("03") ? new XElement[]
                    {
                    new XElement("gRucRec",
                        new XElement("dTipoRuc", data.dGen.gDatRec.gRucRec.dTipoRuc),
                        new XElement("dRuc", data.dGen.gDatRec.gRucRec.dRuc),
                        data.dGen.gDatRec.gRucRec.dDV == null ? null : new XElement("dDV", data.dGen.gDatRec.gRucRec.dDV)
                     ),
                    new XElement("dNombRec", data.dGen.gDatRec.dNombRec),
                    new XElement("dDirecRec", data.dGen.gDatRec.dDirecRec),
                    }  : null,

                    data.dGen.gDatRec.iTipoRec.Equals("02") && data.dGen.gDatRec.gRucRec != null ? new XElement[]
                    {
                        new XElement("gRucRec",
                        new XElement("dTipoRuc", "1"),
                        data.dGen.gDatRec.gRucRec.dRuc != null ? new XElement("dRuc", data.dGen.gDatRec.gRucRec.dRuc) : null
                    )
                    }: null,

                    !string.IsNullOrWhiteSpace(data.dGen.gDatRec.dNombRec) && (data.dGen.gDatRec.iTipoRec.Equals("04") || data.dGen.gDatRec.iTipoRec.Equals("02")) ? dRecData : null,

                    data.dGen.gDatRec.gUbiRec != null ? new XElement[]
                    {
                    new XElement("gUbiRec",
                        new XElement("dCodUbi", data.dGen.gDatRec.gUbiRec.dCodUbi),
                        new XElement("dCorreg", data.dGen.gDatRec.gUbiRec.dCorreg),
                        new XElement("dDistr", data.dGen.gDatRec.gUbiRec.dDistr),
                        new XElement("dProv", data.dGen.gDatRec.gUbiRec.dProv)
                    )
                    }: null,

                    data.dGen.gDatRec.iTipoRec.Equals("04") ? new XElement[]
                    {
                    new XElement("gIdExt",
                        new XElement("dIdExt", data.dGen.gDatRec.gIdExt.dIdExt),
                        new XElement("dPaisExt", data.dGen.gDatRec.gIdExt.dPaisExt)
                    )
                    } : null,

                    data.dGen.gDatRec.dTfnRec == null ? null : new XElement[]
                    {
                    new XElement("dTfnRec", data.dGen.gDatRec.dTfnRec)
                    },


                    data.dGen.gDatRec.dCorElectRec == null ? null : new XElement[]
                    {
                    new XElement("dCorElectRec", data.dGen.gDatRec.dCorElectRec)
                    },

                    string.IsNullOrWhiteSpace(data.dGen.gDatRec.cPaisRec) ? null : new XElement[]
                    {
                    new XElement("cPaisRec", data.dGen.gDatRec.cPaisRec)
                    },

                    string.IsNullOrWhiteSpace(data.dGen.gDatRec.dPaisRecDesc) ? null : new XElement[]
                    {
                    new XElement("dPaisRecDesc", data.dGen.gDatRec.dPaisRecDesc)
                    }
                    )
                    );

            //GFExp
            if (data.dGen.gFExp != null)
            {
                // The caught exception is replaced by a plain Exception that carries only its
                // message. Callers therefore see the type Exception, without the original type or
                // stack trace.
                try
                {
                    // dGFExp appends gFExp to the same XDocument and returns a new model wrapping
                    // it. Reassigning gFE keeps that document for the steps that follow.
                    gFE = dGFExp(gFE.xDocument, data);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }


            //GDFref
            if (data.dGen.iDoc.Equals("04") ||
                data.dGen.iDoc.Equals("05") ||
                data.dGen.iDoc.Equals("06") ||
                data.dGen.iDoc.Equals("07"))
            {
                // A single gDFRef is pushed onto the caller's gDFRefList, so the input model is
                // changed. That reference is emitted after any entries already in the list.
                // gDFRefList must be non-null here.
                if (data.dGen.gDFRef != null)
                {
                    data.dGen.gDFRefList.Add(data.dGen.gDFRef);
                }

                foreach (var model in data.dGen.gDFRefList)
                {
                    // A CUFE nested under gDFRefNum.gDFRefFE is copied into the flat dCufeRef, so
                    // the checks and output below read a single field.
                    if (model?.gDFRefNum?.gDFRefFE?.dCUFERef != null)
                        model.dCufeRef = model.gDFRefNum?.gDFRefFE.dCUFERef;

                    // For iDoc "04" and "05", every reference must carry a CUFE, and the first one
                    // without it aborts the whole build. For "06" and "07", references may instead
                    // use a paper or fiscal-printer invoice number.
                    if ((data.dGen.iDoc.Equals("04") || data.dGen.iDoc.Equals("05")) && string.IsNullOrWhiteSpace(model.dCufeRef))
                    {
                        throw new Exception("Las notas de crédito o débito referenciadas, deben ser refenciadas por CUFE. Las notas de crédito o débito referenciadas por número de factura en papel o número de factura emitida por impresora fiscal, deben ser enviadas como notas de crédito o débito genéricas.");
                    }

                    // The referenced issuer's RUC and name are always taken from data.dGen.gEmis,
                    // not from empresa. Exactly one numbering form is chosen by priority: CUFE,
                    // then dNroFacPap, then dNroFacIE. If all three are blank, gDFRefNum is
                    // written empty.
                    gFE.xDocument.Element("rFE").Element("gDGen")
                    .Add(new XElement("gDFRef",
                    new XElement("gRucEmDFRef",
                    new XElement("dTipoRuc", data.dGen.gEmis.gRucEmi.dTipoRuc),
                    new XElement("dRuc", data.dGen.gEmis.gRucEmi.dRuc),
                    new XElement("dDV", data.dGen.gEmis.gRucEmi.dDV)
                    ),
                    new XElement("dNombEmRef", data.dGen.gEmis.dNombEm),
                    new XElement("dFechaDFRef", model.dFechaDFRef),
                    new XElement("gDFRefNum",
                    !string.IsNullOrWhiteSpace(model.dCufeRef) ? new XElement[]
                    {
                    new XElement("gDFRefFE",
                    new XElement("dCUFERef",model.dCufeRef)
                    )
                    }
                    : !string.IsNullOrWhiteSpace(model.dNroFacPap) ? new XElement[]
                    {
                    new XElement("gDFRefFacPap",
                    new XElement("dNroFacPap",model.dNroFacPap)
                    )
                    }
                    : !string.IsNullOrWhiteSpace(model.dNroFacIE) ? new XElement[]
                    {
                    new XElement("gDFRefFacIE",
                    new XElement("dNroFacIE",model.dNroFacIE)
                    )
                    } : null
                    )));
                }

            }

            //GAutXML
            if (data.dGen.gAutXML != null)
            {
                // Runs last, so gAutXML comes after gDatRec, gFExp and any gDFRef entries within
                // gDGen.
                gFE = dGAutXML(gFE.xDocument, data);
            }

            // These values overwrite whatever the helper calls set, so a successful build always
            // reports "DGenDocument" with a null Error.
            gFE.MethodName = "DGenDocument";
            gFE.Error = null;
            return gFE;
        }


        /// <summary>
        /// Fills an EBillGFExpModel field by field, accepting each value only if its PACValidations
        /// check passes, and then writes the validated copy rather than the raw input. Export data
        /// is accepted only when iDest is "2"; any other destination throws before anything is
        /// added.
        /// </summary>
        private GenerateFeModel dGFExp(XDocument rFE, EBillModel data)
        {
            GenerateFeModel gFE = new GenerateFeModel();
            gFE.xDocument = rFE;

            EBillGFExpModel dGFExp = new EBillGFExpModel();

            if (data.dGen.iDest == "2")
            {
                // cCondEntr must pass the INCOTERMS check and cMoneda the currency check, and each
                // failure throws immediately.
                if (PACValidations.Instance.ValidateINCOTERMS(data.dGen.gFExp.cCondEntr)) dGFExp.cCondEntr = data.dGen.gFExp.cCondEntr; else throw new Exception("Codigo de INCOTERMS no valido. [cCondEntr]");
                if (PACValidations.Instance.ValidateDivisa(data.dGen.gFExp.cMoneda)) dGFExp.cMoneda = data.dGen.gFExp.cMoneda; else throw new Exception("Codigo de moneda no valido. [cMoneda]");
                // cMonedaDesc is copied without any check unless cMoneda is "ZZZ". In that case it
                // must pass ValidateStringLength(5, 50, ...) or the method throws.
                if (data.dGen.gFExp.cMoneda != "ZZZ") { dGFExp.cMonedaDesc = data.dGen.gFExp.cMonedaDesc; } else
                {
                    if (PACValidations.Instance.ValidateStringLength(5, 50, data.dGen.gFExp.cMonedaDesc)) dGFExp.cMonedaDesc = data.dGen.gFExp.cMonedaDesc; else throw new Exception("Informacion de moneda de exportacion no existente en la tabla de divisas no valida. [cMonedaDesc]");
                }
                // dCambio is checked with ValidateDecimals(11, 4), and dVTotEst below with
                // ValidateDecimals(20, 4). Their values are then used as numbers in the
                // cross-check.
                if (PACValidations.Instance.ValidateDecimals(11, 4, data.dGen.gFExp.dCambio)) dGFExp.dCambio = data.dGen.gFExp.dCambio; else throw new Exception("Tipo de cambio a la fecha de la operación no valido. [dCambio]");

                if (PACValidations.Instance.ValidateDecimals(20, 4, data.dGen.gFExp.dVTotEst))
                {
                    if (PACValidations.Instance.ValidateMultiplication(Convert.ToDouble(data.gTot.dVTot), Convert.ToDouble(data.dGen.gFExp.dCambio), Convert.ToDouble(data.dGen.gFExp.dVTotEst))) dGFExp.dVTotEst = data.dGen.gFExp.dVTotEst; else throw new Exception("Monto total en la moneda extranjera no coincidente con la conversion. [dVTotEst]");
                }
                else
                {
                    throw new Exception("Monto total en la moneda extranjera no valido. [dVTotEst]");
                }
                // Unlike the other fields, a dPuertoEmbarq that fails the length check does not
                // throw. The field is simply not copied, and the element is still written below
                // with whatever the model holds.
                if (PACValidations.Instance.ValidateStringLength(5, 50, data.dGen.gFExp.dPuertoEmbarq)) dGFExp.dPuertoEmbarq = data.dGen.gFExp.dPuertoEmbarq;
            }
            else
            {
                throw new Exception("Destino de la operacion no valido para caso de exportacion. [dPuertoEmbarq]");
            }
            // All six children are always written in this fixed order, including cMonedaDesc when
            // cMoneda is not "ZZZ".
            gFE.xDocument.Element("rFE").Element("gDGen")
                        .Add(new XElement("gFExp",
                        new XElement("cCondEntr", dGFExp.cCondEntr),
                        new XElement("cMoneda", dGFExp.cMoneda),
                        new XElement("cMonedaDesc", dGFExp.cMonedaDesc),
                        new XElement("dCambio", dGFExp.dCambio),
                        new XElement("dVTotEst", dGFExp.dVTotEst),
                        new XElement("dPuertoEmbarq", dGFExp.dPuertoEmbarq)
                        )
                        );

            gFE.MethodName = "dGFExp";
            gFE.Error = null;

            return gFE;
        }
        /// <summary>
        /// Validates the RUC of the party allowed to download the XML and appends it to gDGen as
        /// gAutXML/gRucAutXML. dTipoRuc goes through ValidateOneDigit("1", "2", ...). dRuc must be
        /// non-blank and at most 20 characters, and dDV non-blank and at most 2 characters, so a
        /// dDV of "123" throws. gAutXML and gRucAutXML must both be non-null.
        /// </summary>
        private GenerateFeModel dGAutXML(XDocument rFE, EBillModel data)
        {
            GenerateFeModel gFE = new GenerateFeModel();
            EBillGAutXMLModel dGAut = new EBillGAutXMLModel();
            EBillGRucAutXMLModel dRuc = new EBillGRucAutXMLModel();

            ///Validacion para tipo de ruc del contribuyente
            if (PACValidations.Instance.ValidateOneDigit("1","2", data.dGen.gAutXML.gRucAutXML.dTipoRuc)) dRuc.dTipoRuc = data.dGen.gAutXML.gRucAutXML.dTipoRuc; else throw new Exception("Tipo de contribuyente ingresado no valido. [dTipoRuc]");

            ///Validacion para ruc del contribuyente
            if (!string.IsNullOrWhiteSpace(data.dGen.gAutXML.gRucAutXML.dRuc) && !(data.dGen.gAutXML.gRucAutXML.dRuc.Length > 20)) dRuc.dRuc = data.dGen.gAutXML.gRucAutXML.dRuc; else throw new Exception("Ruc autorizado a descargar no valido. [dRuc]");

            ///Validacion para DV del contribuyente
            if (!string.IsNullOrWhiteSpace(data.dGen.gAutXML.gRucAutXML.dDV) && !(data.dGen.gAutXML.gRucAutXML.dDV.Length > 2)) dRuc.dDV = data.dGen.gAutXML.gRucAutXML.dDV; else throw new Exception("Digito verificador no valido. [dDV]");

            dGAut.gRucAutXML = dRuc;

            // The element is appended to the document that was passed in, so the caller's
            // XDocument changes before the new model is even returned.
            rFE.Element("rFE").Element("gDGen")
            .Add(new XElement("gAutXML",
             new XElement("gRucAutXML",
             new XElement("dTipoRuc", dGAut.gRucAutXML.dTipoRuc),
             new XElement("dRuc", dGAut.gRucAutXML.dRuc),
             new XElement("dDV", dGAut.gRucAutXML.dDV)
             )
             )
             );
            gFE.xDocument = rFE;
            // This helper reports "DGenDocument" as its method name, while dGFExp reports its own
            // name. DGenDocument sets the final name either way.
            gFE.MethodName = "DGenDocument";
            gFE.Error = null;
            return gFE;
        }


    }
}
