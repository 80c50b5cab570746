using Microsoft.Extensions.Configuration;
using System;

namespace SYRERA.PAC.Models.FEModels
{
    /// <summary>
    /// Representa el resultado de una transacción que es enviada a Ralbevel para ser actualizada en su base de datos
    /// </summary>
    public class EBillSendEntityModel
    {
        /// <summary>
        /// Viene en base64
        /// </summary>
        public string XML { get; set; }

        /// <summary>
        /// Imagen del qrcode en base64
        /// </summary>
        public string qrcodeImage { get; set; }

        public string cufe { get; set; }

        public Guid? electronicInvoiceId { get; set; }

        public int typeIntent { get; set; } = 0;

        public string urlCufe { get; set; }

        public string documentNumber { get; set; }

        public object Payload { get; set; }
    }
}
