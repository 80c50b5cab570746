/*
 * Stores the code values of the electronic-invoice catalogue fields as string or short constants
 * grouped by field prefix, plus CodeDescriptions, which maps a prefix joined to a code onto a
 * display text that usually starts with the code itself, as in "13: Código GTIN-13". A key is
 * built by plain concatenation, so padding must match exactly: "iDoc" + "01" finds "iDoc01", but
 * "iDoc" + "1" finds nothing. Only the iAmb keys are interpolated from the constants; every other
 * key is a literal, so a new code needs both a constant and an entry spelled the same way. A
 * duplicate key in the initializer throws while the static field is built, so the class fails on
 * first use. The indexer throws KeyNotFoundException for an absent key, and TryGetValue returns
 * false.
 */
using System.Collections.Generic;

namespace SYRERA.PAC.Enums
{
    /// <summary>
    /// Para extraer los codigos y las respectivas descripciones de la tablas de codigos
    /// </summary>
    public static class CodigosFEModels
    {
        /// <summary>
        /// Ambient codes are shorts, not strings, and the dictionary interpolates them unpadded, so
        /// iAmbProduccion gives the key "iAmb1" and iAmbQuality gives "iAmb2".
        /// </summary>
        public const short iAmbProduccion = 1;
        public const short iAmbQuality = 2;

        /// <summary>
        /// Emission-type codes are two-digit strings; joining "iTpEmis" with each of these four
        /// constants gives the keys "iTpEmis01" to "iTpEmis04".
        /// </summary>
        public const string iTpEmisUso_Previa_Operacion_Normal = "01";

        public const string iTpEmisUso_Previa_Operacion_Contingencia = "02";

        public const string iTpEmisUso_Posterior_Operacion_Normal = "03";

        public const string iTpEmisUso_Posterior_Operacion_Contingencia = "04";



        //----------------------------------- iDoc------------------------------------

        public const string iDocFactura_Operacion_Interna_01 = "01";
        /// <summary>
        /// Document-type codes run from "01" to "10" with a leading zero. A code parsed to an
        /// integer and turned back into text becomes "1" and would miss the key "iDoc01".
        /// </summary>
        public const string iDocFactura_Importacion_02 = "02";

        public const string Factura_Exportacion_03 = "03";

        public const string iDocNota_Credito_Referente_04 = "04";

        public const string iDocNota_Debito_Referente_05 = "05";

        public const string iDociDocNota_Credito_Generica_06 = "06";

        public const string iDocNota_Debito_Generica_07 = "07";

        public const string iDocOperacion_Interna_08 = "08";

        public const string iDocReembolso_09 = "09";

        public const string iDocFactura_Operacion_Extranjera_10 = "10";

        //------------------------------ iNatOp--------------------

        public const string iNatOpVenta = "01";//=, //"Venta"

        public const string iNatOpExportacion = "02";//=, //"Exportación"

        public const string iNatOpRe_Exportacon = "03";//=, //"Re-exportación";

        public const string iNatOpVenta_Fuente_Extranjera = "04";//=, //"Venta de fuente extranjera";

        /// <summary>
        /// Operation-nature codes jump from "04" to "10" and later from "14" to "20". Values in
        /// those gaps have neither a constant nor a description.
        /// </summary>
        public const string iNatOpTransferencia_Traspaso = "10";//=, //"Transferencia / Traspaso";

        public const string iNatOpDevolucion = "11";//=, //"Devolución";

        public const string iNatOpConsignacion = "12";//=, //"Consignación";

        public const string iNatOpRemesa = "13";//=, //"Remesa";

        public const string iNatOpEntrega_Gratuita = "14";//=, //"Entrega gratuita";

        public const string iNatOpCompra = "20";//=, //"Compra";

        public const string iNatOpImportacion = "21";//=, //"Importación";


        //-------------------- iTipoOp0--------------------

        public const string iTipoOpSalida_Venta = "1";// = 1, // "Salida o venta"

        /// <summary>
        /// From iTipoOp onward, up to the branch-type codes, the values are single-digit strings
        /// without padding, so keys look like "iTipoOp2" or "iFormCAFE3".
        /// </summary>
        public const string iTipoOpEntrada_Compra = "2";// = 2, // "Entrada o compra"

        //----------------------------------------iDest--------------------
        public const string iDestPanama = "1";// = 1, // "Panamá"

        public const string iDestExtranjero = "2";// = 2, // "Extranjero"

        //-------------------------- iFormCAFE-------------------

        public const string iFormCAFESin_Generacion_Cafe = "1";// 1: Sin generación de CAFE

        public const string iFormCAFECinta_Papel = "2";// = 2, // "Cinta de papel"

        public const string iFormCAFEPapel_Carta = "3";//3: Papel formato carta

        //-------------------------iEntCAFE00020------------

        public const string iEntCAFESin_Generacion_Cafe = "1"; //1: Sin generación de CAFE

        /// <summary>
        /// iFormCAFE and iEntCAFE both use "1" for no CAFE generated. The values are the same, but
        /// the keys have different prefixes, so the entries do not collide.
        /// </summary>
        public const string iEntCAFE_Papel = "2";//2: CAFE entregado para el receptor en papel";

        public const string iEntCAFE_CorreoElectronico = "3";//3: CAFE enviado para el receptor en formato electrónico

        //------------------- dEnvFE-----------------

        public const string dEnvFE_Normal = "1";//1: Normal

        public const string dEnvFE_Receptor_Exceptua_Emisor = "2";//2: El receptor exceptúa al emisor de la obligatoriedad de envío del contenedor

        //-----------------iTipoTranVenta0-------------------
        public const string iTipoTranVenta_Giro_Negocio = "1"; //1: Venta de Giro del negocio

        public const string iTipoTranVenta_Activo_Fijo = "2"; //2: Venta Activo Fijo

        public const string iTipoTranVenta_Bienes_Raices = "3";//3: Venta de Bienes Raíces

        public const string iTipoTranVentaPrestacion_Servicios = "4";//4: Prestación de Servicio

        //-------------iTipoSucVenta---------------
        public const string iTipoSucVentaAlDetalle = "1"; //1: Venta al detalle

        public const string iTipoSucVentaAlPorMayor = "2"; //2: Venta al por mayor

        //----------------dTipoRucContribuyente---------------

        public const string dTipoRucContribuyente_Natural = "1";//1 : Contribuyente Natural
        /// <summary>
        /// The RUC taxpayer-type entries are keyed under the shorter prefix "dTipoRuc", so the
        /// juridical code "2" is described by "dTipoRuc2".
        /// </summary>
        public const string dTipoRucContribuyente_Juridico = "2";//"2 : Contribuyente Jurídico
                                                                 //----------------iTipoRecContribuyente---------------
        public const string iTipoRecContribuyente = "01";//=>  "Contribuyente",

        /// <summary>
        /// Receiver-type codes are two-digit strings again, matching the keys "iTipoRec01" to
        /// "iTipoRec04".
        /// </summary>
        public const string iTipoRecConsumidor_Final = "02";//=>  "Consumidor final",

        public const string iTipoRecGobierno = "03";//=>  "Gobierno",

        public const string iTipoRecExtranjero = "04";//=>  "Extranjero"
                                                      //--------------- dIdExt------------------

        public const string dIdExtNumeroPasaporte = "Pasaporte";

        /// <summary>
        /// These dIdExt constants hold words, not codes. The dictionary describes this field under
        /// the keys "dIdExt01" and "dIdExt02", whose texts have no leading code.
        /// </summary>
        public const string dIdExtNumeroIdentificacionExtrajera = "Extranjero";

        /// <summary>
        /// GTIN kinds are shorts equal to the digit count of the code (8, 12, 13 or 14), and their
        /// keys are built unpadded, for example "dGTINCom13".
        /// </summary>
        public const short dGTINComGTIN_8 = 8;
        public const short dGTINComGTIN_12 = 12;
        public const short dGTINComGTIN_13 = 13;
        public const short dGTINComGTIN_14 = 14;

        /// <summary>
        /// 27/07/2024 
        /// Diccionario para guardar los codes y descripciones 
        /// </summary>
        public static readonly Dictionary<string, string> CodeDescriptions = new Dictionary<string, string>
            {
                { $"iAmb{iAmbProduccion}", "1: Producción" },
                { $"iAmb{iAmbQuality}", "2: Pruebas" },

                { "iTpEmis01", "01: Autorización de Uso Previa, operación normal" },
                { "iTpEmis02", "02: Autorización de Uso Previa, operación en contingencia" },
                { "iTpEmis03", "03: Autorización de Uso Posterior, operación normal" },
                { "iTpEmis04", "04: Autorización de Uso posterior, operación en contingencia" },

                { "iDoc01", "01: Factura de Operación Interna" },
                { "iDoc02", "02: Factura de Importación" },
                { "iDoc03", "03: Factura de Exportación" },
                { "iDoc04", "04: Nota de Crédito Referente a una o Varias FE" },
                { "iDoc05", "05: Nota de Débito Referente a una o Varias FE" },
                { "iDoc06", "06: Nota de Crédito Genérica" },
                { "iDoc07", "07: Nota de Débito Genérica" },
                { "iDoc08", "08: Operación Interna" },
                { "iDoc09", "09: Reembolso" },
                { "iDoc10", "10: Factura de operación extranjera" },

                { "iNatOp01", "01: iNatOpVenta" },
                { "iNatOp02", "02: Exportación" },
                { "iNatOp03", "03: Re-exportación" },
                { "iNatOp04", "04: iNatOpVenta de fuente extranjera" },
                { "iNatOp10", "10: Transferencia/Traspaso" },
                { "iNatOp11", "11: Devolución" },
                { "iNatOp12", "12: Consignación" },
                { "iNatOp13", "13: iNatOpRemesa" },
                { "iNatOp14", "14: Entrega gratuita" },
                { "iNatOp20", "20: iNatOpCompra" },
                { "iNatOp21", "21: Importación" },

                { "iTipoOp1", "1: Salida o venta" },
                { "iTipoOp2", "2: Entrada o compra" },

                { "iDest1", "1: Panamá" },
                { "iDest2", "2: iTipoRecExtranjero" },

                { "iFormCAFE1", "1: Sin generación de CAFE" },
                { "iFormCAFE2", "2: Cinta de papel" },
                { "iFormCAFE3", "3: Papel formato carta" },

                { "iEntCAFE1", "1: Sin generación de CAFE" },
                { "iEntCAFE2", "2: CAFE entregado para el receptor en papel" },
                { "iEntCAFE3", "3: CAFE enviado para el receptor en formato electrónico" },

                { "dEnvFE1", "1: Normal" },
                { "dEnvFE2", "2: El receptor exceptúa al emisor de la obligatoriedad de envío del contenedor" },

                { "iTipoTranVenta1", "1: Venta de Giro del negocio" },
                { "iTipoTranVenta2", "2: Venta Activo Fijo" },
                { "iTipoTranVenta3", "3: Venta de Bienes Raíces" },
                { "iTipoTranVenta4", "4: Prestación de Servicio" },

                { "dEnvFE3", "3: Venta de Bienes Raíces" },
                { "dEnvFE4", "4: Prestación de Servicio" },

                { "dTipoRuc1", "1: Contribuyente Natural" },
                { "dTipoRuc2", "2: Contribuyente Jurídico" },

                { "iTipoRec01", "01: Contribuyente" },
                { "iTipoRec02", "02: Consumidor final" },
                { "iTipoRec03", "03: Gobierno" },
                { "iTipoRec04", "04: Extranjero" },

                { "dIdExt01", "Número de Pasaporte" },
                { "dIdExt02", "Número de Identificación Tributaria Extranjera" },
                { "dGTINCom8", "8: Código GTIN-8" },
                { "dGTINCom12", "12: Código GTIN-12" },
                { "dGTINCom13", "13: Código GTIN-13" },
                { "dGTINCom14", "14: Código GTIN-14" }
            };
    }
}
