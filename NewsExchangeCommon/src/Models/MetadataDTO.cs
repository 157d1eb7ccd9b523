/*
 * News metadata read from JSON. JsonProperty maps two hyphenated JSON keys, which are not valid C#
 * names, and NewsDTO copies the slug.
 */
using Newtonsoft.Json;

namespace NewsExchangeCommon.Models
{
    public class MetadataDTO
    {
        public string slug { get; set; }
        public string source { get; set; }
        public string origin { get; set; }
        public string city { get; set; }
        [JsonProperty(PropertyName = "clip-basename")]
        public string clipBasename { get; set; }
        [JsonProperty(PropertyName = "transmission-type")]
        public string transmissionType { get; set; }
    }
}
