/*
 * The profile fields read from the Graph API "me" response, deserialised with Json.NET; the
 * snake_case names are mapped through JsonProperty, and the others rely on Json.NET matching
 * property names without regard to case.
 */
using Newtonsoft.Json;

namespace PELLATRA.Models
{
    /// <summary>
    /// The Graph API "me" payload with the fields the app reads.
    /// </summary>
    public class FacebookProfile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        [JsonProperty("first_name")]
        public string FirstName { get; set; }
        [JsonProperty("last_name")]
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Gender { get; set; }
        public string Locale { get; set; }
        public string Link { get; set; }
        [JsonProperty("is_verified")]
        public bool IsVerified { get; set; }
        public Picture Picture { get; set; }
        public Friends Friends { get; set; }
    }
}
