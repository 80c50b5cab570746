/*
 * Pairs a company identifier and a tenant identifier, both kept as strings.
 */
namespace SYRERA.PAC.Models.RalbevelModels
{
    public class EbillSettingsFindModel
    {
        public string CompanyId { get; set; }
        public string TenantId { get; set; }
    }
}
