/*
 * Builds, signs and parses electronic invoice XML, and produces a protocol response for it.
 * generarxFeXML turns an rFEModel into a namespaced XML document and signs it. It then reads the
 * digest from the signature and appends a QR link that carries the CUFE, the environment, the
 * digest and a JWT. GenerateEBillModel, StructureXmlResponse and ConvertXmlDocumentToEbillModel
 * work the other way: they deserialize rFE XML into models, and EnsureXmlNamespace or an inline
 * check adds the default namespace when it is missing. xmlResponseFormatToDGI calls
 * setResponseToPAC, which fills a response model from the invoice, a timestamp and values copied
 * from the fixed template in GenerateDGIResponse, and then renders that model as an rProtFe
 * XDocument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using SYRERA.PAC.Component;
using SYRERA.PAC.Models.FEModels;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using SYRERA.PAC.Interfaces;
using Microsoft.ApplicationInsights;
using System.ComponentModel.Design;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        public PACResponse generarxFeXML(string xml, X509Certificate2 signCert, string secretKey, rFEModel rFEModel)
        {
            ErrorComponent objError = new ErrorComponent();
            GenerateFeModel res = new GenerateFeModel();
            PACResponse r = new PACResponse();
            List<gResProcModel> list = new List<gResProcModel>();
            try
            {
                //Variables
                string dSeg = rFEModel.dGen.dSeg;
                // A blank dSeg from the model is replaced by GetDseg's value. This must happen
                // before GenerateCufe, which takes dSeg as input, and the same dSeg is later
                // passed to DGenDocument.
                if (string.IsNullOrWhiteSpace(dSeg))
                {
                    dSeg = GetDseg(rFEModel);
                }

                string cufe = GenerateCufe(rFEModel, dSeg);

                //Variables para dNomRec y dDirRec
                List<XElement> reserveField = new List<XElement>()
                { new XElement("dNombRec", rFEModel.dGen.gDatRec.dNombRec)};
                // The receiver name element is always in the list, but the address element is
                // added only when dDirecRec is non-null, so DGenDocument gets one or two reserve
                // fields.
                if (rFEModel.dGen.gDatRec.dDirecRec != null)
                {
                    reserveField.Add(new XElement("dDirecRec", rFEModel.dGen.gDatRec.dDirecRec));
                }



                //Generar Namespace
                XNamespace myNamespace = linkFE;

                //Optenemos los valores de DGen tomando en cuenta qué RecType estamos trabajando.
                GenerateFeModel model = new GenerateFeModel();
                // Each builder receives the XDocument returned by the step before it, so the order
                // is fixed: dGen, then items, then totals, then the optional order, logistics and
                // delivery sections. Each optional section runs only when its part of rFEModel is
                // non-null.
                model = DGenDocument(rFEModel, cufe, dSeg, reserveField, false, null);
                // Obtenemos los valores de dItem
                model = dItemDocument(model.xDocument, rFEModel);
                // Obtenemos los valores de dGTotalDocument
                model = dGTotalDocument(model.xDocument, rFEModel);

                //Verificamos qué campos son nulos para confirmar si se deben crear.
                if (rFEModel.gPedComGl != null) model = dGPedComGlDocument(model.xDocument, rFEModel);
                if (rFEModel.gInfoLog != null) model = dDeliverLogistic(model.xDocument, rFEModel);
                if (rFEModel.gLcEntr != null) model = dDeliverLocation(model.xDocument, rFEModel);


                // XDocument.ToString writes no XML declaration, so the string begins with the root
                // element's opening tag.
                string s1 = model.xDocument.ToString();

                //Agregamos el namespace al XML que creamos
                string s2 = s1.Substring(0, 4);
                string s3 = s1.Substring(4);

                // The default namespace is spliced in as text after the first four characters.
                // This lands correctly only when the root tag's opening is four characters long:
                // '<rFE>…' becomes '<rFE xmlns="…">…'. Reparsing this text in the next step is
                // what puts every element into the namespace.
                var xml2 = s2 + " xmlns=\"" + linkFE + "\"" + s3;

                //Cargamos el XML a un XMLDocument para posteriormente Firmarlo.
                XmlDocument dGenDoc = new XmlDocument();
                // signXml is given this XmlDocument. If the splice produced malformed XML, loading
                // throws here and control goes to the catch.
                dGenDoc.LoadXml(xml2);

                //Firmamos el XML antes de cargarlo en un XDocument para verificar si viene con los tags firmados correctamente
                var signatureResponse = new signatureResponseModel();
                string jwtToken = null;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    signatureResponse = signXml(dGenDoc, signCert);
                }
                else {
                    signatureResponse = signXml(dGenDoc, signCert);
                }
                // The signed result is parsed back into an XDocument so that its elements can be
                // searched by local name and the QR block can be appended.
                var xmlSigned = XDocument.Parse(signatureResponse.docSigned.ToString());
                //encontramos el valor de DigestValue
                string digestValue = "";
                // The search matches by local name, so a DigestValue in the signature namespace is
                // found. If several exist, the last one in document order wins; if none exists,
                // digestValue stays empty.
                foreach (XElement Element in xmlSigned.Root.Descendants())
                {
                    if (Element != null && Element is XElement)
                    {
                        if (((XElement)Element).Name.LocalName == "DigestValue")
                        {
                            digestValue = ((XElement)Element).Value;
                        }
                    }
                }

                //Generamos el JWT Token para el QR Code
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    jwtToken = GenerateJSONWebToken(cufe, rFEModel.dGen.iAmb.ToString(), digestValue, secretKey);
                else
                jwtToken = GenerateJSONWebToken(cufe, rFEModel.dGen.iAmb.ToString(), digestValue, secretKey);

                //Generamos el URL del QR Client
                string urlQR = qrlink + "FE" + cufe + "&iAmb=" + rFEModel.dGen.iAmb.ToString() + "&digestValue=" + (digestValue != null ? digestValue : "0") + "&jwt=" + jwtToken;

                //Guardamos en el file
                xmlSigned.Root.Add(new XElement("gNoFirm", new XElement("dQRCode", new XCData(urlQR))));


                var xmlFinal = new XDocument();

                // Removing xmlns="" from the text makes gNoFirm take the root's default namespace
                // when the string is read again. DisableFormatting keeps the output free of
                // indentation.
                r.data = (xmlSigned.ToString(SaveOptions.DisableFormatting)).Replace("<gNoFirm xmlns=\"\">", "<gNoFirm>");
                r.qrcode = urlQR;
                r.digestValue = digestValue;
                r.signatureResponse = signatureResponse;
                r.cufe = cufe;
                r.urlCufe = urlQR;
                // urlCufe repeats the QR URL. The alternative link is urlQrCodeAlternative
                // followed by the bare CUFE, without the 'FE' prefix.
                r.urlCufeAlternative = urlQrCodeAlternative + cufe;

                return r;
            }
            catch (Exception e)
            {
                // Any failure, from building to signing, is sent to telemetry and turned into an
                // A400 result that carries the exception message. All other response fields stay
                // at their defaults.
                _telemetryClient.TrackException(e);
                list = new List<gResProcModel>()
                    {new gResProcModel(){ dCodRes="A400", dMsgRes = "Error al validar el XML, descripción del error: "+ e.Message }};
                r.gResProc = list;
                return r;
            }
        }

        /// <summary>
        /// Deserializes rFE XML into an EBillModel. The root first gets a default namespace if the
        /// text has none, because the serializer is told to expect an rFE root in that namespace.
        /// Parse and shape errors are thrown to the caller.
        /// </summary>
        public EBillModel ConvertXmlDocumentToEbillModel(string outerXml)
        {
            outerXml = EnsureXmlNamespace(outerXml, "rFE", "http://dgi-fep.mef.gob.pa");
            XmlRootAttribute attribute = new XmlRootAttribute();
            attribute.ElementName = "rFE";
            attribute.Namespace = "http://dgi-fep.mef.gob.pa";
            attribute.IsNullable = true;

            XmlSerializer serial = new XmlSerializer(typeof(EBillModel), attribute);
            EBillModel model;
            using (TextReader reader = new StringReader(outerXml))
            {
                model = (EBillModel)serial.Deserialize(reader);
            }
            return model;
        }


        /// <summary>
        /// Adds a default xmlns attribute to the root only when the text contains no 'xmlns'
        /// substring anywhere. Any existing declaration, even a prefixed one on an inner element,
        /// makes the method return the input unchanged.
        /// </summary>
        public static string EnsureXmlNamespace(string xml, string rootNode, string namespaceUrl)
        {
            if (!xml.Contains("xmlns"))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                // The attribute only changes the text that is written out. The namespace takes
                // effect on the elements once the returned string is parsed again.
                XmlAttribute xAttribute = doc.CreateAttribute("xmlns");
                xAttribute.Value = namespaceUrl;
                XmlElement root = doc.DocumentElement;
                // If the root has another name, the document is still rewritten, just without the
                // attribute.
                if (root.Name == rootNode)
                {
                    root.Attributes.Append(xAttribute);
                }

                // XmlTextWriter does not indent by default, so the returned text is the
                // re-serialized document rather than the original string.
                StringWriter sw = new StringWriter();
                XmlTextWriter xw = new XmlTextWriter(sw);
                doc.WriteTo(xw);
                return sw.ToString();
            }
            else
                return xml;
        }

        /// <summary>
        /// Método para generar la estructura de la Factura Electrónica basado en el XML recibido.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public rFEModel GenerateEBillModel(string xml)
        {
            // Any failure makes the method return null instead of throwing. This includes input
            // with no rFE element, where elemList[0] is null.
            try
            {
                XmlDocument XMLDoc = new XmlDocument();
                XMLDoc.LoadXml(xml);
                // GetElementsByTagName matches the qualified name, so only an unprefixed rFE
                // element is found, at any depth. The first match is copied into its own document
                // for the namespace check.
                XmlNodeList elemList = XMLDoc.GetElementsByTagName("rFE");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(elemList[0].OuterXml);

                #region Get Namespace
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(XMLDoc.NameTable);
                nsmgr.AddNamespace("default", "http://dgi-fep.mef.gob.pa");
                // nsTemp is null when the extracted root is not in the default namespace.
                XmlNode nsTemp = doc.SelectSingleNode("/default:rFE", nsmgr);
                #endregion

                // Only in that case is xml replaced by the rFE subtree with the namespace set.
                // When the namespace is already present, the original full input is deserialized.
                if (nsTemp == null)
                {
                    doc.DocumentElement.SetAttribute("xmlns", "http://dgi-fep.mef.gob.pa");
                    xml = doc.OuterXml;
                }


                // Unlike ConvertXmlDocumentToEbillModel, no root override is given to this
                // serializer.
                XmlSerializer aobRequestSerializer = new XmlSerializer(typeof(rFEModel));

                StringReader StrRequestReader = new StringReader(xml);
                rFEModel xData = (rFEModel)aobRequestSerializer.Deserialize(StrRequestReader);
                // Deserialized general data arrives in gDGen. It is moved into dGen and gDGen is
                // cleared, because builders such as generarxFeXML read dGen.
                xData.dGen = xData.gDGen;
                xData.gDGen = null;
                // These blocks copy reference values from the nested gDFRefNum structure onto the
                // flat gDFRef fields. Each runs only when its nested value exists, so an absent
                // value leaves the flat field as it was deserialized.
                if (xData.dGen.gDFRef?.gDFRefNum?.gDFRefFE?.dCUFERef != null)
                    xData.dGen.gDFRef.dCufeRef = xData.dGen.gDFRef.gDFRefNum.gDFRefFE?.dCUFERef ?? xData.dGen.gDFRef.dCufeRef;
                if (xData.dGen.gDFRef?.gDFRefNum?.gDFRefFacPap?.dNroFacPap != null)
                    xData.dGen.gDFRef.dNroFacPap = xData.dGen.gDFRef.gDFRefNum.gDFRefFacPap?.dNroFacPap ?? xData.dGen.gDFRef.dNroFacPap;
                if (xData.dGen.gDFRef?.gDFRefNum?.gDFRefFacIE?.gDFRefFacIE != null)
                    xData.dGen.gDFRef.dNroFacIE = xData.dGen.gDFRef.gDFRefNum.gDFRefFacIE?.gDFRefFacIE ?? xData.dGen.gDFRef.dNroFacIE;

                return xData;
            }
            catch (Exception)
            {                
                return null;
            }
        }


        /// <summary>
        /// Reads an already signed invoice back into a response. Loading and deserialization run
        /// outside the try, so malformed XML throws to the caller, and the catch below rethrows as
        /// well.
        /// </summary>
        public PACResponseFromXml StructureXmlResponse(string xml)
        {
            ErrorComponent objError = new ErrorComponent();
            GenerateFeModel res = new GenerateFeModel();
            PACResponseFromXml r = new PACResponseFromXml();
            XmlDocument XMLDoc = new XmlDocument();
            XMLDoc.LoadXml(xml);

            //Generamos el rFEModel Deserealizando el XML recibido. 
            XmlSerializer aobRequestSerializer = new XmlSerializer(typeof(rFEModel));
            StringReader StrRequestReader = new StringReader(xml);
            rFEModel xData = (rFEModel)aobRequestSerializer.Deserialize(StrRequestReader);
            // As in GenerateEBillModel, gDGen is moved into dGen.
            xData.dGen = xData.gDGen;
            xData.gDGen = null;

            try
            {
                XDocument xmlSigned = new XDocument();

                // The first Signature and DigestValue elements are taken by qualified name. If
                // either is missing, the indexer returns null and the member access throws.
                r.signature = XMLDoc.GetElementsByTagName("Signature")[0].OuterXml.ToString();
                r.digestValue = XMLDoc.GetElementsByTagName("DigestValue")[0].InnerXml.ToString();
                r.data = xml;
                r.ebillData = xData;
                // gNoFirm must be present in the deserialized data, or this line throws. The QR
                // URL is reused as urlCufe.
                r.qrcode = xData.gNoFirm.dQRCode;
                r.urlCufe = xData.gNoFirm.dQRCode;
                // Substring(2) drops the first two characters of dId, so 'FE' followed by a CUFE
                // yields the CUFE alone. A dId shorter than two characters throws.
                r.cufe = xData.dId.Substring(2);
                r.urlCufeAlternative = urlQrCodeAlternative + r.cufe;
                return r;
            }
            catch (Exception error)
            {
                throw error;
            }

        }

        /// <summary>
        /// Fills the response model through setResponseToPAC, which runs outside the try so its
        /// errors reach the caller. The first protocol entry is then rendered as an rProtFe
        /// XDocument in namespace ns.
        /// </summary>
        public EBillResponseToXMLModel xmlResponseFormatToDGI(EBillModel data, string cufe)
        {
            EBillResponseToXMLModel r = new EBillResponseToXMLModel();
            r = setResponseToPAC(data, cufe);
            XNamespace ns = "http://dgi-fep.mef.gob.pa"; // Namespace

            try
            {
                // Every element is created with ns, so none gets xmlns="". gInfFE holds iAmb,
                // dVerApl, dCufe (taken from dCUFE) and dFecAuto (taken from dFecProc). dProtAut
                // is added only when non-null, and gResProc only when dCodRes is non-null, because
                // XElement skips null content.
                var xmlToPAC = new XDocument(
                                            new XElement(ns + "rProtFe",
                                                new XElement(ns + "dVerForm", //Elemento hijo 1 de rProtFe
                                                                    r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.dVerForm),
                                                                    new XElement(ns + "gInfFE", //Elemento hijo 2 de rProtFe
                                                                                        new XElement(ns + "iAmb", //Elemento hijo 1 de gInfFE 
                                                                                                r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.iAmb),
                                                                                        new XElement(ns + "dVerApl", //Elemento hijo 2 de gInfFE 
                                                                                                r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dVerApl),
                                                                                        new XElement(ns + "dCufe", //Elemento hijo 3 de gInfFE 
                                                                                                r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dCUFE),
                                                                                        new XElement(ns + "dFecAuto", //Elemento hijo 4 de gInfFE 
                                                                                                r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dFecProc),
                                                                                        r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dProtAut != null ? new XElement(ns + "dProtAut", //Elemento hijo 5 de gInfFE 
                                                                                                r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dProtAut) : null),
                                                                    r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dCodRes != null ? 
                                                                        new XElement(ns + "gResProc", //Elemento hijo 3 de rProtFe, pero a su vez Parent de los elementos abajo.
                                                                                        new XElement(ns + "dCodRes", //Elemento hijo 1 de gResProc 
                                                                                            r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dCodRes),
                                                                                        new XElement(ns + "dMsgRes", //Elemento hijo 2 de gResProc
                                                                                            r.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dMsgRes)):null));
                r.xmlResponse = xmlToPAC;
            }
            catch (Exception error)
            {
                // A failure here is only logged. The model is still returned, with xmlResponse
                // left unset.
                _telemetryClient.TrackException(error);
            }
           
            return r;
        }


        /// <summary>
        /// Builds a one-entry protocol response for the invoice. It takes the environment from
        /// data.dGen.iAmb and prefixes the CUFE with 'FE', and it adds a zone-adjusted timestamp
        /// and an approval number. Version, digest and result values are copied from the
        /// GenerateDGIResponse template.
        /// </summary>
        private EBillResponseToXMLModel setResponseToPAC(EBillModel data, string cufe)
        {
            //Generar la fecha y tiempo
            var dateTimeNow = DateTime.Now;

            //Determinar zona horaria en función de la plataforma en que esté alojada la aplicación.
            TimeZoneInfo zone = null;

            // The zone id format differs by platform: Windows uses its own zone names, while the
            // other branches use an IANA id. Both ids name a UTC-5 zone.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                zone = TimeZoneInfo.FindSystemTimeZoneById("SA Pacific Standard Time");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                zone = TimeZoneInfo.FindSystemTimeZoneById("America/Bogota");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                zone = TimeZoneInfo.FindSystemTimeZoneById("America/Bogota");
            }
            else
            {
                zone = TimeZoneInfo.FindSystemTimeZoneById("America/Bogota");
            }


            //aplicando tiempo a la zona horaria correcta.
            var correctTime = TimeZoneInfo.ConvertTime(dateTimeNow, zone);

            // The -05:00 offset is fixed text in the format string; it is not derived from the
            // zone.
            var dateAutorizationStr = correctTime.ToString("yyyy-MM-ddTHH:mm:ss-05:00");
            // The RUC with dashes removed, followed by six zeros, forms the prefix of the approval
            // number. For example, '12-34' becomes '1234000000'.
            var ruc = dRucPAC.Replace("-", "").ToString() + "000000";

            //Obtener Aprobación
            var newDateTimezone = correctTime.ToString("yyyy-MM-dd-HH-mm-ss-ffffff").Replace("-","");
            // Once dashes are removed, the timestamp is 20 digits: a 4-digit year, 2 digits each
            // for month, day, hour, minute and second, and 6 for microseconds. The approval number
            // is therefore the RUC digits, six zeros and those 20 digits.
            var aprobacion = ruc + newDateTimezone;

            var EBillResponse_model = new EBillResponseToXMLModel();

            var data_Response = new RetRecepFormatModel();
            // Only dVerApl, dDigVal and the result code and message are read from this template.
            // All other fields come from data, cufe and the timestamp.
            data_Response = GenerateDGIResponse();

            EBillResponse_model.retRecepFormat = new RetRecepFormatModel();
            EBillResponse_model.retRecepFormat.rRetEnviFe = new RetEnviModel();

            // The nested objects are created first because the assignments below write through
            // xProtFe[0].rProtFe.gInfProt.gResProc.
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe = new List<ProtFormatModel> { new ProtFormatModel() };

            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe = new RProtFeModel();
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt = new InfoProtModel();
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc = new gResProcModel();
            EBillResponse_model.retRecepFormat.rRetEnviFe.dVerForm = "1.00";
            // data.dGen must be non-null, or this line throws.
            EBillResponse_model.retRecepFormat.rRetEnviFe.iAmb = data.dGen.iAmb.ToString();
            EBillResponse_model.retRecepFormat.rRetEnviFe.dVerApl = "1";
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.dVerForm = "1.00";
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.Signature = null;
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.dCufe = "FE" + cufe ;
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dId = "FE"+cufe; // CUFE de la factura
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.iAmb = data.dGen.iAmb.ToString();
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dVerApl = data_Response.rRetEnviFe.dVerApl;
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dCUFE = "FE" + cufe; // CUFE de la factura
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dFecProc = dateAutorizationStr;
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dProtAut = aprobacion;
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dDigVal = data_Response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dDigVal;
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dCodRes = data_Response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dCodRes;
            EBillResponse_model.retRecepFormat.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dMsgRes = data_Response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dMsgRes;



            return EBillResponse_model;
        }

        /// <summary>
        /// Returns a response filled with fixed constant values, whose result code and message mark
        /// use of the invoice as authorized. Nothing in it depends on input.
        /// </summary>
        private RetRecepFormatModel GenerateDGIResponse()
        {
            //Autorizado el uso de la FE
            RetRecepFormatModel response = new RetRecepFormatModel();

            response.rRetEnviFe = new RetEnviModel();
            response.rRetEnviFe.xProtFe = new List<ProtFormatModel> { new ProtFormatModel() };

            response.rRetEnviFe.xProtFe[0].rProtFe = new RProtFeModel();
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt = new InfoProtModel();
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc = new gResProcModel();
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dCodRes = "0260";
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.gResProc.dMsgRes = "Autorizado el uso de la FE";
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dId = "0001_123456789_2021_12345678901234567890";
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.iAmb = "2";
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dVerApl = "1";
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dCUFE = "0123456789012345678901234567890";
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dFecProc = "2021-02-18T12:18:30-5:00";
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dProtAut = "123456789_2021_12345678901234567890";
            response.rRetEnviFe.xProtFe[0].rProtFe.gInfProt.dDigVal = "01";
            response.rRetEnviFe.xProtFe[0].rProtFe.Signature = "0000000000000000000000000000000000";
            response.rRetEnviFe.dVerForm = "1.0";
            response.rRetEnviFe.iAmb = "2";
            response.rRetEnviFe.dVerApl = "1";

            return response;
        }
    }
}
