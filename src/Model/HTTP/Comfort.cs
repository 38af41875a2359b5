/*
 * Deserialization shapes for a payload holding an array of function entries (link text, details,
 * link) and a flag; the attributes bind each property to its JSON key.
 */
using System.Text.Json.Serialization;

namespace RouterGuard.Model.HTTP
{
    public class Func
    {
        [JsonPropertyName("linktxt")]
        public string LinkText { get; set; }
        [JsonPropertyName("details")]
        public string Details { get; set; }
        [JsonPropertyName("link")]
        public string Link { get; set; }
    }

    public class Comfort
    {
        [JsonPropertyName("func")]
        public Func[] Func { get; set; }
        [JsonPropertyName("anyComfort")]
        public bool AnyComfort { get; set; }
    }
}
