/*
 * Holds one Facebook friend, stored in a local SQLite table keyed by Id. It derives a profile
 * picture URL from the Id and turns the nullable confirmation flag into a plain bool for display.
 */
using SQLite;

namespace PELLATRA.Models
{
    public class AmigoDoFacebook
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Nome { get; set; }
        public string Link { get; set; }

        /// <summary>
        /// Built from Id on each read; returns null when Id is null so callers can fall back to a
        /// local icon.
        /// </summary>
        public string UrlFoto
        {
            get
            {
                if (this.Id != null)
                    return "http://graph.facebook.com/" + this.Id + "/picture?type=large";
                else
                    return null;
            }
        }

        public bool? Confirmado { get; set; }

        /// <summary>
        /// Null Confirmado, meaning no answer yet, reads as false.
        /// </summary>
        public bool ExibirConfirmado
        {
            get
            {
                if (Confirmado == null)
                    return false;
                else
                    return (bool)Confirmado;
            }
        }

    }
}
