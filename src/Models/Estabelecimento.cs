/*
 * A plain data holder for a meetup's venue: an identifier, its name, the parts of its street
 * address, and its latitude and longitude, with no behaviour of its own.
 */
namespace PELLATRA.Models
{
    /// <summary>
    /// The place a meetup was set at.
    /// </summary>
    public class Estabelecimento
    {
        public int ID { get; set; }
        public string Nome { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Estado { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
