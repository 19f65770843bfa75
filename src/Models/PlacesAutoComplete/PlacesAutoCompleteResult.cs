/*
 * Plain classes that mirror a place-autocomplete JSON reply: a status and a list of predictions.
 * Each prediction carries its description, place identifiers, type tags, and the terms and matched
 * substrings that mark parts of the description by character offset.
 */
using System.Collections.Generic;

namespace PELLATRA.Models.PlacesAutoComplete
{

    public class MatchedSubstring
    {
        /// <summary>
        /// Paired with offset, gives the span inside the prediction's description, for example
        /// offset 0 and length 3 marks its first three characters.
        /// </summary>
        public int length { get; set; }
        public int offset { get; set; }
    }

    public class Term
    {
        public int offset { get; set; }
        public string value { get; set; }
    }

    public class Prediction
    {
        public string description { get; set; }
        public string id { get; set; }
        public List<MatchedSubstring> matched_substrings { get; set; }
        public string place_id { get; set; }
        public string reference { get; set; }
        public List<Term> terms { get; set; }
        public List<string> types { get; set; }
    }

    public class PlacesAutoCompleteResult
    {
        public string status { get; set; }
        public List<Prediction> predictions { get; set; }
    }
}
