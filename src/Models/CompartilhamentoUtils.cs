/*
 * Shares an invitation for a meeting through the cross-platform share plugin. The meeting is
 * identified in the link by an encoded key rather than by its raw numeric ID.
 */
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using System.Threading.Tasks;

namespace PELLATRA.Models
{
    public static class CompartilhamentoUtils
    {
        public static async Task<bool> CompartilharLinkConviteEncontro(Encontro encontro)
        {
            // Encodes the ID's decimal text as UTF-8 bytes and then Base64, e.g. ID 42 gives "42"
            // and then "NDI=".
            string encontroIdBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(encontro.ID.ToString()));

            // Returns the plugin's result for whether the share went through.
            return await CrossShare.Current.Share(new ShareMessage
            {
                Title = encontro.Nome,
                Text = "Você foi convidado para o encontro: \"" + encontro.Nome + "\". Acesse agora mesmo e confirme sua presença!",
                Url = AppConstants.HOST_PELLATRA_CONFIRMACAO + "/Encontro/Detalhe?chave=" + encontroIdBase64
            });
        }
    }
}
