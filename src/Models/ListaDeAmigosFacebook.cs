/*
 * A list of friends, each given only by name and Id.
 */
using System.Collections.Generic;

namespace PELLATRA.Models
{
    public class Friends
    {
        public List<DataFriends> Data { get; set; }
    }

    public class DataFriends
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }
}
