/*
 * Turns invoice models and invoice XML into tax summaries and database rows. generateTaxToSender
 * adds up item prices and tax values for each tax kind into Impuesto entries and returns the
 * freight plus insurance total through an out parameter. processXmlToPAC and processXmlToData read
 * chosen tags from an XML string: the first builds a new tblElectronicInvoiceUploaded, and the
 * second writes RUC fields onto the PacInvoiceXml it was given. The two generateLote methods map
 * RUC lists to tblElectronicEntityRuc rows, and GetBranchOfficeName looks up a branch description
 * by code. No method keeps state between calls; each works only on its arguments.
 */
using SYRERA.PAC.Models.RalbevelModels;
using SYRERA.PAC.Models.FEModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SYRERA.Core.Entities;
using Newtonsoft.Json;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : Interfaces.IPACMethods
    {
        /// <summary>
        /// Builds one Impuesto entry per tax kind present in the bill, in a fixed order: ITBMS at
        /// 0%, 7%, 10% and 15%, then ISC, then OTI. For example, two items with rate code "01",
        /// dPrItem 100 and 50 and dValITBMS 7 and 3.50 give a single entry with base 150, tax 10.50
        /// and "7%".
        /// </summary>
        private List<Impuesto> generateTaxToSender(EBillModel eBillModel, out string seguroAcarreo)
        {
            List<Impuesto> impuestoList = new List<Impuesto>();
            decimal ITBMSCero = 0;
            decimal ITBMSCeroTax = 0;
            decimal ITBMSSiete = 0;
            decimal ITBMSSieteTax = 0;
            decimal ITBMSDiez = 0;
            decimal ITBMSDiezTax = 0;
            decimal ITBMSQuince = 0;
            decimal ITBMSQuinceTax = 0;
            decimal ISCBase = 0;
            decimal ISCTax = 0;
            decimal OTIBase = 0;
            decimal OTITax = 0;
            decimal AcarreoSeguro = 0;
            // An item can feed several groups at once, and its full dPrItem is added to the base
            // of each group it takes part in.
            foreach (var item in eBillModel.gItem)
            {
                if (item.gITBMSItem != null)
                {
                    // Any rate code other than the four listed adds nothing to the ITBMS totals.
                    switch (item.gITBMSItem.dTasaITBMS)
                    {
                        case "00":
                            ITBMSCero += Convert.ToDecimal(item.gPrecios.dPrItem);
                            ITBMSCeroTax += Convert.ToDecimal(item.gITBMSItem.dValITBMS);
                            break;
                        case "01":
                            ITBMSSiete += Convert.ToDecimal(item.gPrecios.dPrItem);
                            ITBMSSieteTax += Convert.ToDecimal(item.gITBMSItem.dValITBMS);
                            break;
                        case "02":
                            ITBMSDiez += Convert.ToDecimal(item.gPrecios.dPrItem);
                            ITBMSDiezTax += Convert.ToDecimal(item.gITBMSItem.dValITBMS);
                            break;
                        case "03":
                            ITBMSQuince += Convert.ToDecimal(item.gPrecios.dPrItem);
                            ITBMSQuinceTax += Convert.ToDecimal(item.gITBMSItem.dValITBMS);
                            break;
                        default:
                            break;
                    }
                }
                if (item.gISCItem != null)
                {
                    ISCBase += Convert.ToDecimal(item.gPrecios.dPrItem);
                    ISCTax += Convert.ToDecimal(item.gISCItem.dValISC);
                }
                // Each OTI value is parsed with the current culture, and values that do not parse
                // are skipped instead of throwing. The item's price is still counted once in
                // OTIBase.
                if (item.gOTIItem != null && item.gOTIItem.Count > 0)
                {
                    OTIBase += Convert.ToDecimal(item.gPrecios.dPrItem);
                    decimal gOTITaxes = 0;
                    foreach (var gOTIItem in item.gOTIItem)
                    {
                        decimal dValOTI;
                        if (Decimal.TryParse(gOTIItem.dValOTI, out dValOTI))
                        {
                            gOTITaxes += dValOTI;
                        }
                        
                    }

                    OTITax += gOTITaxes;
                }
                // Freight and insurance are added for every item, whether or not it carries any
                // tax.
                AcarreoSeguro += item.gPrecios.dPrAcarItem + item.gPrecios.dPrSegItem;
            }
            // An entry is written only when its base is above zero, so a rate whose items are all
            // priced at zero produces no entry even if its tax sum is not zero.
            if (ITBMSCero > 0)
            {
                impuestoList.Add(new Impuesto
                {
                    Nombre = "ITBMS",
                    MontoBase = Convert.ToString(ITBMSCero),
                    MontoImpuesto = Convert.ToString(ITBMSCeroTax),
                    Porcentaje = "0%"
                });
            }
            if (ITBMSSiete > 0)
            {
                impuestoList.Add(new Impuesto
                {
                    Nombre = "ITBMS",
                    MontoBase = Convert.ToString(ITBMSSiete),
                    MontoImpuesto = Convert.ToString(ITBMSSieteTax),
                    Porcentaje = "7%"
                });
            }
            if (ITBMSDiez > 0)
            {
                impuestoList.Add(new Impuesto
                {
                    Nombre = "ITBMS",
                    MontoBase = Convert.ToString(ITBMSDiez),
                    MontoImpuesto = Convert.ToString(ITBMSDiezTax),
                    Porcentaje = "10%"
                });
            }
            if (ITBMSQuince > 0)
            {
                impuestoList.Add(new Impuesto
                {
                    Nombre = "ITBMS",
                    MontoBase = Convert.ToString(ITBMSQuince),
                    MontoImpuesto = Convert.ToString(ITBMSQuinceTax),
                    Porcentaje = "15%"
                });
            }
            // The percentage is derived as tax times 100 over base, rounded to a whole number away
            // from zero. For example, base 200 and tax 25 give 12.5, shown as "13%". The base > 0
            // guard keeps this division from ever dividing by zero.
            if (ISCBase > 0)
            {
                impuestoList.Add(new Impuesto
                {
                    Nombre = "ISC",
                    MontoBase = Convert.ToString(ISCBase),
                    MontoImpuesto = Convert.ToString(ISCTax),
                    Porcentaje = Convert.ToString(Math.Round(ISCTax * 100 / ISCBase, MidpointRounding.AwayFromZero)) + "%"
                });
            }
            // Same derivation for all OTI values combined. For example, base 80 with OTI values 2
            // and 2.40 gives 4.40 * 100 / 80 = 5.5, shown as "6%".
            if (OTIBase > 0)
            {
                impuestoList.Add(new Impuesto
                {
                    Nombre = "OTI",
                    MontoBase = Convert.ToString(OTIBase),
                    MontoImpuesto = Convert.ToString(OTITax),
                    Porcentaje = Convert.ToString(Math.Round(OTITax * 100 / OTIBase, MidpointRounding.AwayFromZero) )+ "%"
                });
            }
            // Formatted with the current culture.
            seguroAcarreo = AcarreoSeguro.ToString();
            return impuestoList;
        }

        /// <summary>
        /// Builds the record of an uploaded invoice from two sources. Amount, emitter name,
        /// document number and CUFE come from the XML, while company, RUC, XML text, CAFE URL and
        /// the serialized payload come from data, and the PAC response comes from objresult.
        /// </summary>
        public tblElectronicInvoiceUploaded processXmlToPAC(string messageFromBlob, PacInvoiceXml data, object objresult)
        {
            int numNodes = 0;
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops XmlDocument from fetching external DTDs or entities while it
            // loads.
            xmlDoc.XmlResolver = null;
            xmlCatcherModel xmlToJson = new xmlCatcherModel();
            tblElectronicInvoiceUploaded electronicInvoiceUploaded = new tblElectronicInvoiceUploaded();

            xmlDoc.LoadXml(messageFromBlob);

            // Each value is the text of the first child of the first element with that tag,
            // wherever it sits in the document.
            xmlToJson.dId = (xmlDoc.GetElementsByTagName("dId") != null) ? xmlDoc.GetElementsByTagName("dId")[0].ChildNodes[0].Value : null;
            xmlToJson.dTotNeto = (xmlDoc.GetElementsByTagName("dTotNeto") != null) ? xmlDoc.GetElementsByTagName("dTotNeto")[0].ChildNodes[0].Value : null;
            xmlToJson.dNombRec = (xmlDoc.GetElementsByTagName("dNombRec") != null) ? xmlDoc.GetElementsByTagName("dNombRec")[0].ChildNodes[0].Value : null;
            xmlToJson.dNroDF = (xmlDoc.GetElementsByTagName("dNroDF") != null) ? xmlDoc.GetElementsByTagName("dNroDF")[0].ChildNodes[0].Value : null;

            // Only direct children of the first gEmis element are scanned. If dNombEm appears more
            // than once there, the last one wins.
            if (xmlDoc.GetElementsByTagName("gEmis").Count > 0)
            {
                numNodes = xmlDoc.GetElementsByTagName("gEmis")[0].ChildNodes.Count;
                for (int i = 0; i < numNodes; i++)
                {
                    if (xmlDoc.GetElementsByTagName("gEmis")[0].ChildNodes[i].Name == "dNombEm")
                    {
                        xmlToJson.dNombEm = xmlDoc.GetElementsByTagName("gEmis")[0].ChildNodes[i].ChildNodes[0].Value;
                    }
                }
            }

            if (xmlDoc.GetElementsByTagName("gRucRec").Count > 0)
            {
                numNodes = xmlDoc.GetElementsByTagName("gRucRec")[0].ChildNodes.Count;
                for (int i = 0; i < numNodes; i++)
                {
                    if (xmlDoc.GetElementsByTagName("gRucRec")[0].ChildNodes[i].Name == "dRuc")
                    {
                        xmlToJson.dRuc = xmlDoc.GetElementsByTagName("gRucRec")[0].ChildNodes[i].ChildNodes[0].Value;
                    }
                }
            }

            electronicInvoiceUploaded.ElectronicInvoiceId = Guid.NewGuid();
            // Convert.ToDecimal gives 0 for a null string and uses the current culture to parse.
            electronicInvoiceUploaded.Amount = Convert.ToDecimal(xmlToJson.dTotNeto);
            electronicInvoiceUploaded.CompanyId = data.gExtra.gCompanyId;
            // CustomerName is filled from the emitter-name tag read above.
            electronicInvoiceUploaded.CustomerName = xmlToJson.dNombEm;
            electronicInvoiceUploaded.CustomerNumberId = data.dRuc;
            electronicInvoiceUploaded.Xml = data.Xml;
            electronicInvoiceUploaded.Response = JsonConvert.SerializeObject(objresult);
            electronicInvoiceUploaded.Cafe = data.UrlCafe;
            // The first two characters of dId are dropped. For example, "AB123" becomes "123". A
            // dId shorter than two characters makes Substring throw.
            electronicInvoiceUploaded.Cufe = xmlToJson.dId.Substring(2);
            electronicInvoiceUploaded.DocumentNumber = xmlToJson.dNroDF;
            electronicInvoiceUploaded.Payload = JsonConvert.SerializeObject(data);
            return electronicInvoiceUploaded;
        }


        /// <summary>
        /// Returns the Description of the first branch whose Code equals code, or code itself when
        /// no match is found or the description is empty. Every exception is caught and turned into
        /// returning code, so a null or empty code, which throws on purpose, comes back unchanged.
        /// The same happens with dynamic items that lack Code or Description.
        /// </summary>
        private string GetBranchOfficeName(string code, List<dynamic> branchs)
        {
            try
            {
                if (string.IsNullOrEmpty(code))
                    throw new Exception("el parametro code es requerido");
                string name = branchs.Where(x => x.Code == code).Select(x => x.Description).FirstOrDefault();
                return !string.IsNullOrEmpty(name)? name: code;
            }
            catch (Exception ex)
            {
                return code;
            }
        }

        /// <summary>
        /// Copies dRuc, dTipoRuc and dDV from the direct children of the first gRucEmi element onto
        /// data and returns that same instance, changed in place. If there is no gRucEmi element,
        /// data comes back untouched. int.Parse throws when dTipoRuc is not an integer.
        /// </summary>
        public PacInvoiceXml processXmlToData(string message, PacInvoiceXml data)
        {
                int numNodes = 0;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlCatcherModel xmlToJson = new xmlCatcherModel();
                tblElectronicInvoiceUploaded electronicInvoiceUploaded = new tblElectronicInvoiceUploaded();
                xmlDoc.LoadXml(message);
                if (xmlDoc.GetElementsByTagName("gRucEmi").Count > 0)
                {
                    numNodes = xmlDoc.GetElementsByTagName("gRucEmi")[0].ChildNodes.Count;
                    for (int i = 0; i < numNodes; i++)
                    {
                        if (xmlDoc.GetElementsByTagName("gRucEmi")[0].ChildNodes[i].Name == "dRuc")
                        {
                            data.dRuc = xmlDoc.GetElementsByTagName("gRucEmi")[0].ChildNodes[i].ChildNodes[0].Value;
                        }

                        if (xmlDoc.GetElementsByTagName("gRucEmi")[0].ChildNodes[i].Name == "dTipoRuc")
                        {
                            data.dTipoRuc = int.Parse(xmlDoc.GetElementsByTagName("gRucEmi")[0].ChildNodes[i].ChildNodes[0].Value);
                        }

                        if (xmlDoc.GetElementsByTagName("gRucEmi")[0].ChildNodes[i].Name == "dDV")
                        {
                            data.dDv = xmlDoc.GetElementsByTagName("gRucEmi")[0].ChildNodes[i].ChildNodes[0].Value;
                        }
                    }
                }

                return data;
        }


        /// <summary>
        /// Produces one row per gRucDV entry with only Ruc and RucType set. A non-numeric dTipoRuc
        /// throws and no list is returned.
        /// </summary>
        public List<tblElectronicEntityRuc> generateLoteFromrRucDVModel(rRucDVModel model)
        {
            List<tblElectronicEntityRuc> elements = new List<tblElectronicEntityRuc>();
            foreach (var item in model.gRucDV)
            {
                tblElectronicEntityRuc element = new tblElectronicEntityRuc();
                element.Ruc =item.dRuc;
                element.RucType = int.Parse(item.dTipoRuc);
                elements.Add(element);
            }
            return elements;
        }

        /// <summary>
        /// Keeps only results whose response code is exactly "0724" and skips all others.
        /// </summary>
        public List<tblElectronicEntityRuc> generateLoteFromStandarDGIModel(StandartDGIModel model, Guid createdBy)
        {
            List<tblElectronicEntityRuc> elements = new List<tblElectronicEntityRuc>();
            foreach (var item in model.xResRucDV.rResRucDV)
            {
                if(item.gResRucDV.gResProc.dCodRes == "0724")
                {
                    tblElectronicEntityRuc element = new tblElectronicEntityRuc();
                    element.Ruc = item.gResRucDV.dRuc;
                    element.RucType = int.Parse(item.gResRucDV.dTipoRuc);
                    element.Nombre = item.gResRucDV.dNomb;
                    // The check digit is stored as an int, so a value such as "07" is stored as 7.
                    // A non-numeric value throws and ends the whole batch.
                    element.Dv = int.Parse(item.gResRucDV.dDV);
                    // AfilFE is true only when iAfilFE matches this exact text. Any other wording,
                    // casing or null gives false.
                    element.AfilFE = item.gResRucDV.iAfilFE == "RUC afiliado al SFE" ? true : false;
                    element.CreatedBy = createdBy;
                    // Every row built here is marked active and credited to the caller-supplied
                    // createdBy.
                    element.Status = true;
                    elements.Add(element);
                }
            }
            return elements;
        }
    }
}
