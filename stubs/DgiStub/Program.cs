// Stand-in de los servicios web SOAP de la DGI de Panama: reemplaza la recepcion (FeRecepFE), la consulta (FeConsFE),
// la descarga (FeDescFE), la consulta de RUC (ConsRucDV y FeConsLoteRuc), el codigo de seguridad QR (FeConsCodSegQR)
// y los eventos (FeRecepEvento) que llama PACMethods. Las respuestas se calculan de la solicitud: las facturas recibidas
// se guardan en memoria por CUFE y los RUC salen de contribuyentes.csv.
// Arranque: dotnet DgiStub.dll --urls http://127.0.0.1:5081
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

XNamespace fep = "http://dgi-fep.mef.gob.pa";
var facturas = new ConcurrentDictionary<string, Factura>();
var contribuyentes = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "contribuyentes.csv"))
    .Where(l => !l.StartsWith("#") && l.Trim() != "").Select(l => l.Split(';')).ToDictionary(c => c[0] + "|" + c[1]);
long secuencia = 0;

var app = WebApplication.Create(args);

// Recepcion de la FE autorizada por el PAC (rEnviFeDGI: rFE + rProtFe del PAC)
app.MapPost("/ws/40091/FeRecepFE", async (HttpRequest req) =>
{
    var (sobre, envi) = await Leer(req);
    // la DGI tarda en procesar: un cliente con 0.3 s de espera (feRecepFEDGIAsyncErrorTimeOut) vence antes
    await Task.Delay(1000);
    XElement rfe = envi.Element(fep + "rFE"), prot = envi.Element(fep + "rProtFe");
    string cufe = Cufe(rfe.Element(fep + "dId").Value);
    facturas[cufe] = new Factura(rfe, prot);
    return Responder(sobre, "feRecepFEResult", new XElement(fep + "rRetEnviFeDGI", Cabecera(fep, envi),
        Resultado(fep, "0920", "Factura recibida con éxito"),
        new XElement(fep + "xProtFe", new XElement(fep + "rProtFe",
            new XElement(fep + "dCufe", "FE" + cufe),
            new XElement(fep + "gInfProt", new XElement(fep + "dVerForm", "1.00"),
                new XElement(fep + "gInfRecep",
                    new XElement(fep + "iAmb", envi.Element(fep + "iAmb")?.Value),
                    new XElement(fep + "dVerApl", "1.00"),
                    new XElement(fep + "dCUFE", "FE" + cufe),
                    new XElement(fep + "dFecRecpDGI", Ahora()),
                    new XElement(fep + "dProtAut", prot?.Descendants(fep + "dProtAut").FirstOrDefault()?.Value)))))));
});

// Consulta de una FE por CUFE
app.MapPost("/ws/FeConsFE", async (HttpRequest req) =>
{
    var (sobre, envi) = await Leer(req);
    XNamespace ns = envi.Name.Namespace;
    facturas.TryGetValue(Cufe(Valor(envi, "dCufe")), out Factura f);
    return Responder(sobre, "feConsFEResult", new XElement(ns + "rRetConsFe", Cabecera(ns, envi),
        f == null ? Resultado(ns, "0420", "No existe CUFE") : Resultado(ns, "0422", "Consulta de CUFE exitosa"),
        f == null ? null : new XElement(ns + "dCUFEAut", f.RFE.Element(fep + "dId").Value),
        f == null ? null : Contenido(ns, f)));
});

// Descarga de las FE recibidas, filtradas por RUC del emisor y del receptor y por fecha de emision
app.MapPost("/ws/FeDescFE", async (HttpRequest req) =>
{
    var (sobre, envi) = await Leer(req);
    XNamespace ns = envi.Name.Namespace;
    string rucEmi = envi.Element(ns + "gRucEmi")?.Element(ns + "dRuc")?.Value, rucRec = envi.Element(ns + "gRucRec")?.Element(ns + "dRuc")?.Value;
    string desde = Valor(envi, "dFechaEmDesde"), hasta = Valor(envi, "dFechaEmHasta");
    var lista = facturas.Values.Where(f =>
    {
        XElement gen = f.RFE.Element(fep + "gDGen");
        DateTimeOffset fecha = DateTimeOffset.Parse(gen.Element(fep + "dFechaEm").Value);
        return (rucEmi == null || gen.Descendants(fep + "gRucEmi").Elements(fep + "dRuc").Any(r => r.Value == rucEmi))
            && (rucRec == null || gen.Descendants(fep + "gRucRec").Elements(fep + "dRuc").Any(r => r.Value == rucRec))
            && (desde == "" || fecha >= DateTimeOffset.Parse(desde)) && (hasta == "" || fecha <= DateTimeOffset.Parse(hasta));
    }).ToList();
    // codigos 0430/0431: propios del stand-in
    return Responder(sobre, "feDescFEResult", new XElement(ns + "rRetDescFe", Cabecera(ns, envi),
        lista.Count > 0 ? Resultado(ns, "0430", "Descarga de documentos exitosa") : Resultado(ns, "0431", "No existen documentos para los filtros indicados"),
        new XElement(ns + "dPag", Valor(envi, "dPag")),
        new XElement(ns + "dTotPag", lista.Count > 0 ? 1 : 0),
        new XElement(ns + "dTotdoc", lista.Count),
        lista.Select(f => Contenido(ns, f))));
});

// Consulta de un RUC y su DV
app.MapPost("/ws/ConsRucDV", async (HttpRequest req) =>
{
    var (sobre, envi) = await Leer(req);
    XNamespace ns = envi.Name.Namespace;
    contribuyentes.TryGetValue(Valor(envi, "dRuc") + "|" + Valor(envi, "dTipoRuc"), out string[] c);
    return Responder(sobre, "consRucDVResult", new XElement(ns + "rRetConsRucDV", Cabecera(ns, envi),
        c == null ? Resultado(ns, "0640", "RUC no encontrado") : Resultado(ns, "0680", "Contribuyente existente"),
        c == null ? null : RucDV(ns, c)));
});

// Consulta de RUC por lote (xRucDV y xResRucDV van como CDATA)
app.MapPost("/ws/FeConsLoteRuc", async (HttpRequest req) =>
{
    var (sobre, envi) = await Leer(req);
    XNamespace ns = envi.Name.Namespace;
    var res = new XElement("rResRucDV", XElement.Parse(Valor(envi, "xRucDV")).Elements("gRucDV").Select(g =>
    {
        contribuyentes.TryGetValue(g.Element("dRuc").Value + "|" + g.Element("dTipoRuc").Value, out string[] c);
        return c == null
            ? new XElement("gResRucDV", g.Element("dRuc"), g.Element("dTipoRuc"), Resultado(XNamespace.None, "0723", "RUC no encontrado"))
            : new XElement("gResRucDV", RucDV(XNamespace.None, c).Elements(), Resultado(XNamespace.None, "0724", "RUC existente"));
    }));
    return Responder(sobre, "feConsLoteRucResult", new XElement(ns + "rRetConsLoteRucDV", Cabecera(ns, envi),
        Resultado(ns, "0720", "Lote RUC recibido con éxito"),
        new XElement(ns + "xResRucDV", new XCData(res.ToString(SaveOptions.DisableFormatting)))));
});

// Codigo de seguridad QR del contribuyente: derivado del RUC y su DV
app.MapPost("/ws/FeConsCodSegQR", async (HttpRequest req) =>
{
    var (sobre, envi) = await Leer(req);
    XNamespace ns = envi.Name.Namespace;
    string ruc = Valor(envi, "dRuc"), dv = Valor(envi, "dDV");
    contribuyentes.TryGetValue(ruc + "|" + Valor(envi, "dTipoRuc"), out string[] c);
    bool valido = c != null && c[2] == dv;
    // 0821: codigo entregado; 0825: propio del stand-in para RUC o DV desconocidos
    return Responder(sobre, "feConsCodSegQRResult", new XElement(ns + "rRetConsCodSegQR", Cabecera(ns, envi),
        valido ? Resultado(ns, "0821", "Código de seguridad QR entregado") : Resultado(ns, "0825", "RUC o DV no registrado"),
        valido ? new XElement(ns + "gResRucDV", new XElement(ns + "dRuc", ruc), new XElement(ns + "dNomb", c[3]),
            new XElement(ns + "dCodSegQR", Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(ruc + "|" + dv)))[..32])) : null));
});

// Eventos (anulacion iTipoEv 2, manifiesto de recepcion iTipoEv 1) contra las FE recibidas
app.MapPost("/ws/FeRecepEvento", async (HttpRequest req) =>
{
    var (sobre, envi) = await Leer(req);
    XElement evento = envi.Element(fep + "xEvento").Elements().First();
    string cufe = Cufe(evento.Descendants(fep + "dCufe").First().Value);
    bool conocida = facturas.ContainsKey(cufe);
    return Responder(sobre, "feRecepEventoResult", new XElement(fep + "rRetEnviEventoFe", Cabecera(fep, envi),
        conocida ? Resultado(fep, "0600", "Evento registrado con éxito") : Resultado(fep, "0420", "No existe CUFE"),
        conocida ? new XElement(fep + "rProtEv", new XElement(fep + "dCufe", "FE" + cufe), new XElement(fep + "iTipoEv", Valor(envi, "iTipoEv")),
            new XElement(fep + "dProtAut", DateTime.Now.ToString("yyyyMMddHHmmss") + Interlocked.Increment(ref secuencia).ToString("D6"))) : null));
});

app.Run();

// Lee el sobre SOAP y devuelve el documento que viene dentro de feDatosMsg
static async Task<(XElement, XElement)> Leer(HttpRequest req)
{
    XElement sobre = XElement.Parse(await new StreamReader(req.Body).ReadToEndAsync());
    XElement datos = sobre.Elements().First(e => e.Name.LocalName == "Body").Elements().First();
    return (new XElement(sobre.Name, new XElement(datos.Name)), datos.Elements().First());
}

// Sobre de respuesta en el mismo espacio de nombres SOAP y del mensaje que la solicitud
static IResult Responder(XElement sobre, string resultado, XElement documento)
{
    XNamespace soap = sobre.Name.Namespace, msg = sobre.Elements().First().Name.Namespace;
    var respuesta = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "env", soap.NamespaceName),
        new XElement(soap + "Body", new XElement(msg + resultado, documento)));
    return Results.Content(respuesta.ToString(SaveOptions.DisableFormatting), "application/soap+xml; charset=utf-8");
}

static XElement[] Cabecera(XNamespace ns, XElement envi) => new[]
{
    new XElement(ns + "dVerForm", "1.00"), new XElement(ns + "dId", envi.Element(envi.Name.Namespace + "dId")?.Value),
    new XElement(ns + "iAmb", envi.Element(envi.Name.Namespace + "iAmb")?.Value), new XElement(ns + "dVerApl", "1.00"),
    new XElement(ns + "dFecProc", Ahora())
};

static XElement Resultado(XNamespace ns, string codigo, string mensaje) =>
    new XElement(ns + "gResProc", new XElement(ns + "dCodRes", codigo), new XElement(ns + "dMsgRes", mensaje));

static XElement RucDV(XNamespace ns, string[] c) => new XElement(ns + "gResRucDV",
    new XElement(ns + "dRuc", c[0]), new XElement(ns + "dTipoRuc", c[1]), new XElement(ns + "dNomb", c[3]),
    new XElement(ns + "dDV", c[2]), new XElement(ns + "iAfilFE", c[4] == "S" ? "RUC afiliado al SFE" : "RUC no afiliado al SFE"));

// Contenido de una FE recibida: el rFE y la autorizacion del PAC tal como llegaron
static XElement Contenido(XNamespace ns, Factura f) => new XElement(ns + "xContenFE", new XElement(f.RFE.Name.Namespace + "rContFe", f.RFE, f.RProtFe));

static string Valor(XElement envi, string nombre) => envi.Element(envi.Name.Namespace + nombre)?.Value ?? "";

static string Cufe(string dId) => dId.StartsWith("FE") ? dId.Substring(2) : dId;

static string Ahora() => DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(-5)).ToString("yyyy-MM-ddTHH:mm:sszzz");

record Factura(XElement RFE, XElement RProtFe);
