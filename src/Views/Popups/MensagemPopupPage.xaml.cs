/*
 * A popup that shows a message, optionally marked as success or failure, and pops itself off the
 * app's popup navigation when Fechar runs.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MensagemPopupPage : PopupPage
    {
        /// <summary>
        /// Shows a message; sucesso, when given, marks it as a success or a failure.
        /// </summary>
        public MensagemPopupPage(string mensagem, bool? sucesso = null)
        {
            InitializeComponent();

            lbMensagem.Text = mensagem;

            // With sucesso null, the title and icon stay as the XAML sets them; true gives
            // "Sucesso" with success.png, false gives "Falha" with error.png.
            if (sucesso.HasValue)
            {
                Title = sucesso.Value ? "Sucesso" : "Falha";
                imTipoMensagem.Source = sucesso.Value ? "success.png" : "error.png";
                imTipoMensagem.IsVisible = true;
            }
        }

        async void Fechar(object sender, EventArgs e)
        {
            await App.NavegacaoApp.PopPopupAsync();
        }
    }
}
