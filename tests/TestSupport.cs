/*
 * Supplies configuration, a certificate and sample invoices for the tests. Config layers in-memory
 * values over appsettings.json from the output folder. Certificate makes a new self-signed key
 * pair on each call, and the invoice helpers read data/<name>.json as text or as an EBillModel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using SYRERA.PAC.Models.FEModels;

namespace TorroNia.Tests
{
    /// <summary>
    /// Ayudas de las pruebas: la configuracion que trae el programa, un certificado de prueba y las facturas de ejemplo.
    /// </summary>
    public static class TestSupport
    {
        public const string SecretJwt = "clave-secreta-jwt-de-pruebas-0123456789";
        public const string PfxPassword = "pfx-pruebas";

        public static IConfiguration Config(Dictionary<string, string> extra = null)
        {
            var values = new Dictionary<string, string>
            {
                ["QRcode:Web"] = "https://dgi-fep-test.mef.gob.pa:40001/Consultas/FacturasPorQR?chFE=",
            };
            // In-memory values are added last, so they override appsettings.json; an extra entry
            // with the QRcode:Web key replaces the default above.
            if (extra != null)
                foreach (var kv in extra) values[kv.Key] = kv.Value;

            return new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .AddInMemoryCollection(values)
                .Build();
        }

        public static X509Certificate2 Certificate()
        {
            using RSA rsa = RSA.Create(2048);
            // Each call creates a new 2048-bit RSA key, so two calls never return the same
            // certificate. Validity starts one day back, so a certificate made just now is already
            // valid.
            var request = new CertificateRequest("CN=DORTADEX TECH PRUEBAS", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            // Round-trips through PFX and reloads with Exportable, so callers can export the key
            // again, as the orchestrator and program tests do, after the temporary certificate is
            // disposed.
            return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx, PfxPassword), PfxPassword, X509KeyStorageFlags.Exportable);
        }

        public static string InvoiceJson(string name)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", name + ".json"));
        }

        public static EBillModel Invoice(string name)
        {
            return JsonConvert.DeserializeObject<EBillModel>(InvoiceJson(name));
        }
    }
}
