/*
 * Shows a popup that shares the meeting passed to its constructor, which both share handlers read
 * later. One handler closes every popup and then sends a share message whose link carries the
 * meeting ID as Base64. The other shows a loading popup while a platform share service shares an
 * image fetched from an ID-based address, and then closes all popups.
 */
using PELLATRA.Dependencias;
using PELLATRA.Models;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompartilharEncontroPopupPage
    {
        private Encontro EncontroAtual;

        public CompartilharEncontroPopupPage(Encontro encontroAtual)
        {
            InitializeComponent();
            EncontroAtual = encontroAtual;
        }

        private async void Fechar(object sender, EventArgs e)
        {
            // Closes only the topmost popup, unlike the share handlers.
            await App.NavegacaoApp.PopPopupAsync();
        }

        private async void CompartilharLink(object sender, EventArgs e)
        {
            await App.NavegacaoApp.PopAllPopupAsync();

            // The ID's text form is UTF-8 encoded and then Base64 encoded, so an ID of 42 becomes
            // "NDI=".
            byte[] bytes = Encoding.UTF8.GetBytes(EncontroAtual.ID.ToString());
            string chave = Convert.ToBase64String(bytes);

            await CrossShare.Current.Share(new ShareMessage
            {
                Title = EncontroAtual.Nome,
                Text = "Você foi convidado para o encontro: \"" + EncontroAtual.Nome + "\". Acesse agora mesmo e confirme sua presença!",
                Url = "https://app.encontros.example/Encontro/Detalhe?chave=" + chave
            });
        }

        private async void CompartilharImagem(object sender, EventArgs e)
        {
            await App.NavegacaoApp.PushPopupAsync(new LoadingPopupPage());

            DependencyService.Get<IShareService>().ShareImage("https://app.encontros.example/Encontro/PrintScreen/?id=" + EncontroAtual.ID, "Você foi convidado para o encontro: \"" + EncontroAtual.Nome + "\".");
            // Removes the loading popup along with this page once ShareImage returns.
            await App.NavegacaoApp.PopAllPopupAsync();
        }

        #region Comporatemnto do popup
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
        #endregion
    }
}
