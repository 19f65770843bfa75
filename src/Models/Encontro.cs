/*
 * Models a meeting created by one user, with its category, timing, venue, invited friends and each
 * guest's answer. The list of friends and the list of meeting-venue entries start empty rather
 * than null. EncontroUsuario holds one record per guest, and the computed property reads it
 * together with the logged-in user in App to decide whether that user still owes an answer.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PELLATRA.Models
{
    public class Encontro
    {
        public int ID { get; set; }
        public int UsuarioID { get; set; }
        public Usuario Usuario { get; set; }
        public string CategoriaID { get; set; }
        public string Categoria { get; set; }
        public DateTime Data { get; set; }
        public string Status { get; set; }

        public List<AmigoDoFacebook> Amigos { get; set; } = new List<AmigoDoFacebook>();
        public bool? Voto { get; set; }
        public string Nome { get; set; }
        public DateTime DataHorario { get; set; }
        public int TempoEsperaEmMinParaTrocaStatus { get; set; }
        public DateTime? DataLimiteRespostaConvidado { get; set; }
        public Estabelecimento Estabelecimento { get; set; }

        public List<EncontroUsuario> EncontroUsuario { get; set; }

        public List<DadosEncontroEstabelecimento> EncontroEstabelecimento { get; set; } = new List<DadosEncontroEstabelecimento>();
        /// <summary>
        /// Kept out of JSON. False for the meeting's creator. Otherwise true until the current user
        /// has any EncontroUsuario entry whose Aceite is set, whether true or false. For example,
        /// user 7 as a guest with Aceite false gets false.
        /// </summary>
        [JsonIgnoreAttribute]
        public bool EstaAguardandoConfirmacaoPresenca
        {
            get
            {
                //Amigo dono
                if (this.UsuarioID == App.UsuarioLogado.ID)
                    return false;

                bool confirmouPresencaEmAlgumEstabelecimento = false;

                foreach (var encontro in this.EncontroUsuario)
                {
                    // Entries of other users and entries with a null Aceite are skipped, so the
                    // flag stays false.
                    if (encontro.UsuarioID == App.UsuarioLogado.ID)
                        if (encontro.Aceite != null)
                            confirmouPresencaEmAlgumEstabelecimento = true;
                }

                return !confirmouPresencaEmAlgumEstabelecimento;
            }
        }
        public string NomeLocalPreSelecionado { get; set; }
        public ResultPlaceDetails EstabelecimentoSelecionadoCriacao { get; set; }


    }
}
