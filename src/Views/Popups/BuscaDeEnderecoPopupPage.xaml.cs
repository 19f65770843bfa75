/*
 * A popup that lets the user type an address, geocodes it with the Google Maps Geocoding API,
 * shows the first match and, on confirmation, sends that match through MessagingCenter before
 * closing. Typing only records the text. A 3-second timer started in OnAppearing runs the lookup
 * when the text is over 10 characters, differs from the last searched text and no lookup is
 * running. Shared fields link the timer, the background request and the UI, and OnDisappearing
 * stops the timer.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Locator.Portable.Repositories.GeocodingWebServiceController.Contracts;

namespace PELLATRA.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuscaDeEnderecoPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Returned by the timer callback; OnDisappearing sets it false so the timer stops at its
        /// next tick.
        /// </summary>
        bool ContinuarAguardandoBuscaEndereco = true;
        /// <summary>
        /// True while a request is in flight, so later ticks don't start an overlapping request.
        /// </summary>
        bool BuscandoEndereco;
        bool PossuiEnderecoDigitado;

        public string Query = string.Empty;
        String EnderecoDigitado = "";
        /// <summary>
        /// Compared with EnderecoDigitado so unchanged text is not searched again on every tick.
        /// </summary>
        String UltimoEnderecoBuscado = "";
        String EnderecoSugerido;

        /// <summary>
        /// Stays null until a lookup returns at least one result; Confirmar sends whatever this
        /// holds.
        /// </summary>
        GeocodingResultContract ResultadoEnderecoEncontrado;
        
        public BuscaDeEnderecoPopupPage()
        {
            InitializeComponent();

            this.Title = "Busca por endereço";
            // Both events only record the text through RealizarBusca; the timer does the actual
            // search.
            this.etBuscaEndereco.TextChanged += (sender, e) => { RealizarBusca(this.etBuscaEndereco.Text); };
            this.etBuscaEndereco.Completed += (sender, e) => { RealizarBusca(this.etBuscaEndereco.Text); };
        }

        void RealizarBusca(string query)
        {
            Query = query;

            // A null query compares false. Short text, e.g. "Rua A, 12" (9 characters), clears the
            // flag but keeps the previous long text in EnderecoDigitado.
            if(query?.Length > 10)
            {
                this.PossuiEnderecoDigitado = true;
                this.EnderecoDigitado = Query;
            }else
            {
                PossuiEnderecoDigitado = false;
            }
        }

        void MonitorarAtualizacaoDeEndereco()
        {
            ContinuarAguardandoBuscaEndereco = true;

            // The callback runs off the UI thread, so control changes go through
            // BeginInvokeOnMainThread.
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                if (PossuiEnderecoDigitado && !BuscandoEndereco && UltimoEnderecoBuscado != EnderecoDigitado)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.slEnderecoSugerido.IsVisible         = false;
                        this.loaderEndereco.IsVisible = this.loaderEndereco.IsRunning = true;

                        this.btConfirmar.IsEnabled = false;
                        this.btConfirmar.BackgroundColor = Color.Gray;
                    });

                    // Recorded before the request, so a failed or empty lookup is not retried
                    // until the text changes.
                    UltimoEnderecoBuscado = EnderecoDigitado;
                    BuscandoEndereco = true;

                    Task.Run(async () =>
                    {
                        // A failed lookup (no connection, an HTTP error) is treated as one that
                        // found nothing.
                        try
                        {
                        using (var httpClient = new HttpClient())
                        {
                            // Placeholder {2} is the host, {0} the typed address and {1} the API
                            // key.
                            string resultado = await httpClient.GetStringAsync(string.Format(@"{2}/maps/api/geocode/json?address={0}&key={1}", EnderecoDigitado, AppConstants.API_KEY_MAPS, AppConstants.HOST_GOOGLE_MAPS));

                            var enderecosEncontrados = JsonConvert.DeserializeObject<GeocodingContract>(resultado);

                            // With no results the flag is cleared, but the loader stays visible
                            // and the confirm button stays disabled.
                            if (enderecosEncontrados.results.Count == 0)
                            {
                                BuscandoEndereco = false;
                                return;
                            }

                            // Only the first result is used.
                            ResultadoEnderecoEncontrado = enderecosEncontrados.results.FirstOrDefault();
                            EnderecoSugerido = ResultadoEnderecoEncontrado.formatted_address;

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                this.loaderEndereco.IsVisible = this.loaderEndereco.IsRunning = false;
                                this.lbEnderecoSugerido.Text = EnderecoSugerido;
                                this.slEnderecoSugerido.IsVisible = true;

                                this.btConfirmar.IsEnabled = true;
                                this.btConfirmar.BackgroundColor = Color.FromHex("#fcde00");
                            });

                            BuscandoEndereco = false;
                        }
                        }
                        catch (Exception)
                        {
                            BuscandoEndereco = false;
                        }
                    });
                }

                // Returning false stops Device.StartTimer from rescheduling the callback.
                return ContinuarAguardandoBuscaEndereco;
            });

        }

        async void Fechar(object sender, EventArgs e)
        {
            await App.NavegacaoApp.PopPopupAsync(true);
        }

        async void Confirmar(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, AppConstants.MENSAGEM_ENDERECO_SAIDA_INFORMADO, ResultadoEnderecoEncontrado);

            await App.NavegacaoApp.PopPopupAsync(true);
        }

        protected override void OnAppearing()
        {
            // Each appearance starts a new 3-second timer.
            MonitorarAtualizacaoDeEndereco();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ContinuarAguardandoBuscaEndereco = false;
            base.OnDisappearing();
        }

    }
}
