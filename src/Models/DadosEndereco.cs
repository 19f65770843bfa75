namespace PELLATRA.Models
{
    /// <summary>
    /// Address of a place offered for voting.
    /// </summary>
    public class DadosEndereco
    {
        public string Logradouro { get; set; }
    }
}
