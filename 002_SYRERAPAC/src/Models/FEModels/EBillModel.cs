using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SYRERA.PAC.Models.FEModels
{
    /// <summary>
    /// Modelo de documento electronico
    /// </summary>
    public class EBillModel
    {
        public EBillRalbevelDataModel Data { get; set; }

        public EBillRalbevelRucDvModel info { get; set; }

        /// <summary>
        /// Informacion general de los DF (Facturas electrónicas)
        /// </summary>
        public EBillGenModel dGen { get; set; }

        [XmlElement(ElementName = "gDGen")]
        public EBillGenModel gDGen { get; set; }

        /// <summary>
        /// Informacion general de la FE
        /// </summary>
        public string xFe { get; set; }

        /// <summary>
        /// Items de la FE
        /// </summary>
        [XmlElement(ElementName = "gItem")]
        public List<EBillItemsModel> gItem { get; set; }

        /// <summary>
        /// Totales de la FE
        /// </summary>
        public EBillGTotModel gTot { get; set; }

        public EBillgPedComGlModel gPedComGl { get; set; }

        public EBillgInfoLogModel gInfoLog { get; set; }

        public EBillgLcEntrModel gLcEntr { get; set; }

        /// <summary>
        /// Propiedad GEXTRA Extension para ordenes de pedido, facturacion electronica y envio de documento electronico al tercero
        /// </summary>
        public EBILLgExtra gExtra { get; set; }

        /// <summary>
        /// No content information qr code
        /// </summary>
        public qrCodeModel gNoFirm { get; set; }

        /// <summary>
        /// Firma XML
        /// </summary>
        public string signature { get; set; }

        /// <summary>
        /// Resultado de la validación del XML (Operación no retornada por el PAC)
        /// </summary>
        public string digestValue { get; set; }

        /// <summary>
        /// Id de DF
        /// </summary>
        public string dId { get; set; }

        /// <summary>
        /// Version
        /// </summary>
        public string dVerForm { get; set; }
    }

    public class qrCodeModel
    {
        public string dQRCode { get; set; }
    }

    /// <summary>
    /// Modelo para actualizar la factura en Ralbevel
    /// </summary>
    public class UpdateBillModel
    {
        public Guid? ElectronicInvoiceId { get; set; }

        public EBillModel data { get; set; }
    }

    public class xmlCatcherModel
    {
        public string dId { get; set; }
        public string dTotNeto { get; set; }
        public string dNombRec { get; set; }
        public string dRuc { get; set; }
        public string dNroDF { get; set; }
        public string dNombEm { get; set; }
    }

    /// <summary>
    /// Propiedad GEXTRA Extension para ordenes de pedido, facturacion electronica y envio de documento electronico al tercero
    /// </summary>
    public class EBILLgExtra
    {
        public string gCompanyCode { get; set; }

        public Guid? gCompanyId { get; set; }

        public bool isValidationsOn { get; set; }

        public bool isTestingOn { get; set; }

        public bool isOnFixingEBill { get; set; }

        public EBillDNotification gNotification { get; set; }
    }

    public class EBillResponseToXMLModel
    {
        /// <summary>
        /// Response Format
        /// </summary>
        public RetRecepFormatModel retRecepFormat { get; set; }

        /// <summary>
        /// Xml response for DGI
        /// </summary>
        public System.Xml.Linq.XDocument xmlResponse { get; set; }
    }

    /// <summary>
    /// Retorno de la autorización del documento
    /// </summary>
    public class RetRecepFormatModel
    {
        public RetEnviModel rRetEnviFe { get; set; }
    }

    public class RetEnviModel
    {
        /// <summary>
        /// Versión del Formato del Mensaje
        /// </summary>
        public string dVerForm { get; set; }

        /// <summary>
        /// Tipo de ambiente del emisor  (1- Producción 2-Pruebas)
        /// </summary>
        public string iAmb { get; set; }

        /// <summary>
        /// Misma versión de la Aplicación reportada en el campo dVerApl de documento enviado, en el respectivo lote.
        /// </summary>
        public string dVerApl { get; set; }

        /// <summary>
        /// List response
        /// </summary>
        public List<ProtFormatModel> xProtFe { get; set; }
    }


    /// <summary>
    /// Retorno de la autorización del documento DGI
    /// </summary>
    public class ProtFormatModel
    {
        public RProtFeModel rProtFe { get; set; }
    }

    public class RProtFeModel
    {
        /// <summary>
        /// Versión del Formato del Mensaje
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string dVerForm { get; set; }

        /// <summary>
        /// Clave de acceso de la Factura Electrónica
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string dCufe { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Signature { get; set; }

        /// <summary>
        /// Información del protocolo de la Factura Electrónica, cuando ésta es autorizada y cuando fue rechazada la operación.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public InfoProtModel gInfProt { get; set; }
    }

    /// <summary>
    /// Información del protocolo
    /// </summary>
    public class InfoProtModel
    {
        /// <summary>
        /// Id de la operación exitosa
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string dId { get; set; }

        /// <summary>
        /// Tipo de ambiente del emisor  (1- Producción 2-Pruebas)
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string iAmb { get; set; }

        /// <summary>
        /// Misma versión de la Aplicación reportada en el campo dVerApl de documento enviado, en el respectivo lote.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string dVerApl { get; set; }

        /// <summary>
        /// Clave de acceso de la factura electrónica enviada por el contribuyente.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string dCUFE { get; set; }

        /// <summary>
        /// Fecha y hora del servidor que procesó el documento Ejemplo: año-mm-dd 
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string dFecProc { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string dProtAut { get; set; }

        /// <summary>
        /// Valor que retorna la consulta.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string dDigVal { get; set; }

        /// <summary>
        /// Información del resultado del procesamiento 
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public gResProcModel gResProc { get; set; }

        /// <summary>
        /// Informacion de los procesmiento en relación al protocolo de la Factura Electrónica, cuando ésta es autorizada.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<gResProcModel> gResProcList { get; set; }
    }

    /// <summary>
    /// Información del resultado del procesamiento
    /// </summary>
    public class gResProcModel
    {
        /// <summary>
        /// Codigo de la respuesta
        /// </summary>
        public string dCodRes { get; set; }

        /// <summary>
        /// Mensaje de respuesta
        /// </summary>
        public string dMsgRes { get; set; }
    }

    public class EBillAnnulationModel
    {
        /// <summary>
        /// Version de anulacion formato xml 
        /// </summary>
        public decimal dVerForm { get; set; }

        /// <summary>
        /// Ambiente de la anulacion
        /// </summary>
        public short iAmb { get; set; }

        public string dId { get; set; }

        public string dIdFirma { get; set; }

        /// <summary>
        /// Id de autorizacion de factura
        /// </summary>
        public string dProtAut { get; set; }

        /// <summary>
        /// Qr code de la factura a anular
        /// </summary>
        public string dCufe { get; set; }

        /// <summary>
        /// Ruc del receptor 
        /// </summary>
        public string dRucRec { get; set; }

        public string dManifRecep { get; set; }

        public string dMotManif { get; set; }

        /// <summary>
        /// Firma
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// Event type for annulation
        /// </summary>
        public string eventType { get; set; }

        /// <summary>
        /// Motivo Anulacion
        /// </summary>
        public string dMotivoAn { get; set; }

        public Guid? CompanyId { get; set; }

        public Guid? gCompanyId { get; set; }

        /// <summary>
        /// Codigo del cliente
        /// </summary>
        public string gCompanyCode { get; set; }

        public EBillGRucEmModel gRucEm { get; set; }
    }

    /// <summary>
    /// Modelo para validacion de RUC y DV
    /// </summary>
    public class EBiilRugDvModel
    {
        public decimal dVerForm { get; set; }

        public short iAmb { get; set; }

        public long dId { get; set; }

        public string dRuc { get; set; }

        public int dTipoRuc { get; set; }

        public string certificateName { get; set; }
    }

    public class EBillGRucEmModel
    {
        /// <summary>
        /// Tipo de contribuyente que anula: 01=Propietario del DF; 02=Receptor del DF
        /// </summary>
        public string dTipContEm { get; set; }

        /// <summary>
        /// Ruc del receptor
        /// </summary>
        public string dRucEm { get; set; }

        public string dDvEm { get; set; }
    }

    public class EBillItemsModel
    {
        public string dSecItem { get; set; }

        public string dDescProd { get; set; }

        public string dCodProd { get; set; }

        public string cUnidad { get; set; }

        public string dCantCodInt { get; set; }

        public string dFechaFab { get; set; }

        public string dFechaCad { get; set; }

        public string dCodCPBSabr { get; set; }

        public string dCodCPBScmp { get; set; }

        public string cUnidadCPBS { get; set; }

        public string dInfEmFE { get; set; }

        public EBillGPreciosModel gPrecios { get; set; }

        public EBillGCodItemModel gCodItem { get; set; }

        public EBillGITBMSItemModel gITBMSItem { get; set; }

        public EBillGISCItemModel gISCItem { get; set; }

        /// <summary>
        /// Otros impuestos del item
        /// </summary>
        [XmlElement("gOTIItem")]
        public List<EBillGOTIItemModel> gOTIItem { get; set; }

        public EBillGMedicinaModel gMedicina { get; set; }

        public gPedComIrModel gPedComIr { get; set; }

        public EBillItemsModel() { }

        [Newtonsoft.Json.JsonConstructor]
        public EBillItemsModel(string dSecItem, string dDescProd, string dCodProd, string cUnidad, string dCantCodInt, string dFechaFab, string dFechaCad, string dCodCPBSabr, string dCodCPBScmp, string cUnidadCPBS, string dInfEmFE, EBillGPreciosModel gPrecios, EBillGCodItemModel gCodItem, EBillGITBMSItemModel gITBMSItem, EBillGISCItemModel gISCItem, object gOTIItem, EBillGMedicinaModel gMedicina, gPedComIrModel gPedComIr)
        {
            this.dSecItem = dSecItem;
            this.dDescProd = dDescProd;
            this.dCodProd = dCodProd;
            this.cUnidad = cUnidad;
            this.dCantCodInt = dCantCodInt;
            this.dFechaFab = dFechaFab;
            this.dFechaCad = dFechaCad;
            this.dCodCPBSabr = dCodCPBSabr;
            this.dCodCPBScmp = dCodCPBScmp;
            this.cUnidadCPBS = cUnidadCPBS;
            this.dInfEmFE = dInfEmFE;
            this.gPrecios = gPrecios;
            this.gCodItem = gCodItem;
            this.gITBMSItem = gITBMSItem;
            this.gISCItem = gISCItem;
            if (gOTIItem != null)
            {
                this.gOTIItem = new List<EBillGOTIItemModel>();
                if (gOTIItem.GetType().Equals(typeof(Newtonsoft.Json.Linq.JObject)))
                {
                    var OTIItem = Newtonsoft.Json.JsonConvert.DeserializeObject<EBillGOTIItemModel>(gOTIItem.ToString());
                    this.gOTIItem.Add(OTIItem);
                }
                else if (gOTIItem.GetType().Equals(typeof(Newtonsoft.Json.Linq.JArray)))
                {
                    var OTIItem = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EBillGOTIItemModel>>(gOTIItem.ToString());
                    this.gOTIItem = OTIItem;
                }
            }
            this.gMedicina = gMedicina;
            this.gPedComIr = gPedComIr;
        }
    }

    public class EBillGPreciosModel
    {
        public string dPrUnit { get; set; }

        public string dPrUnitDesc { get; set; }

        public string dPrItem { get; set; }

        public decimal dPrAcarItem { get; set; }

        public decimal dPrSegItem { get; set; }

        public string dValTotItem { get; set; }
    }

    public class EBillGCodItemModel
    {
        public string dGTINCom { get; set; }

        public string dCantGTINCom { get; set; }

        public string dGTINInv { get; set; }

        public string dCantComInvent { get; set; }
    }

    public class EBillGITBMSItemModel
    {
        public string dTasaITBMS { get; set; }

        public string dValITBMS { get; set; }
    }

    public class EBillGOTIItemModel
    {
        [XmlElement("dCodOTI")]
        public string dCodOTI { get; set; }

        [XmlElement("dValOTI")]
        public string dValOTI { get; set; }
    }

    public class EBillGISCItemModel
    {
        public decimal dTasaISC { get; set; }

        public decimal dValISC { get; set; }
    }

    /// <summary>
    /// Datos generales
    /// </summary>
    public class EBillGenModel
    {
        /// <summary>
        /// Ambiente (1 Producción, 2 Pruebas), default 1.
        /// </summary>
        public short iAmb { get; set; }

        /// <summary>
        /// Tipo de Emisión Local
        /// </summary>
        public string iTpEmis { get; set; }

        /// <summary>
        /// Fecha  y hora inicio tipo de contingencia
        /// </summary>
        public string dFechaCont { get; set; }

        /// <summary>
        /// Motivo tipo de contingencia
        /// </summary>
        public string dMotCont { get; set; }

        /// <summary>
        /// Tipo de documento de interacción
        /// </summary>
        public string iDoc { get; set; }

        public string dNroDF { get; set; }

        public string dPtoFacDF { get; set; }

        public string dSeg { get; set; }

        public string dFechaEm { get; set; }

        public string dFechaSalida { get; set; }

        public string iNatOp { get; set; }

        public string iTipoOp { get; set; }

        public string iDest { get; set; }

        public string iFormCAFE { get; set; }

        public string iEntCAFE { get; set; }

        public string dEnvFE { get; set; }

        public string iTipoTranVenta { get; set; }

        public string iTipoSuc { get; set; }

        public string dInfEmFE { get; set; }

        public EBillGDFRef gDFRef { get; set; }

        public List<EBillGDFRef> gDFRefList { get; set; }

        public EBillGEmisModel gEmis { get; set; }

        public EBillGDatRecModel gDatRec { get; set; }

        public EBillGFExpModel gFExp { get; set; }

        public EBillGAutXMLModel gAutXML { get; set; }

        /// <summary>
        /// Inicializar el detalle de la FE
        /// </summary>
        public EBillGenModel()
        {
            this.gDFRefList = new List<EBillGDFRef>();
        }
    }

    public class EBillGEmisModel
    {
        public string dNombEm { get; set; }

        public string dSucEm { get; set; }

        public string dCoordEm { get; set; }

        public string dDirecEm { get; set; }

        public EBillGRucEmisModel gRucEmi { get; set; }

        public EBillGUbiEmisModel gUbiEm { get; set; }

        public string dTfnEm { get; set; }

        public EBillDCorElectEmiModel dCorElectEmi { get; set; }

        public EBILLgExtra gExtra { get; set; }

        /// <summary>
        /// Inicializar el detalle de la FE
        /// </summary>
        public EBillGEmisModel()
        {
            this.gUbiEm = new EBillGUbiEmisModel();
        }
    }

    public class EBillGRucEmisModel
    {
        public string dTipoRuc { get; set; }

        public string dRuc { get; set; }

        public string dDV { get; set; }

        public string dTfnEm { get; set; }
    }

    public class EBillGUbiEmisModel
    {
        public string dCodUbi { get; set; }

        public string dCorreg { get; set; }

        public string dDistr { get; set; }

        public string dProv { get; set; }
    }

    /// <summary>
    /// Teléfono del emisor
    /// </summary>
    public class EBillDTfnEmModel
    {
        public string tfl1 { get; set; }

        public string tfl2 { get; set; }

        public string tfl3 { get; set; }
    }

    public class EBillDCorElectEmiModel
    {
        public string email1 { get; set; }

        public string email2 { get; set; }

        public string email3 { get; set; }
    }

    /// <summary>
    /// Información de la factura de referencia
    /// </summary>
    public class EBillGDFRef
    {
        public string dFechaDFRef { get; set; }

        /// <summary>
        /// Clave de acceso de la factura electrónica
        /// </summary>
        public string dCufeRef { get; set; }

        public string dNroFacPap { get; set; }

        public string dNroFacIE { get; set; }

        public string dNombEmRef { get; set; }

        public gRucEmDFRefModel gRucEmDFRef { get; set; }

        public gDFRefNumModel gDFRefNum { get; set; }
    }

    public class gRucEmDFRefModel
    {
        public int? dTipoRuc { get; set; }

        public string dRuc { get; set; }

        public string dDV { get; set; }
    }

    /// <summary>
    /// Información del número de referencia del documento Fiscal.
    /// </summary>
    public class gDFRefNumModel
    {
        /// <summary>
        /// Información de la Factura Electrónica.
        /// </summary>
        public gDFRefFEModel gDFRefFE { get; set; }

        /// <summary>
        /// Información de la Factura de uso interno.
        /// </summary>
        public gDFRefFacPapModel gDFRefFacPap { get; set; }

        /// <summary>
        /// Información de uso exclusivo de la Imprenta del Estado (IE)
        /// </summary>
        public gDFRefFacIEModel gDFRefFacIE { get; set; }
    }

    public class gDFRefFEModel
    {
        /// <summary>
        /// Clave de acceso de la factura electrónica
        /// </summary>
        public string dCUFERef { get; set; }
    }

    public class gDFRefFacPapModel
    {
        public string dNroFacPap { get; set; }
    }

    public class gDFRefFacIEModel
    {
        public string gDFRefFacIE { get; set; }
    }

    public class EBillGDatRecModel
    {
        public string iTipoRec { get; set; }

        public string dNombRec { get; set; }

        public string dSucRec { get; set; }

        public string dCoordRec { get; set; }

        public string dDirecRec { get; set; }

        public string cPaisRec { get; set; }

        public string dPaisRecDesc { get; set; }

        public EBillGRucRecModel gRucRec { get; set; }

        public EBillGUbiRecModel gUbiRec { get; set; }

        /// <summary>
        /// Opcional
        /// </summary>
        public string dTfnRec { get; set; }

        /// <summary>
        /// Opcional
        /// </summary>
        public string dCorElectRec { get; set; }

        public EBillGExtRecModel gIdExt { get; set; }
    }

    public class EBillGRucRecModel
    {
        public string dTipoRuc { get; set; }

        public string dRuc { get; set; }

        public string dDV { get; set; }
    }

    public class EBillGUbiRecModel
    {
        public string dCodUbi { get; set; }

        public string dCorreg { get; set; }

        public string dDistr { get; set; }

        public string dProv { get; set; }
    }

    public class EBillGExtRecModel
    {
        public string dIdExt { get; set; }

        public string dPaisExt { get; set; }
    }

    /// <summary>
    /// Telefono del receptor
    /// </summary>
    public class EBillDTfnRecModel
    {
        public string tfl { get; set; }
    }

    /// <summary>
    /// Correo electronico del receptor
    /// </summary>
    public class EBillDCorElectRecModel
    {
        public string email { get; set; }
    }

    /// <summary>
    /// Información adicional para las exportaciones
    /// </summary>
    public class EBillGFExpModel
    {
        public string cCondEntr { get; set; }

        public string cMoneda { get; set; }

        public string cMonedaDesc { get; set; }

        public string dCambio { get; set; }

        public string dVTotEst { get; set; }

        public string dPuertoEmbarq { get; set; }
    }

    /// <summary>
    /// Autorizados para ver xml
    /// </summary>
    public class EBillGAutXMLModel
    {
        public EBillGRucAutXMLModel gRucAutXML { get; set; }
    }

    /// <summary>
    /// Información del autorizado para ver xml
    /// </summary>
    public class EBillGRucAutXMLModel
    {
        public string dTipoRuc { get; set; }

        public string dRuc { get; set; }

        public string dDV { get; set; }
    }

    /// <summary>
    /// Información del lugar de entrega
    /// </summary>
    public class EBillgLcEntrModel
    {
        public EBillgRucLcEntrModel gRucLcEntr { get; set; }

        public string dNombLcEntr { get; set; }

        public string dDirecLcEntr { get; set; }

        public EBillgUbiLcEntrModel gUbiLcEntr { get; set; }

        /// <summary>
        /// Telefono del Lugar de entrega
        /// </summary>
        public string dTfnLcEntr { get; set; }

        /// <summary>
        /// Teléfono adicional del Lugar de entrega
        /// </summary>
        public string dTfnAdLcEntr { get; set; }
    }

    /// <summary>
    /// Detalle de RUC del lugar de entrega de mercancía
    /// </summary>
    public class EBillgRucLcEntrModel
    {
        public string dTipoRuc { get; set; }

        public string dRuc { get; set; }

        public string dDV { get; set; }
    }

    /// <summary>
    /// Detalle de ubicación del lugar de entrega de mercancía
    /// </summary>
    public class EBillgUbiLcEntrModel
    {
        public string dCodUbi { get; set; }

        public string dCorreg { get; set; }

        public string dDistr { get; set; }

        public string dProv { get; set; }
    }

    /// <summary>
    /// Información de la orden de compra
    /// </summary>
    public class EBillgPedComGlModel
    {
        /// <summary>
        /// Número de Orden de Compra
        /// </summary>
        public string dNroPed { get; set; }

        /// <summary>
        /// Número de aceptación del receptor
        /// </summary>
        public string dNumAcept { get; set; }

        /// <summary>
        /// Código del receptor
        /// </summary>
        public string dCodRec { get; set; }

        /// <summary>
        /// Código del Sistema origen: 01 Casos de autolectura; 02 Fax; 03 EDI; 04 Email; 05 Otros;
        /// </summary>
        public string dCodSisEm { get; set; }

        /// <summary>
        /// Informacion del emisor
        /// </summary>
        public string dInfEmPedGl { get; set; }
    }

    /// <summary>
    /// Información logistica
    /// </summary>
    public class EBillgInfoLogModel
    {
        /// <summary>
        /// Número de volúmenes que contienen la mercancía descrita.
        /// </summary>
        public string dNroVols { get; set; }

        /// <summary>
        /// Peso total de los bultos de la mercancía descrita. Sino se encuentra el peso se debe enviar campo vacio(“”).
        /// </summary>
        public string dPesoTot { get; set; }

        /// <summary>
        /// Unidad de medida del peso de los bultos de la mercancía descrita. Sino se encuentra la unidad se debe enviar campo vacio(“”).
        /// </summary>
        public string dUnPesoTot { get; set; }

        /// <summary>
        /// Número de Placa: Placa del vehículo que transporta la mercancía.
        /// </summary>
        public string dLicCamion { get; set; }

        /// <summary>
        /// Nombre del Transportista (Ej.:Personeria Juridica).
        /// </summary>
        public string dNomTransp { get; set; }

        /// <summary>
        /// Información del contribuyente (emisos)
        /// </summary>
        public EBillgRucTranspModel gRucTransp { get; set; }

        /// <summary>
        /// Informacion del emisor
        /// </summary>
        public string dInfEmLog { get; set; }
    }

    /// <summary>
    /// Información del contribuyente (emisor)
    /// </summary>
    public class EBillgRucTranspModel
    {
        public string dTipoRuc { get; set; }

        public string dRuc { get; set; }

        public string dDV { get; set; }
    }

    /// <summary>
    /// Totales de la DF
    /// </summary>
    public class EBillGTotModel
    {
        public string dTotNeto { get; set; }

        public string dTotITBMS { get; set; }

        public decimal dTotISC { get; set; }

        public string dTotGravado { get; set; }

        public string dTotDesc { get; set; }

        public decimal dTotAcar { get; set; }

        public decimal dTotSeg { get; set; }

        public string dVTot { get; set; }

        public string dTotRec { get; set; }

        public string dVuelto { get; set; }

        public int iPzPag { get; set; }

        public int dNroItems { get; set; }

        public string dVTotItems { get; set; }

        /// <summary>
        /// Descuento o bonificación a nivel de totales de la DF
        /// </summary>
        [XmlElement(ElementName = "gDescBonif")]
        public List<EBillGDescBonif> gDescBonif { get; set; }

        /// <summary>
        /// Formas de pago del DF
        /// </summary>
        [XmlElement(ElementName = "gFormaPago")]
        public List<EBillGFormaPagoModel> gFormaPago { get; set; }

        [XmlElement(ElementName = "gOTITotal")]
        public List<EBillGOTITotal> gOTITotal { get; set; }

        public EBillGRetenc gRetenc { get; set; }

        /// <summary>
        /// Plazos de pago a nivel de totales de la DF
        /// </summary>
        [XmlElement(ElementName = "gPagPlazo")]
        public List<EBillGPagPlazoModel> gPagPlazo { get; set; }

        public EBillGRucEmisModel gRucEmi { get; set; }

        public EBillGUbiEmisModel gUbiEm { get; set; }

        /// <summary>
        /// Telefono del emisor
        /// </summary>
        public EBillDTfnEmModel dTfnEm { get; set; }

        /// <summary>
        /// Correo electronico del emisor
        /// </summary>
        public EBillDCorElectEmiModel dCorElectEmi { get; set; }
    }

    public class EBillGOTITotal
    {
        public string dCodOTITotal { get; set; }

        public string dValOTITotal { get; set; }
    }

    /// <summary>
    /// Descuento o bonificación a nivel de totales de la DF
    /// </summary>
    public class EBillGDescBonif
    {
        public string dDetalDesc { get; set; }

        public string dValDesc { get; set; }
    }

    /// <summary>
    /// Formas de pago del DF
    /// </summary>
    public class EBillGFormaPagoModel
    {
        public string iFormaPago { get; set; }

        public string dFormaPagoDesc { get; set; }

        public string dVlrCuota { get; set; }
    }

    /// <summary>
    /// Retenciones del IPS e IMI para el emisor del DF
    /// </summary>
    public class EBillGRetenc
    {
        public string cCodRetenc { get; set; }

        public string cValRetenc { get; set; }
    }

    /// <summary>
    /// Plazos de pago a nivel de totales de la DF
    /// </summary>
    public class EBillGPagPlazoModel
    {
        public string dSecItem { get; set; }

        /// <summary>
        /// Fecha del Plazo de Pago 
        /// </summary>
        public string dFecItPlazo { get; set; }

        /// <summary>
        /// Valor del pago del plazo
        /// </summary>
        public string dValItPlazo { get; set; }

        /// <summary>
        /// Información de Interés del pago en plazo descrito
        /// </summary>
        public string dInfPagPlazo { get; set; }
    }
}
