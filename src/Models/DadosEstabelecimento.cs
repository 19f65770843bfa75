/*
 * Venue summary: optional rating, address and name.
 */
namespace PELLATRA.Models
{
    public class DadosEstabelecimento
    {
        public double? Nota { get; set; }
        public virtual DadosEndereco Endereco { get; set; }
        public string Nome { get; set; }
    }
}
