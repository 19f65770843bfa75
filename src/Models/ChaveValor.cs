using SQLite;

namespace PELLATRA.Models
{
    /// <summary>
    /// A stored setting or pending notification value, keyed by Chave; Tipo tells who uses it.
    /// </summary>
    public class ChaveValor
    {
        [PrimaryKey]
        public string Chave { get; set; }
        public string Valor { get; set; }
        public TipoChave Tipo { get; set; }
    }

    public enum TipoChave
    {
        Configuracao,
        ControleInterno
    }
}
