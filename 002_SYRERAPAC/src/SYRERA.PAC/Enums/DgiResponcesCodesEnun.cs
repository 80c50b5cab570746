using System.Collections.Generic;

namespace SYRERA.PAC.Enums
{
    /// <summary>
    /// Codigos de mensajes de respuestas de la DGI
    /// </summary>
    public static class DgiResponseCodeEnun
    {
        /// <summary>
        /// El RUC del PAC ingresado en la información de autenticación no coincide con el RUC declarado en el certificado digital. 
        /// Se debe encolar el mensaje.
        /// </summary>
        public static string Ruc_Certificado_PAC_No_Valido {

            get {
                return "0184";
            }            
        }

        /// <summary>
        /// El RUC del PAC ingresado en la información de autenticación no coincide con el RUC declarado en el certificado digital Se debe encolar el mensaje.
        /// </summary>
        public static string Datos_del_RUC_del_PAC_invalidos {
            get {
                return "0923";
            }            
        }

        /// <summary>
        /// El Protocolo de Autorización ya fue recibido en el sistema y no se puede procesar nuevamente.
        /// </summary>
        public static string Protocolo_de_Autorizacion_duplicado {

            get {
                return "0927";
            }            
        }

        /// <summary>
        /// El RUC del certificado digital del PAC es distinto al declarado en el elemento dRucPAC. Se debe de encolar el mensaje
        /// </summary>
        public static string RUC_certificado_transmisor_distinto_Al_declarado_En_dRucPAC {

            get {
                return "0144";
            }            
        }

        /// <summary>
        /// El certificado empleado en la firma digital del PAC no es válido. Se debe encolar el mensaje
        /// </summary>
        public static string Certificado_digital_invalido {

            get {
                return "0001";
            }
            
        }

        ///<summary>
        /// El evento ha sido exitosamente registrado
        /// </summary>
        public static string Evento_registrado_con_exito {
            get {
                return "0600";
            }
        }

        /// <summary>
        /// Error Interno de la aplicación
        /// </summary>
        public static string Reenvio_por_error_0600_rEnviFeDGI
        {
            get {
                return "0100";
            }
        }

        public static string Factura_recibida_con_exito
        {
            get {
                return "0920";
            }
        }

        public static string Documento_Duplicado
        {
            get {
                return "1002";
            }
        }

        public static string Numero_Documento_Fiscal_Duplicado
        {
            get {
                return "1513";
            }
        }

        public static string Factura_Anulada {
            get {
                return "1040";
            }
        }

        public static string No_existe_CUFE_0420
        {
            get {
                return "0420";
            }
        }

        public static string RUC_no_autorizado_CUFE_0421
        {
            get {
                return "0421";
            }
        }

        public static string Consulta_CUFE_Exitosa_0422
        {
            get {
                return "0422";
            }
        }

        public static string Consulta_CUFE_Duplicado_0423
        {
            get {
                return "0423";
            }
        }

        public static List<string> CodigosDeCola {

            get {                
                return new List<string> {

                Evento_registrado_con_exito,
                Ruc_Certificado_PAC_No_Valido,
                Datos_del_RUC_del_PAC_invalidos,
                RUC_certificado_transmisor_distinto_Al_declarado_En_dRucPAC,
                Certificado_digital_invalido,
                Factura_Anulada
            };
            }
        }


    }



}
