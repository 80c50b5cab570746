/*
 * Builds the XML requests for the DGI web service and posts reception requests to it over HTTPS.
 * The builders cover FE reception, CUFE consultation, batch RUC/DV lookup, the rEnviDescFe query
 * and the QR security-code query. Reception runs in two steps: GeneratefeRecepFEDGIAsync wraps an
 * FE document and an authorization document into an rEnviFeDGI request, then one of the SendToDGI
 * methods posts it and turns the reply into a ResponseDGIModel through
 * processfeRecepFEDGIResponse. Every builder reads the same instance fields (_dgiurl, _iAmb,
 * envelope and the PAC RUC values). The senders share the endpoint URL, the configuration and
 * _telemetryClient. signXml and GenerateJSONWebToken are separate helpers: one adds an enveloped
 * XML signature to a document, the other creates an HS256 token.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SYRERA.PAC.Component;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Microsoft.IdentityModel.Tokens;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.ApplicationInsights;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights.DataContracts;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Builds the rEnviFeDGI request from the FE document text and the authorization document.
        /// The processing timestamp is stamped at call time. When isToReturn is true the result is
        /// the bare request element. Otherwise that same element is nested inside
        /// Envelope/Body/feDatosMsg, with a feHeaderMsg header. xmlFe must be well-formed XML, or
        /// XDocument.Parse throws an XmlException before anything is built.
        /// </summary>
        private string GeneratefeRecepFEDGIAsync(XDocument xmlAuth, string xmlFe, Boolean isToReturn)
        {
            // This is the host's local clock, not UTC. Because its Kind is Local, ConvertTime
            // below converts it from the host's own zone into the target zone.
            DateTime utcDate = DateTime.Now;
            TimeZoneInfo timeZoneInfoNew = null;
            // Windows and the other platforms name time zones differently. Windows needs its own
            // registry id, while Linux, macOS and any other platform use the IANA id.
            // FindSystemTimeZoneById throws if the host does not know the id.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                timeZoneInfoNew = TimeZoneInfo.FindSystemTimeZoneById("SA Pacific Standard Time");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                timeZoneInfoNew = TimeZoneInfo.FindSystemTimeZoneById("America/Bogota");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                timeZoneInfoNew = TimeZoneInfo.FindSystemTimeZoneById("America/Bogota");
            }
            else
            {
                timeZoneInfoNew = TimeZoneInfo.FindSystemTimeZoneById("America/Bogota");
            }
            DateTime myDateLocalPanama = TimeZoneInfo.ConvertTime(utcDate, timeZoneInfoNew);
            // The "-05:00" suffix is literal text, not the zone's computed offset. For a converted
            // time of 14:07:09 the string ends in "T14:07:09-05:00". The colons are the custom
            // time-separator specifier, so the current culture decides which character is written.
            string localDateStr = myDateLocalPanama.ToString("yyyy-MM-ddTHH:mm:ss-05:00");

            XElement xml = null;
            XNamespace env2 = _envelopeSOAP12;
            // The request element and its children use this fixed namespace. The SOAP header and
            // the feDatosMsg wrapper use the configurable _dgiurl instead.
            XNamespace soap = "http://dgi-fep.mef.gob.pa";
            XNamespace urlresult = _dgiurl;
            var xmlFeAux = XDocument.Parse(xmlFe);

            if (isToReturn == true)
            {
                // The root of xmlFe comes first, then the root of xmlAuth, both after dFecProc.
                // The dVerForm decimal 1.00m is written culture-invariantly as "1.00", because
                // decimal keeps its trailing zeros.
                xml = new XElement(soap + "rEnviFeDGI",
                        new XElement(soap + "dVerForm", 1.00m),
                            new XElement(soap + "iAmb", _iAmb),
                            new XElement(soap + "gRucPAC",
                                new XElement(soap + "dTipContPAC", dTipContPAC),
                                new XElement(soap + "dRucPAC", dRucPAC),
                                new XElement(soap + "dDvPAC", dDvPAC)
                            ),
                            new XElement(soap + "dFecProc", localDateStr),
                             xmlFeAux.Root,
                             xmlAuth.Root
                        );
            }
            else
            {
                // The env and dgi prefixes are declared on the envelope, so the serialized header
                // and body use those prefixes. _envelopeSOAP12 is used here instead of the
                // envelope field that the query builders use.
                xml = new XElement(env2 + "Envelope",
                        new XAttribute(XNamespace.Xmlns + "env", _envelopeSOAP12),
                        new XAttribute(XNamespace.Xmlns + "dgi", _dgiurl),
                            new XElement(env2 + "Header",
                                    new XElement(urlresult + "feHeaderMsg",
                                        new XElement(urlresult + "dVerForm", 1.00m))
                            ),
                            new XElement(env2 + "Body",
                                    new XElement(urlresult + "feDatosMsg",
                                         new XElement(soap + "rEnviFeDGI",
                                             new XElement(soap + "dVerForm", 1.00m),
                                             new XElement(soap + "iAmb", _iAmb),
                                            new XElement(soap + "gRucPAC",
                                                new XElement(soap + "dTipContPAC", dTipContPAC),
                                                new XElement(soap + "dRucPAC", dRucPAC),
                                                new XElement(soap + "dDvPAC", dDvPAC)
                                            ),
                                            new XElement(soap + "dFecProc", localDateStr),
                                             xmlFeAux.Root,
                                             xmlAuth.Root
                                         )
                                    )
                            )
                    );
            }
            // DisableFormatting writes the embedded FE and authorization documents without added
            // indentation whitespace. The query builders below use ToString(), which indents.
            return xml.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Builds the rEnviConsFe request for a single CUFE, taken from batchData.dCUFE, inside the
        /// standard header/body envelope. If dCUFE is null, dCufe is still written, as an empty
        /// element.
        /// </summary>
        public string GenerateFeConsFE(EBillBatch batchData)
        {
            XNamespace env = envelope,
                dgi = _dgiurl,
                link = linkFE;

            XElement xml = new XElement(env + "Envelope",
                new XAttribute(XNamespace.Xmlns + "env", envelope),
                new XAttribute(XNamespace.Xmlns + "dgi", _dgiurl),
                    new XElement(env + "Header",
                            new XElement(dgi + "feHeaderMsg",
                                new XElement(dgi + "dVerForm", 1.00m))
                    ),
                    new XElement(env + "Body",
                            new XElement(dgi + "feDatosMsg",
                                 new XElement(dgi + "rEnviConsFe",
                                     new XElement(dgi + "dVerForm", 1.00m),
                                     new XElement(dgi + "dId", "1000"),
                                     new XElement(dgi + "iAmb", _iAmb),
                                     new XElement(dgi + "dCufe", batchData.dCUFE)
                                 )
                            )
                    )
            );
            // ToString() returns indented XML with no XML declaration.
            return xml.ToString();
        }

        /// <summary>
        /// Builds the rEnviConsLoteRucDV request. It lists every RUC/type pair from
        /// consultData.xRucDV.rRucDV.gRucDV. The path must be non-null all the way down, or the
        /// loop throws a NullReferenceException.
        /// </summary>
        public string GenerateFeConsLoteRucDv(EBillConsultFE consultData)
        {
            XNamespace env = envelope,
                dgi = _dgiurl,
                link = linkFE;
            // The inner list has no namespace, because it is sent as text rather than as child
            // elements.
            XElement ruc = new XElement("rRucDV");
            // Each model entry becomes one gRucDV element, in list order. An empty list leaves an
            // empty rRucDV element that is still sent.
            foreach (gRucDVModel gruc in consultData.xRucDV.rRucDV.gRucDV)
            {
                ruc.Add(new XElement("gRucDV",
                    new XElement("dRuc", gruc.dRuc),
                    new XElement("dTipoRuc", gruc.dTipoRuc)));
            }

            XElement xml = new XElement(env + "Envelope",
                new XAttribute(XNamespace.Xmlns + "env", envelope),
                new XAttribute(XNamespace.Xmlns + "dgi", _dgiurl),
                    new XElement(env + "Header",
                            new XElement(dgi + "feHeaderMsg",
                                new XElement(dgi + "dVerForm", 1.00m))
                    ),
                    new XElement(env + "Body",
                            new XElement(dgi + "feDatosMsg",
                                 new XElement(dgi + "rEnviConsLoteRucDV",
                                     new XElement(dgi + "dVerForm", 1.00m),
                                     new XElement(dgi + "dId", "1000"),
                                     new XElement(dgi + "iAmb", _iAmb),
                                     new XElement(dgi + "xRucDV", new XCData(ruc.ToString()))
                                 )
                            )
                    )
            );

            return xml.ToString();
        }

        /// <summary>
        /// Builds the rEnviDescFe query from consultData. Optional filters are left out of the XML
        /// when their values are null.
        /// </summary>
        public string GenerateFeDescFE(EBillConsultFE consultData)
        {

            XNamespace env = envelope,
                dgi = _dgiurl,
                link = linkFE;

            XElement xml = new XElement(env + "Envelope",
                new XAttribute(XNamespace.Xmlns + "env", envelope),
                new XAttribute(XNamespace.Xmlns + "dgi", _dgiurl),

                    new XElement(env + "Header",
                            new XElement(dgi + "feHeaderMsg",
                                new XElement(dgi + "dVerForm", 1.00m))
                    ),
                    new XElement(env + "Body",
                            new XElement(dgi + "feDatosMsg",
                                 new XElement(dgi + "rEnviDescFe",
                                     new XElement(dgi + "dVerForm", 1.00m),
                                     new XElement(dgi + "dId", "1000"),
                                     new XElement(dgi + "iAmb", _iAmb),
                                    consultData.gRucEmi != null ?
                                          new XElement(dgi + "gRucEmi",
                                                consultData.gRucEmi.dRuc != null ?
                                                    new XElement(dgi + "dRuc", consultData.gRucEmi.dRuc) : null
                                           ) : null,
                                     consultData.gRucRec != null ?
                                          new XElement(dgi + "gRucRec",
                                                    consultData.gRucRec.dRuc != null ?
                                                        new XElement(dgi + "dRuc", consultData.gRucRec.dRuc) : null
                                           ) : null,
                                        consultData.iDoc != null ? new XElement(dgi + "iDoc", consultData.iDoc) : null,
                                        consultData.dSucEm != null ? new XElement(dgi + "dSucEm", consultData.dSucEm) : null,
                                        consultData.iTipEv != null ? new XElement(dgi + "iTipEv", consultData.iTipEv) : null,
                                        consultData.iTipoRec != null ? new XElement(dgi + "iTipoRec", consultData.iTipoRec) : null,
                                         new XElement(dgi + "dFechaEmDesde", consultData.dFechaEmDesde),
                                         new XElement(dgi + "dFechaEmHasta", consultData.dFechaEmHasta),
                                         new XElement(dgi + "iTipoCon", consultData.iTipoCon),
                                         new XElement(dgi + "dPag", consultData.dPag)

                                 )
                            )
                    )
            );
            return xml.ToString();
        }

        /// <summary>
        /// Builds the rEnviConsCodSegQR request from the request type, the RUC, the RUC type and
        /// the DV in data. It is wrapped in the same header/body envelope as the other queries.
        /// </summary>
        public string GenerateFeConsCodSegQR(ConsQrCodeDGIModel data)
        {
            XDocument doc = new XDocument();
            XmlDocument lsSoapDOC = new XmlDocument();
            XNamespace env = envelope,
                    dgi = _dgiurl;

            // The request body is built separately, then nested under feDatosMsg. The resulting
            // XML is the same as building it inline.
            XElement xml2 = new XElement(dgi + "rEnviConsCodSegQR",
                    new XElement(dgi + "dVerForm", 1.00m),
                    new XElement(dgi + "dId", "1000"),
                    new XElement(dgi + "iAmb", _iAmb),
                    new XElement(dgi + "iTipSol", data.iTipSol),
                    new XElement(dgi + "dRuc", data.dRuc),
                    new XElement(dgi + "dTipoRuc", data.dTipoRuc),
                    new XElement(dgi + "dDV", data.dDV));

            XElement xml = new XElement(env + "Envelope",
           new XAttribute(XNamespace.Xmlns + "env", envelope),
           new XAttribute(XNamespace.Xmlns + "dgi", _dgiurl),
               new XElement(env + "Header",
                       new XElement(dgi + "feHeaderMsg",
                           new XElement(dgi + "dVerForm", 1.00m))
               ),
               new XElement(env + "Body",
                       new XElement(dgi + "feDatosMsg",
                                xml2
                       )
               )
       );

            return xml.ToString();
        }

        /// <summary>
        /// Encodes the image as PNG bytes whatever format it was loaded from. The stream is
        /// disposed after its contents are copied out by ToArray.
        /// </summary>
        private byte[] imageToByte2(System.Drawing.Image img)
        {
            using (var stream = new MemoryStream())
            {
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Adds an enveloped XML digital signature to xmlDoc, using the certificate's RSA private
        /// key. It returns the whole signed document text and the Signature element text
        /// separately. xmlDoc is changed in place, so the caller's document ends up with the
        /// signature appended.
        /// </summary>
        private signatureResponseModel signXml(XmlDocument xmlDoc, X509Certificate2 uidCert)
        {
            var response = new signatureResponseModel();
            // GetRSAPrivateKey returns null when the certificate has no RSA private key. The key
            // is disposed when signing finishes.
            using (var rsaKey = RSACertificateExtensions.GetRSAPrivateKey(uidCert))
            {
                // Both checks run after the key has been fetched. In either case an
                // ArgumentException is thrown before any signing work starts.
                if (xmlDoc == null) throw new ArgumentException("XMLDoc no encontrado");
                if (rsaKey == null) throw new ArgumentException("Llave privada no encontrada");

                SignedXml signedXml = new SignedXml(xmlDoc)
                {
                    SigningKey = rsaKey
                };

                // canonicalizationMethod and signatureMethod are class fields, so every call signs
                // with the same algorithms.
                signedXml.SignedInfo.CanonicalizationMethod = canonicalizationMethod;
                signedXml.SignedInfo.SignatureMethod = signatureMethod;

                // An empty Uri makes the reference cover the whole document that contains the
                // signature. The digest uses SHA-256.
                Reference reference = new Reference()
                {
                    Uri = "",
                    DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256"
                };

                // Exclusive canonicalization is added first and the enveloped-signature transform
                // second. The second one excludes the Signature element itself from the digest, so
                // appending it afterwards does not invalidate the signature.
                reference.AddTransform(new XmlDsigExcC14NTransform());
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);

                KeyInfo keyInfo = new KeyInfo();
                KeyInfoX509Data keyInfoX509Data = new KeyInfoX509Data();
                // KeyInfo carries both the subject name and the full certificate, so a verifier
                // can take the public key from the signed document.
                keyInfoX509Data.AddSubjectName(uidCert.Subject);

                //Adiciona el certificado
                keyInfoX509Data.AddCertificate(uidCert);
                keyInfo.AddClause(keyInfoX509Data);
                signedXml.KeyInfo = keyInfo;
                // Computes the digest over the document as it is at this point, so any later
                // change to xmlDoc except the appended Signature breaks verification.
                signedXml.ComputeSignature();

                XmlElement xmlDigitalSignature;
                xmlDigitalSignature = signedXml.GetXml();

                //Agregamos el xmlSigned al original doc
                xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
                response.docSigned = xmlDoc.InnerXml;
                response.signature = xmlDigitalSignature.OuterXml;
            }

            return response;
        }


        /// <summary>
        /// Creates a compact JWT signed with HMAC-SHA256. Its three claims are chFE, set to "FE"
        /// followed by the CUFE, iAmb and digestValue. Any failure, for example a null secretKey or
        /// a key the library rejects, is rethrown as the exception built by
        /// ErrorComponent.ExceptionObjectPAC.
        /// </summary>
        private string GenerateJSONWebToken(string cufe, string amb, string value, string secretKey)
        {
            try
            {
                // The key bytes are the UTF-8 encoding of secretKey, so its length in bytes sets
                // the HMAC key size.
                var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(secretKey));
                var credentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);
                var header = new JwtHeader(credentials);
                var payload = new JwtPayload(new[]
                {
                    new Claim("chFE", "FE"+cufe),
                    new Claim("iAmb", amb),
                    new Claim("digestValue", value)
                });
                var secToken = new JwtSecurityToken(header, payload);
                var handler = new JwtSecurityTokenHandler();
                // WriteToken produces the three Base64Url parts joined by dots: header, payload
                // and signature.
                var tokenString = handler.WriteToken(secToken);

                return tokenString;
            }
            catch (Exception ex)
            {
                ErrorComponent cc = new ErrorComponent();
                throw cc.ExceptionObjectPAC("GenerateJSONWebToken", ex.Message);
            }
        }

        /// <summary>
        /// Posts an already-built reception request and maps the reply into a ResponseDGIModel.
        /// Failures do not throw. The returned model is marked sendFail with SendToQueue set, so
        /// the caller can queue the document. A timeout override from configuration applies only
        /// when IsForceTimeoutMaxDgi is true.
        /// </summary>
        private async Task<ResponseDGIModel> SendToDGIfeRecepFEDGIAsync(string xmlDoc, string xmlFe, X509Certificate2 authCert, bool isFromQueue, bool? IsForceTimeoutMaxDgi = null)
        {
            var objresult = new ResponseDGIModel();
            var DGIResponse = new StandartDGIModel();
            // This sets a static, process-wide setting, so it affects every
            // ServicePointManager-based connection in the process, not just this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var handler = new HttpClientHandler();

            // When authCert is null, the request goes out without a client certificate.
            if (authCert != null)
            {
                handler.ClientCertificates.Add(authCert);
            }


            var stopwatch2 = System.Diagnostics.Stopwatch.StartNew();

            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();

            using (var client = new HttpClient(handler))
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(_urlFeRecepFEDGI),
                    Method = HttpMethod.Post
                };
                try
                {
                    // When _sendExceptioRequestDGI is 1 or more, the method waits that many
                    // seconds and then throws, so the failure path runs without contacting the
                    // service.
                    if (_sendExceptioRequestDGI >= 1)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(_sendExceptioRequestDGI));
                        _telemetryClient.TrackTrace("DGI exception forced, task delay 10 seconds: Simulating exception to test the catch block!");
                        throw new Exception("Simulating exception to test the catch block!");
                    }

                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "application/xml");
                    // Clearing the request headers leaves only the CERT header added next. Its
                    // value is taken as-is from the configuration key SYRERACerts:Certificate.
                    request.Headers.Clear();

                    string cert = _config["SYRERACerts:Certificate"];
                    request.Headers.Add("CERT", cert);

                    timer.Start();

                    // The configured value is in seconds and defaults to "100" when missing.
                    // double.Parse uses the current culture, so a value such as "2.5" depends on
                    // the decimal separator. Without the flag, HttpClient keeps its default
                    // timeout.
                    if (IsForceTimeoutMaxDgi == true)
                    {

                        client.Timeout = TimeSpan.FromSeconds(double.Parse(_config["timeOutDGIResponse"] ?? "100"));
                    }

                    var response = await client.SendAsync(request);
                    timer.Stop();
                    TimeSpan timeTaken = timer.Elapsed;
                    string fullTime = "Time taken: " + timeTaken.TotalSeconds.ToString();
                    _telemetryClient.TrackTrace("DGI response time " + fullTime);

                    // The reply is parsed twice. The XDocument gives the unformatted copy stored
                    // in xmlResponse, and the XmlDocument is passed to the response processor. A
                    // non-XML body throws and lands in the catch block.
                    using (HttpContent content = response.Content)
                    {
                        Task<string> result = content.ReadAsStringAsync();
                        string res = result.Result;
                        XmlDocument xml = new XmlDocument();
                        var xmlToOutput = XDocument.Parse(res);
                        xml.LoadXml(res);
                        XmlDocument rfe = new XmlDocument();
                        rfe.LoadXml(xmlFe);

                        // processfeRecepFEDGIResponse reads the reply together with the original
                        // FE document. The sent request and the FE text are then stored alongside
                        // its result, for later storage or retry.
                        DGIResponse = processfeRecepFEDGIResponse(xml, rfe);
                        DGIResponse.xmlResponse = xmlToOutput.ToString(SaveOptions.DisableFormatting);
                        DGIResponse.xmlIn = xmlDoc;
                        DGIResponse.LoteFE = new List<XmlData>() {
                                    new XmlData()
                                    {
                                        Xml = xmlFe
                                    }
                                };

                        objresult.Data = DGIResponse;
                        // Code 200 is set whenever the body parses, because only the body is read
                        // and the HTTP status code is not checked.
                        objresult.Status = new { code = 200, descripcion = DGIResponse.mensaje };
                        objresult.Info = new { time = DateTime.Now, state = true };
                        objresult.ResponseDGI = xml;
                    }
                    return objresult;
                }
                catch (Exception ex)
                {
                    // Every exception path ends here, including the forced test exception,
                    // timeouts, network errors and unparsable replies. DGIResponse is still the
                    // empty model created at the start, apart from sendFail.
                    DGIResponse.sendFail = true;
                    objresult.Data = DGIResponse;
                    objresult.SendToQueue = true;


                    timer.Stop();
                    TimeSpan timeTaken = timer.Elapsed;
                    string fullTime = "Time taken: " + timeTaken.TotalSeconds.ToString();


                    // The trace records both XML payloads, the serialized exception and the
                    // elapsed time, so a failed send can be matched to its document.
                    Dictionary<string, string> fields = new Dictionary<string, string>()
                           {
                               { "xmlDoc", xmlDoc },
                               { "xmlFe", xmlFe },
                               { "exception", JsonConvert.SerializeObject(ex) },
                               { "time", timeTaken.ToString() },
                               { "messageException", ex.Message },
                               { "innverExcetion", ex.InnerException?.ToString() ?? "No inner exception" },
                           };
                    string traceMessage = "DGI exception response time: " + fullTime + ", parameters: ";

                    _telemetryClient.TrackTrace(traceMessage, fields);

                    ErrorComponent sendError = new ErrorComponent();

                    // The failure is returned instead of thrown, so callers must check sendFail or
                    // SendToQueue rather than catch.
                    return objresult;
                }
            }

        }

        /// <summary>
        /// Waits one second and makes a single further send through SendToDGIfeRecepFEDGIAsync,
        /// without the timeout override. When retryCount is zero or negative, it returns an empty
        /// ResponseDGIModel without sending. retryCount only gates the call and is not decremented.
        /// </summary>
        private async Task<ResponseDGIModel> RetrySendToDGIfeRecepFEDGIAsync(string xmlDoc, string xmlFe, X509Certificate2 authCert, bool isFromQueue, int retryCount = 3)
        {
            if (retryCount > 0)
            {
                _telemetryClient.TrackTrace($"RetrySendToFEDGIAsync, retry send to DGI Response ({retryCount}), parameter xml doc: {xmlDoc}, xml FE: {xmlFe}, is from queue: {isFromQueue}.");

                await Task.Delay(1000);
                return await SendToDGIfeRecepFEDGIAsync(xmlDoc, xmlFe, authCert, isFromQueue);
            }
            return new ResponseDGIModel();
        }

        /// <summary>
        /// Sends the request with a 0.3-second client timeout and maps a reply the same way as the
        /// main sender. Unlike the main sender, any exception is rethrown as the exception from
        /// ErrorComponent.ExceptionObjectPAC.
        /// </summary>
        private async Task<ResponseDGIModel> SendToDGIfeRecepFEDGIAsyncErrorTimeOut(string xmlDoc, string xmlFe, X509Certificate2 authCert)
        {

            var objresult = new ResponseDGIModel();

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var handler = new HttpClientHandler();

            if (authCert != null)
            {
                handler.ClientCertificates.Add(authCert);
            }


            using (var client = new HttpClient(handler))
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(_urlFeRecepFEDGI),
                    Method = HttpMethod.Post
                };
                try
                {
                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "application/xml");
                    request.Headers.Clear();

                    // The CERT header here is the Base64 text of authCert exported as PFX, not the
                    // configured value. A null authCert passes the handler check but throws at
                    // this line, and the catch below converts that exception.
                    var cert = Convert.ToBase64String(authCert.Export(X509ContentType.Pfx));
                    request.Headers.Add("CERT", cert);

                    // A timeout expiry raises an exception from SendAsync, which the catch
                    // converts.
                    client.Timeout = TimeSpan.FromSeconds(0.3);

                    var response = await client.SendAsync(request);

                    using (HttpContent content = response.Content)
                    {
                        Task<string> result = content.ReadAsStringAsync();
                        string res = result.Result;
                        XmlDocument xml = new XmlDocument();
                        var xmlToOutput = XDocument.Parse(res);
                        xml.LoadXml(res);
                        XmlDocument rfe = new XmlDocument();
                        rfe.LoadXml(xmlFe);
                        var DGIResponse = new StandartDGIModel();

                        DGIResponse = processfeRecepFEDGIResponse(xml, rfe);
                        DGIResponse.xmlResponse = xmlToOutput.ToString(SaveOptions.DisableFormatting);
                        DGIResponse.xmlIn = xmlDoc;
                        DGIResponse.LoteFE = new List<XmlData>() {
                                    new XmlData()
                                    {
                                        Xml = xmlFe
                                    }
                                };

                        objresult.Data = DGIResponse;
                        objresult.Status = new { code = 200, descripcion = DGIResponse.mensaje };
                        objresult.Info = new { time = DateTime.Now, state = true };
                        objresult.ResponseDGI = xml;
                    }
                    return objresult;
                }
                catch (Exception ex)
                {
                    ErrorComponent sendError = new ErrorComponent();
                    throw sendError.ExceptionObjectPAC("SendToDGIfeRecepFEDGIAsync", ex.Message);
                }
            }
        }

        /// <summary>
        /// Posts the request to a modified endpoint URL, using _httpClientTimeout, and maps a reply
        /// like the other senders. Any exception is rethrown as the exception from
        /// ErrorComponent.ExceptionObjectPAC.
        /// </summary>
        private async Task<ResponseDGIModel> SendToDGIfeRecepFEDGIAsyncErrorReception(string xmlDoc, string xmlFe, X509Certificate2 authCert)
        {

            var objresult = new ResponseDGIModel();

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var handler = new HttpClientHandler();

            if (authCert != null)
            {
                handler.ClientCertificates.Add(authCert);
            }

            using (var client = new HttpClient(handler))
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(_urlFeRecepFEDGI.Replace("40091", "00000")),
                    Method = HttpMethod.Post
                };
                try
                {
                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "application/xml");
                    request.Headers.Clear();

                    // As in the timeout variant, CERT carries the PFX export of authCert, so a
                    // null certificate fails here and ends in the catch.
                    var cert = Convert.ToBase64String(authCert.Export(X509ContentType.Pfx));
                    request.Headers.Add("CERT", cert);
                    client.Timeout = _httpClientTimeout;
                    var response = await client.SendAsync(request);

                    using (HttpContent content = response.Content)
                    {
                        Task<string> result = content.ReadAsStringAsync();
                        string res = result.Result;
                        XmlDocument xml = new XmlDocument();
                        var xmlToOutput = XDocument.Parse(res);
                        xml.LoadXml(res);
                        XmlDocument rfe = new XmlDocument();
                        rfe.LoadXml(xmlFe);
                        var DGIResponse = new StandartDGIModel();
                        DGIResponse = processfeRecepFEDGIResponse(xml, rfe);
                        DGIResponse.xmlResponse = xmlToOutput.ToString(SaveOptions.DisableFormatting);
                        DGIResponse.xmlIn = xmlDoc;
                        DGIResponse.LoteFE = new List<XmlData>() {
                                    new XmlData()
                                    {
                                        Xml = xmlFe
                                    }
                                };

                        objresult.Data = DGIResponse;
                        objresult.Status = new { code = 200, descripcion = DGIResponse.mensaje };
                        objresult.Info = new { time = DateTime.Now, state = true };
                        objresult.ResponseDGI = xml;
                    }

                    return objresult;
                }
                catch (Exception ex)
                {
                    ErrorComponent sendError = new ErrorComponent();
                    throw sendError.ExceptionObjectPAC("SendToDGIfeRecepFEDGIAsync", ex.Message);
                }
            }
        }
    }
}
