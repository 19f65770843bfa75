/*
 * Classes whose snake_case property names match JSON keys such as those in Google Places search
 * and detail responses. The root holds either a page of results with a next-page token or a single
 * result, plus a status. EncontroId is an added field that ties a lookup to a meeting. Geometry
 * nests the point location and a viewport box given by its northeast and southwest corners.
 */
using System.Collections.Generic;

namespace PELLATRA.Models
{
    public class RootPlaceDetails
    {
        public List<object> html_attributions { get; set; }
        public string next_page_token { get; set; }
        public List<ResultPlaceDetails> results { get; set; }
        public string status { get; set; }
        public int EncontroId { get; set; }
        public ResultPlaceDetails result { get; set; }
    }

    public class Location
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Northeast
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Southwest
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Viewport
    {
        public Northeast northeast { get; set; }
        public Southwest southwest { get; set; }
    }

    public class Geometry
    {
        public Location location { get; set; }
        public Viewport viewport { get; set; }
    }

    public class OpeningHours
    {
        /// <summary>
        /// weekday_text is typed as a list of plain objects, so its entries need casting before
        /// use.
        /// </summary>
        public bool open_now { get; set; }
        public List<object> weekday_text { get; set; }
    }

    public class AddressComponent
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public List<string> types { get; set; }
    }
}
