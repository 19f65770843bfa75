/*
 * Lets the user pick a starting location in one of three ways: the device's GPS, a typed CEP, or
 * an address search. Each way ends by hiding the choice buttons and showing a summary panel with a
 * label, an icon and, for CEP or address, the chosen text. The GPS path sends the position out
 * through MessagingCenter. The CEP and address paths open a popup and subscribe to its reply
 * before the popup appears. The change button sends a message and brings the choice buttons back.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelecaoDeLocalContentView : ContentView
    {
        public SelecaoDeLocalContentView()
        {
            InitializeComponent();
        }

        private async void UsarLocalizacao_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A loading popup covers the GPS lookup and is popped on both the success and the
                // failure path.
                await App.NavegacaoApp.PushPopupAsync(new Popups.LoadingPopupPage());
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                // Geolocator accuracy is given in meters.
                locator.DesiredAccuracy = 100;
                // If no position arrives within 10 seconds or the lookup fails, the catch block
                // runs and shows an error popup.
                var posicao = await locator.GetPositionAsync(timeout: TimeSpan.FromSeconds(10));
                // The sender is this view, so listeners must subscribe with this view type to
                // receive the position.
                MessagingCenter.Send(this, AppConstants.MENSAGEM_LOCALIZACAO_INFORMADA, posicao);
                slBotoesLocalizacao.IsVisible = false;
                slLocalizacaoInformada.IsVisible = true;
                lbTipoLocalizacaoInformada.Text = "Utilizando sua localização atual";
                imIconeLocalizacao.Source = "icone_localizacao_azul.png";
                // GPS has no text to show, so only the type label and icon remain.
                lbLocalizacaoInformada.IsVisible = false;
                await App.NavegacaoApp.PopPopupAsync();
            }
            catch (Exception)
            {
                await App.NavegacaoApp.PopPopupAsync();
                await App.NavegacaoApp.PushPopupAsync(new Popups.MensagemPopupPage("Falha ao obter localização", false));
            }
        }

        private async void InformarCEP_Clicked(object sender, EventArgs e)
        {
            // The subscription is made before the popup opens so the reply is not missed, and the
            // handler unsubscribes itself so it acts once per reply.
            MessagingCenter.Subscribe<Popups.CepPopupPage, string>(this, AppConstants.MENSAGEM_CEP_SAIDA_INFORMADO, (s, cep) =>
            {
                slBotoesLocalizacao.IsVisible = false;
                slLocalizacaoInformada.IsVisible = true;
                lbTipoLocalizacaoInformada.Text = "CEP informado";
                imIconeLocalizacao.Source = "icone_cep_azul.png";
                lbLocalizacaoInformada.IsVisible = true;
                lbLocalizacaoInformada.Text = cep;
                MessagingCenter.Unsubscribe<Popups.CepPopupPage>(this, AppConstants.MENSAGEM_CEP_SAIDA_INFORMADO);
            });
            await App.NavegacaoApp.PushPopupAsync(new Popups.CepPopupPage());
        }

        private async void BuscarEndereco_Clicked(object sender, EventArgs e)
        {
            // Same pattern as the CEP path; the summary shows the geocoding result's
            // formatted_address.
            MessagingCenter.Subscribe<Popups.BuscaDeEnderecoPopupPage, Locator.Portable.Repositories.GeocodingWebServiceController.Contracts.GeocodingResultContract>(this, AppConstants.MENSAGEM_ENDERECO_SAIDA_INFORMADO, (s, r) =>
            {
                slBotoesLocalizacao.IsVisible = false;
                slLocalizacaoInformada.IsVisible = true;
                lbTipoLocalizacaoInformada.Text = "Endereço informado";
                imIconeLocalizacao.Source = "icone_endereco_azul.png";
                lbLocalizacaoInformada.IsVisible = true;
                lbLocalizacaoInformada.Text = r.formatted_address;
                MessagingCenter.Unsubscribe<Popups.BuscaDeEnderecoPopupPage>(this, AppConstants.MENSAGEM_ENDERECO_SAIDA_INFORMADO);
            });
            await App.NavegacaoApp.PushPopupAsync(new Popups.BuscaDeEnderecoPopupPage());
        }

        private void btAlterarEndereco_Clicked(object sender, EventArgs e)
        {
            // Tells listeners the chosen start location was cleared, then shows the choice buttons
            // again.
            MessagingCenter.Send(this, AppConstants.MENSAGEM_LOCAL_SAIDA_ALTERADO);
            slBotoesLocalizacao.IsVisible = true;
            slLocalizacaoInformada.IsVisible = false;
        }
    }
}
