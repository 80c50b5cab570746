/*
 * Runs the built program as a separate dotnet process in a fresh working folder, with its rows
 * prepared in MariaDB. It then checks what the program left in operacion_fe, in its files and in
 * its console output. Prepare lays out the folder, INI, certificate, invoice and rows, Start
 * launches the program and collects its output, and Row reads the result, so tests call them in
 * that order. Each test uses its own station number, which keys both the rows and the operation id
 * 9000 plus that number, so tests do not read each other's results. TORRONIA_TEST_DB overrides the
 * connection string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using MySqlConnector;
using Xunit;

namespace TorroNia.Tests
{
    /// <summary>
    /// TorroNia arrancado como lo arranca el punto de venta, contra la MariaDB que levanta .ci/run (stubs/pos/db-setup.sql).
    /// </summary>
    public class TorroNiaProgramTests
    {
        /// <summary>
        /// Written as suc_id in every row and passed as the first program argument.
        /// </summary>
        private const int Suc = 90;
        private static readonly string Db = Environment.GetEnvironmentVariable("TORRONIA_TEST_DB")
            ?? "Server=127.0.0.1;Port=3306;Uid=torronia;Pwd=torronia;Database=welvoria";

        private sealed class Run
        {
            public int Est;
            public string Dir;
            /// <summary>
            /// On a non-Windows host the backslash is no separator and the string is not rooted, so
            /// Path.Combine makes the whole string one folder name inside Dir.
            /// </summary>
            public string BinDir => Path.Combine(Dir, "C:\\WELVORIA\\InHyper_Bin");
            /// <summary>
            /// Likewise the INI becomes one file inside BinDir, named with the whole Windows path.
            /// </summary>
            public string Ini => Path.Combine(BinDir, "C:\\WELVORIA\\data\\Config_estac.ini");
            public string Output;
        }

        /// <summary>
        /// Carpeta de trabajo (rutas de Windows como nombres), INI, firma.pfx, factura, credenciales y fila de operacion_fe_par.
        /// </summary>
        private static Run Prepare(int est, string invoice = "factura_consumidor", string apiKey = "api-key-pruebas", string jwt = TestSupport.SecretJwt, Func<string, string> edit = null)
        {
            var run = new Run { Est = est, Dir = Directory.CreateTempSubdirectory("torronia").FullName };
            Directory.CreateDirectory(run.BinDir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(run.BinDir, "appsettings.json"));
            // CHOICE_AMBIENT lines are dropped from the copied INI, so the first test can check
            // that the program writes CHOICE_AMBIENT=1 back.
            File.WriteAllLines(run.Ini, Array.FindAll(File.ReadAllLines(Path.Combine(StubProcess.SolutionRoot, "003_part", "data", "Config_estac.ini")),
                l => !l.StartsWith("CHOICE_AMBIENT")));
            File.WriteAllBytes(Path.Combine(run.BinDir, "firma.pfx"), TestSupport.Certificate().Export(X509ContentType.Pfx, TestSupport.PfxPassword));
            // edit defaults to the identity; a test passes one to change the invoice JSON before
            // the program reads it.
            File.WriteAllText(Path.Combine(run.BinDir, "factura.json"), (edit ?? (j => j))(TestSupport.InvoiceJson(invoice)));

            using var conn = new MySqlConnection(Db);
            conn.Open();
            Execute(conn, File.ReadAllText(Path.Combine(StubProcess.SolutionRoot, "003_part", "sql", "estaciones_global_conf.sql")));
            // REPLACE overwrites an existing row with the same key instead of failing, so reruns
            // start from these values; an empty apiKey or jwt is how the guard tests blank a
            // credential.
            Execute(conn, $"REPLACE INTO estaciones_global_conf VALUES ({Suc}, {est}, '{TestSupport.PfxPassword}', '{jwt}', '{apiKey}', 'suscripcion-pruebas')");
            // For station 3 this writes op_id_esp and op_id_fin 9003 and op_id_rel T-3, and points
            // the program at factura.json.
            Execute(conn, $"REPLACE INTO operacion_fe_par (suc_id, e_id, op_fecha, flag_debug, op_id_esp, op_id_fin, op_tip_op, op_id_rel, file_json) " +
                          $"VALUES ({Suc}, {est}, NOW(), 1, '{9000 + est}', '{9000 + est}', 'FA', 'T-{est}', 'factura.json')");
            // Clears any result of an earlier run, so Row can only find what this run writes;
            // database errors here are ignored.
            Execute(conn, $"DELETE FROM operacion_fe WHERE op_id_esp = {9000 + est}", ignoreErrors: true);
            return run;
        }

        private static void Execute(MySqlConnection conn, string sql, bool ignoreErrors = false)
        {
            // With ignoreErrors only a MySqlException is swallowed; any other exception still
            // fails the test.
            try { new MySqlCommand(sql, conn).ExecuteNonQuery(); }
            catch (MySqlException) when (ignoreErrors) { }
        }

        private static Run Start(Run run, string baseUrl = "http://127.0.0.1:5089", params string[] args)
        {
            // Unlike StubProcess, this check matches "Release" anywhere in the path.
            string configuration = AppContext.BaseDirectory.Contains("Release") ? "Release" : "Debug";
            var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = run.Dir, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, UseShellExecute = false };
            psi.ArgumentList.Add(Path.Combine(StubProcess.SolutionRoot, "003_part", "bin", configuration, "net10.0", "TorroNia.dll"));
            // An empty args array means the default three arguments: Suc, the station and a fixed
            // third value. The guard tests pass their own to trip the argument checks.
            foreach (var a in args.Length > 0 ? args : new[] { Suc.ToString(), run.Est.ToString(), "DORTADEX-TECH" }) psi.ArgumentList.Add(a);
            // The double underscore maps to the RalbevelApi:BaseUrl key in .NET environment
            // configuration; the default port 5089 is one where these tests start no stub.
            psi.Environment["RalbevelApi__BaseUrl"] = baseUrl;
            using var process = Process.Start(psi);
            // Stderr is read asynchronously while stdout is read to the end, so neither pipe can
            // fill and block the program.
            var stderr = process.StandardError.ReadToEndAsync();
            run.Output = process.StandardOutput.ReadToEnd();
            // Output is read before this wait, so a program that hangs blocks at ReadToEnd and
            // never reaches the two-minute timeout.
            Assert.True(process.WaitForExit(120000), "TorroNia no termino");
            run.Output += stderr.Result;
            return run;
        }

        private static MySqlDataReader Row(MySqlConnection conn, Run run)
        {
            var reader = new MySqlCommand($"SELECT * FROM operacion_fe WHERE op_id_esp = {9000 + run.Est}", conn).ExecuteReader();
            // The failure message carries the program output, to show why no row was written.
            Assert.True(reader.Read(), "sin fila en operacion_fe\n" + run.Output);
            return reader;
        }

        // P1: consumidor final firmado localmente; CHOICE_AMBIENT ausente se escribe como 1
        [Fact]
        public void ConsumidorFinal_SignedLocally_StoredWithXmlFileAndLog()
        {
            var run = Start(Prepare(1));

            using var conn = new MySqlConnection(Db);
            conn.Open();
            using var row = Row(conn, run);
            Assert.Equal("0000", row["fe_codigo"]);
            string cufe = (string)row["fe_cufe"];
            Assert.StartsWith("FE", cufe);
            string xmlFile = Path.Combine(run.BinDir, "C:\\WELVORIA\\XML\\" + cufe + ".xml");
            // The XML file named after the CUFE must declare iTpEmis 03, the emission type
            // expected for local signing.
            Assert.Equal("03", XDocument.Load(xmlFile).Root.Element(XName.Get("gDGen", "http://dgi-fep.mef.gob.pa")).Element(XName.Get("iTpEmis", "http://dgi-fep.mef.gob.pa")).Value);
            Assert.Contains(cufe, File.ReadAllText(Path.Combine(run.BinDir, "C:\\WELVORIA\\tmp\\hyper_fe.log")));
            Assert.Contains("CHOICE_AMBIENT=1", File.ReadAllText(run.Ini));
        }

        // P3: contribuyente sin API alcanzable: contingencia automatica con la causa guardada
        [Fact]
        public void Contribuyente_ApiUnreachable_Contingency()
        {
            // Uses the default base URL, so the API cannot be reached and the program must fall
            // back to contingency.
            var run = Start(Prepare(3, "factura_contribuyente"));

            using var conn = new MySqlConnection(Db);
            conn.Open();
            using var row = Row(conn, run);
            Assert.Equal("0000", row["fe_codigo"]);
            Assert.Contains("Fallo de transporte", (string)row["fe_api_err_decr"]);
            Assert.Contains("<iTpEmis>02</iTpEmis>", (string)row["fe_xml"]);
            Assert.Contains("<dMotCont>", (string)row["fe_xml"]);
        }

        // P4: la API rechaza la factura: se guardan sus codigos y su mensaje, sin XML
        [Fact]
        public void Contribuyente_ApiRejects_StoresApiCodes()
        {
            // Started explicitly because this is the only program test that points the program at
            // port 5082.
            StubProcess.Ensure("RalbevelApiStub", 5082);
            var run = Start(Prepare(4, "factura_contribuyente", edit: j => j.Replace("\"dVTot\": \"10.70\"", "\"dVTot\": \"99.99\"")), "http://127.0.0.1:5082");

            using var conn = new MySqlConnection(Db);
            conn.Open();
            using var row = Row(conn, run);
            Assert.Equal("2507", row["fe_codigo"]);
            Assert.Contains("dVTot", (string)row["fe_mensaje"]);
            Assert.Contains("2507", (string)row["fe_api_err_code"]);
            // A rejected invoice must leave fe_xml as database NULL, not an empty string.
            Assert.Equal(DBNull.Value, row["fe_xml"]);
        }

        // P5: cada guarda termina la ejecucion con su mensaje
        [Theory]
        [InlineData(11, "args", "PARAMETROS REQUERIDOS")]
        [InlineData(12, "tercero", "ERROR DE PARAMETROS")]
        [InlineData(13, "ini", "SE EXISTE ARCHIVO DE CONFIGURACION")]
        [InlineData(14, "jwt", "keyUid, secretJWT empty")]
        [InlineData(15, "apikey", "Api_ApiKey, Api_SubscriptionKey empty")]
        [InlineData(16, "json", "ARCHIVO JSON: factura.json, NO EXISTE")]
        [InlineData(17, "pfx", "firma.pfx, NO EXISTE")]
        public void Guards_EndTheRunWithTheirMessage(int est, string guard, string message)
        {
            // Each row blanks or deletes one input, so the run stops at that guard while every
            // other input stays valid.
            var run = Prepare(est, apiKey: guard == "apikey" ? "" : "api-key-pruebas", jwt: guard == "jwt" ? "" : TestSupport.SecretJwt);
            if (guard == "ini") File.Delete(run.Ini);
            if (guard == "json") File.Delete(Path.Combine(run.BinDir, "factura.json"));
            if (guard == "pfx") File.Delete(Path.Combine(run.BinDir, "firma.pfx"));
            string[] args = guard == "args" ? new[] { "1", "1" } : guard == "tercero" ? new[] { "1", "1", "OTRO" } : new string[0];

            Start(run, args: args);

            // Only the output is checked; a guard stop is not expected to write a row.
            Assert.Contains(message, run.Output);
        }
    }
}
