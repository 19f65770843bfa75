using System.Collections.Generic;
using PELLATRA.Models;

namespace Locator.Portable.Repositories.GeocodingWebServiceController.Contracts
{
    /// <summary>
    /// Google geocode answer; lowercase names match the JSON fields.
    /// </summary>
    public class GeocodingContract
    {
        public List<GeocodingResultContract> results { get; set; }
        public string status { get; set; }
    }

    public class GeocodingResultContract
    {
        public string formatted_address { get; set; }
        public Geometry geometry { get; set; }
        public string place_id { get; set; }
    }
}
