/*
 * Describes notification settings: four boolean flags that choose the attachments, and a list of
 * channels, each with a name and a set of receivers. JsonProperty maps each member to a fixed JSON
 * key, so renaming a C# member leaves the JSON unchanged.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SYRERA.PAC.Models.FEModels
{
    public class EBillDNotification
    {
        [JsonProperty("dAttachments")]
        public DAttachments DAttachments { get; set; }

        [JsonProperty("dChannels")]
        public List<DChannel> DChannels { get; set; }
    }

    public class DAttachments
    {
        [JsonProperty("dResponseAuthXML")]
        public bool DResponseAuthXml { get; set; }

        [JsonProperty("dResponseXML")]
        public bool DResponseXml { get; set; }

        [JsonProperty("dCFe")]
        public bool DCFe { get; set; }

        [JsonProperty("dCAFE")]
        public bool DCafe { get; set; }
    }

    public class DChannel
    {
        [JsonProperty("dChannelName")]
        public string DChannelName { get; set; }

        [JsonProperty("dReceivers")]
        public DReceivers DReceivers { get; set; }
    }

    public class DReceivers
    {
        [JsonProperty("dReceiversList")]
        public List<DReceiversList> DReceiversList { get; set; }
    }

    public class DReceiversList
    {
        /// <summary>
        /// Null fields are omitted when serialized with Json.NET, so an entry with only Email and
        /// Type set is written with just those two keys.
        /// </summary>
        [JsonProperty("Phone", NullValueHandling = NullValueHandling.Ignore)]
        public string Phone { get; set; }

        [JsonProperty("Email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty("Name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("Type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
    }
}
