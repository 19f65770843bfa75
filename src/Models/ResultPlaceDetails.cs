using System.Collections.Generic;

namespace PELLATRA.Models
{
    /// <summary>
    /// One Google place (search or details result). Lowercase names match the JSON fields;
    /// DistanceFromPoint, in metres, is added by the back end for places around a midpoint.
    /// </summary>
    public class ResultPlaceDetails
    {
        public string place_id { get; set; }
        public string name { get; set; }
        public double? rating { get; set; }
        public string vicinity { get; set; }
        public string formatted_address { get; set; }
        public Geometry geometry { get; set; }
        public List<AddressComponent> address_components { get; set; }
        public List<string> types { get; set; }
        public int DistanceFromPoint { get; set; }
    }
}
