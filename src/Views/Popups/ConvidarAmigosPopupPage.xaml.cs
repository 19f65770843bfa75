/*
 * A popup for inviting people to the Encontro passed to its constructor, which every handler reads
 * from a field. One handler shares a link through the system share sheet and closes the popups,
 * while another closes this popup and opens a page for adding guests to the same Encontro.
 */
using PELLATRA.Models;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConvidarAmigosPopupPage : PopupPage
    {
        Encontro EncontroAtual;

        public ConvidarAmigosPopupPage(Encontro encontroAtual, bool exibirApenasAmigosExternos = false)
        {
            InitializeComponent();

            EncontroAtual = encontroAtual;

            // When true, the title changes and the options panel is swapped for the panel holding
            // only the external invite.
            if (exibirApenasAmigosExternos)
            {
                lbTitulo.Text = "Convide seus amigos que ainda não utilizam o VamoMarcar!";

                slOpcoes.IsVisible = false;
                slConvidadosExternosApenas.IsVisible = true;
            }
        }

        async void Fechar(object sender, EventArgs e)
        {
            await App.NavegacaoApp.PopPopupAsync();
        }

        async void ConvidarExterno(object sender, EventArgs e)
        {
            // The ID's text is Base64-encoded as UTF-8 bytes; for example, an ID of 5 becomes "5"
            // and then "NQ==" before being appended to the link.
            string chave = Convert.ToBase64String(Encoding.UTF8.GetBytes(EncontroAtual.ID.ToString()));

            await CrossShare.Current.Share(new ShareMessage
            {
                Title = EncontroAtual.Nome,
                Text = "Você foi convidado para o encontro: \"" + EncontroAtual.Nome + "\". Acesse agora mesmo e confirme sua presença!",
                Url = AppConstants.HOST_PELLATRA_CONFIRMACAO + "/Encontro/Detalhe?chave=" + chave
            });

            // Runs after the share call completes and closes every open popup, not only this one.
            await App.NavegacaoApp.PopAllPopupAsync();
        }

        async void ConvidarFacebook(object sender, EventArgs e)
        {
            // This popup is closed before the guest page is pushed, so it does not stay on top of
            // that page.
            await App.NavegacaoApp.PopPopupAsync();
            await App.NavegacaoApp.PushAsync(new DetalhesEncontro.AcrescentarConvidadosPage(EncontroAtual));
        }

        protected override bool OnBackgroundClicked()
        {
            // Only defers to the base behaviour, so tapping outside the popup acts as it would
            // without the override.
            return base.OnBackgroundClicked();
        }    
    }
}
