using System;
using System.ComponentModel;

namespace SYRERA.PAC.Enums
{
    /// <summary>
    /// Contiene enumeradores genéricos que se utilizaran en todo el proyecto
    /// </summary>
    public class GenericEnums
    {

        /// <summary>
        /// Nombre de las tablas de azure
        /// </summary>
        [FlagsAttribute]
        public enum AzureTableNames : short
        {
            [Description("backupinvoice")]
            BackupInvoice,
        }

        /// <summary>
        /// Tipo de errores internos
        /// </summary>
        [FlagsAttribute]
        public enum InternalErrorType : short
        {
            /// <summary>
            /// Error al obtener la compañia.
            /// </summary>
            [Description("Error al obtener la compañia.")]
            ErrorGetCompany = 1,

            /// <summary>
            /// Error al obtener los certificados del cliente at storage.
            /// </summary>
            [Description("Error al obtener los certificados del cliente.")]
            ErrorGetCertificateClient = 2,

            /// <summary>
            /// Error al obtener los certificados del cliente en el keyvalue.
            /// </summary>
            [Description("Error al obtener los certificados del cliente en el keyvalue.")]
            ErrorGetCertificateClientKeyValue = 3,

            /// <summary>
            /// Error al obtener los certificados del PAC
            /// </summary>
            [Description("Error al obtener los certificados del PAC")]
            ErrorGetCertificatePAC = 4,

            /// <summary>
            /// Error al validar el Xml
            /// </summary>
            [Description("Error al validar el Xml")]
            ErrorValidateXml = 5,

            /// <summary>
            /// Excepción no controlada
            /// </summary>
            [Description("Excepción no controlada")]
            UnhandledException = 6,

            /// <summary>
            /// Error al generar el Xml
            /// </summary>
            [Description("Error al generar el Xml")]
            ErrorGenerateXml = 7,

            /// <summary>
            /// Error al recuperar el tenantId
            /// </summary>
            [Description("TenandId es requerido")]
            ErrorTenantId = 8
        }

        ///<summary>
        /// TAREA #17678 - Proceso de invocar a la DGI y el envio de eventos se debe ejecutar con retry policy, si falla enviar a cola
        /// </summary>
        [Flags]
        public enum ProccessDGIStatusType : short
        {

            [Description("Status Init")]
            Initialized = 0,

            [Description("Documento fiscal duplicado")]
            Duplicate = 1,

            [Description("Error al validar el XML de la FE")]
            XSDErrorValidate = 2,

            [Description("Factura procesada con éxito")]
            Success = 3,

            [Description("Internal error")]
            InternalErrorServer = 4,

            [Description("Error interno en la DGI")]
            InternalErrorInDGI = 5,

            [Description("Información en la factura no valida")]
            DataErrorFEValidate = 6,

            [Description("Error interno al intentar guardar la factura")]
            InternalErrorSave = 7
        }


    }
}
