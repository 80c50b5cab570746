using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using SYRERA.PAC.Models.FEModels;
using SYRERA.PAC.Models.RalbevelModels;
using System.Security.Cryptography.X509Certificates;
using SYRERA.Core.Entities;
using SYRERA.RalbevelApi.PAC.Models;

namespace SYRERA.PAC.Interfaces
{
    public interface IPACMethods
    {
		Task<ResponseDGIModel> feConsRucDvAsync(string dRuc, int dTipoRuc, X509Certificate2 authCert);

		Task<ResponseDGIModel> feRecepFEDGIAsync(XDocument xmlAuth, string xmlFe, X509Certificate2 authCert, bool isToReturnXml = true, bool isFromQueue = false, bool? IsForceTimeoutMaxDgi = null);

		Task<ResponseDGIModel> feRecepFEDGIAsyncErrorTimeOut(XDocument xmlAuth, string xmlFe, X509Certificate2 authCert);
		Task<ResponseDGIModel> feRecepFEDGIAsyncErrorReception(XDocument xmlAuth, string xmlFe, X509Certificate2 authCert);

		Task<ResponseQrCodeModel> feConsCodSegQRAsync(ConsQrCodeDGIModel data, X509Certificate2 _uidCert, string xmlDoc = null);

		Task<ResponseDGIModel> feConsFEAsync(EBillBatch batchData, X509Certificate2 authCert, string xmlConsFe = null);

		Task<ResponseDGIModel> feDescFEAsync(EBillConsultFE consultData, X509Certificate2 authCert, string xmlDescFe = null);

		Task<ResponseDGIModel> feRecepEventoDGIAsync(EBillAnnulationModel data, X509Certificate2 signCert, bool isToReturnXml = true, X509Certificate2 authCert = null, string xmlEvento = null);

		Task<ResponseDGIModel> feConsLoteRucDv(EBillConsultFE consultData, X509Certificate2 authCert, string xmlConsLoteRuc = null);

        /// <summary>
        /// XmlToModel
        /// </summary>
        /// <param name="data"></param>
        /// <param name="signCert"></param>
        /// <param name="secretKey"></param>
        /// <param name="isToGenerateUser"></param>
        /// <param name="empresa"></param>
        /// <returns></returns>
        PACResponse generarxFe(EBillModel data, X509Certificate2 signCert, string secretKey, bool isToGenerateUser = false, EBillGEmisModel empresa = null);

		/// <summary>
		/// XmlToXml
		/// </summary>
		/// <param name="xml"></param>
		/// <param name="signCert"></param>
		/// <param name="secretKey"></param>
		/// <param name="rFEModel"></param>
		/// <returns></returns>
		PACResponse generarxFeXML(string xml, X509Certificate2 signCert, string secretKey, rFEModel rFEModel);

        /// <summary>
        /// aqui le modifico el valor por entero para los que esta solo el <INVOICE> y no
        /// detalla las cantidades o los precios, esto se ejecuta cuando en la empresa
        /// no tengan el item configurado para por lo menos un decimal
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        List<gResProcModel> validateAmount(EBillModel data);

		/// <summary>
		/// Verificar la respuesta de la DGI y convertila en JSON compatible para la Lambda
		/// </summary>
		/// <param name="data"></param>
		/// <param name="cufe"></param>
		/// <returns></returns>
		EBillResponseToXMLModel xmlResponseFormatToDGI(EBillModel data, string cufe);

		/// <summary>
		/// Funcion para generar los datos para mandar a console
		/// </summary>
		/// <param name="eBillModel"></param>
		/// <param name="tblElectronicInvoice"></param>
		/// <param name="docImages"></param>
		/// <param name="ebillSettings"></param>
		/// <param name="branchs"></param>
		/// <returns></returns>
		NotificationGeneralModel generateToSender(rFEModel eBillModel, object tblElectronicInvoice,
			  List<PACBlobUploadModel> docImages, EbillSettingsModel ebillSettings, List<object> branchs);

		/// <summary>
		/// Generate a entity info to create the invoice based on the Interface IInvoiceStructure.
		/// Metodo para generar la estructura de la factura electronica antes de llamar a la libreria IInvoiceStructure que guarda los datos en la aplicacion
		/// </summary>
		/// <param name="xmlUrl"></param>
		/// <param name="response"></param>
		/// <param name="data"></param>
		/// <param name="qrUrl"></param>
		/// <param name="statusString"></param>
		/// <param name="statusNumber"></param>
		/// <param name="electronicInvoiceId"></param>
		/// <param name="eventGridUrl"></param>
		/// <param name="notificationOnBlobUrl"></param>
		/// <param name="responseDGIModel"></param>
		/// <param name="IsForceTimeoutMaxDgi"></param>
		/// <returns></returns>
		Task<tblElectronicInvoice> generateInvoiceStructure(
			   string xmlUrl,
			   object response,
			   EBillModel data,
			   string qrUrl,
			   string statusString, //New - set only if error
			   int statusNumber, //New - set only if error
			   Guid? electronicInvoiceId,
			   string eventGridUrl,
			   string notificationOnBlobUrl,
			   ResponseDGIModel responseDGIModel,
			   bool? IsForceTimeoutMaxDgi = null);

		/// <summary>
		/// obtiene la ruta de acceso del Blob Storage
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="blobInfo"></param>
		/// <returns></returns>
		string getSas(string connectionString, BlobInfoModel blobInfo);

		/// <summary>
		/// Procesa el XML rescatado en Blob Storage para mandarlo al PAC.
		/// </summary>
		/// <param name="messageFromBlob"></param>
		/// <param name="data"></param>
		/// <param name="objresult"></param>
		/// <returns></returns>
		tblElectronicInvoiceUploaded processXmlToPAC(string messageFromBlob, PacInvoiceXml data, object objresult);

		/// <summary>
		/// Funcion para determinar el estado en el que la factura se queda, dependiendo de como resolvio la DGI
		/// </summary>
		/// <param name="DGIresponse"></param>
		/// <param name="dProtAut"></param>
		/// <param name="electronicInvoice"></param>
		/// <returns></returns>
		Task<tblElectronicInvoice> setInvoiceStatus(ResponseDGIModel DGIresponse, string dProtAut, tblElectronicInvoice electronicInvoice = null);

		/// <summary>
		/// Genera el lote del standar DGI en las clases del EntityRuc
		/// </summary>
		/// <param name="model"></param>
		/// <param name="createdBy"></param>
		/// <returns></returns>
		List<tblElectronicEntityRuc> generateLoteFromStandarDGIModel(StandartDGIModel model, Guid createdBy);

		/// <summary>
		/// Funcion que se encarga de procesar y guardar toda la informacion que el cucle de vida de la factura demanda en la estructura de la PAC
		/// Funcion llamada por Lambda
		/// </summary>
		/// <param name="xmlUrl"></param>
		/// <param name="response"></param>
		/// <param name="data"></param>
		/// <param name="qrUrl"></param>
		/// <param name="statusString"></param>
		/// <param name="statusNumber"></param>
		/// <param name="DGIresponse"></param>
		/// <param name="dProtAut"></param>
		/// <param name="electronicInvoiceId"></param>
		/// <param name="eventGridUrl"></param>
		/// <param name="notificationOnBlobUrl"></param>
		/// <returns></returns>
		Task<tblElectronicInvoice> generateOneTimeInvoiceStructure(
			   string xmlUrl,
			   object response,
			   EBillModel data,
			   string statusString, //New - set only if error
			   int statusNumber, //New - set only if error
			   ResponseDGIModel DGIresponse,
			   string qrUrl,
			   string dProtAut,
			   Guid? electronicInvoiceId,
			   string eventGridUrl,
			   string notificationOnBlobUrl,
			   bool? IsForceTimeoutMaxDgi = null);

		/// <summary>
		/// Funcion para generar la estructura el evento que devuelve la DGI
		/// </summary>
		/// <param name="response"></param>
		/// <param name="data"></param>
		/// <param name="gResProc"></param>
		/// <param name="eventGridUrl"></param>
		/// <param name="notificationOnBlobUrl"></param>
		/// <returns></returns>
		Task<tblElectronicInvoice> generateInvoiceStructureToError(object response,
			   EBillModel data,
			   gResProcModel gResProc,
			   string eventGridUrl,
			   string notificationOnBlobUrl,
			   bool? IsForceTimeoutMaxDgi = null);

		List<tblElectronicEntityRuc> generateLoteFromrRucDVModel(rRucDVModel model);

		/// <summary>
		/// Genera la respuesta del Consulta request en DGI en base 
		/// </summary>
		/// <param name="consultData"></param>
		/// <param name="list"></param>
		/// <param name="response"></param>
		/// <returns></returns>
		ResponseDGIModel generateResponseFormatRucBatch(EBillConsultFE consultData, List<tblElectronicEntityRuc> list, List<object> response);

		/// <summary>
		/// genera la estructura del Xml del response DGI
		/// </summary>
		/// <param name="data"></param>
		/// <param name="response"></param>
		/// <returns></returns>
		ResponseDGIModel generateResponseFormatOne(EBillRalbevelRucDvModel data, List<object> response);

		/// <summary>
		/// Procesa el XML rescatado en Blob Storage para mandarlo al PAC.
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		PACResponseFromXml StructureXmlResponse(string xml);

		/// <summary>
		/// Procesa el XML rescatado en Blob Storage para mandarlo al PAC.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		PacInvoiceXml processXmlToData(string message, PacInvoiceXml data);

		/// <summary>
		/// Funcion para verificar cual es la notificacion que la DGI envia si emv o dh
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		rFEModel VerifyAndRemoveBadNotification(rFEModel data);

		/// <summary>
		/// XmlToModel
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		rFEModel GenerateEBillModel(string xml);
	}
}
