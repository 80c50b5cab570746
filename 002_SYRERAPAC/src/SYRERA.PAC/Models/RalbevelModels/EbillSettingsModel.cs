/*
 * Maps a JSON document with data, status and info keys to a list of Data items and one Status and
 * one Info object; FromJson parses text into this shape using Converter.Settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace SYRERA.PAC.Models.RalbevelModels
{
    public class EbillSettingsModel
    {
        [JsonProperty("data")]
        public List<Data> Data { get; set; }

        [JsonProperty("status")]
        public Status Status { get; set; }

        [JsonProperty("info")]
        public Info Info { get; set; }

        public static EbillSettingsModel FromJson(string json) => JsonConvert.DeserializeObject<EbillSettingsModel>(json, Converter.Settings);
    }
}
