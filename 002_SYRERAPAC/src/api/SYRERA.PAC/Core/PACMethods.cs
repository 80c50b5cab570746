/*
 * Builds and sends XML requests for electronic invoice operations with the DGI, using PAC
 * identity, endpoint, namespace and signing settings that the constructor copies from
 * configuration into static fields. Most public async methods follow one pattern: they build the
 * request XML from a model (or take a caller-supplied XML string when the model is null) and pass
 * it with the authentication certificate to the matching SendToDGI method. An ArgumentException
 * from these methods is rethrown as "Certificado no encontrado". generarxFe runs a longer chain:
 * validate the invoice, derive dSeg and the CUFE, assemble and sign the document, then append a QR
 * section. GenerateFeRecepEventoDGI builds and signs annulment or reception-manifest events in a
 * similar way.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using Microsoft.Extensions.Configuration;
using SYRERA.PAC.Component;
using System.Net.Http;
using SYRERA.PAC.Models;
using Microsoft.ApplicationInsights;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Configuration source; in this class it is read only inside the constructor.
        /// </summary>
        private IConfiguration _config;
        /// <summary>
        /// This and the fields below are static, so every instance shares them, and each new
        /// instance overwrites them with its own configuration values.
        /// </summary>
        private static string dTipContPAC;
        private static string dRucPAC;
        private static string dDvPAC;
        private static string _urlConsRucDV;
        private static string _actionConsRucDV;
        private static string urldEvReg;
        private static string actiondEvReg;
        private static string envelope;
        private static string _envelopeSOAP12;
        private static string _dgiurl;
        private static string urlFE;
        private static string actionFE;
        private static string linkFE;
        private static string qrlink;
        private static string canonicalizationMethod;
        private static string signatureMethod;
        private static string _amb;
        private static int _iAmb;
        private static string urlBatch;
        private static string _actionBatch;
        private static string _urlQrCode;
        private static string urlQrCodeAlternative;
        private static string _actionQrCode;
        private static string actionUrlCheckFEBatch;
        private static string _ralbevelApiUrl;
        private static string _urlFeConsFE;  //Consulta FE
        private static string _actionFeConsFE;  //Consulta FE
        private static string urlCheckFEBatch;

        private static string _urlFeDescFe; //Descarga FE
        private static string _actionFeDescFe; //Descarga FE

        private static string _urlFeConsLoteRuc; //FeConsLoteRuc
        private static string _actionFeConsLoteRuc; //FeConsLoteRuc

        private static string _urlFeRecepFEDGI; //Envio FE a la DGI
        private static string actionFeRecepFEDGI;//Envio FE a la DGI

        private static string _urlFeRecepEventoDGI; //Envio de eventos
        private static string _actionFeRecepEventoDGI; //Envio de eventos

        private static PACMethods instance;
        private readonly TelemetryClient _telemetryClient;
        /// <summary>
        /// Stored as int, although the constructor parses it with Int16.Parse.
        /// </summary>
        private static int _sendExceptioRequestDGI;



        /// <summary>
        /// Reads every setting eagerly. A missing or malformed numeric key makes construction
        /// throw, so no instance exists with unset numeric settings.
        /// </summary>
        public PACMethods(IConfiguration config)
        {
            _config = config;
            dTipContPAC = _config["gRucPAC:dTipContPAC"];
            dRucPAC = _config["gRucPAC:dRucPAC"];
            dDvPAC = _config["gRucPAC:dDvPAC"];
            // Most services are read as a pair: the ":Test" key fills the URL field and the ":Web"
            // key fills the action field.
            _urlConsRucDV = _config["ConsRucDV:Test"];
            _urlFeRecepFEDGI = _config["FERecepFeDGI:Test"];
            actionFeRecepFEDGI = _config["FERecepFeDGI:Web"];

            _urlFeRecepEventoDGI = _config["feRecepEventoDGI:Test"];
            _actionFeRecepEventoDGI = _config["feRecepEventoDGI:Web"];

            _actionConsRucDV = _config["ConsRucDV:Web"];
            _ralbevelApiUrl = _config["RalbevelApimUrl"];
            urldEvReg = _config["dEvReg:Test"];
            actiondEvReg = _config["dEvReg:Web"];
            envelope = _config["FE:Env"];
            _envelopeSOAP12 = _config["FE:EnvSOAP12"];
            _dgiurl = _config["FE:Dgi"];
            urlFE = _config["FE:Test"];
            actionFE = _config["FE:Web"];
            linkFE = _config["FE:Link"];
            qrlink = _config["QRcode:Web"];
            // Canonicalization and signature algorithm identifiers, stored for the XML signing
            // step.
            canonicalizationMethod = _config["SignedXML:CanonicalizationMethod"];
            signatureMethod = _config["SignedXML:SignatureMethod"];
            _amb = _config["Enviroment"];
            urlBatch = _config["BatchFE:Test"];
            _actionBatch = _config["BatchFE:Web"];
            actionUrlCheckFEBatch = _config["BatchVerifyFE:Web"];

            _urlFeConsFE = _config["FeConsFE:Test"];
            _actionFeConsFE = _config["FeConsFE:Web"];
            urlCheckFEBatch = _config["BatchVerifyFE:Test"];

            _urlFeDescFe = _config["FeDescFE:Test"];
            _actionFeDescFe = _config["FeDescFE:Web"];

            _urlFeConsLoteRuc = _config["FeConsLoteRuc:Test"];
            _actionFeConsLoteRuc = _config["FeConsLoteRuc:Web"];
            urlQrCodeAlternative = _config["QRcode:WebCufe"];
            _urlQrCode = _config["QRcodeOnboard:Test"];
            _actionQrCode = _config["QRcodeOnboard:Web"];
            // Int32.Parse throws when "iAmb" is absent (null) or not an integer. The value is
            // written into every iAmb element this class builds.
            _iAmb = Int32.Parse(_config["iAmb"]);

            // Int16.Parse limits this setting to the short range; a larger value throws
            // OverflowException.
            _sendExceptioRequestDGI = Int16.Parse(_config["sendExceptioRequestDGI"]);

            // CreateDefault returns a separate configuration, so this client reports only to the
            // connection string read here.
            var configuration = Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration.CreateDefault();
            configuration.ConnectionString = _config["ApplicationInsights:ConnectionString"];
            _telemetryClient = new TelemetryClient(configuration);
        }

        /// <summary>
        /// With isToReturnXml true, the generated XML is handed back unsent in
        /// Data.messageToValidate. Otherwise it is sent, and isFromQueue and IsForceTimeoutMaxDgi
        /// are passed through unchanged.
        /// </summary>
        public async Task<ResponseDGIModel> feRecepFEDGIAsync(XDocument xmlAuth, string xmlFe, X509Certificate2 authCert, bool isToReturnXml = true, bool isFromQueue = false, bool? IsForceTimeoutMaxDgi = null)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            try
            {
                var xmlDoc = GeneratefeRecepFEDGIAsync(xmlAuth, xmlFe, isToReturnXml);
                if (isToReturnXml)
                {
                    objresult.Data.messageToValidate = xmlDoc;
                    return objresult;
                }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xmlDoc);
                // Looks for an rEnviFeDGI element in the built request and generates the request
                // once more in send form when none is found.
                if (xmlDocument.GetElementsByTagName("rEnviFeDGI").Count == 0)
                    xmlDoc = GeneratefeRecepFEDGIAsync(xmlAuth, xmlFe, false);

                objresult = await SendToDGIfeRecepFEDGIAsync(xmlDoc, xmlFe, authCert, isFromQueue, IsForceTimeoutMaxDgi);
            }
            catch (ArgumentException ex)
            {
                // The original exception and its message are dropped; callers see only the fixed
                // certificate message.
                throw new ArgumentException("Certificado no encontrado");
            }
            catch (Exception ex)
            {
                // Any other failure is recorded and swallowed. The caller then gets objresult as
                // it stood, which is the freshly constructed model if the send never completed.
                _telemetryClient.TrackException(ex);
            }
            return objresult;
        }

        /// <summary>
        /// Always builds the send form and uses the timeout-specific send. It has no general catch,
        /// so failures other than ArgumentException reach the caller.
        /// </summary>
        public async Task<ResponseDGIModel> feRecepFEDGIAsyncErrorTimeOut(XDocument xmlAuth, string xmlFe, X509Certificate2 authCert)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            try
            {
                var xmlDoc = GeneratefeRecepFEDGIAsync(xmlAuth, xmlFe, false);
                objresult = await SendToDGIfeRecepFEDGIAsyncErrorTimeOut(xmlDoc, xmlFe, authCert);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Certificado no encontrado");
            }
            return objresult;
        }

        /// <summary>
        /// Same flow as the timeout variant, but routed to the reception-error send.
        /// </summary>
        public async Task<ResponseDGIModel> feRecepFEDGIAsyncErrorReception(XDocument xmlAuth, string xmlFe, X509Certificate2 authCert)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            try
            {
                var xmlDoc = GeneratefeRecepFEDGIAsync(xmlAuth, xmlFe, false);
                objresult = await SendToDGIfeRecepFEDGIAsyncErrorReception(xmlDoc, xmlFe, authCert);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Certificado no encontrado");
            }
            return objresult;
        }

        /// <summary>
        /// When batchData is present, it wins over xmlConsFe. If both are null, a null request
        /// string is passed to the send.
        /// </summary>
        public async Task<ResponseDGIModel> feConsFEAsync(EBillBatch batchData, X509Certificate2 authCert, string xmlConsFe = null)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            try
            {
                string xmlDoc = xmlConsFe;
                if (batchData != null) { xmlDoc = GenerateFeConsFE(batchData); }

                objresult = await SendToDGIFeConsFE(xmlDoc, authCert);

            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Certificado no encontrado");
            }
            return objresult;
        }

        /// <summary>
        /// Unlike the sibling methods, this one turns any non-argument failure into a result with
        /// status code 406, the exception message, and a local timestamp marked as processed.
        /// </summary>
        public async Task<ResponseDGIModel> feDescFEAsync(EBillConsultFE consultData, X509Certificate2 authCert, string xmlDescFe = null)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            try
            {
                string xmlDoc = xmlDescFe;
                if (consultData != null) { xmlDoc = GenerateFeDescFE(consultData); }
                objresult = await SendToDGIFeDescFE(xmlDoc, authCert);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Certificado no encontrado");
            }
            catch (Exception ex)
            {
                objresult.Status = new { code = 406, description = ex.Message };
                objresult.Info = new { date = DateTime.Now, processed = true };
                return objresult;
            }
            return objresult;
        }

        /// <summary>
        /// Same precedence rule as feConsFEAsync: the model, when given, replaces the supplied XML.
        /// </summary>
        public async Task<ResponseDGIModel> feConsLoteRucDv(EBillConsultFE consultData, X509Certificate2 authCert, string xmlConsLoteRuc = null)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            try
            {
                string xmlDoc = xmlConsLoteRuc;
                if (consultData != null) { xmlDoc = GenerateFeConsLoteRucDv(consultData); }

                objresult = await SendToDGIFeConsLoteRucDv(xmlDoc, authCert);

            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Certificado no encontrado");
            }
            return objresult;
        }

        public async Task<ResponseQrCodeModel> feConsCodSegQRAsync(ConsQrCodeDGIModel data, X509Certificate2 authCert, string xmlConsCodSegQr = null)
        {
            ResponseQrCodeModel objresult = new ResponseQrCodeModel();
            // Generation runs before the try block, so an ArgumentException raised while building
            // the QR request is not translated into the certificate message.
            if (data != null) xmlConsCodSegQr = GenerateFeConsCodSegQR(data);

            try
            {
                objresult = await SendToDGIfeConsCodSegQR(xmlConsCodSegQr, authCert);

            }
            catch (ArgumentException ex)
            {

                throw new ArgumentException("Certificado no encontrado");
            }
            return objresult;
        }

        /// <summary>
        /// Always builds the request from the RUC and its type; there is no raw-XML alternative.
        /// </summary>
        public async Task<ResponseDGIModel> feConsRucDvAsync(string dRuc, int dTipoRuc, X509Certificate2 authCert)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();

            try
            {
                string xmlDoc = GenerateFeConsRucDv(dRuc, dTipoRuc);
                objresult = await SendToDGIFeConsRucDv(xmlDoc, authCert);
                return objresult;
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Certificado no encontrado");
            }
        }
        /// <summary>
        /// signCert signs the event itself, while authCert is used only for the send. With
        /// isToReturnXml true, the bare event element is returned, not the SOAP envelope.
        /// </summary>
        public async Task<ResponseDGIModel> feRecepEventoDGIAsync(EBillAnnulationModel data, X509Certificate2 signCert, bool isToReturnXml = true, X509Certificate2 authCert = null, string xmlEvento = null)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            try
            {
                var xmlDoc = GenerateFeRecepEventoDGI(data, signCert, isToReturnXml, xmlEvento);
                if (isToReturnXml)
                {
                    objresult.Data.messageToValidate = xmlDoc;
                    return objresult;
                }
                objresult = await SendToDGIFeRecepEventoDGI(xmlDoc, authCert);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Certificado no encontrado");
            }
            return objresult;
        }

        /// <summary>
        /// Either builds an event from the model, puts it in the linkFE namespace, signs it and
        /// wraps it in rEnviEventoFeDGI, or reuses the event carried in xmlEvento. The result is
        /// returned bare or inside a SOAP 1.2 envelope.
        /// </summary>
        private string GenerateFeRecepEventoDGI(EBillAnnulationModel data, X509Certificate2 signCert, bool isToReturnXml = true, string xmlEvento = null)
        {

            string firstPart = "";
            string firstPartSigned = "";
            string secondPartSigned = "";



            XElement element = null;
            XElement eventElement;
            XNamespace env = (XNamespace)_envelopeSOAP12;
            XNamespace dgi = (XNamespace)_dgiurl;
            // The rEnviEventoFeDGI wrapper uses this fixed namespace, separate from the configured
            // _dgiurl used in the envelope.
            XNamespace ns1 = (XNamespace)"http://dgi-fep.mef.gob.pa";

            DateTime dateLocalOslo = DateTime.Now;
            TimeZoneInfo cstZone = TimeZoneInfo.FindSystemTimeZoneById("SA Pacific Standard Time");
            DateTime cstTime = TimeZoneInfo.ConvertTime(dateLocalOslo, cstZone);
            // The "-05:00" in the format string is literal text, so the offset is always written
            // as -05:00. A converted time of 09:05:07 ends in "T09:05:07-05:00".
            string sdateLocalOslo = cstTime.ToString("yyyy-MM-ddTHH:mm:ss-05:00");

            string dv = "";

            if (data != null)
            {
                // The comparison is exact and case-sensitive. Any other eventType, including null,
                // produces a reception manifest.
                if (data.eventType == "Anular")
                {
                    //Document tipo Anular
                    dv = "2"; // anular
                    XDocument rEvAnulaFe = new XDocument(
                         new XElement("rEvAnulaFe",
                         new XElement("dVerForm", 1.00m),
                         new XElement("gInfProt",
                         new XElement("dIdFirma", data.dIdFirma),
                         new XElement("iAmb", _iAmb),
                         new XElement("dCufe", data.dCufe),
                         new XElement("gRucEm",
                         new XElement("dTipContEm", data.gRucEm.dTipContEm),
                         new XElement("dRucEm", data.gRucEm.dRucEm),
                         new XElement("dDvEm", data.gRucEm.dDvEm)),
                         new XElement("dMotivoAn", data.dMotivoAn))));
                    firstPart = rEvAnulaFe.ToString();
                    // The document has no declaration, so its text starts with "<rEvAnulaFe",
                    // which is 11 characters ("<" plus a 10-letter name). Cutting at 11 places the
                    // xmlns attribute right after the root name.
                    firstPartSigned = firstPart.Substring(0, 11);
                    secondPartSigned = firstPart.Substring(11);
                }
                else
                {
                    //Document tipo Manifiesto de Recepcion
                    dv = "1"; // MR
                    XDocument rEvManifRecep = new XDocument(
                        new XElement("rEvManifRecep",
                        new XElement("dVerForm", 1.00m),
                        new XElement("gInfProt",
                        new XElement("dIdFirma", data.dIdFirma),
                        new XElement("iAmb", _iAmb),
                        new XElement("dCufe", data.dCufe),
                        new XElement("dRucRec", data.dRucRec),
                        new XElement("dManifRecep", data.dManifRecep),
                        new XElement("dMotManif", data.dMotManif))));
                    firstPart = rEvManifRecep.ToString();
                    // "<rEvManifRecep" is 14 characters ("<" plus a 13-letter name), so the cut at
                    // 14 again lands right after the root name.
                    firstPartSigned = firstPart.Substring(0, 14);
                    secondPartSigned = firstPart.Substring(14);
                }

                // The XElements were built without a namespace. Adding a default xmlns as text and
                // re-parsing places the whole event tree in the linkFE namespace before it is
                // signed.
                var innerXML = firstPartSigned + " xmlns=\"" + linkFE + "\"" + secondPartSigned;
                XmlDocument innerXMLDoc = new XmlDocument();
                innerXMLDoc.LoadXml(innerXML);
                var signedEvento = signXml(innerXMLDoc, signCert).docSigned;

                // The signed document is re-parsed into LINQ to XML so that its root can be nested
                // inside xEvento.
                XDocument xdocSign = XDocument.Parse(signedEvento.ToString());

                eventElement =
                new XElement(ns1 + "rEnviEventoFeDGI",
                   new XElement(ns1 + "dVerForm", 1.00m),
                   new XElement(ns1 + "iAmb", _iAmb),
                   new XElement(ns1 + "gRucPAC",
                       new XElement(ns1 + "dTipContPAC", dTipContPAC),
                       new XElement(ns1 + "dRucPAC", dRucPAC),
                       new XElement(ns1 + "dDvPAC", dDvPAC)
                   ),
                   new XElement(ns1 + "dFecProc", sdateLocalOslo),
                   new XElement(ns1 + "iTipoEv", dv),
                   new XElement(ns1 + "xEvento", xdocSign.Root)
               );
            }
            else
            {
                // This path requires xmlEvento to be well-formed XML. It is not signed again here.
                XmlDocument xmlEventDoc = new XmlDocument();
                xmlEventDoc.LoadXml(xmlEvento);
                // GetElementsByTagName matches the qualified name, so only a dEvReg element with
                // the "fer" prefix takes this branch.
                if (xmlEventDoc.GetElementsByTagName("fer:dEvReg")[0] != null)
                {
                    // The text of fer:dEvReg, with any literal CDATA markers removed, replaces
                    // xmlEvento and becomes the event element.
                    var documentOnlySigned = xmlEventDoc.GetElementsByTagName("fer:dEvReg")[0].InnerText.Replace("![CDATA[", "").Replace("]]", "");
                    dv = xmlEventDoc.GetElementsByTagName("fe:rEvAnulaFe").Count > 0 ? "2" : "1"; // MR
                    xmlEvento = documentOnlySigned;
                }
                else
                {
                    // dVerForm must exist and be numeric; otherwise the parse or the indexer
                    // throws.
                    var elementDescripcionEvento = decimal.Parse(xmlEventDoc.GetElementsByTagName("dVerForm")[0].InnerText);
                    dv = xmlEventDoc.GetElementsByTagName("rEvAnulaFe").Count > 0 ? "2" : "1"; // MR
                }
                XDocument xdocSign = XDocument.Parse(xmlEvento.ToString());
                eventElement = xdocSign.Root;
            }


            // The bare form is what feRecepEventoDGIAsync returns for validation. The send form
            // adds an envelope whose header carries dVerForm 1.00.
            if (isToReturnXml)
            {
                element = eventElement;
            }
            else
            {
                element = new XElement(env + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "env", _envelopeSOAP12),
                    new XAttribute(XNamespace.Xmlns + "dgi", _dgiurl),
                    new XElement(env + "Header",
                        new XElement(dgi + "feHeaderMsg",
                            new XElement(dgi + "dVerForm", 1.00m))),
                    new XElement(env + "Body",
                        new XElement(dgi + "feDatosMsg",
                            eventElement)
                        ));
            }
            // DisableFormatting avoids adding indentation inside the signed event, which would
            // change its canonical form and so its digest.
            return element.ToString(SaveOptions.DisableFormatting);

        }

        /// <summary>
        /// Builds an unsigned RUC/DV query. It uses the "FE:Env" namespace rather than the SOAP 1.2
        /// one, a fixed dId of "1000", and the configured iAmb.
        /// </summary>
        private string GenerateFeConsRucDv(string dRuc, int dTipoRuc)
        {

            XNamespace env = (XNamespace)envelope;
            XNamespace dgi = (XNamespace)_dgiurl;

            XElement element =
            new XElement(env + "Envelope",
                new XAttribute(XNamespace.Xmlns + "env", envelope),
                new XAttribute(XNamespace.Xmlns + "dgi", _dgiurl),
                new XElement(env + "Header",
                    new XElement(dgi + "feHeaderMsg",
                        new XElement(dgi + "dVerForm", 1.00m))),
                new XElement(env + "Body",
                    new XElement(dgi + "feDatosMsg",
                        new XElement(dgi + "rEnviConsRucDV",
                            new XElement(dgi + "dVerForm", 1.00m),
                            new XElement(dgi + "dId", "1000"),
                            new XElement(dgi + "iAmb", _iAmb),
                            new XElement(dgi + "dRuc", dRuc),
                            new XElement(dgi + "dTipoRuc", dTipoRuc)
                        )
                    ))
            );
            // Plain ToString applies indentation; no signature is involved here.
            return element.ToString();
        }

        /// <summary>
        /// Returns a PACResponse. gResProc is set on a validation failure or an exception;
        /// otherwise the signed XML, the QR URL, the digest and the CUFE are filled in.
        /// </summary>
        public PACResponse generarxFe(EBillModel data, X509Certificate2 signCert, string secretKey, bool isToGenerateUser = false, EBillGEmisModel empresa = null)
        {
            ErrorComponent component = new ErrorComponent();
            GenerateFeModel documentPAC = new GenerateFeModel();
            PACResponse response = new PACResponse();
            List<gResProcModel> gResProc = new List<gResProcModel>();
            // In the quality and development environments, the caller's issuer name is overwritten
            // before validation. Comparison is case-insensitive, and a missing "Enviroment"
            // setting throws here, outside the try block.
            if (_amb.ToLower().Equals("quality") || _amb.ToLower().Equals("development")) data.dGen.gEmis.dNombEm = "FE generada en ambiente de pruebas - sin valor comercial ni fiscal";
            List<gResProcModel> gResProcs = PACValuesChecker.Instance.FEValuesChecker(data);
            List<gResProcModel> gResProcsAmount = validateAmount(data);
            // The two error lists are merged only when at least one has entries. With no errors,
            // gResProc stays null and processing continues.
            if (gResProcs.Count > 0 || gResProcsAmount.Count > 0)
            {
                gResProcs.AddRange(gResProcsAmount);
                response.gResProc = gResProcs;
            }
            // Any validation error ends the call before CUFE generation or signing.
            if (response.gResProc != null && response.gResProc.Count > 0)
            {
                return response;
            }
            try
            {
                // A dSeg already on the model is reused; a null, empty or whitespace value is
                // replaced by GetDseg. Either way, it feeds the CUFE.
                string dseg = data.dGen.dSeg;
                if (string.IsNullOrWhiteSpace(dseg))
                {
                    dseg = GetDseg(data);
                }
                string cufe = GenerateCufe(data, dseg);
                List<XElement> extraRec = new List<XElement>();
                // dNombRec is always included. dDirecRec is included whenever it is not null, even
                // when empty.
                extraRec.Add(new XElement("dNombRec", data.dGen.gDatRec.dNombRec));
                if (data.dGen.gDatRec.dDirecRec != null)
                {
                    extraRec.Add(new XElement("dDirecRec", data.dGen.gDatRec.dDirecRec));
                }
                XNamespace ns = linkFE;

                GenerateFeModel document = new GenerateFeModel();
                // Each builder takes the previous builder's xDocument and returns a new model, so
                // the sections are added in this fixed order. The last three sections are added
                // only when their source data exists.
                document = DGenDocument(data, cufe, dseg, extraRec, isToGenerateUser, empresa);
                document = dItemDocument(document.xDocument, data);
                document = dGTotalDocument(document.xDocument, data);
                if (data.gPedComGl != null)
                    document = dGPedComGlDocument(document.xDocument, data);
                if (data.gInfoLog != null)
                    document = dDeliverLogistic(document.xDocument, data);
                if (data.gLcEntr != null)
                    document = dDeliverLocation(document.xDocument, data);
                var innerXML = document.xDocument.ToString();
                // The cut at 4 puts the default xmlns after the first four characters of the
                // serialized document, which must be "<" plus the root name for the result to
                // parse.
                var firstPartSigned = innerXML.Substring(0, 4);
                var secondPartSigned = innerXML.Substring(4);
                var newXML = firstPartSigned + " xmlns=\"" + linkFE + "\"" + secondPartSigned;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(newXML);
                signatureResponseModel signerResp = new signatureResponseModel();
                string jwt = null;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    signerResp = signXml(xmlDoc, signCert);
                }
                else
                {
                    signerResp = signXml(xmlDoc, signCert);
                }

                XDocument xdocSign = XDocument.Parse(signerResp.docSigned.ToString());
                string digestValue = "";
                // Scans every descendant and keeps the last DigestValue in document order. If none
                // is found, the digest stays an empty string.
                foreach (var node in xdocSign.Root.Descendants())
                {
                    var xelement = node;
                    if (xelement == null) continue;
                    if (node.Name.LocalName == "DigestValue")
                    {
                        digestValue = node.Value;
                    }
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    // The JWT combines the CUFE, the model's iAmb, the digest and the secret key,
                    // and is appended to the QR URL.
                    jwt = GenerateJSONWebToken(cufe, data.dGen.iAmb.ToString(), digestValue, secretKey);
                }
                else
                {
                    jwt = GenerateJSONWebToken(cufe, data.dGen.iAmb.ToString(), digestValue, secretKey);
                }
                // The URL is the configured QR prefix, then "FE" and the CUFE, then iAmb,
                // digestValue and jwt as query parameters, all concatenated without encoding.
                string urlQr = qrlink + "FE" + cufe + "&iAmb=" + data.dGen.iAmb.ToString() + "&digestValue=" + (digestValue != null ? digestValue : "0") + "&jwt=" + jwt;
                // gNoFirm is appended after signing and has no namespace. Because the root's
                // default namespace is linkFE, serialization writes it with xmlns="".
                xdocSign.Root.Add(new XElement("gNoFirm",
                            new XElement("dQRCode",
                                new XCData(urlQr))));
                XDocument modifiedXdoc = new XDocument();

                // Removes the xmlns="" that serialization adds to gNoFirm, so in the returned text
                // gNoFirm inherits the root's namespace.
                response.data = xdocSign.ToString(SaveOptions.DisableFormatting).Replace("<gNoFirm xmlns=\"\">", "<gNoFirm>");
                response.qrcode = urlQr;
                response.digestValue = digestValue;
                response.signatureResponse = signerResp;
                response.cufe = cufe;
                response.urlCufe = urlQr;
                // The alternative link is simply the configured "QRcode:WebCufe" prefix followed
                // by the CUFE.
                response.urlCufeAlternative = urlQrCodeAlternative + cufe;
                return response;
            }
            catch (Exception ex)
            {
                // Any failure during building or signing is recorded and reported as a single A400
                // entry carrying the exception message.
                _telemetryClient.TrackException(ex);
                gResProc = new List<gResProcModel>()
                {
                    new gResProcModel(){dCodRes="A400",dMsgRes="Error al validar el XML, descripción del error: "+ex.Message}
                };
                response.gResProc = gResProc;
                return response;
            }
        }




    }
}
