/*
 * Sends signed XML requests for QR code, RUC/DV, event reception and document queries to the DGI
 * web service endpoints and maps the XML replies onto response models. Each sender follows the
 * same sequence: it sets the process-wide TLS protocol, builds a new HttpClient whose handler
 * carries the client certificate, posts the XML body, and parses the reply into a StandartDGIModel
 * or a QR model. Replies with HTTP 406 are replaced by a local error document from xmlError before
 * parsing, so callers see a 400 status instead. Failures become a 400 status in most senders, but
 * SendToDGIFeConsRucDv rethrows.
 */
using SYRERA.Core.Models;
using SYRERA.PAC.Component;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using Newtonsoft.Json;
using System;
using System.Drawing.Imaging;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Extensions.Configuration;


namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Posts a SOAP request to _urlQrCode and hands the parsed reply to QrCodeResponseModel.
        /// Only Data is filled on success, and neither Info nor Status is set; on any exception
        /// Data stays unset and only Info is filled, so callers must check Data for null.
        /// </summary>
        private async Task<ResponseQrCodeModel> SendToDGIfeConsCodSegQR(string xmlDoc, X509Certificate2 authCert)
        {
            ResponseQrCodeModel objresult = new ResponseQrCodeModel();
            // SecurityProtocol is a static ServicePointManager setting, so this assignment affects
            // every connection in the process, not only this request.
            ServicePointManager.SecurityProtocol = GetSecurityProtocolProvider();
            HttpClientHandler handler = new HttpClientHandler();
            // A null certificate is allowed and the request then goes out without TLS client
            // authentication; the handler is disposed together with the client.
            if (authCert != null) handler.ClientCertificates.Add(authCert);
            using (var client = new HttpClient(handler))
            {
                HttpRequestMessage request = new HttpRequestMessage
                {
                    RequestUri = new Uri(_urlQrCode),
                    Method = HttpMethod.Post
                };
                try
                {
                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "text/xml");
                    request.Headers.Clear();
                    // The client is new on each call, so adding to DefaultRequestHeaders affects
                    // only this request and does not accumulate across calls.
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("text/xml"));
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/xml");
                    request.Headers.Add("SOAPAction", _actionQrCode);
                    client.Timeout = _httpClientTimeout;
                    var response = await client.SendAsync(request);
                    using (HttpContent content = response.Content)
                    {
                        // The read is started here and then awaited synchronously through Result
                        // on the next line.
                        var result = content.ReadAsStringAsync();
                        var res = result.Result;
                        XmlDocument xml = new XmlDocument();
                        // LoadXml throws on an empty or non-XML body, which lands in the catch
                        // below rather than producing a partly filled model.
                        xml.LoadXml(res);
                        rootRetQrCodeDGIModel DGIResponse = new rootRetQrCodeDGIModel();
                        DGIResponse = QrCodeResponseModel(xml);
                        objresult.Data = DGIResponse;
                    }
                    return objresult;
                }
                catch (Exception)
                {
                    // The Info flag is set to true here exactly as on the success paths of the
                    // other senders, so it does not signal the failure by itself.
                    objresult.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);
                    return objresult;
                }
            }
        }
        /// <summary>
        /// Queries a taxpayer by RUC and check digit at _urlConsRucDV and returns the fields found
        /// in the reply. Unlike the other senders, any failure is rethrown as the exception built
        /// by ErrorComponent.ExceptionObjectPAC rather than returned as a status.
        /// </summary>
        private async Task<ResponseDGIModel> SendToDGIFeConsRucDv(string xmlDoc, X509Certificate2 authCert)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            ServicePointManager.SecurityProtocol = GetSecurityProtocolProvider();
            HttpClientHandler handler = new HttpClientHandler();
            if (authCert != null) handler.ClientCertificates.Add(authCert);
            using (var client = new HttpClient(handler))
            {
                HttpRequestMessage request = new HttpRequestMessage
                {
                    RequestUri = new Uri(_urlConsRucDV),
                    Method = HttpMethod.Post
                };
                try
                {
                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "text/xml");
                    request.Headers.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("text/xml"));
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/xml");
                    request.Headers.Add("SOAPAction", _actionConsRucDV);
                    client.Timeout = _httpClientTimeout;
                    HttpResponseMessage response = null;
                    try
                    {
                        // Transport failures such as timeouts or DNS errors are caught here and
                        // replaced by a fixed message. The outer catch then wraps that message, so
                        // the original exception detail is not passed on.
                        response = await client.SendAsync(request);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Error interno en la consulta a la DGI");
                    }
                    using (HttpContent content = response.Content)
                    {
                        var result = content.ReadAsStringAsync();
                        // Any status other than 406 keeps 200, so a 500 with a SOAP fault body is
                        // still parsed and reported as 200; only the content of dCodRes tells
                        // success apart.
                        int responseStatusCode = 200;
                        var res = result.Result;
                        if (response.StatusCode == HttpStatusCode.NotAcceptable)
                        {
                            // For a 406 reply, the body is replaced with
                            // <Error><Status><Code>A400</Code><Message>…</Message><Date>…</Date></Status></Error>.
                            // That document has no elements in the _dgiurl namespace, so every
                            // field below is set to null and the status becomes 400.
                            XmlDocument xmlDocError = xmlError("A400", "Error en el procesamiento del contenido", DateTime.Now, null);
                            res = xmlDocError.OuterXml;
                            responseStatusCode = 400;
                        }
                        // Parse throws on an empty or malformed body. The outer catch turns that
                        // into the thrown PAC exception.
                        XDocument xml = System.Xml.Linq.XDocument.Parse(res);
                        StandartDGIModel DGIResponse = new StandartDGIModel();
                        gResRucDVModel gResRucDVModel = new gResRucDVModel();
                        gResProcModel gResProcModel = new gResProcModel();
                        DGIResponse.xmlIn = xmlDoc;
                        DGIResponse.xmlResponse = res;
                        // Each field takes the text of the first descendant with that local name
                        // in the _dgiurl namespace, searched at any depth. If the element is
                        // missing, the field is null, so no field here throws on a short reply.
                        gResProcModel.dCodRes = xml.Root.Descendants("{" + _dgiurl + "}dCodRes").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dCodRes").FirstOrDefault().Value : null;
                        gResProcModel.dMsgRes = xml.Root.Descendants("{" + _dgiurl + "}dMsgRes").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dMsgRes").FirstOrDefault().Value : null;
                        DGIResponse.dFecProc = xml.Root.Descendants("{" + _dgiurl + "}dFecProc").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dFecProc").FirstOrDefault().Value : null;
                        gResRucDVModel.dRuc = xml.Root.Descendants("{" + _dgiurl + "}dRuc").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dRuc").FirstOrDefault().Value : null;
                        gResRucDVModel.dTipoRuc = xml.Root.Descendants("{" + _dgiurl + "}dTipoRuc").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dTipoRuc").FirstOrDefault().Value : null;
                        gResRucDVModel.dNomb = xml.Root.Descendants("{" + _dgiurl + "}dNomb").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dNomb").FirstOrDefault().Value : null;
                        gResRucDVModel.dDV = xml.Root.Descendants("{" + _dgiurl + "}dDV").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dDV").FirstOrDefault().Value : null;
                        gResRucDVModel.iAfilFE = xml.Root.Descendants("{" + _dgiurl + "}iAfilFE").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}iAfilFE").FirstOrDefault().Value : null;
                        gResRucDVModel.dTipoRec = xml.Root.Descendants("{" + _dgiurl + "}dTipoRec").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dTipoRec").FirstOrDefault().Value : null;
                        gResRucDVModel.iRestAut = xml.Root.Descendants("{" + _dgiurl + "}iRestAut").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}iRestAut").FirstOrDefault().Value : null;
                        gResRucDVModel.gResProc = gResProcModel;
                        DGIResponse.gResRucDV = gResRucDVModel;
                        objresult.Data = DGIResponse;
                        // mensaje is not assigned in this method, so the status message is
                        // whatever the new StandartDGIModel holds by default.
                        objresult.Status = new GenericRequestStatus<int, string>(responseStatusCode, DGIResponse.mensaje);
                        objresult.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);
                    }
                    return objresult;
                }
                catch (Exception ex)
                {
                    ErrorComponent sendError = new ErrorComponent();
                    // ExceptionObjectPAC is called with the tag "sendDGI" and the message text.
                    // Its return value is thrown, so this method never returns normally on
                    // failure.
                    throw sendError.ExceptionObjectPAC("sendDGI", ex.Message);
                }
            }
        }
        /// <summary>
        /// Sends an event document to _urlFeRecepEventoDGI as plain application/xml with no
        /// SOAPAction. The certificate is passed as a header, and the reply is handed to
        /// processfeRecepEventoDGIResponse.
        /// </summary>
        private async Task<ResponseDGIModel> SendToDGIFeRecepEventoDGI(string xmlDoc, X509Certificate2 authCert)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            ServicePointManager.SecurityProtocol = GetSecurityProtocolProvider();
            HttpClientHandler handler = new HttpClientHandler();
            // The certificate is attached to the handler only when present. The CERT header below
            // dereferences authCert unconditionally, so a null certificate raises an exception
            // that the catch turns into a 400 status.
            if (authCert != null) handler.ClientCertificates.Add(authCert);
            using (var client = new HttpClient(handler))
            {
                HttpRequestMessage request = new HttpRequestMessage
                {
                    RequestUri = new Uri(_urlFeRecepEventoDGI),
                    Method = HttpMethod.Post
                };
                try
                {
                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "application/xml");
                    request.Headers.Clear();
                    // The whole certificate is exported in PFX form and base64-encoded into the
                    // CERT header, so the receiving side gets it in the request itself as well as
                    // through the TLS handshake.
                    string cert = Convert.ToBase64String(authCert.Export(X509ContentType.Pfx));
                    request.Headers.Add("CERT", cert);
                    // No SOAPAction or Accept header is set for this endpoint, unlike the SOAP
                    // senders.
                    client.Timeout = _httpClientTimeout;
                    var response = await client.SendAsync(request);
                    using (HttpContent content = response.Content)
                    {
                        var result = content.ReadAsStringAsync();
                        var res = result.Result;
                        XmlDocument xml = new XmlDocument();
                        xml.LoadXml(res);
                        StandartDGIModel DGIResponse = new StandartDGIModel();
                        // The parser returns a new model, so xmlIn and xmlResponse must be set
                        // after this call or they would be lost.
                        DGIResponse = processfeRecepEventoDGIResponse(xml);
                        DGIResponse.xmlIn = xmlDoc;
                        DGIResponse.xmlResponse = res;
                        objresult.Data = DGIResponse;
                        // The status is always 200 once parsing succeeds, regardless of the HTTP
                        // status code; the outcome lies in the fields the parser filled.
                        objresult.Status = new GenericRequestStatus<int, string>(200, DGIResponse.mensaje);
                        objresult.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);
                    }
                    return objresult;
                }
                catch (Exception ex)
                {
                    // Any failure, including a timeout, a non-XML body or a parser exception,
                    // becomes status 400 with the exception message, and Data stays unset.
                    objresult.Status = new GenericRequestStatus<int, string>(400, ex.Message);
                    objresult.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);
                    return objresult;
                }
            }
        }
        /// <summary>
        /// Builds a small error document in the same shape for any caller. For example,
        /// xmlError("A400", "msg", now, null) yields an XML declaration followed by Error/Status
        /// with Code, Message and Date children, and no Reasons element because Reason is null.
        /// </summary>
        private XmlDocument xmlError(string Code, string Message, DateTime Date, string Reason)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            // DocumentElement is still null on a new document, so InsertBefore with a null
            // reference node appends the declaration as the first child.
            XmlElement root = xmlDoc.DocumentElement;
            xmlDoc.InsertBefore(xmldecl, root);

            XmlElement Error = xmlDoc.CreateElement(string.Empty, "Error", string.Empty);
            // Error becomes the single root element; all other elements are nested under Status
            // rather than directly under Error.
            xmlDoc.AppendChild(Error);

            XmlElement Status = xmlDoc.CreateElement(string.Empty, "Status", string.Empty);
            Error.AppendChild(Status);

            XmlElement Code2 = xmlDoc.CreateElement(string.Empty, "Code", string.Empty);
            XmlText text1 = xmlDoc.CreateTextNode(Code);
            Code2.AppendChild(text1);
            Status.AppendChild(Code2);

            XmlElement Message2 = xmlDoc.CreateElement(string.Empty, "Message", string.Empty);
            XmlText text2 = xmlDoc.CreateTextNode(Message);
            Message2.AppendChild(text2);
            Status.AppendChild(Message2);

            XmlElement Date2 = xmlDoc.CreateElement(string.Empty, "Date", string.Empty);
            // The date uses DateTime.ToString() with the current culture, so the text format
            // depends on the machine's regional settings.
            XmlText text3 = xmlDoc.CreateTextNode(Date.ToString());
            Date2.AppendChild(text3);
            Status.AppendChild(Date2);

            // An empty string still produces an empty Reasons element; only null omits it.
            if (Reason != null)
            {
                XmlElement Reasons2 = xmlDoc.CreateElement(string.Empty, "Reasons", string.Empty);
                XmlText text4 = xmlDoc.CreateTextNode(Reason);
                Reasons2.AppendChild(text4);
                Status.AppendChild(Reasons2);
            }
            return xmlDoc;
        }
        /// <summary>
        /// Queries an electronic document at _urlFeConsFE and maps processing codes, CUFE,
        /// authorisation protocol, digest value and the returned document content. It reads
        /// elements from two namespaces: _dgiurl and the fixed string held in url.
        /// </summary>
        private async Task<ResponseDGIModel> SendToDGIFeConsFE(string xmlDoc, X509Certificate2 authCert)
        {
            ResponseDGIModel objresult = new ResponseDGIModel();
            ServicePointManager.SecurityProtocol = GetSecurityProtocolProvider();
            HttpClientHandler handler = new HttpClientHandler();
            if (authCert != null) handler.ClientCertificates.Add(authCert);
            using (var client = new HttpClient(handler))
            {
                HttpRequestMessage request = new HttpRequestMessage
                {
                    RequestUri = new Uri(_urlFeConsFE),
                    Method = HttpMethod.Post
                };
                try
                {

                    request.Content = new StringContent(xmlDoc, Encoding.UTF8, "text/xml");
                    request.Headers.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("text/xml"));
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/xml");
                    request.Headers.Add("SOAPAction", _actionFeConsFE);
                    // Unlike the other SOAP senders, no client timeout is set here, so the
                    // HttpClient default timeout applies.
                    request.Headers.Add("Context-Type", "text/xml");
                    request.Method = HttpMethod.Post;
                    var response = await client.SendAsync(request);
                    using (HttpContent content = response.Content)
                    {
                        var result = content.ReadAsStringAsync();
                        int responseStatusCode = 200;
                        var res = result.Result;
                        // This uses the same 406 handling as SendToDGIFeConsRucDv: the reply is
                        // replaced by the local error document and the status is set to 400. Every
                        // namespaced field then resolves to null.
                        if (response.StatusCode == HttpStatusCode.NotAcceptable)
                        {
                            XmlDocument xmlDocError = xmlError("A400", "Error en el procesamiento del contenido", DateTime.Now, null);
                            res = xmlDocError.OuterXml;
                            responseStatusCode = 400;
                        }
                        XDocument xml = System.Xml.Linq.XDocument.Parse(res);

                        // Names built as "{" + url + "}" plus a local name only match elements in
                        // this exact namespace. Elements in the _dgiurl namespace are read through
                        // the other lookups.
                        string url = "http://dgi-fep.mef.gob.pa";
                        StandartDGIModel DGIResponse = new StandartDGIModel();
                        DGIResponse.xmlIn = xmlDoc;
                        DGIResponse.xmlResponse = res;

                        gResProcModel gResProc = new gResProcModel();
                        gResRucDVModel gResRucDV = new gResRucDVModel();
                        gResProc.dCodRes = xml.Root.Descendants("{" + _dgiurl + "}dCodRes").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dCodRes").FirstOrDefault().Value : null;
                        gResProc.dMsgRes = xml.Root.Descendants("{" + _dgiurl + "}dMsgRes").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dMsgRes").FirstOrDefault().Value : null;
                        gResRucDV.dRuc = xml.Root.Descendants("{" + url + "}dRuc").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dRuc").FirstOrDefault().Value : null;
                        gResRucDV.dTipoRuc = xml.Root.Descendants("{" + url + "}dTipoRuc").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dTipoRuc").FirstOrDefault().Value : null;
                        gResRucDV.dNomb = xml.Root.Descendants("{" + url + "}dNomb").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dNomb").FirstOrDefault().Value : null;
                        gResRucDV.dDV = xml.Root.Descendants("{" + url + "}dDV").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dDV").FirstOrDefault().Value : null;
                        DGIResponse.dFecProc = xml.Root.Descendants("{" + _dgiurl + "}dFecProc").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dFecProc").FirstOrDefault().Value : null;
                        DGIResponse.dCUFEAut = xml.Root.Descendants("{" + _dgiurl + "}dCUFEAut").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}dCUFEAut").FirstOrDefault().Value : null;
                        // xContenFE uses ToString instead of Value, so it keeps the element's full
                        // XML markup, including child elements, rather than only the concatenated
                        // text.
                        DGIResponse.xContenFE = xml.Root.Descendants("{" + _dgiurl + "}xContenFE").FirstOrDefault() != null ? xml.Root.Descendants("{" + _dgiurl + "}xContenFE").FirstOrDefault().ToString() : null;
                        DGIResponse.codigo = xml.Root.Descendants("{" + url + "}dCodRes").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dCodRes").FirstOrDefault().Value : null;
                        DGIResponse.mensaje = xml.Root.Descendants("{" + url + "}dMsgRes").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dMsgRes").FirstOrDefault().Value : null;
                        DGIResponse.dId = xml.Root.Descendants("{" + url + "}dId").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dId").FirstOrDefault().Value : null;
                        DGIResponse.dCUFE = xml.Root.Descendants("{" + url + "}dCUFE").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dCUFE").FirstOrDefault().Value : null;
                        // This assignment overwrites the _dgiurl dFecProc read a few lines above.
                        // If the url-namespace element is absent, the field ends up null even when
                        // the other one was found.
                        DGIResponse.dFecProc = xml.Root.Descendants("{" + url + "}dFecProc").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dFecProc").FirstOrDefault().Value : null;
                        DGIResponse.dProtAut = xml.Root.Descendants("{" + url + "}dProtAut").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dProtAut").FirstOrDefault().Value : null;
                        DGIResponse.dDigVal = xml.Root.Descendants("{" + url + "}dDigVal").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dDigVal").FirstOrDefault().Value : null;
                        DGIResponse.afiliadoFE = xml.Root.Descendants("{" + url + "}iAfilFE").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}iAfilFE").FirstOrDefault().Value : null;
                        DGIResponse.dProtConsLote = xml.Root.Descendants("{" + url + "}dProtConsLote").FirstOrDefault() != null ? xml.Root.Descendants("{" + url + "}dProtConsLote").FirstOrDefault().Value : null;
                        DGIResponse.gResProc = gResProc;
                        // The RUC block is kept only when dRuc was found. Otherwise gResRucDV is
                        // null even if the name, type or check digit were present.
                        DGIResponse.gResRucDV = gResRucDV.dRuc!=null?gResRucDV:null;
                        objresult.Data = DGIResponse;
                        // The status message comes from the url-namespace dMsgRes, while gResProc
                        // holds the _dgiurl-namespace dMsgRes. These can differ, or one can be
                        // null, depending on which namespace the reply uses.
                        objresult.Status = new GenericRequestStatus<int, string>(responseStatusCode, DGIResponse.mensaje);
                        objresult.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);
                    }
                    return objresult;
                }
                catch (Exception ex)
                {
                    // Failures return status 400 with the exception message and are also written
                    // to the debug output; Data is left unset.
                    objresult.Status = new GenericRequestStatus<int, string>(400, ex.Message);
                    objresult.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                    return objresult;
                }
            }
        }
    }
}
