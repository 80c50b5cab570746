/*
 * Runs one electronic invoice through a signing and submission orchestrator and records the
 * outcome in MySQL. Main picks a base folder depending on whether a debugger is attached, checks
 * three command-line arguments, and reads database and environment settings from an INI file. It
 * then makes sure two interface tables exist and loads API credentials and per-station operation
 * parameters from the database. Those values are put into an IConfiguration that is passed to
 * FacturaOrchestrator, which processes the invoice JSON file. The result's codes, XML, CUFE and
 * authorization are upserted into operacion_fe, the XML is saved to disk when the code is
 * accepted, and every WriteLog line buffered in oSLog is appended to a log file at the end.
 */
using MySqlConnector;
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Text.Json;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Text;
using Ralbevel.FE.Orchestrator;
using static Ralbevel.FE.Orchestrator.FacturaOrchestrator;

namespace TorroNia
{
    /// <summary>
    /// Holds all run state in static fields, so values Main sets early (paths, credentials, the
    /// orchestrator result) are read later in the same run without being passed between methods.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Used only to create the XML output folder when it is missing; it is set back to null
        /// right after.
        /// </summary>
        public static DirectoryInfo oDir_Xml;
        /// <summary>
        /// Full path of the saved XML, named after the CUFE, and stored in fe_xml_file; it is
        /// assigned only in the accepted-result branch of Main.
        /// </summary>
        public static String cXml_Fle;
        
        /// <summary>
        /// Root for the INI file, the XML output folder and the tmp log folder: the launch
        /// directory under a debugger, a fixed drive path otherwise.
        /// </summary>
        public static String cWelvoria_BasePath;
        public static String cIniFile;
        /// <summary>
        /// Query URL made by appending the CUFE to the environment's CUFE base address; it is saved
        /// in fe_cufe_url.
        /// </summary>
        public static String cCufe_Url;
        public static String cCufe;
        public static String cQrCode;
        /// <summary>
        /// Signed XML text copied from the orchestrator result; it is written to disk and stored in
        /// fe_xml.
        /// </summary>
        public static String cXmlData;

        /// <summary>
        /// These five values come from the newest operacion_fe_par row for the branch and station.
        /// cJSON_FL is the path of the invoice JSON given to the orchestrator. The first three form
        /// the unique key (op_id_esp, op_id, op_tipo) of the upserted operacion_fe row.
        /// </summary>
        public static String cOP_ID_E;
        public static String cOP_ID_F;
        public static String cOP_TIPO;
        public static String cOP_ID_R;
        public static String cJSON_FL;

        /// <summary>
        /// Read from estaciones_global_conf; when either of these is empty the run stops. The
        /// secret is masked as *** in the log.
        /// </summary>
        public static String cRalbevelApi_Key_Uid;
        public static String cRalbevelApi_SecretJWT;

        /// <summary>
        /// Assigned in code from iAmbiente_fe, not from the database row, although it is set only
        /// when that row exists.
        /// </summary>
        public static String cRalbevelApi_BaseUrl;
        public static String cRalbevelApi_ApiKey;
        public static String cRalbevelApi_SubscriptionKey;
        public static String cRalbevelApi_QRcode_Web;


        /// <summary>
        /// Nothing in Main assigns this after its reset to empty, and it is saved as fe_response.
        /// </summary>
        public static String cResponse;
        /// <summary>
        /// Starts as "0" and SIN ERRORES. Configuration or orchestrator failures set "-1" and MySQL
        /// failures set "-2". These values are only logged; the table gets CodRes and MsgRes from
        /// the result instead.
        /// </summary>
        public static String cMess_Err;
        public static String cCode_Err;

        // CODIGOS DE ERRORES DE LA API
        public static String cApi_Err_Code;
        /// <summary>
        /// Filled from the XSD message or from the raw API error text, then stored in
        /// fe_api_err_decr.
        /// </summary>
        public static String cApi_Err_Desc;

        /// <summary>
        /// Branch and station codes taken from the first two arguments after trimming; both are
        /// query parameters for the two configuration lookups.
        /// </summary>
        public static String cCod_Suc;
        public static String cCod_Est;

        /// <summary>
        /// Protocol number and processing timestamp ("yyyy-MM-dd HH:mm:ss"); the insert uses them
        /// only when CodRes is 0920 or 0260.
        /// </summary>
        public static String cFe_autorizacion;
        public static String cFe_fecha_procesado_pac;
        /// <summary>
        /// Set to 1 only when an accepted result carries a non-blank protocol (ProtAut), otherwise
        /// 0.
        /// </summary>
        public static Int32 iFe_Online;

        /// <summary>
        /// Becomes the working directory, so firma.pfx, appsettings.json and PAC:CertBaseDir all
        /// resolve against it.
        /// </summary>
        public static String cFE_BaseDir;
        /// <summary>
        /// Description of the emission type saved as fe_result; the companion field holds the
        /// contingency reason, filled only for type 02 and saved in fe_msg_info_extra.
        /// </summary>
        public static string cStrTipoEmision;
        public static string cStrTipoEmisionInfoExtra;

        // 4) Ejecutar
        public static FacturaOrchestrator.OrchestratorResult oResult;


        /// <summary>
        /// Buffer behind WriteLog; it must be created before the first WriteLog call, which is why
        /// it is the first statement in Main.
        /// </summary>
        public static StringBuilder oSLog;

        /// <summary>
        /// 1 selects the production API and QR addresses, and any other value selects the QA ones.
        /// The CUFE query address instead switches to test only for exactly 2.
        /// </summary>
        public static Int32 iAmbiente_fe;

        /// <summary>
        /// Declared async but contains no await, so it completes synchronously; the text is encoded
        /// as UTF-8 bytes before conversion.
        /// </summary>
        public static async Task<string> Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException on text that is not valid Base64, and
        /// the bytes are read back as UTF-8.
        /// </summary>
        public static async Task<string> Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Every line goes to the buffer, but it is printed only when iShowConsole is exactly 1.
        /// Calls that pass iShow_Debug therefore stay silent until flag_debug from the database
        /// sets it to 1.
        /// </summary>
        public static async Task WriteLog(String strLog, Int32 iShowConsole = 0)
        {
            if (iShowConsole == 1) Console.WriteLine(strLog);
            oSLog.AppendLine(strLog);
        }

        /// <summary>
        /// Maps the two-digit receiver type code to a label; any other value, including null, falls
        /// to the default label.
        /// </summary>
        private static string MyTipoRecDescripcion(string tipo)
        {
            return tipo switch
            {
                "01" => "Contribuyente",
                "02" => "Consumidor final",
                "03" => "Gobierno",
                "04" => "Extranjero",
                _ => "Receptor no identificado"
            };
        }

        /// <summary>
        /// Null becomes an empty string and the value is trimmed, so " 02 " maps to "Previa
        /// contingencia" and null gives "Desconocido".
        /// </summary>
        private static string MyTipoEmisionDescripcion(string tp)
        {
            return (tp ?? "").Trim() switch
            {
                "01" => "Previa normal",
                "02" => "Previa contingencia",
                "03" => "Posterior normal",
                "04" => "Posterior contingencia",
                _ => "Desconocido"
            };
        }

        /// <summary>
        /// Runs the whole job in sequence: paths, arguments, INI, tables, credentials, station
        /// parameters, file checks, orchestrator, result handling, upsert, log file. Every exit
        /// goes through Environment.Exit(0), so the exit code is 0 whether the run succeeds or
        /// fails.
        /// </summary>
        static async Task Main(string[] args)
        {
            oSLog = new StringBuilder();
            Int32 iShow_Debug = 0;
            String cSql_Ln = "";
            String cDebu_SW = "";
            String cValor = "";
            String cErrLines = "";
            String cServerName = "";
            String cHost = "";
            String cUser = "";
            String cEncP = "";
            String cPass = "";
            String cPort = "";
            String cPort0 = "";
            String cDbNa = "";
            String cConn_Str = "";
            String cAmbiente_fe = "";
            String cJsonText = "";
            String tiempoTranscurrido = "";

            // IL CODIGO PUESTO AQUI ES PARA LAS PRUEBAS AUTOMATICAS EN EL IDE
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Under a debugger all paths resolve from the launch directory, so a data
                // subfolder holding Config_estac.ini must exist there.
                cWelvoria_BasePath = Directory.GetCurrentDirectory();
                cIniFile = Directory.GetCurrentDirectory() + "\\data\\Config_estac.ini";
                cFE_BaseDir = Directory.GetCurrentDirectory();
                Console.WriteLine("Debugger is active!");
            }
            else
            {
                // Outside a debugger the layout is fixed: the INI is in the data subfolder, and
                // the working directory becomes the InHyper_Bin subfolder.
                cWelvoria_BasePath = "C:\\WELVORIA"; // RUTA POR DEFECTO PARA WELVORIA
                cIniFile = cWelvoria_BasePath + "\\data\\Config_estac.ini"; // SE DEFINE LA RUTA DEL INI DE LA CONFIGURACION
                cFE_BaseDir = cWelvoria_BasePath + "\\InHyper_Bin";
                Console.WriteLine("Running normally.");
            }

            // SE CAMBIA LA RUTA ACTUAL DEL PROYECTO
            Directory.SetCurrentDirectory(cFE_BaseDir ?? "");
            // The working directory was switched just before this, and that call throws if the
            // folder is missing. The paths are logged with console output forced on.
            await WriteLog("RUTA DE WELVORIA: " + cWelvoria_BasePath, 1);
            await WriteLog("RUTA DE Config_estac: " + cIniFile, 1);
            await WriteLog("RUTA DE ORQUESTADOR: " + Directory.GetCurrentDirectory(), 1);

            // SECCION DE DECLARACION DE VARIABLES
            cOP_ID_F = "";
            // Resetting to empty strings means a missing database row leaves "" rather than null,
            // and the later Equals("") checks rely on that.
            cOP_ID_E = "";
            cOP_TIPO = "";
            cOP_ID_R = "";
            cJSON_FL = "";

            // Same reset for credentials, so the emptiness checks after the lookup catch a missing
            // estaciones_global_conf row.
            cRalbevelApi_Key_Uid = "";
            cRalbevelApi_SecretJWT = "";
            cRalbevelApi_BaseUrl = "";
            cRalbevelApi_ApiKey = "";
            cRalbevelApi_SubscriptionKey = "";
            cRalbevelApi_QRcode_Web = "";


            cApi_Err_Code = "";
            cApi_Err_Desc = "";


            cResponse = "";
            // Optimistic defaults; each failure path below overwrites them.
            cMess_Err = "SIN ERRORES";
            cCode_Err = "0";

            cFe_autorizacion = "";
            // Starts as the literal text null and is replaced only in the accepted-result branch.
            cFe_fecha_procesado_pac = "null";

            iFe_Online = 0;

            cStrTipoEmision = "";
            cStrTipoEmisionInfoExtra = "";

            // VALIDACIONES DE ENTRADA O PARAMETROS
            Int32 iParamCnt = 0;
            // Counts arguments, which gives the same number as args.Length.
            foreach (String cPar in args)
            {
                iParamCnt++;
            }
            // With fewer than three arguments the program shows the message, waits for a key press
            // and exits.
            if (iParamCnt < 3)
            {
                cMess_Err = "PARAMETROS REQUERIDOS...";
                await WriteLog(cMess_Err, 1);
                System.Console.ReadKey();
                System.Environment.Exit(0);
            }
            else
            {
                // The codes are trimmed here, but the check below tests the untrimmed arguments.
                cCod_Suc = args[0].Trim();
                cCod_Est = args[1].Trim();
                // Exits only when all three arguments are non-empty and the third differs from the
                // expected token. Example: arguments 3, 12, X exit here, while 3, 12 and the token
                // continue. An empty argument skips this check.
                if (!args[0].Equals("") && !args[1].Equals("") && !args[2].Equals("") && !args[2].Equals("DORTADEX-TECH"))
                {
                    cMess_Err = "ERROR DE PARAMETROS";
                    await WriteLog(cMess_Err, 1);
                    System.Console.ReadKey();
                    System.Environment.Exit(0);
                }
            }

            // LOGICA DE RUTAS Y PARAMETROS
            await WriteLog("INICIO:." + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), iShow_Debug);
            await WriteLog(cIniFile, iShow_Debug);
            // Without the INI no connection settings exist, so the run stops after a key press.
            if (!File.Exists(cIniFile))
            {
                cMess_Err = "SE EXISTE ARCHIVO DE CONFIGURACION:" + cIniFile;
                await WriteLog(cMess_Err, 1);
                System.Console.ReadKey();
                System.Environment.Exit(0);
            }

            INIFile oConf_Ini = new INIFile(cIniFile);

            // BASE DE DATOS
            cServerName = oConf_Ini.IniReadValue("servidores", "Configuracion1");
            // Two-level lookup: the Configuracion1 key under servidores names the section that
            // holds host, user, password, port and database.
            cHost = oConf_Ini.IniReadValue(cServerName, "Servidor"); ;
            cUser = oConf_Ini.IniReadValue(cServerName, "Usuario"); ;
            cEncP = oConf_Ini.IniReadValue(cServerName, "Clave");
            // The stored Clave value is used directly as the password.
            cPass = cEncP;

            cPort = "";
            cPort0 = oConf_Ini.IniReadValue(cServerName, "Puerto");
            // An empty Puerto gives ";Port=3306", and Puerto=3307 gives ";Port=3307"; the prefix
            // is included so the connection string can concatenate it as is.
            if (String.IsNullOrEmpty(cPort0)) cPort = ";Port=3306";
            else cPort = ";Port=" + cPort0;
            cDbNa = oConf_Ini.IniReadValue(cServerName, "base");
            // Example: host db1, port 3306, user app, database pos gives
            // Server=db1;Port=3306;Uid=app;Pwd=...;Database=pos.
            cConn_Str = "Server=" + cHost + cPort + ";Uid=" + cUser + ";Pwd=" + cPass + ";Database=" + cDbNa;
            // The logged parameters leave out the password.
            cValor = string.Format("PARAMETROS MYSQL SERVER:{0} USUARIO:{1} PUERTO:{2} BASEDATOS:{3}.", cServerName, cUser, cPort, cDbNa);
            await WriteLog(cValor, iShow_Debug);

            // AMBIENTE DE PRODUCCION O PRUEBAS
            cAmbiente_fe = oConf_Ini.IniReadValue("FA_ELECTRONICA", "CHOICE_AMBIENT");
            // A blank setting is treated as "0" so TryParse gets digits.
            if ( cAmbiente_fe.Trim() == "" ) cAmbiente_fe = "0";
            if (!int.TryParse(cAmbiente_fe, out iAmbiente_fe)) { 
                // El valor no se pudo convertir => 0
                iAmbiente_fe = 0;
            }

            // Zero, negative or unparsable values are replaced by 1 and written back to the INI,
            // so the key holds a valid value on the next run.
            if (iAmbiente_fe <= 0)
            {
                // *** LO VALIDO QUE SE CREE POR DEFECTO Y NO HAYA UN NUMERO DIFERENTE ***
                iAmbiente_fe = 1;
                oConf_Ini.IniWriteValue("FA_ELECTRONICA", "CHOICE_AMBIENT", "1");
            }
            int.TryParse(cAmbiente_fe, out iAmbiente_fe);

            // SECCION: SE CONECTA A LA BASE DE DATOS MYSQL 
            MySqlConnection oConn = new MySqlConnection(cConn_Str);
            MySqlCommand oCmd;
            try
            {
                // Opening the connection and creating both tables share one try, so a server that
                // cannot be reached ends up in the MySqlException handler below.
                await oConn.OpenAsync();

                oCmd = new MySqlCommand();
                oCmd.Connection = oConn;
                // One parameter row per branch and station is enforced by the unique key on
                // (suc_id, e_id).
                cSql_Ln = @"
                CREATE TABLE IF NOT EXISTS `operacion_fe_par` (
                    `autoinc` int(11) NOT NULL AUTO_INCREMENT,
                    `suc_id` int(11) DEFAULT 0,
                    `e_id` int(11) DEFAULT 0,
                    `op_fecha` datetime DEFAULT NULL,
                    `flag_debug` int(11) DEFAULT 0,
                    `op_id_esp` varchar(20) DEFAULT ' ',
                    `op_id_fin` varchar(20) DEFAULT ' ',
                    `op_tip_op` varchar(2) DEFAULT ' ',
                    `op_id_rel` varchar(120) DEFAULT ' ',
                    `file_json` varchar(100) DEFAULT ' ',
                    `secre_usr` varchar(1000) DEFAULT '',
                    `secre_pas` varchar(1000) DEFAULT '',
                    PRIMARY KEY (`autoinc`) USING BTREE,
                    UNIQUE KEY `Master_key` (`suc_id`,`e_id`) USING BTREE,
                    KEY `suc_id` (`suc_id`),
                    KEY `e_id` (`e_id`),
                    KEY `op_fecha` (`op_fecha`) USING BTREE,
                    KEY `op_id_fin` (`op_id_fin`) USING BTREE,
                    KEY `op_tip_op` (`op_tip_op`) USING BTREE,
                    KEY `flag_debug` (`flag_debug`) USING BTREE,
                    KEY `op_id_rel` (`op_id_rel`) USING BTREE
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;
                ";
                // CREATE TABLE IF NOT EXISTS makes this a no-op when the table already exists, so
                // it is safe on every run.
                oCmd.CommandText = cSql_Ln;
                await oCmd.ExecuteNonQueryAsync();

                // CREA TABLA DE OPERACION SI NO EXISTE
                cSql_Ln = @"
                CREATE TABLE IF NOT EXISTS `operacion_fe` (
                  `autoinc` int(11) NOT NULL AUTO_INCREMENT,
                  `op_fecha` datetime DEFAULT NULL,
                  `op_id_esp` bigint(20) DEFAULT NULL,
                  `op_id` bigint(20) DEFAULT NULL,
                  `op_tipo` char(2) DEFAULT '',
                  `op_id_rel` varchar(120) CHARACTER SET utf8mb3 COLLATE utf8mb3_general_ci DEFAULT '',
                  `op_total` decimal(12,2) DEFAULT 0.00,
                  `fe_cufe` varchar(125) DEFAULT '',
                  `fe_id_est` int(11) DEFAULT 0,
                  `fe_id_suc` int(11) DEFAULT 0,
                  `fe_cufe_url` text DEFAULT NULL,
                  `fe_xml_file` varchar(300) DEFAULT '',
                  `fe_xml` text DEFAULT NULL,
                  `fe_qr` text DEFAULT NULL,
                  `fe_response` text DEFAULT NULL,
                  `fe_json_invoice` varchar(120) DEFAULT '',
                  `fe_result` varchar(500) DEFAULT '',
                  `fe_codigo` varchar(4) DEFAULT '',
                  `fe_mensaje` varchar(400) DEFAULT '',
                  `fe_enviado_pac` int(11) DEFAULT 0,
                  `fe_respuesta_pac` text DEFAULT NULL,
                  `fe_ultimo_error_pac` text DEFAULT NULL,
                  `fe_fecha_procesado_pac` datetime DEFAULT NULL,
                  `fe_autorizacion` varchar(200) DEFAULT '',
                  `op_shopify` varchar(20) DEFAULT '',
                  `syncprocesing` tinyint(1) DEFAULT 0,
                  `usermodify` tinyint(1) DEFAULT 0,
                  `fe_resp_time` varchar(20) DEFAULT '',
                  `fe_api_err_code` varchar(20) DEFAULT '',
                  `fe_api_err_decr` varchar(60) DEFAULT '',
                  `fe_msg_info_extra` varchar(250) DEFAULT '',
                  PRIMARY KEY (`autoinc`) USING BTREE,
                  UNIQUE KEY `Master_key` (`op_id_esp`,`op_id`,`op_tipo`) USING BTREE,
                  KEY `op_fecha` (`op_fecha`) USING BTREE,
                  KEY `op_id` (`op_id`) USING BTREE,
                  KEY `op_id_esp` (`op_id_esp`) USING BTREE,
                  KEY `op_tipo` (`op_tipo`) USING BTREE,
                  KEY `op_id_rel` (`op_id_rel`) USING BTREE,
                  KEY `fe_cufe` (`fe_cufe`) USING BTREE,
                  KEY `fe_enviado_pac` (`fe_enviado_pac`) USING BTREE,
                  KEY `fe_codigo` (`fe_codigo`) USING BTREE,
                  KEY `fe_id_est` (`fe_id_est`) USING BTREE,
                  KEY `fe_id_suc` (`fe_id_suc`) USING BTREE
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;
                ";
                // The unique key (op_id_esp, op_id, op_tipo) on operacion_fe is what turns the
                // final INSERT into an update for a repeated operation.
                oCmd.CommandText = cSql_Ln;
                await oCmd.ExecuteNonQueryAsync();

                // LIBERA EL OBJETO
                await oCmd.DisposeAsync();

            }
            catch (MySqlException msqlex) 
            {
                // Records -2 and the MySQL message, then execution continues to the next query.
                cCode_Err = "-2";
                cMess_Err = msqlex.Message;
                await WriteLog(msqlex.Message, iShow_Debug);
            }

            // OBTIENE LAS LLAVES SEGURAS PARA LOS API DE RALBEVEL
            // EN ESTA PARTE BUSCAMOS LAS CREDENCIALES PARA API DE FIRMADO DE XML PARA FE 
            cSql_Ln = @"SELECT * 
            FROM estaciones_global_conf 
            WHERE ( (suc_id=0) AND (est_id=0) )
            OR    ( (suc_id=@SUC_ID) AND (est_id=@EST_ID) ) 
            ORDER BY CONCAT( LPAD(suc_iD,4,""0""), LPAD(est_id,4,""0"") ) DESC LIMIT 1;";
            // The ORDER BY puts the station-specific row ahead of the global (0,0) fallback.
            // Example: branch 3, station 12 sorts as 00030012, above 00000000, and LIMIT 1 keeps
            // it. When no specific row exists, the global one is used.
            MySqlCommand oCmd2 = new MySqlCommand(cSql_Ln, oConn);
            // The codes are bound as strings, and MySQL compares them against the numeric columns.
            oCmd2.Parameters.AddWithValue("@SUC_ID", cCod_Suc.Trim());
            oCmd2.Parameters.AddWithValue("@EST_ID", cCod_Est.Trim());
            MySqlDataReader oDs_Global_conf = await oCmd2.ExecuteReaderAsync();
            // LIMIT 1 means at most one iteration; with no row every credential stays empty and
            // the checks below exit.
            while (oDs_Global_conf.Read())
            {
                cRalbevelApi_Key_Uid = oDs_Global_conf["usuario_fe"].ToString(); ;
                cRalbevelApi_SecretJWT = oDs_Global_conf["clave_fe"].ToString(); ;
                cRalbevelApi_ApiKey = oDs_Global_conf["api_key"].ToString(); ;
                cRalbevelApi_SubscriptionKey = oDs_Global_conf["ocp_apim_subscription_key"].ToString(); ;
                // The environment setting chooses both the API base address and the QR query page
                // given to the orchestrator.
                if (iAmbiente_fe == 1)
                {
                    // APIM V2
                    cRalbevelApi_BaseUrl = "https://apim.ralbevel.cloud";
                    //  WEB DE AMBIENTE RALBEVEL
                    cRalbevelApi_QRcode_Web = "https://dgi-fep.mef.gob.pa/Consultas/FacturasPorQR?chFE=";
                }
                else
                {               
                    // APIM V2
                    cRalbevelApi_BaseUrl = "https://qa-apim.ralbevel.cloud";
                    //  WEB DE AMBIENTE RALBEVEL
                    cRalbevelApi_QRcode_Web = "https://dgi-fep-test.mef.gob.pa:40001/Consultas/FacturasPorQR?chFE=";
                }
            }
            // The reader is closed before the connection runs the next command, because
            // MySqlConnector allows only one open reader per connection.
            await oDs_Global_conf.CloseAsync();
            await oCmd2.DisposeAsync();
            await oDs_Global_conf.DisposeAsync();

            // SE UBICAN LOS PARAMETROS INICIALES DEL ORQUESTADOR POR ID DE SUCURSAL Y ESTACION (RUC SI ES MULTIESTACIONES)
            cSql_Ln = "SELECT * FROM operacion_fe_par WHERE (suc_id=@SUC_ID) AND (e_id=@EST_ID) ORDER BY autoinc DESC LIMIT 1";
            // The newest row by autoinc wins, although the unique key already limits the table to
            // one row per branch and station.
            oCmd2 = new MySqlCommand(cSql_Ln, oConn);
            oCmd2.Parameters.AddWithValue("@SUC_ID", cCod_Suc.Trim());
            oCmd2.Parameters.AddWithValue("@EST_ID", cCod_Est.Trim());
            MySqlDataReader oDataSet = await oCmd2.ExecuteReaderAsync();
            while (oDataSet.Read())
            {
                // flag_debug is read as an int; a value of 1 makes every later WriteLog call that
                // passes iShow_Debug also print to the console.
                iShow_Debug = (int)oDataSet["flag_debug"];
                cOP_ID_E = oDataSet["op_id_esp"].ToString(); ;
                cOP_ID_F = oDataSet["op_id_fin"].ToString(); ;
                cOP_TIPO = oDataSet["op_tip_op"].ToString(); ;
                cOP_ID_R = oDataSet["op_id_rel"].ToString(); ;
                cJSON_FL = oDataSet["file_json"].ToString(); ;
            }
            await oDataSet.CloseAsync();
            await oCmd2.DisposeAsync();
            await oDataSet.DisposeAsync();


            // cDebu_SW is never assigned after its declaration, so the flag part of this line is
            // empty; the secret shows only as *** or nothing.
            cValor = "PARAMETROS ENTRANTES: FLAG DEBUG:" + cDebu_SW
                + " CODIGO DE ESPERA:" + cOP_ID_E
                + " CODIGO FINAL:" + cOP_ID_F
                + " TIPO DE OP:" + cOP_TIPO
                + " CODIGO RELACIONADO:" + cOP_ID_R
                + " JSON TEXTO:" + cJSON_FL
                + " CLAVE USUARIO:" + cRalbevelApi_Key_Uid
                + " CLAVE SECRETA:" + (string.IsNullOrEmpty(cRalbevelApi_SecretJWT) ? "" : "***");
            await WriteLog(cValor, iShow_Debug);

            // SI LAS CREDENCIALES ESTAN VACIAS DESDE EL BACKOFFICE (JAVA IONIC)
            if (cRalbevelApi_Key_Uid.Equals("") ||
                cRalbevelApi_SecretJWT.Equals(""))
            {
                // Each of the three credential checks exits before the final log-file step, so its
                // message stays in the buffer and reaches the console only when the debug flag is
                // 1.
                cCode_Err = "-1";
                cMess_Err = "keyUid, secretJWT empty";
                await WriteLog("ERR MESSAGE: " + cMess_Err, iShow_Debug);

                System.Environment.Exit(0);
            }
            if (cRalbevelApi_ApiKey.Equals("") || 
                cRalbevelApi_SubscriptionKey.Equals(""))
            {
                cCode_Err = "-1";
                cMess_Err = "Api_ApiKey, Api_SubscriptionKey empty";
                await WriteLog("ERR MESSAGE: " + cMess_Err, iShow_Debug);

                System.Environment.Exit(0);
            }
            if (cRalbevelApi_BaseUrl.Equals("") ||
                cRalbevelApi_QRcode_Web.Equals(""))
            {
                cCode_Err = "-1";
                cMess_Err = "Api_BaseUrl, Api_QRcode_Web empty";
                await WriteLog("ERR MESSAGE: " + cMess_Err, iShow_Debug);

                System.Environment.Exit(0);
            }
            // VALIDAR LA EXISTENCIA DEL ARCHIVO JSON
            if (!File.Exists(cJSON_FL))
            {
                // The invoice JSON path from operacion_fe_par must exist; otherwise the run ends
                // with nothing inserted.
                cValor = string.Format("---------------->ERROR: ARCHIVO JSON: {0}, NO EXISTE.", cJSON_FL);
                await WriteLog(cValor, iShow_Debug);

                System.Environment.Exit(0);
            }

            // VALIDAR LA EXISTENCIA DEL ARCHIVO DE FIRMA
            String cFirma = Directory.GetCurrentDirectory() + "//firma.pfx";
            if (!File.Exists(cFirma))
            {
                cValor = string.Format("---------------->ERROR: ARCHIVO: {0}, NO EXISTE.", cFirma);
                await WriteLog(cValor, iShow_Debug);

                System.Environment.Exit(0);
            }
            await WriteLog("RUTA DE firma.pfx: " + Directory.GetCurrentDirectory(), 1);
            await WriteLog("RUTA DE appsettings.json: " + Directory.GetCurrentDirectory(), 1);

            // PONE LOS PARAMETROS ENTRANTES Y DE INICIALIZACION DE LLAVES
            // 1) Construir IConfiguration
            var oDefaultSettings = new Dictionary<string, string>
            {
                ["QRcode:Web"] = cRalbevelApi_QRcode_Web.Trim(),           // https://dgi-fep-test.mef.gob.pa:40001/Consultas/FacturasPorQR?chFE=
                ["PAC:KeyUid"] = cRalbevelApi_Key_Uid.Trim(),
                ["PAC:SecretJWT"] = cRalbevelApi_SecretJWT.Trim(),
                ["PAC:CertBaseDir"] = Directory.GetCurrentDirectory(),
                ["RalbevelApi:BaseUrl"] = cRalbevelApi_BaseUrl.Trim(),       // https://apim.ralbevel.cloud
                ["RalbevelApi:ApiKey"] = cRalbevelApi_ApiKey.Trim(),
                ["RalbevelApi:SubscriptionKey"] = cRalbevelApi_SubscriptionKey.Trim(),
            };

            // Configuration sources are layered in order: appsettings.json, then the in-memory
            // values, then environment variables. A later source overrides an earlier one, so an
            // environment variable beats a database credential. The JSON file is optional.
            IConfiguration config = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
                .AddInMemoryCollection(oDefaultSettings!)
                .AddEnvironmentVariables()
                .Build();

            // 3) Cargar JSON (JSON de entrada)
            cJsonText = File.ReadAllText(cJSON_FL);
            // Reset before processing so it ends as 1 only through the accepted-result branch.
            iFe_Online = 0;

            // The orchestrator gets everything through config; none of the static fields are
            // passed to it directly.
            FacturaOrchestrator orchestrator = new FacturaOrchestrator(config);

            try
            {
                await WriteLog("Iniciando firma de XML", iShow_Debug);
                // The stopwatch covers only ProcesarFacturaAsync, so the recorded time excludes
                // database and file work.
                var sw = System.Diagnostics.Stopwatch.StartNew();
                oResult = await orchestrator.ProcesarFacturaAsync(cJsonText);
                sw.Stop();

                // MOSTRAMOS EL TIEMPO DE EJECUCION
                TimeSpan ts = sw.Elapsed;
                // Milliseconds are divided by 10 to give hundredths. Example: 1 min 5 s 437 ms
                // becomes 00:01:05.43, which is stored in fe_resp_time.
                tiempoTranscurrido = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
                await WriteLog("Tiempo total: " + tiempoTranscurrido, iShow_Debug);
                await WriteLog("Milisegundos totales: " + sw.ElapsedMilliseconds, iShow_Debug);
            }
            catch (Exception ex)
            {
                // Records -1 with the exception text and continues into result reporting.
                cCode_Err = "-1";
                cMess_Err = "Orchestrator.Exception [EL XML NO PUDO SER GENERADO] " + ex.Message;
                await WriteLog("ERR MESSAGE: " + cMess_Err, iShow_Debug);
            }

            // RESULTADOS DE EJECUCION
            await WriteLog($"Tipo de receptor: ({oResult.TipoRecDesc}) ({oResult.TipoRec})", iShow_Debug);
            await WriteLog($"Tipo de emisión seleccionado: {oResult.TipoEmisionDesc} ({oResult.TipoEmision}) | " +
                               $"Modo: {oResult.Modo}" +
                               (oResult.HasInternet != null ? " | Red: " + (oResult.HasInternet.Value ? "Con Internet" : "Sin Internet") : ""), iShow_Debug);

            // Cleared first so only emission type 02 ends up with extra info.
            cStrTipoEmisionInfoExtra = "";
            if (oResult.TipoEmision == "01")
            {
                cStrTipoEmision = "Autorización de Uso Previa, operación normal";
                await WriteLog("01: " + cStrTipoEmision, iShow_Debug);
            }
            else if (oResult.TipoEmision == "02")
            {
                cStrTipoEmision = "Autorización de Uso Previa, operación en contingencia";
                // For contingency emission, the default reason is read from the
                // Contingencia:MotivoDefault configuration key and later saved in
                // fe_msg_info_extra.
                cStrTipoEmisionInfoExtra = config.GetValue<string>("Contingencia:MotivoDefault");
                await WriteLog("02: " + cStrTipoEmision, iShow_Debug);
            }
            else if (oResult.TipoEmision == "03")
            {
                cStrTipoEmision = "Autorización de Uso Posterior, operación normal";
                await WriteLog("03: " + cStrTipoEmision, iShow_Debug);
            }
            else if (oResult.TipoEmision == "04")
            {
                cStrTipoEmision = "Autorización de Uso posterior, operación en contingencia";
                await WriteLog("04: " + cStrTipoEmision, iShow_Debug);
            }
            else
            {
                cStrTipoEmision = "Autorización DESCNOCIDA";
                await WriteLog("??: " + cStrTipoEmision, iShow_Debug);
            }

            // The result code and message are logged only when at least one of them is non-blank.
            if (!string.IsNullOrWhiteSpace(oResult.CodRes) || !string.IsNullOrWhiteSpace(oResult.MsgRes))
            {
                await WriteLog("--------------- RESULTADO PROCESO", 0);
                await WriteLog("dCodRes: " + oResult.CodRes, iShow_Debug);
                await WriteLog("dMsgRes: " + oResult.MsgRes, iShow_Debug);
            }

            // VALIDACION DE XML
            if (!(oResult.XsdOk && (oResult.XsdErrors == null || oResult.XsdErrors.Count <= 0)) || !string.IsNullOrWhiteSpace(oResult.XsdMessage))
            {
                // This branch runs when XSD validation did not pass, when errors were listed, or
                // when a validation message came back even on success.
                cErrLines = "";

                await WriteLog("--------------- VALIDATE DATA", iShow_Debug);
                if ((oResult.XsdErrors != null && oResult.XsdErrors.Count > 0))
                {
                    await WriteLog("ERR   CODES: " + oResult.XsdErrors.Count, iShow_Debug);

                    // Errors are joined with no separator, and the joined text becomes the stored
                    // error code.
                    foreach (var err in oResult.XsdErrors)
                        cErrLines += err;

                    // The API error handling below can overwrite this value when the API also
                    // returned errors.
                    cApi_Err_Code = cErrLines;
                    if (!string.IsNullOrWhiteSpace(oResult.XsdMessage)) cApi_Err_Desc = oResult.XsdMessage;

                    await WriteLog("ERR MESSAGE: " + cMess_Err, iShow_Debug);
                }
                if (!string.IsNullOrWhiteSpace(oResult.XsdMessage))
                {
                    await WriteLog(oResult.XsdMessage, iShow_Debug);
                }
            }

            // VALIDAR ERRORES o CODIGOS DE ERROR DEL API
            if (oResult.ApiErrors != null && oResult.ApiErrors.Count > 0)
            {
                // A structured API error list takes priority over the raw error text. Each code is
                // followed by a space, so codes 0101 and 0205 give "0101 0205 ", which is trimmed
                // at insert time.
                cErrLines = "";
                await WriteLog("ERR   CODES: " + oResult.ApiErrors.Count, iShow_Debug);
                foreach (var err in oResult.ApiErrors)
                    cErrLines += err?.CodRes + " ";

                cApi_Err_Code = cErrLines;
                cApi_Err_Desc = "";
                await WriteLog("ERR MESSAGE: " + cMess_Err, iShow_Debug);
            }
            else if (!string.IsNullOrWhiteSpace(oResult.ApiErrorRaw))
            {
                // Without a structured list, the raw API text goes into the description and the
                // code is cleared.
                cApi_Err_Code = "";
                cApi_Err_Desc = oResult.ApiErrorRaw;
                await WriteLog("ERR MESSAGE: " + cMess_Err, iShow_Debug);
            }

            if (!string.IsNullOrWhiteSpace(oResult.ProtAut))
            {
                await WriteLog("--------------- dProtAut ", iShow_Debug);
                await WriteLog(oResult.ProtAut, iShow_Debug);
            }

            // RESPUESTA OK PARA DIFERENTES CODIGOS DE RESPUESTA
            if (oResult.CodRes.Trim() == "0000" || oResult.CodRes.Trim() == "0920" || oResult.CodRes.Trim() == "0260")
            {
                // Codes 0000, 0920 and 0260 all count as accepted here; iFe_Online becomes 1 only
                // when a non-blank protocol came back.
                if (String.IsNullOrWhiteSpace(oResult.ProtAut)) iFe_Online = 0;
                else iFe_Online = (oResult.ProtAut.Trim() == "") ? 0 : 1;

                await WriteLog("---------------------------------------- XML ------------------------------------", iShow_Debug);
                await WriteLog(String.IsNullOrWhiteSpace(oResult.Xml) == true ? "***SIN XML***)" : "XML <GENERADO>", iShow_Debug);
                await WriteLog("---------------------------------------- XML ------------------------------------", iShow_Debug);

                String cUrlCufeServer = "";
                // Only environment value 2 selects the test CUFE query address; every other value
                // uses production.
                if (iAmbiente_fe == 2)
                { 
                    cUrlCufeServer = "https://dgi-fep-test.mef.gob.pa:40001/Consultas/FacturasPorCUFE/";
                } else
                {
                    cUrlCufeServer = "https://dgi-fep.mef.gob.pa/Consultas/FacturasPorCUFE/";
                }

                cXmlData = oResult.Xml;

                // The CUFE is read from the dId element under the root, in the DGI namespace
                // declared below.
                XDocument oXml_DGI = XDocument.Parse(oResult.Xml);
                XNamespace nsDgi = "http://dgi-fep.mef.gob.pa";

                try
                {
                    if (!String.IsNullOrWhiteSpace(oResult.ProtAut))
                    {
                        // Local time in MySQL datetime text form, set only when a protocol exists.
                        var mysqlString = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        cFe_fecha_procesado_pac = mysqlString;
                    }
                    else cFe_fecha_procesado_pac = "";

                    cFe_autorizacion = string.IsNullOrWhiteSpace(oResult.ProtAut) ? "" : oResult.ProtAut.Trim();

                    // A missing dId casts to null, and the placeholder text then becomes both the
                    // CUFE and the XML file name.
                    string vCufe = (string)oXml_DGI.Root.Element(nsDgi + "dId");
                    cCufe = string.IsNullOrWhiteSpace(vCufe) ? "CUFE no disponible." : vCufe;

                    cQrCode = oResult.UrlCufe;

                    // Example: the base address ending in FacturasPorCUFE/ plus a CUFE gives the
                    // full query link.
                    cCufe_Url = cUrlCufeServer.Trim() + cCufe.Trim();

                    await WriteLog("=== INFORMACIÓN DE PROTOCOLO ===", iShow_Debug);
                    await WriteLog("URL CUFE  : " + cCufe_Url, iShow_Debug);
                    await WriteLog("CUFE      : " + cCufe, iShow_Debug);
                    await WriteLog("Fecha Proc: " + cFe_fecha_procesado_pac, iShow_Debug);
                    await WriteLog("Protocolo : " + cFe_autorizacion, iShow_Debug);
                    await WriteLog("Resultado : " + oResult.MsgRes, iShow_Debug);

                    // CODIGO QR
                    await WriteLog("\n=== CÓDIGO QR ===", iShow_Debug);
                    await WriteLog("QR Link:    " + cQrCode, iShow_Debug);

                    await WriteLog("Complete Execute", iShow_Debug);
                    // Success values are set only after the protocol details are logged and before
                    // the file is saved.
                    cCode_Err = "0";
                    cMess_Err = "---------------->VALIDATE DATA (OK)";

                    //GUARDA XML
                    //C:\WELVORIA\XML
                    String cXml_Dir = cWelvoria_BasePath + "\\XML";
                    oDir_Xml = new DirectoryInfo(cXml_Dir);
                    if (!oDir_Xml.Exists) oDir_Xml.Create();
                    oDir_Xml = null;
                    // The file name comes from the CUFE; an existing file is deleted and
                    // rewritten, so a rerun of the same invoice replaces it.
                    cXml_Fle = cXml_Dir + "\\" + cCufe + ".xml";
                    if (File.Exists(cXml_Fle)) File.Delete(cXml_Fle);
                    File.WriteAllText(cXml_Fle, cXmlData);
                    await WriteLog("XML-FILE    : " + cXml_Fle, iShow_Debug);

                }
                catch (Exception ex)
                {
                    await WriteLog("Error al procesar el XML: " + ex.Message, 0);
                }
            }

            // Upserts one row per operation: a new (op_id_esp, op_id, op_tipo) inserts, and a
            // repeated one updates the listed columns. syncprocesing 0 and usermodify 1 are
            // written on both insert and update.
            try
            {
                // INSERTA resultado de la emision de factura en la tabla de interfaz operacion_fe
                cSql_Ln = $@"
                INSERT INTO  operacion_fe  
                (op_fecha   , op_id_esp , op_id     , op_tipo   , op_id_rel , fe_json_invoice   , fe_xml_file   ,fe_xml     , fe_cufe   , fe_cufe_url   ,  fe_qr     , fe_response   , fe_codigo, fe_mensaje, syncprocesing, usermodify, fe_fecha_procesado_pac, fe_autorizacion, fe_enviado_pac, fe_respuesta_pac, fe_result  , fe_resp_time, fe_api_err_code, fe_api_err_decr, fe_msg_info_extra) VALUES 
                (@OP_FECHA  , @OP_ID_E  , @OP_ID_F  , @OP_TIPO  , @OP_RELA  , @STR_JSON         , @FLE_XML_FILE , @STR_XML  , @STR_CUFE , @STR_CUFE_URL  , @STR_QR   , @RESPONSE     , @ERR_CODE, @ERR_DESCR, 0            , 1         , @FCH_PROCESS          , @COD_AUTORIZA  , @COD_ENVIADO  , @COD_RESPUESTA  , @STR_RESULT,  @RESP_TIME, @api_err_code, @api_err_decr, @msg_info_extra)
                ON DUPLICATE KEY UPDATE
                op_fecha        =VALUES(op_fecha),
                op_id_rel       =VALUES(op_id_rel),
                fe_json_invoice =VALUES(fe_json_invoice),
                fe_codigo       =VALUES(fe_codigo),
                fe_mensaje      =VALUES(fe_mensaje),
                fe_xml          =VALUES(fe_xml), 
                fe_xml_file     =VALUES(fe_xml_file), 
                fe_cufe         =VALUES(fe_cufe), 
                fe_cufe_url     =VALUES(fe_cufe_url), 
                fe_qr           =VALUES(fe_qr), 
                fe_response     =VALUES(fe_response),
                fe_fecha_procesado_pac=VALUES(fe_fecha_procesado_pac),
                fe_autorizacion =VALUES(fe_autorizacion),
                fe_enviado_pac  =VALUES(fe_enviado_pac),
                fe_respuesta_pac=VALUES(fe_respuesta_pac),
                fe_result       =VALUES(fe_result),
                fe_resp_time    =VALUES(fe_resp_time),
                fe_api_err_code =VALUES(fe_api_err_code), 
                fe_api_err_decr =VALUES(fe_api_err_decr),
                fe_msg_info_extra=VALUES(fe_msg_info_extra),
                syncprocesing   =VALUES(syncprocesing),
                usermodify      =VALUES(usermodify);";
                // op_fecha uses the local time at insert, formatted as MySQL datetime text.
                DateTime dMyDateTime = DateTime.Now;
                String cSqlFormattedDate = dMyDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                oCmd = new MySqlCommand(cSql_Ln, oConn);
                oCmd.Parameters.AddWithValue("@OP_FECHA", cSqlFormattedDate);
                oCmd.Parameters.AddWithValue("@OP_ID_E", cOP_ID_E);
                oCmd.Parameters.AddWithValue("@OP_ID_F", cOP_ID_F);
                oCmd.Parameters.AddWithValue("@OP_RELA", cOP_ID_R);
                oCmd.Parameters.AddWithValue("@OP_TIPO", cOP_TIPO);
                // The stored code and message are the orchestrator's own CodRes and MsgRes, not
                // cCode_Err or cMess_Err.
                oCmd.Parameters.AddWithValue("@ERR_CODE", oResult.CodRes.Trim());
                oCmd.Parameters.AddWithValue("@ERR_DESCR", oResult.MsgRes.Trim());
                oCmd.Parameters.AddWithValue("@STR_JSON", cJSON_FL);
                oCmd.Parameters.AddWithValue("@STR_XML", cXmlData);
                oCmd.Parameters.AddWithValue("@FLE_XML_FILE", cXml_Fle);
                oCmd.Parameters.AddWithValue("@STR_CUFE_URL", cCufe_Url);
                oCmd.Parameters.AddWithValue("@STR_CUFE", cCufe);
                oCmd.Parameters.AddWithValue("@STR_QR", cQrCode);
                oCmd.Parameters.AddWithValue("@RESPONSE", cResponse);
                // Authorization, processing date and sent flag are filled only for 0920 or 0260.
                // Example: CodRes 0000 stores NULL, NULL and 0.
                oCmd.Parameters.AddWithValue("@COD_AUTORIZA", (oResult.CodRes.Trim() == "0920" || oResult.CodRes.Trim() == "0260") ? cFe_autorizacion.Trim() : DBNull.Value);
                oCmd.Parameters.AddWithValue("@FCH_PROCESS", (oResult.CodRes.Trim() == "0920" || oResult.CodRes.Trim() == "0260") ? cFe_fecha_procesado_pac.Trim() : DBNull.Value);
                oCmd.Parameters.AddWithValue("@COD_ENVIADO", (oResult.CodRes.Trim() == "0920" || oResult.CodRes.Trim() == "0260") ? 1 : 0);
                // fe_respuesta_pac is always stored as an empty string.
                oCmd.Parameters.AddWithValue("@COD_RESPUESTA", "");
                oCmd.Parameters.AddWithValue("@STR_RESULT", cStrTipoEmision.Trim());
                oCmd.Parameters.AddWithValue("@RESP_TIME", tiempoTranscurrido.Trim());
                oCmd.Parameters.AddWithValue("@api_err_code", cApi_Err_Code.Trim());
                oCmd.Parameters.AddWithValue("@api_err_decr", cApi_Err_Desc.Trim());
                oCmd.Parameters.AddWithValue("@msg_info_extra", cStrTipoEmisionInfoExtra.Trim());

                // OPTIMIZA Y PRE AUTORIZA LA EJECUCION DE LA PRE-SENTENCIA - for performance boost and security
                oCmd.Prepare();
                await oCmd.ExecuteNonQueryAsync();
                await oCmd.DisposeAsync();

            }
            catch (MySqlException msqlex)
            {
                // A failed upsert records -2 and is only logged; the connection is still closed
                // below.
                cCode_Err = "-2";
                cMess_Err = msqlex.Message;
                await WriteLog("ERR MESSAGE: " + msqlex.Message, iShow_Debug);
            }
            //DESCONECTA CONEXIÓN
            await oConn.CloseAsync();
            // The connection is closed and disposed before the log file is written, so file errors
            // cannot leave it open.
            await oConn.DisposeAsync();
            await WriteLog("FIN.", iShow_Debug);

            // GUARDA EN LOG DEL SERVIDOR EL REGISTRO DE TODA LA OPERACION REALIZADA
            // EXISTE UNA RUTA ASIGNADA c:\welvoria\tmp\. 
            String logFilePath = cWelvoria_BasePath + "\\tmp";
            // All runs share one log file under the base path's tmp folder.
            logFilePath += "\\hyper_fe.log";
            FileInfo logFileInfo = new FileInfo(logFilePath);
            DirectoryInfo logDirInfo = new DirectoryInfo(logFileInfo.DirectoryName);
            // Creates the tmp folder on first use.
            if (!logDirInfo.Exists) logDirInfo.Create();
            FileStream fileStream;
            // A new file is created on first use; otherwise the stream opens in append mode so
            // earlier runs are kept.
            if (!logFileInfo.Exists) fileStream = logFileInfo.Create(); else fileStream = new FileStream(logFilePath, FileMode.Append);

            // Two blank lines separate runs, then the whole buffer is written; Close flushes the
            // writer and closes the underlying stream.
            StreamWriter log = new StreamWriter(fileStream);
            await log.WriteLineAsync("");
            await log.WriteLineAsync("");
            await log.WriteLineAsync(oSLog.ToString());
            log.Close();

            // Exit code 0 here too, so callers cannot tell success from failure by exit code.
            System.Environment.Exit(0);

        }
    }
}
