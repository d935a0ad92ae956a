/*
 * Shape of the JSON stored in the visitor's consent cookie, with its snake_case names mapped to
 * properties; GetConsent fills it, and ConsentsToCategory reads the two category lists.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ElteTo.Optimizely.Models
{
    public class Consent
    {
        [JsonPropertyName("website_uuid")]
        public string? WebsiteUUID { get; set; }
        [JsonPropertyName("consent_url")]
        public string? ConsentUrl { get; set; }
        [JsonPropertyName("consent_website")]
        public string? ConsentWebsite { get; set; }
        [JsonPropertyName("consents_approved")]
        public List<string>? ConsentsApproved { get; set; }
        [JsonPropertyName("consents_denied")]
        public List<string>? ConsentsDenied { get; set; }
    }
}
