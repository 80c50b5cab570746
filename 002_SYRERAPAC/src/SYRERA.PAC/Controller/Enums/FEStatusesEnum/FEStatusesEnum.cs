namespace SYRERA.PAC.Controller.Enums.FEStatusesEnum
{
    //TAREA #17531 : SE CREA ENUMS PARA EL MANEJO DE LOS ESTATUS DEL PROCESO
    public class FEStatusesEnumString
    {
        /// <summary>
        /// Procesado
        /// </summary>
        public const string PROCESSED = "Procesado";
        /// <summary>
        /// Error
        /// </summary>
        public const string FAILED = "Error";
        /// <summary>
        /// Autorizado el uso de la FE
        /// </summary>
        public const string ON_QUEUE = "Autorizado el uso de la FE";
        /// <summary>
        /// Procesando
        /// </summary>
        public const string PROCESSING = "Procesando";
        /// <summary>
        /// Pendiente
        /// </summary>
        public const string PENDING = "Pendiente";
        /// <summary>
        /// Generado
        /// </summary>
        public const string GENERATED = "Generado";
        /// <summary>
        /// No Generado
        /// </summary>
        public const string NOT_GENERATED = "No Generado";
        /// <summary>
        /// Reintentando el envío a DGI
        /// </summary>
        public const string REENQUEUE = "Reintentando el envío a DGI";
        /// <summary>
        /// Sin procesar
        /// </summary>
        public const string UNPROCESSED = "Sin procesar";

        /// <summary>
        /// Factura recibida con éxito
        /// </summary>
        public const string PROCESSED_INVOICE = "Factura recibida con éxito";

        /// <summary>
        /// Documento duplicado
        /// </summary>
        public const string DUPLICATE_INVOICE = "Documento duplicado";
    }

    public class FEStatusesEnumNumber
    {
        public const int PROCESSED = 0;

        public const int FAILED = 1;

        public const int ON_QUEUE = 2;

        public const int PROCESSING = 3;

        public const int PENDING = 4;

        public const int UNPROCESSED = 5;

        public const int GENERATED = 7;

        public const int NOT_GENERATED = 8;
    }


    public class ElectronicConstEnum
    {
        public const string PROCESS = "Procesado";
        public const string QUEUE = "Encolado";
        public const string SMS = "SMS";
        public const string CAFE = "CAFE";
        public const string WHATSAPP = "Whatsapp";
        public const string EMAIL = "Email";
        public const string CFE = "CFE";

    }

    public class BinnacleResultEnum
    {
        public const string OK = "OK";
        public const string FAILED = "Error";
    }
    public class StatusEnumMessage
    {
        public const string A000 = "La DGI no ha podido responder en un tiempo oportuno";
        public const string A400 = "Failed";
    }

    public class StatusEnumCode
    {
        public const  string A000 = "A000";
        public const string A001 = "A001";
        public const  string A400 = "A400";
    }

}
