/*
 * Takes an electronic invoice as JSON and produces a signed XML, either by signing it locally or
 * by posting it to a remote API, with local contingency signing when the online attempt fails
 * technically. The receiver type decides the path: codes 02 and 04 are signed locally with
 * emission type 03, and all others get emission type 01 and go online after an optional HEAD
 * probe. One OrchestratorResult is passed through the private helpers, and each helper writes its
 * codes, XML and diagnostics into it. The API response is read with layered fallbacks for code and
 * message. Failures become result codes instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ralbevel.FE.Orchestrator.Configuration;
using SYRERA.PAC.Core;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;
using SYRERA.XSD.Core;
using SYRERA.XSD.Interfaces;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ralbevel.FE.Orchestrator
{
    /// <summary>
    /// Configuration is read once per instance in the constructor, while every instance shares the
    /// one static HttpClient.
    /// </summary>
    public sealed class FacturaOrchestrator
    {
        // ── Campos readonly (Inmutables y Configurables) ──
        private readonly OrchestratorOptions _orchOptions;
        /// <summary>
        /// Certificate directory, file name, key and JWT secret used for local signing.
        /// </summary>
        private readonly PacOptions _pacOptions;
        /// <summary>
        /// Base URL, endpoint path and the three header values for the online send.
        /// </summary>
        private readonly RalbevelApiOptions _apiOptions;
        private readonly IXSDValidate _xsdValidate;
        private readonly IPACMethods _pacMethods;

        // OPTIMIZACIÓN: Cliente HTTP estático para agrupar conexiones y prevenir Socket Exhaustion
        private static readonly HttpClient _httpClient = new HttpClient(new SocketsHttpHandler
        {
            PooledConnectionLifetime = TimeSpan.FromMinutes(15)
        });

        public FacturaOrchestrator(IConfiguration config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));

            // A missing or unbindable section yields a default-constructed options object, so
            // later reads of the options never hit a null object.
            _orchOptions = config.GetSection(OrchestratorOptions.SectionName).Get<OrchestratorOptions>() ?? new OrchestratorOptions();
            _pacOptions = config.GetSection(PacOptions.SectionName).Get<PacOptions>() ?? new PacOptions();
            _apiOptions = config.GetSection(RalbevelApiOptions.SectionName).Get<RalbevelApiOptions>() ?? new RalbevelApiOptions();
            _xsdValidate = new XSDValidate();
            // PACMethods receives the whole configuration, not just the PAC section.
            _pacMethods = new PACMethods(config);
        }

        // ════════════════════════════════════════════════════════════════════════════
        //  ENTRADA PÚBLICA
        // ════════════════════════════════════════════════════════════════════════════

        public Task<OrchestratorResult> ProcesarFacturaAsync(string jsonFactura)
        {
            // Same as the overload below, but the call cannot be cancelled.
            return ProcesarFacturaAsync(jsonFactura, CancellationToken.None);
        }

        /// <summary>
        /// Returns a populated result in every handled case. An empty or unparsable input yields
        /// JSON, any unexpected exception yields ERR, and the other outcomes come from the local,
        /// online or contingency branches below.
        /// </summary>
        public async Task<OrchestratorResult> ProcesarFacturaAsync(string jsonFactura, CancellationToken ct)
        {
            var result = new OrchestratorResult();

            try
            {
                if (string.IsNullOrWhiteSpace(jsonFactura))
                {
                    result.CodRes = "JSON"; result.MsgRes = "JSON vacío.";
                    return result;
                }

                EBillModel data;
                // A body that is the literal null deserializes to null, and then fails on the next
                // member access, so it ends in the outer catch with ERR rather than JSON.
                try { data = JsonConvert.DeserializeObject<EBillModel>(jsonFactura); }
                catch (Exception jex)
                {
                    result.CodRes = "JSON"; result.MsgRes = "JSON inválido."; result.TechnicalDetail = jex.Message;
                    return result;
                }

                // Normalizes the receiver code before it is classified. For example, "2" becomes
                // "02" and goes local, while a missing code becomes "00", goes online and is
                // described as Desconocido.
                string tipoRecCode = TipoRecDisplay(data.dGen?.gDatRec?.iTipoRec);
                bool esGrupoConsumidor = IsGrupoConsumidor(tipoRecCode);

                // Overwrites whatever emission type the input carried. A null dGen throws here and
                // is reported as ERR.
                data.dGen.iTpEmis = esGrupoConsumidor ? "03" : "01";
                EnsureContingenciaFields(data);

                result.TipoRec = tipoRecCode;
                result.TipoRecDesc = TipoRecDescripcion(tipoRecCode);
                result.TipoEmision = data.dGen.iTpEmis;
                result.TipoEmisionDesc = TipoEmisionDescripcion(data.dGen.iTpEmis);

                // The local branch never touches the network, so HasInternet stays null.
                if (esGrupoConsumidor)
                {
                    result.Modo = "Firma local";
                    GenerarXmlLocalYValidar(data, result, setOutputXml: true);
                    return result;
                }

                // A null probe URL skips the check and goes straight online. An empty or blank
                // string forces contingency without any request, and any other value is probed
                // with HEAD.
                if (_orchOptions.InternetProbeUrl != null)
                {
                    if (string.IsNullOrWhiteSpace(_orchOptions.InternetProbeUrl))
                    {
                        result.HasInternet = false;
                        return FallbackContingencia(data, result, "InternetProbeUrl vacío (Desconexión manual activa).");
                    }

                    // Any HTTP response counts as connected, whatever its status. Only exceptions
                    // and timeouts count as down.
                    bool internetUp = await CheckProbeConnectivityAsync(_orchOptions.InternetProbeUrl, ct).ConfigureAwait(false);
                    if (!internetUp)
                    {
                        result.HasInternet = false;
                        return FallbackContingencia(data, result, "Probe de conectividad falló (" + _orchOptions.InternetProbeUrl + ").");
                    }
                }

                // Set before sending; FallbackContingencia overwrites it with the contingency
                // label.
                result.Modo = "En línea";
                ApiSendResult apiResult = await EnviarGrupoContribuyenteOnlineAsync(data, ct).ConfigureAwait(false);
                result.HasInternet = apiResult.HasInternet;

                // Transport errors, cancellation, 5xx, 429 and unrecognized success bodies all
                // land here, and RawBody becomes the online part of the failure chain.
                if (apiResult.IsTechnicalFailure || apiResult.UserCancelled)
                {
                    return FallbackContingencia(data, result, apiResult.RawBody);
                }

                // Business errors return without any local fallback. They come from a
                // non-technical non-2xx response, or from a success body without XML whose errors
                // or status were mapped. The API's own code and message win over the first error
                // item.
                if (apiResult.BusinessErrors.Count > 0)
                {
                    result.ApiErrors.AddRange(apiResult.BusinessErrors);
                    result.ApiErrorRaw = apiResult.RawBody;

                    var firstErr = apiResult.BusinessErrors.First();
                    result.CodRes = apiResult.ApiCodRes ?? firstErr.CodRes;
                    result.MsgRes = apiResult.ApiMsgRes ?? firstErr.MsgRes;
                    return result;
                }

                // With XML present, the configured success code is used only when the API gave no
                // code but did give an authorization protocol. Otherwise the API's code is kept as
                // is, even when it is blank.
                if (apiResult.Sent && !string.IsNullOrWhiteSpace(apiResult.ApiXml))
                {
                    result.Xml = apiResult.ApiXml;
                    result.UrlCufe = apiResult.ApiUrlCufe ?? "";
                    result.ProtAut = apiResult.ApiProtAut;
                    result.CodRes = string.IsNullOrWhiteSpace(apiResult.ApiCodRes) && !string.IsNullOrWhiteSpace(result.ProtAut)
                        ? _orchOptions.DefaultApiSuccessCode
                        : apiResult.ApiCodRes;
                    result.MsgRes = apiResult.ApiMsgRes ?? "Éxito";
                    return result;
                }
                else if (apiResult.Sent)
                {
                    // Accepted without XML and with no mapped errors: the result takes the API
                    // code, or WARN, and no local XML is produced.
                    result.UrlCufe = apiResult.ApiUrlCufe ?? "";
                    result.ProtAut = apiResult.ApiProtAut;
                    result.ApiErrorRaw = apiResult.RawBody;
                    result.CodRes = apiResult.ApiCodRes ?? "WARN";
                    result.MsgRes = apiResult.ApiMsgRes ?? "Aceptado sin XML.";

                    // A protocol without a document is flagged separately from a plain warning.
                    if (!string.IsNullOrWhiteSpace(result.ProtAut))
                    {
                        result.IsAmbiguousSuccess = true;
                    }
                    return result;
                }

                // Reached when nothing was sent and nothing was classified. Example: a 404 whose
                // body yields no errors or status is neither technical nor a business error, so it
                // falls back to contingency.
                return FallbackContingencia(data, result, "Error inesperado en flujo online.");
            }
            catch (Exception ex)
            {
                // Also catches nulls in the deserialized model that the branches above do not
                // guard against.
                result.CodRes = "ERR"; result.MsgRes = "Error crítico.";
                result.TechnicalDetail = ex.Message;
                return result;
            }
        }

        // ════════════════════════════════════════════════════════════════════════════
        //  PROCESOS PRIVADOS (Comunicación API, Validación, Fallback)
        // ════════════════════════════════════════════════════════════════════════════

        private OrchestratorResult FallbackContingencia(EBillModel data, OrchestratorResult result, string apiRawBody)
        {
            // Emission type 02 makes EnsureContingenciaFields fill the contingency date and
            // reason, which the signed XML then carries.
            data.dGen.iTpEmis = "02";
            EnsureContingenciaFields(data);

            result.Modo = "Contingencia automática";
            result.TipoEmision = "02";
            result.TipoEmisionDesc = TipoEmisionDescripcion("02");
            result.ContingenciaAutomatica = true;
            // Keeps the online diagnostic text even when local signing succeeds.
            result.ApiErrorRaw = apiRawBody;

            // On failure, CodRes already holds PAC, XSD or CERT; that code is copied before being
            // replaced with DUAL.
            bool ok = GenerarXmlLocalYValidar(data, result, setOutputXml: true);

            if (!ok)
            {
                var localCode = result.CodRes;
                result.CodRes = "DUAL";
                // The message always says the online side was technical; the actual online text is
                // only in FailureChain.
                result.MsgRes = "Doble fallo. Online: [Técnico] | Local: " + localCode;
                result.FailureChain = "ONLINE: " + apiRawBody + " → LOCAL: " + localCode;
            }

            return result;
        }

        /// <summary>
        /// Returns true only when signing returns non-blank data and that data passes XSD
        /// validation. On failure it sets CodRes and returns false, leaving Xml untouched. An
        /// exception from loading the certificate or from signing is reported as CERT with its
        /// message.
        /// </summary>
        private bool GenerarXmlLocalYValidar(EBillModel data, OrchestratorResult result, bool setOutputXml)
        {
            try
            {
                // If CertPath is rooted, Path.Combine returns it unchanged and ignores
                // CertBaseDir.
                string pfxPath = Path.Combine(_pacOptions.CertBaseDir, _pacOptions.CertPath);
                // KeyUid is passed as the PFX password.
                var cert = new X509Certificate2(pfxPath, _pacOptions.KeyUid, X509KeyStorageFlags.DefaultKeySet);

                PACResponse pacResult = _pacMethods.generarxFe(data, cert, _pacOptions.SecretJWT, false, null);

                if (pacResult == null || string.IsNullOrWhiteSpace(pacResult.data))
                {
                    result.CodRes = "PAC"; result.MsgRes = "Error firma local."; return false;
                }

                ValidarXsd(result, pacResult.data);
                // MsgRes is not set on an XSD failure, so it keeps any earlier value.
                if (!result.XsdOk) { result.CodRes = "XSD"; return false; }

                // Both calls in this class pass true.
                if (setOutputXml)
                {
                    result.Xml = pacResult.data;
                    result.UrlCufe = pacResult.urlCufe ?? "";
                    // The success code comes from configuration rather than from the signer.
                    result.CodRes = _orchOptions.DefaultLocalSuccessCode;
                    result.MsgRes = "Autorizado local.";
                }
                return true;
            }
            catch (Exception ex)
            {
                result.CodRes = "CERT"; result.TechnicalDetail = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// XsdOk is true only when the validator returns a result with a non-null, empty error
        /// list. A null result or a null list counts as a failure with no listed errors, because
        /// null == 0 is false.
        /// </summary>
        private void ValidarXsd(OrchestratorResult result, string xml)
        {
            result.XsdValidated = true;
            var xsdResult = _xsdValidate.isValidXml(xml, _orchOptions.XsdSchemaName);
            result.XsdOk = xsdResult?.Errors?.Count == 0;

            if (!result.XsdOk)
            {
                result.XsdErrors.AddRange(xsdResult?.Errors ?? new List<string>());
            }
        }

        /// <summary>
        /// Acts only on emission types 02 and 04. It fills the contingency date from the emission
        /// date and the reason from configuration, and only when they are blank, so values supplied
        /// by the caller are kept. A null dGen returns early.
        /// </summary>
        private void EnsureContingenciaFields(EBillModel data)
        {
            string iTpEmis = data.dGen?.iTpEmis;
            if (iTpEmis != "02" && iTpEmis != "04") return;

            if (string.IsNullOrWhiteSpace(data.dGen?.dFechaCont))
                data.dGen.dFechaCont = data.dGen.dFechaEm;

            if (string.IsNullOrWhiteSpace(data.dGen?.dMotCont))
                data.dGen.dMotCont = _orchOptions.DefaultContingenciaReason;
        }

        /// <summary>
        /// Classifies one POST into one of three outcomes: sent (with or without XML), technical
        /// failure, or business errors.
        /// </summary>
        private async Task<ApiSendResult> EnviarGrupoContribuyenteOnlineAsync(EBillModel data, CancellationToken ct)
        {
            var apiResult = new ApiSendResult();
            // Plain concatenation, so the separating slash must be in one of the two configured
            // values.
            string url = _apiOptions.BaseUrl + _apiOptions.EndpointGrupoContribuyente;

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // The linked source fires on the caller's token or after HttpTimeoutSeconds, whichever
            // comes first.
            cts.CancelAfter(TimeSpan.FromSeconds(_orchOptions.HttpTimeoutSeconds));

            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Headers.Add("api-key", _apiOptions.ApiKey);
                request.Headers.Add("ocp-apim-subscription-key", _apiOptions.SubscriptionKey);
                request.Headers.Add("api-version", _apiOptions.ApiVersion);
                // The body is the whole model, including the emission type set by the caller.
                request.Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                // The default completion option buffers the whole body inside SendAsync, so the
                // timeout covers reading it too.
                using var response = await _httpClient.SendAsync(request, cts.Token).ConfigureAwait(false);

                // Any response proves connectivity, whatever its status.
                apiResult.HasInternet = true;
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                apiResult.RawBody = body;

                if (!response.IsSuccessStatusCode)
                {
                    int code = (int)response.StatusCode;
                    // 5xx and 429 lead to contingency. Any other 4xx is mapped as business errors;
                    // for example, a 400 with an errors array becomes a list of ApiErrorItem.
                    if (code >= 500 || code == 429)
                    {
                        apiResult.IsTechnicalFailure = true;
                        return apiResult;
                    }
                    MapErrors(body, apiResult);
                    return apiResult;
                }

                // A 2xx body that is not JSON throws here and reaches the last catch as a
                // technical failure with HasInternet true.
                var parsed = JsonConvert.DeserializeObject<RalbevelResponse>(body);

                // A success body is accepted only if it has data, status or a root dCodRes.
                // Otherwise RawBody is replaced by a fixed message.
                if (parsed == null || (parsed.Data == null && parsed.Status == null && string.IsNullOrEmpty(parsed.DCodRes)))
                {
                    apiResult.IsTechnicalFailure = true;
                    apiResult.RawBody = "Respuesta no es un JSON de Ralbevel válido.";
                    return apiResult;
                }

                // Marked as sent from this point, even if no XML is found below.
                apiResult.Sent = true;

                // 1. Extracción desde el nodo 'data' (se toma el primer elemento)
                if (parsed.Data != null && parsed.Data.Count > 0)
                {
                    // Only the first data element, and within it the first LoteFE and xProtFe
                    // entries, are read.
                    var dataObj = parsed.Data[0];
                    apiResult.ApiXml = dataObj.LoteFE?.FirstOrDefault()?.Xml;
                    apiResult.ApiUrlCufe = dataObj.UrlCufe ?? parsed.UrlCufe;

                    // Highest-precedence source for code and message.
                    var authInfo = dataObj.XProtFe?.FirstOrDefault()?.RProtFe?.GInfProt;
                    if (authInfo != null)
                    {
                        apiResult.ApiProtAut = authInfo.DProtAut;
                        apiResult.ApiCodRes = authInfo.GResProc?.DCodRes;
                        apiResult.ApiMsgRes = authInfo.GResProc?.DMsgRes;
                    }

                    // Fallbacks si no hay nodo xProtFe
                    if (apiResult.ApiCodRes == null) apiResult.ApiCodRes = dataObj.GResProc?.DCodRes;
                    if (apiResult.ApiMsgRes == null) apiResult.ApiMsgRes = dataObj.GResProc?.DMsgRes;
                }

                // 2. Extracción desde el nodo 'status' (Soporta JSON plano: status.message)
                if (parsed.Status?.Message != null)
                {
                    // Each source only fills values still null, so the order is: xProtFe, the
                    // element's gResProc, status.message, then the root fields. The message may be
                    // an object with dCodRes and dMsgRes, or a plain value used as message text.
                    JToken statusMsg = parsed.Status.Message;
                    if (statusMsg.Type == JTokenType.Object)
                    {
                        if (apiResult.ApiCodRes == null) apiResult.ApiCodRes = statusMsg["dCodRes"]?.ToString();
                        if (apiResult.ApiMsgRes == null) apiResult.ApiMsgRes = statusMsg["dMsgRes"]?.ToString();
                    }
                    else
                    {
                        if (apiResult.ApiMsgRes == null) apiResult.ApiMsgRes = statusMsg.ToString();
                    }
                }

                // 3. Extracción desde propiedades planas de la raíz
                if (apiResult.ApiCodRes == null) apiResult.ApiCodRes = parsed.DCodRes;
                if (apiResult.ApiMsgRes == null) apiResult.ApiMsgRes = parsed.DMsgRes;

                // 4. Si no hay XML, parsear error hacendario del array 'errors'
                if (string.IsNullOrWhiteSpace(apiResult.ApiXml))
                {
                    // May add business errors, which makes the caller return them instead of the
                    // accepted-without-XML branch.
                    MapErrors(body, apiResult);
                }

                return apiResult;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is OperationCanceledException)
            {
                // TaskCanceledException se trata como timeout de transporte y muy posiblemente no hubo conexión TCP válida
                apiResult.HasInternet = false;
                // Also catches cancellation by the caller's own token, which is treated like a
                // timeout and leads to contingency signing.
                apiResult.IsTechnicalFailure = true;
                apiResult.RawBody = "Fallo de transporte: " + ex.Message;
                return apiResult;
            }
            catch (Exception ex)
            {
                // Any other exception, for example bad JSON in a success body, assumes the
                // connection was made.
                apiResult.HasInternet = true;
                apiResult.IsTechnicalFailure = true;
                apiResult.RawBody = "Error interno: " + ex.Message;
                return apiResult;
            }
        }

        /// <summary>
        /// The errors array wins over status.message. Error items do not set ApiCodRes or
        /// ApiMsgRes, while a status message fills them only where they are still null. Any parse
        /// failure is swallowed and leaves the target unchanged.
        /// </summary>
        private void MapErrors(string body, ApiSendResult target)
        {
            try
            {
                var err = JsonConvert.DeserializeObject<RalbevelResponse>(body);
                if (err?.Errors != null)
                {
                    foreach (var e in err.Errors)
                        target.BusinessErrors.Add(new ApiErrorItem { CodRes = e.DCodRes ?? "", MsgRes = e.DMsgRes ?? "" });
                }
                else if (err?.Status?.Message != null)
                {
                    JToken status = err.Status.Message;
                    string code = status.Type == JTokenType.Object ? status["dCodRes"]?.ToString() ?? "" : "";
                    // Example: a plain string status gives an empty code and the string as
                    // message, and is still added.
                    string msg = status.Type == JTokenType.Object ? status["dMsgRes"]?.ToString() ?? "" : status.ToString();

                    // A status with both code and message empty adds nothing.
                    if (!string.IsNullOrEmpty(code) || !string.IsNullOrEmpty(msg))
                    {
                        target.BusinessErrors.Add(new ApiErrorItem { CodRes = code, MsgRes = msg });
                        if (target.ApiCodRes == null) target.ApiCodRes = code;
                        if (target.ApiMsgRes == null) target.ApiMsgRes = msg;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads headers only and returns true for any status code. It returns false on any
        /// exception, including a malformed URL, the ProbeTimeoutSeconds timeout or cancellation by
        /// the caller.
        /// </summary>
        private async Task<bool> CheckProbeConnectivityAsync(string url, CancellationToken ct)
        {
            try
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                cts.CancelAfter(TimeSpan.FromSeconds(_orchOptions.ProbeTimeoutSeconds));

                using var request = new HttpRequestMessage(HttpMethod.Head, url);
                using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token).ConfigureAwait(false);

                return true;
            }
            catch { return false; }
        }

        // ── Helpers Estáticos ──

        private static bool IsGrupoConsumidor(string t) => t == "02" || t == "04";

        /// <summary>
        /// Pads but never truncates: " 1 " becomes "01" and "123" stays "123", which is not in the
        /// consumer group and so goes online.
        /// </summary>
        private static string TipoRecDisplay(string r) => (r ?? "").Trim().PadLeft(2, '0');

        /// <summary>
        /// Matches exact two-digit codes, so it relies on input already normalized by
        /// TipoRecDisplay.
        /// </summary>
        private static string TipoRecDescripcion(string t)
        {
            switch (t) { case "01": return "Contribuyente"; case "02": return "Consumidor final"; case "03": return "Gobierno"; case "04": return "Extranjero"; default: return "Desconocido"; }
        }

        /// <summary>
        /// Trims its input first, unlike TipoRecDescripcion.
        /// </summary>
        private static string TipoEmisionDescripcion(string t)
        {
            switch ((t ?? "").Trim()) { case "01": return "Previa normal"; case "02": return "Previa contingencia"; case "03": return "Posterior normal"; case "04": return "Posterior contingencia"; default: return "Desconocido"; }
        }

        // ════════════════════════════════════════════════════════════════════════════
        //  MODELOS INTERNOS DE RESPUESTA
        // ════════════════════════════════════════════════════════════════════════════

        public sealed class ApiErrorItem
        {
            public string CodRes { get; set; } = "";
            public string MsgRes { get; set; } = "";
        }

        /// <summary>
        /// Caller-facing outcome. CodRes and MsgRes hold the final verdict, while the other members
        /// record the path taken and its diagnostics.
        /// </summary>
        public sealed class OrchestratorResult
        {
            public string TipoRec { get; set; } = "";
            public string TipoRecDesc { get; set; } = "";
            public string TipoEmision { get; set; } = "";
            public string TipoEmisionDesc { get; set; } = "";
            public string Modo { get; set; } = "";
            /// <summary>
            /// Null when no network attempt was made, as on the local path.
            /// </summary>
            public bool? HasInternet { get; set; }
            /// <summary>
            /// Defaults to true, so XsdValidated tells apart a passed validation from one that
            /// never ran.
            /// </summary>
            public bool XsdOk { get; set; } = true;
            public bool XsdValidated { get; set; }
            public string XsdMessage { get; set; }
            public List<string> XsdErrors { get; set; } = new List<string>();
            public string Xml { get; set; } = "";
            public string UrlCufe { get; set; } = "";
            public string CodRes { get; set; } = "";
            public string MsgRes { get; set; } = "";
            public string ProtAut { get; set; }
            public List<ApiErrorItem> ApiErrors { get; set; } = new List<ApiErrorItem>();
            public string ApiErrorRaw { get; set; }
            public string TechnicalDetail { get; set; }
            public string FailureChain { get; set; }
            /// <summary>
            /// Set only when the API returned an authorization protocol but no XML.
            /// </summary>
            public bool IsAmbiguousSuccess { get; set; }
            internal bool ContingenciaAutomatica { get; set; }
        }

        /// <summary>
        /// Internal outcome of one online send. IsTechnicalFailure, a non-empty BusinessErrors and
        /// Sent are checked in that order by the caller.
        /// </summary>
        private sealed class ApiSendResult
        {
            public bool Sent { get; set; }
            public bool? HasInternet { get; set; }
            public string ApiXml { get; set; }
            public string ApiUrlCufe { get; set; }
            public string ApiProtAut { get; set; }
            public string ApiMsgRes { get; set; }
            public string ApiCodRes { get; set; }
            public string RawBody { get; set; }
            public bool IsTechnicalFailure { get; set; }
            public bool UserCancelled { get; set; }
            public List<ApiErrorItem> BusinessErrors { get; set; } = new List<ApiErrorItem>();
        }

        /// <summary>
        /// Clase base para la respuesta del servicio Ralbevel.
        /// Permite manejar respuestas exitosas mediante la propiedad 'data'
        /// o extraer diagnósticos mediante el mapeo directo de propiedades planas y de la lista 'errors'.
        /// </summary>
        private class RalbevelResponse
        {
            /// <summary>
            /// No JsonProperty is needed: Newtonsoft matches member names case-insensitively, so
            /// "data", "status" and "errors" bind.
            /// </summary>
            public List<RalbevelData> Data { get; set; }

            [JsonProperty("urlCufe")]
            public string UrlCufe { get; set; }

            [JsonProperty("dCodRes")]
            public string DCodRes { get; set; }

            [JsonProperty("dMsgRes")]
            public string DMsgRes { get; set; }

            public RalbevelStatus Status { get; set; }

            public List<RalbevelError> Errors { get; set; }
        }

        /// <summary>
        /// Estructura de datos del elemento en el array 'data'.
        /// Centraliza la información del XML de respuesta, el CUFE y la estructura de autorización en 'xProtFe'.
        /// </summary>
        private class RalbevelData
        {
            /// <summary>
            /// Binds to the loteFE array by the same case-insensitive match.
            /// </summary>
            public List<RalbevelLoteFE> LoteFE { get; set; }

            [JsonProperty("urlCufe")]
            public string UrlCufe { get; set; }

            [JsonProperty("gResProc")]
            public RalbevelError GResProc { get; set; }

            [JsonProperty("xProtFe")]
            public List<RalbevelXProt> XProtFe { get; set; }
        }

        /// <summary>
        /// Representa un comprobante individual dentro del lote devuelto por el servicio.
        /// </summary>
        private class RalbevelLoteFE
        {
            /// <summary>
            /// Representación en texto plano del Documento Electrónico (dFE).
            /// </summary>
            public string Xml { get; set; }
        }

        /// <summary>
        /// Elemento del nodo xProtFe que contiene la respuesta de autorización.
        /// </summary>
        private class RalbevelXProt
        {
            public RalbevelRProt RProtFe { get; set; }
        }

        /// <summary>
        /// Nodo intermedio de la respuesta que contiene el encapsulado real del protocolo de autorización.
        /// </summary>
        private class RalbevelRProt
        {
            public RalbevelGInf GInfProt { get; set; }
        }

        /// <summary>
        /// Información detallada de la autorización del CUFE.
        /// Contiene el protocolo de autorización y el resultado del procesamiento.
        /// </summary>
        private class RalbevelGInf
        {
            /// <summary>Número del protocolo de autorización.</summary>
            [JsonProperty("dProtAut")]
            public string DProtAut { get; set; }

            /// <summary>Resultado del procesamiento con dCodRes y dMsgRes.</summary>
            [JsonProperty("gResProc")]
            public RalbevelError GResProc { get; set; }
        }

        /// <summary>
        /// Nodo 'status' de la respuesta con su mensaje.
        /// </summary>
        private class RalbevelStatus
        {
            /// <summary>
            /// Kept as a JToken because the message may arrive as an object or as a plain value.
            /// </summary>
            public JToken Message { get; set; }
        }

        /// <summary>
        /// Reused for both gResProc nodes and the items of the errors array.
        /// </summary>
        private class RalbevelError
        {
            [JsonProperty("dCodRes")]
            public string DCodRes { get; set; }

            [JsonProperty("dMsgRes")]
            public string DMsgRes { get; set; }
        }
    }
}
