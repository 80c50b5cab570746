/*
 * Sends SOAP XML requests over HTTP(S), optionally with a client certificate, and turns XML
 * replies into response models. The two async senders post to configured endpoints with a
 * SOAPAction header. They replace a 406 reply with a locally built A400 error document and status
 * 400, then read elements in the _dgiurl namespace into a StandartDGIModel wrapped in a
 * ResponseDGIModel. The three synchronous parsers take already loaded XmlDocuments and match
 * elements by unqualified tag name. processfeRecepFEDGIResponse picks one result code out of
 * several and, for 0920, adds a protocol entry with CUFE and QR URLs. Each sender sets the
 * process-wide ServicePointManager.SecurityProtocol before its request; on failure
 * SendToDGIFeDescFE returns null while SendToDGIFeConsLoteRucDv rethrows through ErrorComponent.
 */
using SYRERA.Core.Models;
using SYRERA.PAC.Models;
using SYRERA.PAC.Models.FEModels;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Net.Sockets;
using System.Xml.XPath;

using Microsoft.IdentityModel.Tokens;

using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Component;
using System.Net.NetworkInformation;
using System.ComponentModel.DataAnnotations;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Posts xmlDoc to _urlFeDescFe with SOAPAction _actionFeDescFe and maps the reply's
        /// dCodRes, dMsgRes, paging fields and every xContenFE element into the result. Any
        /// exception inside the try, including a body that is not XML, makes it return null instead
        /// of throwing, so callers must check for null.
        /// </summary>
        private async Task<ResponseDGIModel> SendToDGIFeDescFE(string xmlDoc, X509Certificate2 authCert)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            // SecurityProtocol is a static setting, so this assignment applies to every connection
            // in the process that uses ServicePointManager, not only to this client.
            ServicePointManager.SecurityProtocol = GetSecurityProtocolProvider();

            // The handler is passed to HttpClient, which disposes it along with the client at the
            // end of the using block.
            HttpClientHandler handler = new HttpClientHandler();
            if (authCert != null)
            {
                // Added only when a certificate is given; with null the request goes out without a
                // client certificate.
                handler.ClientCertificates.Add(authCert);
            }

            using (HttpClient client = new HttpClient(handler))
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(_urlFeDescFe),
                    Method = HttpMethod.Post,
                };

                try
                {
                    // StringContent sets a content type with a utf-8 charset; the header
                    // assignment a few lines down replaces it with a bare text/xml value without a
                    // charset parameter.
                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "text/xml");
                    request.Headers.Clear();
                    // Going on the client's default headers is harmless here because each call
                    // builds its own HttpClient, so the Accept value is added once per request.
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/xml"));

                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("text/xml");

                    // The request-level headers were cleared just above, so SOAPAction is the only
                    // custom request header sent, and it selects the operation at the endpoint.
                    request.Headers.Add("SOAPAction", _actionFeDescFe);

                    // Timeout has to be set before SendAsync, since changing it after the client
                    // has sent a request throws; an elapsed timeout surfaces as an exception
                    // caught below.
                    client.Timeout = _httpClientTimeout;

                    var response = await client.SendAsync(request);
                    using (HttpContent content = response.Content)
                    {
                        // The body is read for every status code, not only for success, and the
                        // string is taken from Result below.
                        Task<string> result = content.ReadAsStringAsync();

                        // The status stays 200 for any HTTP status other than 406, so, for
                        // example, a 500 reply carrying a SOAP fault is reported as 200 with
                        // whatever codes parse out of its body.
                        int responseStatusCode = 200;
                        string res = result.Result;

                        // For a 406 the body is discarded and replaced by the XML that xmlError
                        // builds with code A400, so the parsing below still gets a document, and
                        // the status becomes 400.
                        if (response.StatusCode == HttpStatusCode.NotAcceptable)
                        {
                            XmlDocument xmlDocError = xmlError("A400", "Error en el procesamiento del contenido", DateTime.Now, null);
                            res = xmlDocError.OuterXml;
                            responseStatusCode = 400;
                        }

                        // XDocument.Parse throws XmlException on an empty or non-XML body, which
                        // sends control to the catch.
                        XDocument xml = XDocument.Parse(res);

                        StandartDGIModel DGIResponse = new StandartDGIModel();

                        DGIResponse.xmlIn = xmlDoc;
                        DGIResponse.xmlResponse = res;
                        gResProcModel gResProc = new gResProcModel();
                        // Each field is the first element with that name anywhere under the root
                        // in the _dgiurl namespace. An absent element gives null rather than
                        // throwing, and an element in another namespace or none is not found.
                        gResProc.dCodRes = xml.Root.Descendants(XName.Get("dCodRes", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dCodRes", _dgiurl)).FirstOrDefault().Value : null;
                        gResProc.dMsgRes = xml.Root.Descendants(XName.Get("dMsgRes", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dMsgRes", _dgiurl)).FirstOrDefault().Value : null;
                        DGIResponse.dFecProc = xml.Root.Descendants(XName.Get("dFecProc", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dFecProc", _dgiurl)).FirstOrDefault().Value : null;
                        DGIResponse.dPag = xml.Root.Descendants(XName.Get("dPag", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dPag", _dgiurl)).FirstOrDefault().Value : null;
                        DGIResponse.dTotPag = xml.Root.Descendants(XName.Get("dTotPag", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dTotPag", _dgiurl)).FirstOrDefault().Value : null;
                        DGIResponse.dTotdoc = xml.Root.Descendants(XName.Get("dTotdoc", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dTotdoc", _dgiurl)).FirstOrDefault().Value : null;
                        // xContenFEList stays unset when no xContenFE element exists. Otherwise it
                        // holds every match in document order, each serialized with its own tags.
                        if(xml.Root.Descendants(XName.Get("xContenFE", _dgiurl)).FirstOrDefault() != null)
                        {
                            DGIResponse.xContenFEList = new List<string>();
                            foreach(var xContenFE in xml.Root.Descendants(XName.Get("xContenFE", _dgiurl)).ToList())
                            {
                                DGIResponse.xContenFEList.Add(xContenFE.ToString());


                            }
                        }
                        DGIResponse.gResProc = gResProc;
                        objresult.Data = DGIResponse;
                        // The status message is DGIResponse.mensaje, which nothing in this method
                        // assigns. Info always records the current local time and true once this
                        // point is reached, the 406 case included.
                        objresult.Status = new GenericRequestStatus<int, string>(responseStatusCode, DGIResponse.mensaje);
                        objresult.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);
                    }
                    return objresult;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    objresult = null;
                    return objresult;
                }
            }
        }

        /// <summary>
        /// Posts a batch query to _urlFeConsLoteRuc and builds one rResRucDVModel per gResRucDV
        /// entry found in the text payload of xResRucDV. Failures are rethrown as the exception
        /// ErrorComponent.ExceptionObjectPAC builds from this method's name and the original
        /// message.
        /// </summary>
        private async Task<ResponseDGIModel> SendToDGIFeConsLoteRucDv(string xmlDoc, X509Certificate2 authCert)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            ServicePointManager.SecurityProtocol = GetSecurityProtocolProvider();

            HttpClientHandler handler = new HttpClientHandler();
            if (authCert != null)
            {
                handler.ClientCertificates.Add(authCert);
            }

            using (HttpClient client = new HttpClient(handler))
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(_urlFeConsLoteRuc),
                    Method = HttpMethod.Post,
                };

                try
                {
                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "text/xml");
                    request.Headers.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/xml"));

                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("text/xml");

                    request.Headers.Add("SOAPAction", _actionFeConsLoteRuc);

                    client.Timeout = _httpClientTimeout;

                    var response = await client.SendAsync(request);
                    using (HttpContent content = response.Content)
                    {
                        Task<string> result = content.ReadAsStringAsync();
                        // gRucCount is set only when an xResRucDV payload is processed; otherwise
                        // the loop never runs and rResRucDV is left unset.
                        int gRucCount = 0;

                        int responseStatusCode = 200;
                        string res = result.Result;

                        if (response.StatusCode == HttpStatusCode.NotAcceptable)
                        {
                            XmlDocument xmlDocError = xmlError("A400", "Error en el procesamiento del contenido", DateTime.Now, null);
                            res = xmlDocError.OuterXml;
                            responseStatusCode = 400;
                        }

                        // XDocument is used for the namespaced header fields, while xmltoTransform
                        // is used further down to reach the embedded payload by plain tag name.
                        XDocument xml = XDocument.Parse(res);
                        XmlDocument xmltoTransform = new XmlDocument();
                        List<string> dummy = new List<string>();
                        StandartDGIModel DGIResponse = new StandartDGIModel();
                        DGIResponse.xmlResponse = res;
                        DGIResponse.gResProcLote = new gResProcLoteModel();
                        DGIResponse.dId = xml.Root.Descendants(XName.Get("dId", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dId", _dgiurl)).FirstOrDefault().Value : null;
                        DGIResponse.iAmb = xml.Root.Descendants(XName.Get("iAmb", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("iAmb", _dgiurl)).FirstOrDefault().Value : null;
                        DGIResponse.dFecProc = xml.Root.Descendants(XName.Get("dFecProc", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dFecProc", _dgiurl)).FirstOrDefault().Value : null;
                        // The batch-level code and message come from the first dCodRes and dMsgRes
                        // in document order. The per-entry codes sit inside the xResRucDV text
                        // rather than as child elements, so Descendants does not see them here.
                        DGIResponse.gResProcLote.dCodResLote = xml.Root.Descendants(XName.Get("dCodRes", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dCodRes", _dgiurl)).FirstOrDefault().Value : null;
                        DGIResponse.gResProcLote.dMsgResLote = xml.Root.Descendants(XName.Get("dMsgRes", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dMsgRes", _dgiurl)).FirstOrDefault().Value : null;
                        DGIResponse.dFecProc = xml.Root.Descendants(XName.Get("dFecProc", _dgiurl)).FirstOrDefault() != null ? xml.Root.Descendants(XName.Get("dFecProc", _dgiurl)).FirstOrDefault().Value : null;

                        // xResRucDV carries its inner XML as escaped text, which is why its Value
                        // is parsed again as a separate document instead of being walked as
                        // children.
                        if (xml.Root.Descendants(XName.Get("xResRucDV", _dgiurl)).FirstOrDefault().Value != null)
                        {
                            XDocument xResRucDV = XDocument.Parse(xml.Root.Descendants(XName.Get("xResRucDV", _dgiurl)).FirstOrDefault().Value);
                            XmlDocument xResRuctoTransform = new XmlDocument();
                            // The whole reply is loaded a second time as XmlDocument. The first
                            // text child of the first xResRucDV, found by unqualified tag name, is
                            // then parsed into xResRuctoTransform, and all per-entry reads below
                            // run against that document without namespaces.
                            xmltoTransform.LoadXml(res);
                            xResRuctoTransform.LoadXml(xmltoTransform.GetElementsByTagName("xResRucDV")[0].ChildNodes[0].Value.ToString());

                            DGIResponse.xResRucDV = new xResRucDVModel();
                            DGIResponse.xResRucDV.rResRucDV = new List<rResRucDVModel>();
                            List<rResRucDVModel> gResRucDVVar = new List<rResRucDVModel>();
                            // The count is the number of child nodes of the first rResRucDV, and
                            // entry i is read from the i-th gResRucDV anywhere in the payload. For
                            // example, an rResRucDV with three gResRucDV children gives gRucCount
                            // 3 and reads gResRucDV[0], [1] and [2].
                            gRucCount = xResRuctoTransform.GetElementsByTagName("rResRucDV")[0].ChildNodes.Count;

                            for (int i = 0; i < gRucCount; i++)
                            {
                                gResRucDVVar.Add(new rResRucDVModel());

                                gResRucDVVar[i].gResRucDV = new gResRucDVModel();
                                gResRucDVVar[i].gResRucDV.gResProc = new gResProcModel();
                                // Fields are matched by exact tag name. A tag with no text child
                                // leaves its field unset, unknown tags are ignored, and when a tag
                                // repeats the last one wins.
                                foreach (XmlNode resRuc in xResRuctoTransform.GetElementsByTagName("gResRucDV")[i].ChildNodes)
                                {
                                    if (resRuc.Name == "dRuc" && resRuc.ChildNodes.Item(0) != null)
                                    {
                                        gResRucDVVar[i].gResRucDV.dRuc = resRuc.ChildNodes[0].Value;
                                    }

                                    if (resRuc.Name == "dTipoRuc" && resRuc.ChildNodes.Item(0) != null)
                                    {
                                        gResRucDVVar[i].gResRucDV.dTipoRuc = resRuc.ChildNodes[0].Value;
                                    }

                                    if (resRuc.Name == "dNomb" && resRuc.ChildNodes.Item(0) != null)
                                    {
                                        gResRucDVVar[i].gResRucDV.dNomb = resRuc.ChildNodes[0].Value;
                                    }

                                    if (resRuc.Name == "dDV" && resRuc.ChildNodes.Item(0) != null)
                                    {
                                        gResRucDVVar[i].gResRucDV.dDV = resRuc.ChildNodes[0].Value;
                                    }

                                    if (resRuc.Name == "iAfilFE" && resRuc.ChildNodes.Item(0) != null)
                                    {
                                        gResRucDVVar[i].gResRucDV.iAfilFE = resRuc.ChildNodes[0].Value;
                                    }

                                    if (resRuc.Name == "dTipoRec" && resRuc.ChildNodes.Item(0) != null)
                                    {
                                        gResRucDVVar[i].gResRucDV.dTipoRec = resRuc.ChildNodes[0].Value;
                                    }

                                    // The group's gResProc is recreated here, replacing the empty
                                    // one made above, so only codes present inside this group are
                                    // filled in; dMsgRes and dCodRes may appear in either order.
                                    if (resRuc.Name == "gResProc")
                                    {
                                        gResRucDVVar[i].gResRucDV.gResProc = new gResProcModel();

                                        foreach (XmlNode gResProc in resRuc.ChildNodes)
                                        {
                                            if (gResProc.Name == "dMsgRes")
                                            {
                                                gResRucDVVar[i].gResRucDV.gResProc.dMsgRes = gResProc.ChildNodes[0].Value;
                                            }

                                            if (gResProc.Name == "dCodRes")
                                            {
                                                gResRucDVVar[i].gResRucDV.gResProc.dCodRes = gResProc.ChildNodes[0].Value;
                                            }
                                        }
                                    }
                                }

                                // Entries are appended in document order, so index i of rResRucDV
                                // matches the i-th gResRucDV in the payload.
                                DGIResponse.xResRucDV.rResRucDV.Add(gResRucDVVar[i]);
                            }
                        }

                        objresult.Data = DGIResponse;
                        objresult.Status = new GenericRequestStatus<int, string>(responseStatusCode, DGIResponse.mensaje);
                        objresult.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);
                    }
                    return objresult;
                }
                catch (Exception ex)
                {
                    // The exception wraps only the message text of the original exception,
                    // together with this method's name.
                    ErrorComponent sendError = new ErrorComponent();
                    throw sendError.ExceptionObjectPAC("SendToDGIFeConsLoteRucDv", ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads a QR check reply, already loaded as an XmlDocument, into a rootRetQrCodeDGIModel
        /// using the first element of each tag name. dCodRes, dMsgRes, dVerForm, iAmb, dVerApl and
        /// dFecProc are read for every reply and must each have a text child. The code expects
        /// rRetConsRucDV and gResRucDV to already be instantiated by the model.
        /// </summary>
        private rootRetQrCodeDGIModel QrCodeResponseModel(XmlDocument xml)
        {
            rootRetQrCodeDGIModel rootRetQrCode = new rootRetQrCodeDGIModel();

            List<ProtFormatModel> protfe = new List<ProtFormatModel>();
            gResProcModel resultBad = new gResProcModel();

            rootRetQrCode.xmlResponse = xml;
            resultBad.dCodRes = xml.GetElementsByTagName("dCodRes")[0].ChildNodes[0].Value.ToString();
            resultBad.dMsgRes = xml.GetElementsByTagName("dMsgRes")[0].ChildNodes[0].Value.ToString();

            rootRetQrCode.rRetConsRucDV.dVerForm = xml.GetElementsByTagName("dVerForm")[0].ChildNodes[0].Value.ToString();
            rootRetQrCode.rRetConsRucDV.iAmb = xml.GetElementsByTagName("iAmb")[0].ChildNodes[0].Value.ToString();
            rootRetQrCode.rRetConsRucDV.dVerApl = xml.GetElementsByTagName("dVerApl")[0].ChildNodes[0].Value.ToString();
            rootRetQrCode.rRetConsRucDV.dFecProc = xml.GetElementsByTagName("dFecProc")[0].ChildNodes[0].Value.ToString();
            rootRetQrCode.rRetConsRucDV.gResProc = resultBad;

            string codeResponse = rootRetQrCode.rRetConsRucDV.gResProc.dCodRes;

            // The non-short-circuit | evaluates all six comparisons but gives the same result as
            // ||. For example, dCodRes 0822 also fills dRuc and dNomb, while a code outside the
            // list returns with only the header fields and gResProc.
            if (codeResponse == "0821" | codeResponse == "0822" | codeResponse == "0823" | codeResponse == "0828" | codeResponse == "0829" | codeResponse == "0830")
            {
                rootRetQrCode.rRetConsRucDV.gResRucDV.dRuc = xml.GetElementsByTagName("dRuc")[0].ChildNodes[0].Value.ToString();
                rootRetQrCode.rRetConsRucDV.gResRucDV.dNomb = xml.GetElementsByTagName("dNomb")[0].ChildNodes[0].Value.ToString();
                // dCodSegQR is optional: it is copied only when at least one such element exists,
                // otherwise the model's default stays.
                if (xml.GetElementsByTagName("dCodSegQR").Count > 0)
                {
                    rootRetQrCode.rRetConsRucDV.gResRucDV.dCodSegQR = xml.GetElementsByTagName("dCodSegQR")[0].ChildNodes[0].Value.ToString();
                }
            }
            else
            {
                // Both branches return the same object; the else only skips the entity fields.
                return rootRetQrCode;
            }

            return rootRetQrCode;
        }

        /// <summary>
        /// Parses a reception reply (xml) together with the document that was sent (rfe) into a
        /// StandartDGIModel, choosing one gResProc from all dCodRes/dMsgRes pairs. When the chosen
        /// code is 0920 it also adds a protocol entry with the CUFE and two QR URLs.
        /// </summary>
        private StandartDGIModel processfeRecepFEDGIResponse(XmlDocument xml, XmlDocument rfe)
        {
            StandartDGIModel standartDGIModel = new StandartDGIModel();
            List<ProtFormatModel> protfe = new List<ProtFormatModel>();
            List<gResProcModel> resultGood = new List<gResProcModel>();

            // With no dCodRes element at all, only a gResProc with A400 and a fixed message is
            // returned, and the version, environment and date fields stay unset.
            if (xml.GetElementsByTagName("dCodRes")[0] != null)
            {
                int i = 0;
                XmlNodeList xl = xml.GetElementsByTagName("dCodRes");
                List<gResProcModel> objgResProcList = new List<gResProcModel>();
                // Codes and messages are paired by position, the i-th dCodRes with the i-th
                // dMsgRes, so the reply must list them in matching order and number.
                foreach (XmlNode item in xl)
                {
                    gResProcModel resultBad = new gResProcModel();
                    resultBad.dCodRes = xml.GetElementsByTagName("dCodRes")[i].ChildNodes[0].Value.ToString();
                    resultBad.dMsgRes = xml.GetElementsByTagName("dMsgRes")[i].ChildNodes[0].Value.ToString();

                    objgResProcList.Add(resultBad);
                    i++;

                }

                // resultGood, sorted by code text with every 2007 entry removed, is the list used
                // to choose gResProc, while gResProcList keeps the unsorted list with any 2007
                // entries.
                resultGood = objgResProcList.OrderBy(x => x.dCodRes).ToList();
                resultGood.RemoveAll(x => x.dCodRes == "2007");
                standartDGIModel.gResProcList = objgResProcList;
            }
            else
            {
                gResProcModel error = new gResProcModel();
                error.dCodRes = "A400";
                error.dMsgRes = "Ha ocurrido un error inesperado en la respuesta de la DGI";
                resultGood.RemoveAll(x => x.dCodRes == "2007");
                standartDGIModel.gResProc = error;
                return standartDGIModel;
            }

            standartDGIModel.dVerForm = xml.GetElementsByTagName("dVerForm")[0].ChildNodes[0].Value.ToString();
            standartDGIModel.iAmb = xml.GetElementsByTagName("iAmb")[0].ChildNodes[0].Value.ToString();
            standartDGIModel.dVerApl = xml.GetElementsByTagName("dVerApl")[0].ChildNodes[0].Value.ToString();
            standartDGIModel.dFecProc = xml.GetElementsByTagName("dFecProc")[0].ChildNodes[0].Value.ToString();

            // Priority goes to 0600, then 0920, then the lowest remaining code after sorting. For
            // example, codes 1500, 2007 and 0920 leave resultGood as 0920 and 1500, so 0920 is
            // chosen; if every code is 2007 the list is empty and indexing it throws
            // ArgumentOutOfRangeException.
            if (resultGood.Exists(x => x.dCodRes == "0600"))
            {
                standartDGIModel.gResProc = resultGood.Find(x => x.dCodRes == "0600");
            }
            else if (resultGood.Exists(x => x.dCodRes == "0920"))
            {
                standartDGIModel.gResProc = resultGood.Find(x => x.dCodRes == "0920");
            }
            else
            {
                standartDGIModel.gResProc = resultGood[0];
            }

            // Only a chosen 0920 builds xProtFe; any other code returns below with xProtFe as the
            // model initializes it.
            if (standartDGIModel.gResProc.dCodRes == "0920")
            {
                standartDGIModel.xProtFe = new List<ProtFormatModel>();
                protfe.Add(new ProtFormatModel());
                protfe[0].rProtFe = new RProtFeModel();
                // The CUFE comes from the first dCufe element; an element with no text gives null.
                protfe[0].rProtFe.dCufe = xml.GetElementsByTagName("dCufe")[0].ChildNodes.Item(0) != null ? xml.GetElementsByTagName("dCufe")[0].ChildNodes[0].Value.ToString() : null;
                standartDGIModel.dCUFE = protfe[0].rProtFe.dCufe;
                // urlCufe is the dQRCode text of the sent document rfe. urlCufeAlternative is
                // urlQrCodeAlternative followed by the CUFE, so a null CUFE leaves just the
                // prefix.
                standartDGIModel.urlCufe = rfe.GetElementsByTagName("dQRCode")[0].ChildNodes[0].Value.ToString();
                standartDGIModel.urlCufeAlternative = urlQrCodeAlternative + protfe[0].rProtFe.dCufe;

                // Only direct children of the first gInfProt are scanned: dVerForm is copied, and
                // a gInfRecep child fills gInfProt.
                foreach (XmlNode grupoProtocol in xml.GetElementsByTagName("gInfProt")[0].ChildNodes)
                {
                    if (grupoProtocol.Name == "dVerForm" && grupoProtocol.ChildNodes.Item(0) != null)
                    {
                        protfe[0].rProtFe.dVerForm = grupoProtocol.ChildNodes[0].Value;
                    }

                    if (grupoProtocol.Name == "gInfRecep")
                    {
                        // A fresh InfoProtModel is made for each gInfRecep, so if the group
                        // repeats only the last one is kept.
                        protfe[0].rProtFe.gInfProt = new InfoProtModel();
                        foreach (XmlNode infoProtocol in grupoProtocol.ChildNodes)
                        {
                            if (infoProtocol.Name == "iAmb" && infoProtocol.ChildNodes.Item(0) != null)
                            {
                                protfe[0].rProtFe.gInfProt.iAmb = infoProtocol.ChildNodes[0].Value;
                            }

                            if (infoProtocol.Name == "dVerApl" && infoProtocol.ChildNodes.Item(0) != null)
                            {
                                protfe[0].rProtFe.gInfProt.dVerApl = infoProtocol.ChildNodes[0].Value;
                            }

                            if (infoProtocol.Name == "dCUFE" && infoProtocol.ChildNodes.Item(0) != null)
                            {
                                protfe[0].rProtFe.gInfProt.dCUFE = infoProtocol.ChildNodes[0].Value;
                            }

                            if (infoProtocol.Name == "dFecRecpDGI" && infoProtocol.ChildNodes.Item(0) != null)
                            {
                                // The reception date under dFecRecpDGI is stored in the model's
                                // dFecProc field.
                                protfe[0].rProtFe.gInfProt.dFecProc = infoProtocol.ChildNodes[0].Value;
                            }

                            if (infoProtocol.Name == "dCodRes" && infoProtocol.ChildNodes.Item(0) != null)
                            {
                                // These writes go into gInfProt.gResProc, which has to exist
                                // already when InfoProtModel is constructed.
                                protfe[0].rProtFe.gInfProt.gResProc.dCodRes = infoProtocol.ChildNodes[0].Value;
                            }

                            if (infoProtocol.Name == "dMsgRes" && infoProtocol.ChildNodes.Item(0) != null)
                            {
                                protfe[0].rProtFe.gInfProt.gResProc.dMsgRes = infoProtocol.ChildNodes[0].Value;
                            }
                        }
                    }
                }
            }
            else
            {
                return standartDGIModel;
            }

            // Reached only through the 0920 branch, so exactly one protocol entry is added to the
            // list created there.
            standartDGIModel.xProtFe.Add(protfe[0]);

            return standartDGIModel;
        }

        /// <summary>
        /// Reads an event reception reply into a StandartDGIModel holding the header fields and the
        /// first dCodRes/dMsgRes pair, with no filtering or code selection. If any of the six
        /// elements is missing, GetElementsByTagName returns no node and reading its ChildNodes
        /// throws NullReferenceException.
        /// </summary>
        private StandartDGIModel processfeRecepEventoDGIResponse(XmlDocument xml)
        {
            StandartDGIModel standartDGIModel = new StandartDGIModel();
            List<ProtFormatModel> protfe = new List<ProtFormatModel>();
            gResProcModel resultBad = new gResProcModel();

            resultBad.dCodRes = xml.GetElementsByTagName("dCodRes")[0].ChildNodes[0].Value.ToString();
            resultBad.dMsgRes = xml.GetElementsByTagName("dMsgRes")[0].ChildNodes[0].Value.ToString();

            standartDGIModel.dVerForm = xml.GetElementsByTagName("dVerForm")[0].ChildNodes[0].Value.ToString();
            standartDGIModel.iAmb = xml.GetElementsByTagName("iAmb")[0].ChildNodes[0].Value.ToString();
            standartDGIModel.dVerApl = xml.GetElementsByTagName("dVerApl")[0].ChildNodes[0].Value.ToString();
            standartDGIModel.dFecProc = xml.GetElementsByTagName("dFecProc")[0].ChildNodes[0].Value.ToString();
            standartDGIModel.gResProc = resultBad;

            return standartDGIModel;
        }
    }
}
