/*
 * Carries the data for one meeting held at one venue: when it happens, the venue, the user's
 * position, ready-made deep links, the invited friends, and flags for owner and cancelled.
 */
using System;
using System.Collections.Generic;

namespace PELLATRA.Models
{
    public class DadosEncontroEstabelecimento
    {
        public string Id { get; set; }
        /// <summary>
        /// Nullable, so a missing vote stays distinct from any number.
        /// </summary>
        public int? Voto { get; set; }
        public DateTime DataHora { get; set; }
        public virtual DadosEstabelecimento Estabelecimento { get; set; }
        /// <summary>
        /// Coordinates are kept as text, not numbers.
        /// </summary>
        public string LatUsuario { get; set; }
        public string LngUsuario { get; set; }
        public string UberDeepLink { get; set; }
        public string WhatsappDeepLink { get; set; }
        public string GeoLocationDeepLink { get; set; }
        public string Categoria { get; set; }
        public List<Usuario> Amigos { get; set; }
        public string Titulo { get; set; }
        public bool Dono { get; set; }
        public bool Cancelado { get; set; }
    }
}
