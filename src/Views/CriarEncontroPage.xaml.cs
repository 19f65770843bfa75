/*
 * Collects a new meetup's title, date and time, response deadline and either a category for a
 * midpoint meetup or a switch to a predefined place, then validates these fields and moves to the
 * next page. EncontroAtual, LocalizacaoUsuario, CepDeSaida and EncontroNoPontoMedio are shared by
 * the constructor's handlers, the MessagingCenter handlers and BtAvancar_Clicked. The start
 * location arrives as messages from popups and a content view, and their subscriptions exist only
 * while the page is showing. On advancing, the logged-in user's start point is posted before the
 * page pushes either the summary page or the place-definition page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PELLATRA.Models;
using Plugin.Geolocator.Abstractions;
using static Ixneto.CustomControls.ExtendedSwitch;
using Rg.Plugins.Popup.Extensions;
using PELLATRA.DataAccess;
using Locator.Portable.Repositories.GeocodingWebServiceController.Contracts;
using PELLATRA.Views.Popups;
using PELLATRA.Views.ContentViews;

namespace PELLATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CriarEncontroPage : ContentPage
    {
        /// <summary>
        /// Filled piece by piece: CategoriaID by category taps, then the deadline, dates, name and
        /// user ID in BtAvancar_Clicked, before it is handed to the next page.
        /// </summary>
        Encontro EncontroAtual = new Encontro();
        /// <summary>
        /// LocalizacaoUsuario and CepDeSaida are the two ways a start point can be given; each
        /// message handler sets one and clears the other, so BtAvancar_Clicked can pick the CEP
        /// whenever LocalizacaoUsuario is null.
        /// </summary>
        Position LocalizacaoUsuario;
        string CepDeSaida = "";

        /// <summary>
        /// Starts in midpoint mode, matching the switch being off; the Toggled handler keeps the
        /// two in step.
        /// </summary>
        bool EncontroNoPontoMedio = true;

        public CriarEncontroPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            Title = AppConstants.APP_NAME;

            btAvancar.Clicked += BtAvancar_Clicked;

            ControlarSelecaoEstabelecimento();

            // Switch on means a predefined place, and switch off means midpoint mode.
            swDefinicaoLocalEncontro.Toggled += (s, e) =>
            {
                // Both labels are cleared first so that only the label for the current mode ends
                // up bold.
                lbPontoMedio.FontAttributes = FontAttributes.None;
                lbLocalPreDefinido.FontAttributes = FontAttributes.None;

                if (swDefinicaoLocalEncontro.IsToggled)
                {
                    lbLocalPreDefinido.FontAttributes = FontAttributes.Bold;
                    EncontroNoPontoMedio = false;

                    // Category and start-location frames matter only for a midpoint meetup.
                    frCategoriaEstabelecimento.IsVisible = false;
                    frLocal.IsVisible = false;

                    // A predefined place needs no start location, so advancing is allowed at once.
                    btAvancar.IsEnabled = true;
                }
                else
                {
                    lbPontoMedio.FontAttributes = FontAttributes.Bold;
                    EncontroNoPontoMedio = true;

                    frCategoriaEstabelecimento.IsVisible = true;
                    frLocal.IsVisible = true;

                    // Midpoint mode blocks advancing until a start location is set, by one of the
                    // message handlers or before the switch was turned on.
                    btAvancar.IsEnabled = LocalizacaoUsuario != null || !string.IsNullOrEmpty(CepDeSaida);
                }
            };

            // Defaults are built from ten minutes from now: the meetup two hours later and the
            // deadline one hour later, with seconds dropped. Example: 22:30 gives 22:40, so the
            // meetup picker shows 00:40 ((22+2)%24) and the deadline picker 23:40; the modulo
            // keeps the hour between 0 and 23.
            var dataAtual = DateTime.Now.AddMinutes(10);

            tpHorario.Time = new TimeSpan((dataAtual.Hour + 2) % 24, dataAtual.Minute, 0);
            dpDataEncontro.Format = "dd/MM/yyyy";


            tpHorarioLimiteResposta.Time = new TimeSpan((dataAtual.Hour + 1) % 24, dataAtual.Minute, 0);
            dpDataLimiteResposta.Format = "dd/MM/yyyy";

            // Reports the screen view to analytics each time the page appears.
            this.Appearing += (s, e) =>
            {
                global::Plugin.Analytics.CrossAnalytics.Current.TrackScreen("Criação do Encontro: Dados básicos");
            };
            
        }

        /// <summary>
        /// Called on every OnAppearing, paired with the unsubscriptions in OnDisappearing.
        /// </summary>
        void RegistrarListenersLocalizacaoDeSaida()
        {
            //Escutar ação de alterar a localização de saída
            MessagingCenter.Subscribe<SelecaoDeLocalContentView>(this, AppConstants.MENSAGEM_LOCAL_SAIDA_ALTERADO, (s) =>
            {
                // A change of start location disables advancing until one of the three handlers
                // below supplies the new location.
                btAvancar.IsEnabled = false;
            }, null);

            //Esculatr informações dos campos de busca dentro do PopUp de Seleção de Localização
            MessagingCenter.Subscribe<CepPopupPage, string>(this, AppConstants.MENSAGEM_CEP_SAIDA_INFORMADO, ReceberCepInformado, null);
            MessagingCenter.Subscribe<BuscaDeEnderecoPopupPage, GeocodingResultContract>(this, AppConstants.MENSAGEM_ENDERECO_SAIDA_INFORMADO, ReceberEnderecoInformado,null);
            MessagingCenter.Subscribe<SelecaoDeLocalContentView, Position>(this, AppConstants.MENSAGEM_LOCALIZACAO_INFORMADA, ReceberLocalizacaoInformada,null);
        }

        /// <summary>
        /// The subscriptions made in RegistrarListenersLocalizacaoDeSaida are removed here when the
        /// page leaves the screen, and made again in OnAppearing when it comes back.
        /// </summary>
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BuscaDeEnderecoPopupPage, GeocodingResultContract>(this, AppConstants.MENSAGEM_ENDERECO_SAIDA_INFORMADO);
            MessagingCenter.Unsubscribe<CepPopupPage, string>(this, AppConstants.MENSAGEM_CEP_SAIDA_INFORMADO);
            MessagingCenter.Unsubscribe<SelecaoDeLocalContentView>(this, AppConstants.MENSAGEM_LOCAL_SAIDA_ALTERADO);
            MessagingCenter.Unsubscribe<SelecaoDeLocalContentView, Position>(this, AppConstants.MENSAGEM_LOCALIZACAO_INFORMADA);

            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            // Subscriptions are made again on each return to the page.
            RegistrarListenersLocalizacaoDeSaida();
            base.OnAppearing();
        }

        /// <summary>
        /// One tap recognizer is shared by all four category views; the tapped view arrives as the
        /// sender.
        /// </summary>
        void ControlarSelecaoEstabelecimento()
        {
            var corSelecionado = Color.FromHex("fcde00");
            var controlador = new TapGestureRecognizer();

            controlador.Tapped += (s, e) =>
            {
                // All four views are reset to white so that only the tapped one stays highlighted.
                cvAtracao.BackgroundColor = Color.White;
                cvBar.BackgroundColor = Color.White;
                cvCafe.BackgroundColor = Color.White;
                cvRestaurante.BackgroundColor = Color.White;

                (s as View).BackgroundColor = corSelecionado;
                // The tapped view's ClassId becomes the meetup's category; ValidarInformacoes
                // rejects a blank one in midpoint mode.
                var idCategoria = (s as View).ClassId;
                EncontroAtual.CategoriaID = idCategoria;
            };

            cvAtracao.GestureRecognizers.Add(controlador);
            cvBar.GestureRecognizers.Add(controlador);
            cvCafe.GestureRecognizers.Add(controlador);
            cvRestaurante.GestureRecognizers.Add(controlador);
        }

        /// <summary>
        /// Builds both date-times from their pickers, validates, fills in the meetup, updates the
        /// user's start point, posts it behind a loading popup, and then pushes the page for the
        /// current mode.
        /// </summary>
        async void BtAvancar_Clicked(object sender, EventArgs e)
        {
            //Obtem os dados de data/hora
            var dataEncontro = new DateTime(
                dpDataEncontro.Date.Year,
                dpDataEncontro.Date.Month,
                dpDataEncontro.Date.Day,
                tpHorario.Time.Hours,
                tpHorario.Time.Minutes,
                0);

            // Stored before validation because ValidarInformacoes reads the deadline from
            // EncontroAtual.
            EncontroAtual.DataLimiteRespostaConvidado = new DateTime(
                dpDataLimiteResposta.Date.Year,
                dpDataLimiteResposta.Date.Month,
                dpDataLimiteResposta.Date.Day,
                tpHorarioLimiteResposta.Time.Hours,
                tpHorarioLimiteResposta.Time.Minutes,
                0);



            if (ValidarInformacoes(dataEncontro))
            {

                // Data records the moment of creation, while DataHorario holds the chosen meetup
                // time.
                EncontroAtual.Data = DateTime.Now;
                EncontroAtual.DataHorario = dataEncontro;
                EncontroAtual.Nome = etTitulo.Text;

                // The logged-in user object is changed in place; in predefined-place mode it is
                // posted unchanged.
                var usuario = App.UsuarioLogado;
                if (EncontroNoPontoMedio)
                {
                    // With no coordinates, the CEP from the popup is used instead.
                    if (LocalizacaoUsuario == null)
                        usuario.CEP = CepDeSaida;
                    else
                    {
                        usuario.Latitude = LocalizacaoUsuario.Latitude;
                        usuario.Longitude = LocalizacaoUsuario.Longitude;
                    }
                }

                // The loading popup covers the web call and is removed whether or not the post
                // returns a user.
                await Navigation.PushPopupAsync(new LoadingPopupPage());

                var usuarioSalvo = await WebServices.PostLocalizacaoUsuario(usuario);
                // The ID comes from the local user, not from the posted result, so it is set even
                // when the post returns null.
                EncontroAtual.UsuarioID = usuario.ID;

                await Navigation.PopPopupAsync();

                // A midpoint meetup needs the start point saved: a failed post keeps the organiser
                // here, to try again.
                if (usuarioSalvo == null && EncontroNoPontoMedio)
                {
                    await DisplayAlert("Falha", "Houve um problema ao salvar o ponto de partida. Tente novamente mais tarde.", "OK");
                    return;
                }

                // Midpoint meetups go straight to the summary, and predefined-place meetups go on
                // to choose the place.
                if (EncontroNoPontoMedio)
                    await App.NavegacaoApp.PushAsync(new ResumoConfirmacaoEncontroPage(EncontroAtual));
                else
                {
                    await App.NavegacaoApp.PushAsync(new DefinicaoLocalEncontroPage(EncontroAtual));
                }

            }

        }

        /// <summary>
        /// Coordinates from the content view replace any CEP given earlier.
        /// </summary>
        void ReceberLocalizacaoInformada(SelecaoDeLocalContentView sender, Position localizacao)
        {
            LocalizacaoUsuario = localizacao;
            CepDeSaida = null;
            btAvancar.IsEnabled = true;
        }

        void ReceberEnderecoInformado(BuscaDeEnderecoPopupPage sender, GeocodingResultContract endereco)
        {
            // The start point is taken from the geocoding result's geometry.location coordinates.
            LocalizacaoUsuario = new Position()
            {
                Latitude = endereco.geometry.location.lat,
                Longitude = endereco.geometry.location.lng,
            };
            CepDeSaida = null;

            btAvancar.IsEnabled = true;
        }

        void ReceberCepInformado(CepPopupPage sender, string cep)
        {
            // A CEP replaces any coordinates, so BtAvancar_Clicked posts the CEP.
            LocalizacaoUsuario = null;
            CepDeSaida = cep;
            btAvancar.IsEnabled = true;
        }

        /// <summary>
        /// Checks each field instead of stopping at the first error, marking each failing frame
        /// red, showing its label and scrolling to it; returns false if any check failed. The three
        /// midpoint date checks form an else-if chain, so only the first failure shows. Example:
        /// now 12:00 and meetup 15:00 passes the two-hour rule (limit 14:00), but a deadline of
        /// 14:30 is later than 15:00 minus 1h and fails the third check.
        /// </summary>
        bool ValidarInformacoes(DateTime dataEncontro)
        {
            var informacoesValidas = true;
            // The meetup-time error is cleared up front, since only the failing checks below set
            // it again.
            frQuando.BackgroundColor = Color.Transparent;
            lbErroQuando.IsVisible = false;

            //Valida apenas se o encontro será no Ponto Médio e se a data for válida
            if (EncontroNoPontoMedio && dataEncontro < DateTime.Now.AddHours(2))
            {
                //Erro Data/Hora
                var mensagemErroQuando = "Para Encontros no ponto médio, defina um tempo superior a 2h.";

                lbErroQuando.Text = mensagemErroQuando;
                frQuando.BackgroundColor = Color.Red;
                svContent.ScrollToAsync(frQuando, ScrollToPosition.MakeVisible, true);

                lbErroQuando.IsVisible = true;
                informacoesValidas = false;
            } //Valida apenas se o encontro será no Ponto Médio e se o limite para resposta é futuro
            else if (EncontroNoPontoMedio && EncontroAtual.DataLimiteRespostaConvidado < DateTime.Now)
            {
                //Erro data limite para resposta
                var mensagemErroLimite = "Informe uma data futura";

                lbErroLimite.Text = mensagemErroLimite;
                frLimite.BackgroundColor = Color.Red;

                lbErroLimite.IsVisible = true;
                informacoesValidas = false;
            }
            //Valida apenas se o encontro será no Ponto Médio e se o limite para confirma presença no Encontro é válido
            else if (EncontroNoPontoMedio && EncontroAtual.DataLimiteRespostaConvidado > dataEncontro.AddHours(-1))
            {
                 //Erro data limite para resposta
                 var mensagemErroLimite = "Informe ao menos 1 horas de antecedência ao horário do Encontro";

                 lbErroLimite.Text = mensagemErroLimite;
                 frLimite.BackgroundColor = Color.Red;
                 svContent.ScrollToAsync(frLimite, ScrollToPosition.MakeVisible, true);

                 lbErroLimite.IsVisible = true;
                informacoesValidas = false;
            }
            else
            {
                //Apenas limpa as informações de erro
                frLimite.BackgroundColor = Color.Transparent;
                lbErroLimite.IsVisible = false;
            }

            //Sempre valida se a data é posterior ao momento atual
            if (dataEncontro <= DateTime.Now)
            {
                //Erro Data/Hora
                frQuando.BackgroundColor = Color.Red;
                lbErroQuando.IsVisible = true;
                informacoesValidas = false;
                svContent.ScrollToAsync(frQuando, ScrollToPosition.MakeVisible, true);
            }
            //Apenas se o encontro será no Ponto Médio
            if (EncontroNoPontoMedio && string.IsNullOrWhiteSpace(EncontroAtual.CategoriaID))
            {
                //Erro categoria não selecionada
                frCategoriaEstabelecimento.BackgroundColor = Color.Red;
                lbErroCategoria.IsVisible = true;
                svContent.ScrollToAsync(frCategoriaEstabelecimento, ScrollToPosition.MakeVisible, true);
                informacoesValidas = false;
            }
            else
            {
                //Limpa informações de erro da categoria
                frCategoriaEstabelecimento.BackgroundColor = Color.Transparent;
                lbErroCategoria.IsVisible = false;
            }


            // A title is required in both modes; it becomes EncontroAtual.Nome.
            if (string.IsNullOrWhiteSpace(etTitulo.Text))
            {
                //Erro de título vazio
                frTitulo.BackgroundColor = Color.Red;
                lbErroTitulo.IsVisible = true;
                svContent.ScrollToAsync(frTitulo, ScrollToPosition.MakeVisible, true);
                informacoesValidas = false;
            }
            else
            {
                //Apaga informações de erro no título
                frTitulo.BackgroundColor = Color.Transparent;
                lbErroTitulo.IsVisible = false;
            }

            return informacoesValidas;
        }
    }
}
