#!/usr/bin/env bash
# Stand-in for the point of sale (back office) that starts TorroNia for each invoice.
# It does the point of sale's part and no more: makes sure MariaDB runs with the database and the
# credentials row (estaciones_global_conf), writes the INI, a test firma.pfx (openssl), the invoice JSON
# and the operacion_fe_par row, starts `TorroNia <suc> <est> DORTADEX-TECH` from the build output and
# prints the operacion_fe row it wrote.
#
#   stubs/pos/start.sh [consumidor|contribuyente]
#
# The Ralbevel API is reached at $RalbevelApi__BaseUrl (default: the stand-in on http://127.0.0.1:5082;
# when nothing listens there a contribuyente invoice goes to automatic contingency).
set -euo pipefail

ROOT=$(cd "$(dirname "$0")/../.." && pwd)
KIND=${1:-consumidor}
SUC=${SUC_ID:-1}
EST=${EST_ID:-1}
RUN=${RUN_DIR:-$ROOT/run}
BIN=${TORRONIA_BIN:-$ROOT/003_part/bin/Debug/net10.0}
PFX_PASS=${PFX_PASSWORD:-firma-pos-1234}
JWT_SECRET=${JWT_SECRET:-secreto-jwt-del-punto-de-venta-0123456789}
API_KEY=${RALBEVEL_API_KEY:-api-key-pruebas}
SUB_KEY=${RALBEVEL_SUBSCRIPTION_KEY:-suscripcion-pruebas}
export RalbevelApi__BaseUrl=${RalbevelApi__BaseUrl:-http://127.0.0.1:5082}

[ -f "$BIN/TorroNia.dll" ] || { echo "TorroNia no compilado: dotnet build TorroNia.slnx" >&2; exit 1; }

# Base de datos
mariadb-admin ping --silent >/dev/null 2>&1 || service mariadb start >/dev/null
mariadb < "$ROOT/stubs/pos/db-setup.sql"
mariadb welvoria < "$ROOT/003_part/sql/estaciones_global_conf.sql"
mariadb welvoria <<SQL
REPLACE INTO estaciones_global_conf (suc_id, est_id, usuario_fe, clave_fe, api_key, ocp_apim_subscription_key)
VALUES ($SUC, $EST, '$PFX_PASS', '$JWT_SECRET', '$API_KEY', '$SUB_KEY');
SQL

# Carpeta de trabajo: las rutas de Windows del programa son nombres de archivo y carpeta (C:\WELVORIA\...)
BIN_DIR="$RUN/C:\\WELVORIA\\InHyper_Bin"
mkdir -p "$BIN_DIR"
cp "$BIN/appsettings.json" "$BIN_DIR/"
INI="$BIN_DIR/C:\\WELVORIA\\data\\Config_estac.ini"
[ -f "$INI" ] || cp "$ROOT/003_part/data/Config_estac.ini" "$INI"
if [ ! -f "$BIN_DIR/firma.pfx" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=DORTADEX TECH POS" \
    -keyout "$RUN/firma.key" -out "$RUN/firma.crt" 2>/dev/null
  openssl pkcs12 -export -inkey "$RUN/firma.key" -in "$RUN/firma.crt" -out "$BIN_DIR/firma.pfx" -passout "pass:$PFX_PASS"
fi

# Factura del punto de venta
NRO=$(date +%m%d%H%M%S)
FECHA=$(TZ=America/Panama date +%Y-%m-%dT%H:%M:%S-05:00)
if [ "$KIND" = "contribuyente" ]; then
  REC='"iTipoRec": "01", "dNombRec": "COMERCIAL ISTMO S.A.", "dDirecRec": "Via España, Panama", "cPaisRec": "PA",
      "gRucRec": { "dTipoRuc": "2", "dRuc": "2588017-1-831938", "dDV": "20" },
      "gUbiRec": { "dCodUbi": "8-8-8", "dCorreg": "SAN FRANCISCO", "dDistr": "PANAMA", "dProv": "PANAMA" }'
else
  REC='"iTipoRec": "02", "dNombRec": "CONSUMIDOR FINAL", "dDirecRec": "Ciudad de Panama", "cPaisRec": "PA"'
fi
cat > "$BIN_DIR/factura-$NRO.json" <<JSON
{
  "dGen": {
    "iAmb": 2, "iTpEmis": "01", "iDoc": "01", "dNroDF": "$NRO", "dPtoFacDF": "001", "dFechaEm": "$FECHA",
    "iNatOp": "01", "iTipoOp": "1", "iDest": "1", "iFormCAFE": "1", "iEntCAFE": "1", "dEnvFE": "1", "iTipoTranVenta": "1",
    "gEmis": {
      "dNombEm": "DORTADEX TECH S.A.", "dSucEm": "0001", "dCoordEm": "+8.9824,-79.5199", "dDirecEm": "Calle 50, Ciudad de Panama",
      "gRucEmi": { "dTipoRuc": "2", "dRuc": "155704849-2-2021", "dDV": "32" },
      "gUbiEm": { "dCodUbi": "8-8-7", "dCorreg": "BELLA VISTA", "dDistr": "PANAMA", "dProv": "PANAMA" },
      "dTfnEm": "6000-0000"
    },
    "gDatRec": { $REC }
  },
  "gItem": [
    { "dSecItem": "1", "dDescProd": "Cafe molido 500g", "dCodProd": "CAF500", "cUnidad": "und", "dCantCodInt": "2",
      "gPrecios": { "dPrUnit": "5.00", "dPrUnitDesc": "0.00", "dPrItem": "10.00", "dPrAcarItem": 0, "dPrSegItem": 0, "dValTotItem": "10.70" },
      "gITBMSItem": { "dTasaITBMS": "01", "dValITBMS": "0.70" } }
  ],
  "gTot": {
    "dTotNeto": "10.00", "dTotITBMS": "0.70", "dTotISC": 0, "dTotGravado": "0.70", "dTotDesc": "0.00", "dTotAcar": 0, "dTotSeg": 0,
    "dVTot": "10.70", "dTotRec": "20.00", "dVuelto": "9.30", "iPzPag": 1, "dNroItems": 1, "dVTotItems": "10.70",
    "gFormaPago": [ { "iFormaPago": "02", "dVlrCuota": "20.00" } ]
  }
}
JSON

mariadb welvoria <<SQL
REPLACE INTO operacion_fe_par (suc_id, e_id, op_fecha, flag_debug, op_id_esp, op_id_fin, op_tip_op, op_id_rel, file_json)
VALUES ($SUC, $EST, NOW(), 1, '$NRO', '$NRO', 'FA', 'POS-$NRO', 'factura-$NRO.json');
SQL

(cd "$RUN" && dotnet "$BIN/TorroNia.dll" "$SUC" "$EST" DORTADEX-TECH </dev/null) || true

mariadb welvoria -e "SELECT op_id, fe_codigo, fe_mensaje, fe_cufe, fe_autorizacion, fe_enviado_pac, fe_result,
  fe_api_err_code, fe_api_err_decr, fe_msg_info_extra, fe_xml_file FROM operacion_fe WHERE op_id_esp='$NRO'\G"
ls -l "$BIN_DIR" | grep -F 'XML\' || true
