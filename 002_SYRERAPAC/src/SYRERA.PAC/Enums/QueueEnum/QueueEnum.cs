namespace SYRERA.PAC.Enums.QueueEnum
{
    /// <summary>
    /// Clase que se utiliza para establecer las colas
    /// </summary>
    public class QueueEnum
    {
        public const string preProccessOne = "-pre-process-one";

        public const string xsdError = "-xsderror";

        /// <summary>
        /// Queue para la cola del error del 202 al enviar al DGI
        /// </summary>
        public const string queueOnError = "-queue-on-error"; //#16117

        public const string queueItemUnprocessable = "-queue-item-unprocessable"; // #16103

        /// <summary>
        /// Cola para el eventsgrid
        /// </summary>
        public const string errorEventGridEvents = "error-eventgrid-events";
    }
}
