/*
 * Exposes a static key string through an instance ApiKey property.
 */
namespace PELLATRA.Models
{
    public class GoogleApiKey
    {
        public string ApiKey => _apiKey;

        private static string _apiKey = "YOUR_GOOGLE_API_KEY";
    }
}
