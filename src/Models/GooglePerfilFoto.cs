/*
 * Picture wraps Data, which holds an image Url and a silhouette flag.
 */
namespace PELLATRA.Models
{
    public class Picture
    {
        public Data Data { get; set; }
    }

    public class Data
    {
        public bool IsSilhouette { get; set; }
        public string Url { get; set; }
    }
}
