/*
 * Groups a list of EBillModel records with one shared EBILLgExtra value.
 */
using SYRERA.Core.Models;
using System.Collections.Generic;

namespace SYRERA.PAC.Models.FEModels
{
    public class Lote
    {
        public EBILLgExtra gExtra { get; set; }
        public List<EBillModel> data { get; set; }
    }
}
