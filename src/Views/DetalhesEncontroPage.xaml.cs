/*
 * Shows one meeting's details: name, date, place, category, participants and a driving-route map,
 * with actions that depend on whether the logged-in user organizes it. The constructor and the
 * refresh after guests are added both go through ExibirInformacoesDoEncontro, which stores the
 * meeting in EncontroAtual, the state every handler reads. Building the participant list sorts
 * guests by their answer dates and, for the organizer, schedules a delayed prompt about
 * withdrawals that can send the meeting back to voting. OnAppearing loads the map in a web view on
 * a background task, and server calls show a loading popup while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PELLATRA.CustomControls;
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views.ContentViews;
using PELLATRA.Views.Popups;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PELLATRA.Views.DetalhesEncontro;

namespace PELLATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalhesEncontroPage : ContentPage
    {
        /// <summary>
        /// Replaced each time ExibirInformacoesDoEncontro runs, so handlers, the map loader and the
        /// resend actions always see the last shown or refetched meeting.
        /// </summary>
        Encontro EncontroAtual;

        public DetalhesEncontroPage(Encontro encontro)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            Title = "VamoMarcar";

            ExibirInformacoesDoEncontro(encontro);

            // Only the organizer of a meeting that is not cancelled gets the add and resend
            // buttons; Trim makes a padded status such as "Cancelado " still count as cancelled.
            if ((encontro.UsuarioID == App.UsuarioLogado.ID) && (encontro.Status.Trim() != "Cancelado"))
            {
                btAdicionarConvidados.IsVisible = true;
                btReenviarConvites.IsVisible = true;
                btAdicionarConvidados.Clicked += async (s, e) =>
                {
                    // The popup receives the negation, so it gets true when the logged-in user has
                    // no Facebook ID.
                    bool hasFacebookId = App.UsuarioLogado.FacebookID != null;
                    await App.NavegacaoApp.PushPopupAsync(new ConvidarAmigosPopupPage(EncontroAtual, !hasFacebookId), true);
                };
            }

            // When a message with this key comes from AcrescentarConvidadosPage, the meeting is
            // fetched again from the server and the whole page is redrawn.
            MessagingCenter.Subscribe(this, AppConstants.MENSAGEM_ATUALIZAR_CONVIDADOS_ENCONTRO, (AcrescentarConvidadosPage s) =>
            {
                BuscarDadosAtualizadosDoEncontro(encontro);
            }, null);

            this.Appearing += (s, e) =>
            {
                Plugin.Analytics.CrossAnalytics.Current.TrackScreen("Detalhes do Encontro");
            };
        }

        /// <summary>
        /// Fetches by EncontroAtual.ID and redraws through the same path the constructor uses.
        /// </summary>
        private async void BuscarDadosAtualizadosDoEncontro(Encontro encontro)
        {
            this.EncontroAtual = await WebServices.GetEncontro(this.EncontroAtual.ID);
            ExibirInformacoesDoEncontro(EncontroAtual);
        }

        private void ExibirInformacoesDoEncontro(Encontro encontro)
        {
            // Stored before any control is filled, because ExibirEVerificarConvidadosConfirmados
            // and the later checks read EncontroAtual rather than the argument.
            EncontroAtual = encontro;

            lbNomeEncontro.Text = encontro.Nome;

            lbData.Text = encontro.DataHorario.ToString("dd/MM/yyyy");
            lbHorario.Text = encontro.DataHorario.ToString("HH:mm");

            // A "preselecionado" meeting has no category icon and no map; OnAppearing tests the
            // same value and skips loading the map.
            if (encontro.CategoriaID != "preselecionado")
            {
                // The icon file name comes from the category ID, e.g. ID "bar" gives
                // "icone_bar.png".
                ivIconeCategoria.Source = "icone_" + encontro.CategoriaID + ".png";
                lbTipoEncontro.Text = Models.Utils.ConverterCategoriaEncontroID(encontro.CategoriaID) + ":";
            }
            else
            {
                ivIconeCategoria.Source = "icone_bar.png";
                ivIconeCategoria.IsVisible = false;
                lbTipoEncontro.Text = "Encontro:";
                wvMapa.IsVisible = false;
            }

            if (encontro.Estabelecimento != null)
            {
                string nomeLocalPreSelec = string.Empty;

                // With a preselected place name the label reads "Name - Establishment"; without
                // one it shows only the establishment name.
                if (!string.IsNullOrWhiteSpace(encontro.NomeLocalPreSelecionado))
                {
                    nomeLocalPreSelec = encontro.NomeLocalPreSelecionado + " - ";
                }

                lbEnderecoLocal.Text = nomeLocalPreSelec + encontro.Estabelecimento.Nome;
                lbLocalizacao.Text = encontro.Estabelecimento.Logradouro + ", " + encontro.Estabelecimento.Numero + " - " + encontro.Estabelecimento.Bairro + "\n"+encontro.Estabelecimento.Cidade+"/"+encontro.Estabelecimento.Estado;
            }

            ExibirEVerificarConvidadosConfirmados(encontro);

            // This method only makes these buttons visible and never hides them, so once shown
            // they stay visible after a refresh.
            if ((App.UsuarioLogado.ID == encontro.UsuarioID) && (encontro.Status.Trim() != "Cancelado"))
            {
                btCancelarEncontro.IsVisible = true;
            }

            // Any guest who is not the organizer may cancel participation, but only while the
            // meeting has not started yet.
            if ((App.UsuarioLogado.ID != encontro.UsuarioID) && (EncontroAtual.DataHorario >= DateTime.Now))
            {
                btCancelarParticipacao.IsVisible = true;
            }
        }

        protected override void OnAppearing()
        {
            // Blanked before the background load so a map from an earlier visit does not show
            // while the new one is built.
            wvMapa.Source = "about:blank";

            base.OnAppearing();

            if (EncontroAtual.CategoriaID != "preselecionado")
            {
                Task.Run(() =>
                {
                    CarregarMapa(EncontroAtual);
                });
            }
        }

        private void ExibirEVerificarConvidadosConfirmados(Encontro encontro)
        {
            // Organizer status decides both who gets a resend action on a row and whether the
            // withdrawal check runs.
            bool isOrganizador = App.UsuarioLogado.ID == encontro.UsuarioID;
            List<Usuario> amigosQueDesistiram = new List<Usuario>();
            int quantidadeConvidadosConfirmados = 0;

            // Cleared first so a refresh rebuilds the list instead of adding rows twice.
            slParticipantes.Children.Clear();
            // The organizer is always the first row and is always marked as confirmed.
            slParticipantes.Children.Add(new AmigoContentView(new AmigoDoFacebook() { Id = encontro.Usuario.FacebookID, Nome = encontro.Usuario.Nome, Confirmado = true }, null, null));

            foreach (EncontroUsuario amigo in encontro.EncontroUsuario)
            {
                EventHandler reenviarConvitesHandler = null;

                // A guest with an acceptance date who also has a refusal date accepted and then
                // withdrew; one with an acceptance date and no refusal date counts as confirmed.
                if (amigo.DataAceite != null)
                {
                    if (amigo.DataRecusa != null)
                    {
                        amigosQueDesistiram.Add(amigo.Usuario);
                    }
                    else
                    {
                        quantidadeConvidadosConfirmados++;
                    }
                }
                else if ((amigo.Aceite == null) && (amigo.DataRecusa != null) && (isOrganizador))
                {
                    // Reached only for the organizer viewing a guest with no acceptance date, no
                    // Aceite value and a refusal date; that row gets an action that resends the
                    // invite to this single guest, ignoring the returned success flag.
                    reenviarConvitesHandler = async (s, e) =>
                    {
                        await Navigation.PushPopupAsync(new LoadingPopupPage(), true);

                        int userID = amigo.UsuarioID;
                        await ReenviarConviteAmigos(new List<int> { userID });

                        await Navigation.PopPopupAsync(true);
                    };
                }

                // Rows without a resend action get a null handler, and Confirmado takes the
                // guest's raw Aceite value, which may be null.
                slParticipantes.Children.Add(new AmigoContentView(new AmigoDoFacebook() { Id = amigo.Usuario.FacebookID, Nome = amigo.Usuario.Nome, Confirmado = amigo.Aceite }, null, reenviarConvitesHandler));
            }

            if (isOrganizador)
            {
                // The second argument counts the guests who accepted, withdrawals included. The
                // callee subtracts the withdrawals from it.
                VerificarAtualizacaoLocalDoEvento(amigosQueDesistiram, quantidadeConvidadosConfirmados + amigosQueDesistiram.Count);
            }
        }

        private async void btReenviarConvites_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new LoadingPopupPage(), true);

            // Picks guests with neither a refusal date nor an Aceite value, i.e. those who never
            // answered; an empty list is still sent to the server.
            List<int> idsFriendsWithoutAnswers = EncontroAtual.EncontroUsuario.Where(u => u.DataRecusa == null && u.Aceite == null).Select(u => u.UsuarioID).ToList();

            bool conviteEnviado = await ReenviarConviteAmigos(idsFriendsWithoutAnswers);

            // The loading popup is removed before the result message so the message is not left
            // under it.
            await Navigation.PopPopupAsync(true);

            if (conviteEnviado)
            {
                await App.NavegacaoApp.PushPopupAsync(new MensagemPopupPage("Convite enviado novamente.", true), true);
            }
            else
            {
                await App.NavegacaoApp.PushPopupAsync(new MensagemPopupPage("Falha ao enviar o convite.", false), true);
            }
        }

        private void VerificarAtualizacaoLocalDoEvento(List<Usuario> amigosQueDesistiram, int quantidadeConvidadosConfirmados)
        {
            // Only meetings still to come go on to the withdrawal prompt.
            if (EncontroAtual.DataHorario < DateTime.Now)
            {
                return;
            }

            // Waits two seconds on a background task before checking; withdrawals of zero end here
            // without any prompt.
            Task.Delay(2000).ContinueWith(s =>
            {
                int numAmigosQueDesistiram = amigosQueDesistiram.Count;
                // This is the guests who accepted minus those who withdrew. For example, 5
                // acceptances with 2 withdrawals gives 3. The prompt offering to restart voting
                // needs this to be above zero.
                int quantidadeConfirmados = quantidadeConvidadosConfirmados - numAmigosQueDesistiram;

                if (numAmigosQueDesistiram == 0)
                {
                    return;
                }

                // The alert and navigation must run on the UI thread because the continuation runs
                // off it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if ((quantidadeConfirmados > 0) && (EncontroAtual.CategoriaID != "preselecionado"))
                    {
                        // DisplayAlert returns true for the first button ("keep the chosen
                        // place"), so the negation enters this block when the organizer picks
                        // restarting the vote.
                        if (!await DisplayAlert("Desistências do Encontro", "Os seguintes amigos cancelaram a presença nesse encontro: " + string.Join(", ", amigosQueDesistiram.Select(a => a.Nome)) + ". O que você deseja fazer?", "Manter o local escolhido", "Iniciar novamente a votação"))
                        {
                            // The local status is set before the server call and is not rolled
                            // back if the call fails.
                            EncontroAtual.Status = "Selecao";

                            await App.NavegacaoApp.PushPopupAsync(new LoadingPopupPage(), true);
                            bool atualizado = await WebServices.AtualizarStatusEncontro(EncontroAtual.ID, "Selecao");
                            await App.NavegacaoApp.PopPopupAsync(true);

                            if (atualizado)
                            {
                                // On success this page is popped and the status page for the
                                // meeting pushed in its place.
                                await App.NavegacaoApp.PopAsync();
                                await App.NavegacaoApp.PushAsync(new StatusEncontroPage(EncontroAtual, true));
                            }
                            else
                            {
                                await DisplayAlert("Falha ao atualizar", "Por favor tente novamente mais tarde.", "OK");
                            }
                        }

                        // Runs whichever button was chosen and whether or not the status update
                        // worked, so the same withdrawals are cleared on the server after being
                        // shown once.
                        await WebServices.GetRemoverAvisoCancelamentoParticipacao(EncontroAtual.ID, amigosQueDesistiram.Select(a => a.ID).ToList());
                    }
                    else
                    {
                        // With no confirmed guests left, or for a preselected place, the organizer
                        // only sees the names, with no choice of restarting the vote.
                        await DisplayAlert("Desistências do Encontro", "Os seguintes amigos cancelaram a presença nesse encontro: " + string.Join(", ", amigosQueDesistiram.Select(a => a.Nome)) + ".", "OK");

                        await WebServices.GetRemoverAvisoCancelamentoParticipacao(EncontroAtual.ID, amigosQueDesistiram.Select(a => a.ID).ToList());
                    }
                });
            });
        }

        private async void CarregarMapa(Models.Encontro encontro)
        {
            try
            {
                // Runs from Task.Run, so the UI is touched only through BeginInvokeOnMainThread
                // below.
                IGeolocator locator = CrossGeolocator.Current;
                // Asks for about 100 m accuracy and waits up to 10 seconds for a fix; a timeout or
                // refused permission throws and lands in the catch.
                locator.DesiredAccuracy = 100;
                Position position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));

                // The page loads the Maps JavaScript API, whose callback MapView.exibirMapa draws
                // a driving route between two points; the |...| markers are filled in before
                // display.
                string html = @"<div id='map' style='height: 385px; width: 100%'></div>
                            <script src='https://maps.googleapis.com/maps/api/js?key=YOUR_GOOGLE_MAPS_API_KEY&callback=MapView.exibirMapa' async defer></script>
                            <script>
                                var MapView = function () {

                                            var exibirMapa = function () {

                                                var directionsService = new google.maps.DirectionsService;
                                                var directionsDisplay = new google.maps.DirectionsRenderer;
                                                var map = new google.maps.Map(document.getElementById('map'), {
                                                    zoom: 30,
                                                    center: { lat: 41.85, lng: -87.65 }
                                                });
                                                directionsDisplay.setMap(map);

                                                calcularExibirRota(directionsService, directionsDisplay);
                                            }

                                            var calcularExibirRota = function (directionsService, directionsDisplay) {
                                                directionsService.route({
                                                    origin: new google.maps.LatLng(|LAT_USUARIO|, |LONG_USUARIO|),
                                                    destination: new google.maps.LatLng(|LAT_ESTAB|, |LONG_ESTAB|),
                                                    travelMode: google.maps.TravelMode.DRIVING
                                                }, function (response, status) {
                                                    if (status === google.maps.DirectionsStatus.OK) {
                                                        directionsDisplay.setDirections(response);
                                                    } else {
                                                        window.alert('Directions request failed due to ' + status);
                                                    }
                                                });
                                            }
                                            return {
                                                exibirMapa: exibirMapa
                                            };
                                }();
                            </script>";

                // The current culture may format decimals with a comma, which JavaScript would
                // read as an argument separator, so commas become dots, e.g. -23,55 turns into
                // -23.55.
                html = html.Replace("|LAT_USUARIO|", position.Latitude.ToString().Replace(",", "."))
                            .Replace("|LONG_USUARIO|", position.Longitude.ToString().Replace(",", "."))
                            .Replace("|LAT_ESTAB|", EncontroAtual.Estabelecimento.Latitude.ToString().Replace(",", "."))
                            .Replace("|LONG_ESTAB|", EncontroAtual.Estabelecimento.Longitude.ToString().Replace(",", "."));

                Device.BeginInvokeOnMainThread(() =>
                {
                    wvMapa.Source = new HtmlWebViewSource { Html = html };
                });
            }
            catch (Exception)
            {
                // Any failure, including getting the location, hides the web view instead of
                // leaving it blank.
                Device.BeginInvokeOnMainThread(() =>
                {
                    wvMapa.IsVisible = false;
                });
            }
        }

        private void Navegar(object sender, EventArgs e)
        {
            // Only Android and iOS open anything; other platforms do nothing.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    try
                    {
                        Device.OpenUri(new Uri(Models.Utils.GeoLocationAndroid(EncontroAtual)));
                    }
                    catch (Exception)
                    {
                        // If building or opening the Android URI throws, the iOS-style link is
                        // tried instead.
                        Device.OpenUri(new Uri(Models.Utils.GeoLocationIos(EncontroAtual)));
                    }
                    break;
                case Device.iOS:
                    Device.OpenUri(new Uri(Models.Utils.GeoLocationIos(EncontroAtual)));
                    break;
            }
        }

        private void AbrirUber(object sender, EventArgs e)
        {
            // Opens the external link built by Utils.Uber for the current meeting.
            Device.OpenUri(new Uri(Models.Utils.Uber(EncontroAtual)));
        }

        private async void Compartilhar(object sender, EventArgs e)
        {
            // Sharing works on EncontroAtual, so it reflects the latest refresh.
            await App.NavegacaoApp.PushPopupAsync(new CompartilharEncontroPopupPage(EncontroAtual), true);
        }

        private async void AbrirMapaInApp(object sender, EventArgs e)
        {

            // Pushed as a normal page on the app's navigation stack, not as a popup.
            await App.NavegacaoApp.PushAsync(new MapaPopupPage(EncontroAtual));
        }

        private async void CancelarEncontro(object sender, EventArgs e)
        {
            // Only a "SIM" answer calls the server; on success the page is popped so the user
            // leaves the cancelled meeting.
            if (await DisplayAlert("Confirme a ação", "Deseja cancelar esse Encontro?", "SIM", "NÃO"))
            {
                await App.NavegacaoApp.PushPopupAsync(new LoadingPopupPage(), true);
                bool cancelado = await WebServices.GetCancelarEncontro(EncontroAtual.ID);
                await App.NavegacaoApp.PopPopupAsync(true);

                if (cancelado)
                {
                    await App.NavegacaoApp.PopAsync();
                }
                else
                {
                    await DisplayAlert("Falha ao cancelar o Encontro", "Tente novamente mais tarde.", "OK");
                }
            }
        }

        private async void CancelarParticipacao(object sender, EventArgs e)
        {
            // Sends a presence update of false for the logged-in user; on success the page closes,
            // on failure it stays and shows an error.
            if (await DisplayAlert("Cancelar Participação", "Tem certeza que você deseja cancelar a sua participação neste evento? Os demais participantes serão informados.", "SIM", "NÃO"))
            {
                await App.NavegacaoApp.PushPopupAsync(new LoadingPopupPage(), true);
                bool cancelado = await WebServices.GetAtualizarPresencaConvidado(App.UsuarioLogado.ID, EncontroAtual.ID, false);
                await App.NavegacaoApp.PopPopupAsync(true);

                if (cancelado)
                {
                    await App.NavegacaoApp.PopAsync();
                }
                else
                {
                    await DisplayAlert("Falha ao cancelar a participação", "Tente novamente mais tarde.", "OK");
                }
            }
        }

        /// <summary>
        /// Always targets the current meeting's ID and returns the server's success flag, which the
        /// bulk resend uses to choose its message.
        /// </summary>
        private async Task<bool> ReenviarConviteAmigos(List<int> idsUsuario)
        {
            return await WebServices.ReenviarConvite(EncontroAtual.ID, idsUsuario);
        }
        
        protected override void OnDisappearing()
        {
            // Swaps the map page out when the page leaves; OnAppearing blanks and reloads it, so
            // each visit builds the map again.
            wvMapa.Source = new HtmlWebViewSource { Html = "about.blank" };

            base.OnDisappearing();
        }
    }
}
