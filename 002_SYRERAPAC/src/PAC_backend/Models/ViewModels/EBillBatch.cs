/*
 * Groups several XmlData entries into one batch with its environment, company, protocol and
 * response-code fields, plus a list of CUFE results that the constructor prepares.
 */
using System;
using System.Collections.Generic;

namespace SYRERA.PAC.Models.FEModels
{
    public class EBillBatch
    {
        public string Version { get; set; }

        public long Identifier { get; set; }

        public short Environment { get; set; }

        public short iAmb { get; set; }

        public decimal dVerForm { get; set; }

        public string dId { get; set; }

        public string batchQuantity { get; set; }

        public string gCompanyCode { get; set; }

        public string dProtConsLote { get; set; }

        public string dCodRes { get; set; }

        public List<XmlData> Data { get; set; }

        public List<string> cufeResult { get; set; }

        public Guid? gCompanyId { get; set; }

        public string dCUFE { get; set; }

        public int tenantId { get; set; }
        public string messageId { get; set; }
        public string popReceipt { get; set; }

        /// <summary>
        /// Creating cufeResult here lets callers add results straight away, whereas Data is never
        /// created here and stays null until assigned.
        /// </summary>
        public EBillBatch()
        {
            cufeResult = new List<string>();
        }
    }
}
