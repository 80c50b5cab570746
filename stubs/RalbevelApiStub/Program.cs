// Stand-in de la API de Ralbevel (APIM, POST RalbevelApi:EndpointGrupoContribuyente) que llama FacturaOrchestrator.
// Revisa las llaves api-key / ocp-apim-subscription-key, firma el rFE con el PACMethods del proyecto y responde
// data[0].LoteFE[0].Xml, urlCufe y xProtFe[0].rProtFe.gInfProt (dProtAut y gResProc 0260), o 400 con errors.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using SYRERA.PAC.Core;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models.FEModels;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
// appsettings.json es el de 003_part (lo que lee PACMethods); ralbevelstub.json trae las llaves; el entorno y la linea de comandos mandan
builder.Configuration.AddJsonFile("ralbevelstub.json").AddEnvironmentVariables().AddCommandLine(args);
var app = builder.Build();
IConfiguration config = app.Configuration;

IPACMethods pac = new PACMethods(config);

// Certificado de firma del stand-in: autofirmado, creado al arrancar
X509Certificate2 certificado;
using (RSA rsa = RSA.Create(2048))
{
    var solicitud = new CertificateRequest("CN=RALBEVEL API STUB", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    using X509Certificate2 autofirmado = solicitud.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
    certificado = X509CertificateLoader.LoadPkcs12(autofirmado.Export(X509ContentType.Pfx, ""), "");
}

app.MapPost(config["RalbevelApi:EndpointGrupoContribuyente"], async (HttpRequest request) =>
{
    string apiKey = request.Headers["api-key"];
    string subscriptionKey = request.Headers["ocp-apim-subscription-key"];
    bool suscripcionFueraDeServicio = subscriptionKey == config["RalbevelStub:SubscriptionKeyFueraDeServicio"];
    if (apiKey != config["RalbevelStub:ApiKey"] || (subscriptionKey != config["RalbevelStub:SubscriptionKey"] && !suscripcionFueraDeServicio))
        return Results.Text(JsonConvert.SerializeObject(new { statusCode = 401, message = "Acceso denegado: api-key u ocp-apim-subscription-key inválida." }), "application/json", statusCode: 401);

    // Suscripcion cuyo backend se declara caido: APIM responde 503 (camino de contingencia del orquestador)
    if (suscripcionFueraDeServicio)
        return Results.Text(JsonConvert.SerializeObject(new { statusCode = 503, message = "Servicio no disponible." }), "application/json", statusCode: 503);

    string body = await new StreamReader(request.Body).ReadToEndAsync();
    EBillModel data = JsonConvert.DeserializeObject<EBillModel>(body);

    PACResponse firmado = pac.generarxFe(data, certificado, config["RalbevelStub:SecretJWT"]);
    if (firmado.gResProc != null && firmado.gResProc.Count > 0)
        return Results.Text(JsonConvert.SerializeObject(new { errors = firmado.gResProc }), "application/json", statusCode: 400);

    // Protocolo de autorizacion del PAC: dProtAut = RUC del PAC + fecha y hora de proceso, gResProc 0260
    EBillResponseToXMLModel protocolo = pac.xmlResponseFormatToDGI(data, firmado.cufe);
    var respuesta = new
    {
        data = new[]
        {
            new
            {
                LoteFE = new[] { new { Xml = firmado.data } },
                urlCufe = firmado.urlCufe,
                xProtFe = protocolo.retRecepFormat.rRetEnviFe.xProtFe,
            }
        }
    };
    return Results.Text(JsonConvert.SerializeObject(respuesta), "application/json", statusCode: 200);
});

app.Run();
