/*
 * One user's rating of a venue, given for a specific meeting, with comments and the date it was
 * registered.
 */
using System;

namespace PELLATRA.Models
{
    public class EstabelecimentoAvaliacao
    {
        public int ID { get; set; }
        public int EstabelecimentoID { get; set; }
        public int UsuarioID { get; set; }
        public int EncontroID { get; set; }
        public int Nota { get; set; }
        public string Comentarios { get; set; }
        public DateTime DataCadastro { get; set; }
    }
}
