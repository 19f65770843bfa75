/*
 * Lets the user choose where a meeting being created will take place. The user searches either by
 * place name or by street address, the text goes to the Places Autocomplete service (biased to the
 * device position when one is found), and the suggestions open in a popup. When the popup sends
 * back the chosen suggestion through MessagingCenter, the page hides the search form and enables
 * advancing. Advancing fetches that place's details, stores them on the meeting with a name the
 * user types, and opens the summary page. Toggling the search switch or changing the place resets
 * the selection and shows the search form again.
 */
using PELLATRA.Models.PlacesAutoComplete;
using PELLATRA.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Ixneto.CustomControls.ExtendedSwitch;
using Newtonsoft.Json;
using PELLATRA.Models;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Analytics;

namespace PELLATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefinicaoLocalEncontroPage : ContentPage
    {
        /// <summary>
        /// Chooses which fields BuscarEndereco reads. Only ReexibirBusca sets it, from the switch,
        /// so it stays false (search by name) until the switch is first toggled or the place is
        /// changed.
        /// </summary>
        private bool DeveBuscarPorEndereco = false;
        private Encontro EncontroEmCriacao;
        /// <summary>
        /// Set by the popup's message and cleared by ReexibirBusca, in the same places that enable
        /// and disable btAvancar, so advancing can only start while a selection is held.
        /// </summary>
        private Prediction LocalSelecionado;

        /// <summary>
        /// Replaced as a whole by each successful search and handed to the suggestions popup.
        /// </summary>
        List<Prediction> UltimasSugestoesGoogle = new List<Prediction>();

        public DefinicaoLocalEncontroPage(Encontro encontro)
        {
            InitializeComponent();

            EncontroEmCriacao = encontro;

            ConfigurarCamposDeTexto();

            swDefinicaoFormaDeBusca.Toggled += (s, e) =>
            {
                ReexibirBusca();
            };


            // The suggestions popup posts the picked prediction under this message. The handler
            // swaps the search form for the picked place's description.
            MessagingCenter.Subscribe<SugestoesDeEnderecoPopupPage, Prediction>(this, AppConstants.MENSAGEM_LOCAL_ENCONTRO_SELECIONADO, (s, e) =>
            {
                LocalSelecionado = e;
                btAvancar.IsEnabled = true;
                slBuscaPorEndereco.IsVisible = false;
                slBuscaPorNome.IsVisible = false;
                btBuscar.IsVisible = false;
                lbLocalSelecionado.Text = e.description;
                slLocalSelecionado.IsVisible = true;
            });

            this.Appearing += (s, e) =>
            {
                CrossAnalytics.Current.TrackScreen("Criação do Encontro: Local do Encontro");
            };
        }

        private void ConfigurarCamposDeTexto()
        {
            // Pressing Enter in the name field or in the last address field starts a search. The
            // other address fields move focus forward: street, then number, then city, then state.
            etBuscaNomeLocal.Completed += (s, e) =>
            {
                BuscarEndereco(s, e);
            };

            etLogradouro.Completed += (s, e) =>
            {
                etNumero.Focus();
            };

            etNumero.Completed += (s, e) =>
            {
                etCidade.Focus();
            };

            etCidade.Completed += (s, e) =>
            {
                etUF.Focus();
            };


            etUF.Completed += (s, e) =>
            {
                BuscarEndereco(s, e);
            };

        }

        async void BuscarEndereco(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            // Only the street is required. For example, street "Rua A", number "10", city "X" and
            // state "SP" give "Rua A 10 X SP ". An empty number adds only a space.
            if (DeveBuscarPorEndereco)
            {
                if (string.IsNullOrWhiteSpace(etLogradouro.Text))
                {
                    lbErroBuscaPorEndereco.Text = "Preencha o nome da rua";
                    lbErroBuscaPorEndereco.IsVisible = true;
                    return;
                }

                sb.Append(etLogradouro.Text + @" ");
                sb.Append(etNumero.Text + @" ");
                sb.Append(etCidade.Text + @" ");
                sb.Append(etUF.Text + @" ");
            }
            else
            {
                if (string.IsNullOrWhiteSpace(etBuscaNomeLocal.Text))
                {
                    lbErroBuscaPorNome.Text = "Preencha o nome do local";
                    lbErroBuscaPorNome.IsVisible = true;
                    return;
                }

                sb.Append(etBuscaNomeLocal.Text + @" ");
            }

            // The loading popup stays open until the main-thread callback or the catch block
            // closes it.
            await App.NavegacaoApp.PushPopupAsync(new LoadingPopupPage());

            // A failed request (no connection, an HTTP error) closes the loading popup and tells
            // the user, who can search again.
            try
            {
            await Task.Run(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    var locationUsuario = string.Empty;
                    var locator = CrossGeolocator.Current;
                    locator.DesiredAccuracy = 100;

                    // ContinueWith turns a failed, cancelled or timed-out position request into
                    // null instead of an exception. A missing position then only drops the
                    // location bias, and the search still runs.
                    var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10)).ContinueWith(t => t.Status == TaskStatus.RanToCompletion ? t.Result : null);

                    if (position != null)
                    {
                        // The invariant culture keeps a period as the decimal separator, as in
                        // "&location=-23.5,-46.6&radius=200". Under a Portuguese culture, commas
                        // would be written instead.
                        locationUsuario = string.Format(CultureInfo.InvariantCulture, "&location={0},{1}&radius=200", position.Latitude, position.Longitude);
                    }

                    // The whole query text is escaped as one parameter, so spaces, accents or "&"
                    // in it can't split the URL.
                    string urlBusca = $@"{AppConstants.HOST_GOOGLE_MAPS}/maps/api/place/autocomplete/json?input={Uri.EscapeDataString(sb.ToString())}&language=pt&key={AppConstants.API_KEY_MAPS}{locationUsuario}";

                    var response = JsonConvert.DeserializeObject<PlacesAutoCompleteResult>(await client.GetStringAsync(urlBusca));

                    UltimasSugestoesGoogle = response.predictions;

                    // The request runs inside Task.Run, so popup changes are sent back to the main
                    // thread. The loading popup is closed before the suggestions popup opens.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await App.NavegacaoApp.PopPopupAsync();
                        await App.NavegacaoApp.PushPopupAsync(new SugestoesDeEnderecoPopupPage(UltimasSugestoesGoogle));
                    });
                }
            });
            }
            catch (Exception)
            {
                await App.NavegacaoApp.PopPopupAsync();
                await DisplayAlert("Falha", "Houve um problema ao buscar o local. Tente novamente mais tarde.", "OK");
            }
        }

        private async void btAvancar_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(etNomeDoLocal.Text))
            {
                lbErroNomeDoLocal.Text = "Forneça mais informações sobre esse local";
                lbErroNomeDoLocal.IsVisible = true;
                return;
            }

            await App.NavegacaoApp.PushPopupAsync(new LoadingPopupPage());

            try
            {
            using (HttpClient client = new HttpClient())
            {
                // Asks the Place Details service for the prediction that was picked in the popup.
                var query = $@"{AppConstants.HOST_GOOGLE_MAPS}/maps/api/place/details/json?placeid={LocalSelecionado.place_id}&key={AppConstants.API_KEY_MAPS}";

                var response = JsonConvert.DeserializeObject<RootPlaceDetails>(await client.GetStringAsync(query));

                // A null result leaves the user on this page with the selection intact, so they
                // can press advance again.
                if (response.result == null)
                {
                    await DisplayAlert("Falha", "Houve um problema ao carregar os dados do local. Tente novamente mais tarde.", "OK");
                }
                else
                {
                    EncontroEmCriacao.EstabelecimentoSelecionadoCriacao = response.result;
                    EncontroEmCriacao.NomeLocalPreSelecionado = etNomeDoLocal.Text;

                    await App.NavegacaoApp.PushAsync(new ResumoConfirmacaoEncontroPage(EncontroEmCriacao));
                }

            }
            }
            catch (Exception)
            {
                // A failed request (no connection, an HTTP error) is told as a null result is.
                await DisplayAlert("Falha", "Houve um problema ao carregar os dados do local. Tente novamente mais tarde.", "OK");
            }

            // Reached on every path. On success, this runs only after the summary page has been
            // pushed.
            await App.NavegacaoApp.PopPopupAsync();
        }

        private void AlterarLocalSelecionado(object sender, EventArgs e)
        {
            ReexibirBusca();
        }

        /// <summary>
        /// Shared by the switch toggle and by the change-place action. It shows the form that
        /// matches the switch, bolds that form's label, and discards the previous selection, so
        /// advancing needs a new pick.
        /// </summary>
        private void ReexibirBusca()
        {
            slLocalSelecionado.IsVisible = false;

            if (swDefinicaoFormaDeBusca.IsToggled)
            {
                DeveBuscarPorEndereco = true;
                slBuscaPorNome.IsVisible = false;
                slBuscaPorEndereco.IsVisible = true;
                lbBuscaPorEndereco.FontAttributes = FontAttributes.Bold;
                lbBuscaPorNomeLocal.FontAttributes = FontAttributes.None;
            }
            else
            {
                DeveBuscarPorEndereco = false;
                slBuscaPorNome.IsVisible = true;
                slBuscaPorEndereco.IsVisible = false;
                lbBuscaPorEndereco.FontAttributes = FontAttributes.None;
                lbBuscaPorNomeLocal.FontAttributes = FontAttributes.Bold;
            }

            LocalSelecionado = null;
            btBuscar.IsVisible = true;
            btAvancar.IsEnabled = false;
        }
    }
}
