/*
 * Links one user to one meeting. It records the answer in Aceite, where null means no answer yet,
 * plus the dates of acceptance, refusal and registration and a vote.
 */
using System;

namespace PELLATRA.Models
{
    public class EncontroUsuario
    {
        public int ID { get; set; }
        public int EncontroID { get; set; }
        public int UsuarioID { get; set; }
        public int EnderecoID { get; set; }
        public bool? Aceite { get; set; }
        public DateTime? DataAceite { get; set; }
        public DateTime? DataRecusa { get; set; }
        public DateTime? DataCadastro { get; set; }
        public bool? Voto { get; set; }
        public Usuario Usuario { get; set; }
    }
}
