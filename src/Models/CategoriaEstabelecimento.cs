/*
 * Names one category of venue and whether it is active.
 */
namespace PELLATRA.Models
{
    public class CategoriaEstabelecimento
    {
        public string ID { get; set; }
        public string Nome { get; set; }
        public bool Ativo { get; set; }
    }
}
