/*
 * Lists a meeting's venues fetched from a web service, lets the user select one by tapping, and
 * posts that vote. The constructor schedules CarregarEstabelecimentos, which fills the list and
 * wires one shared tap handler. The handler keeps the single selection in
 * IdEstabelecimentoSelecionado. SelecionarEstabelecimentos later reads that field and
 * EncontroServidor to send the vote, then returns to the root page on success or shows an alert on
 * failure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PELLATRA.Models;
using PELLATRA.DataAccess;

namespace PELLATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VotacaoEstabelecimentosPage : ContentPage
    {
        /// <summary>
        /// Starts as an empty Encontro and is replaced by the server response, which may be null.
        /// </summary>
        Encontro EncontroServidor = new Encontro();
        Encontro EncontroAtual;
        /// <summary>
        /// Empty or null means nothing is selected; otherwise it holds the ClassId of the tapped
        /// venue view.
        /// </summary>
        string IdEstabelecimentoSelecionado;

        public VotacaoEstabelecimentosPage(Encontro encontro)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            Title = "Estabelecimentos";
            EncontroAtual = encontro;

            // Loading runs after the constructor, on the main thread, so the page opens at once with
            // the loader showing.
            Device.BeginInvokeOnMainThread(() =>
            {
                CarregarEstabelecimentos(EncontroAtual);
            });

            lbTituloQuantidadeEscolhas.Text = "Escolha 1 opção";
            lbQuantidadeEstabelecimentosRestantes.Text = "1";

            Appearing += (s, e) =>
                       {
                           Plugin.Analytics.CrossAnalytics.Current.TrackScreen("Votação dos estabelecimentos");
                       };
        }

        /// <summary>
        /// Clears the list before fetching, so a repeated call does not duplicate venue views.
        /// </summary>
        async void CarregarEstabelecimentos(Encontro encontro)
        {
            slEstabelecimentos.Children.Clear();

            EncontroServidor = await WebServices.GetEstabelecimentosParaVotacao(encontro.ID);

            // A null response, null collection or zero count shows a message instead of the list,
            // and the loader is hidden so it does not keep spinning.
            if (EncontroServidor == null || EncontroServidor.EncontroEstabelecimento == null || EncontroServidor.EncontroEstabelecimento.Count == 0)
            {
                slEstabelecimentos.Children.Add(new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "Nenhum estabelecimento disponível no momento. Tente novamente mais tarde, ou tente criar outro Encontro.",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18
                });
                loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = false;
                slEstabelecimentos.IsVisible = true;

                return;
            }

            // One recognizer is passed to every venue view, so the handler tells views apart by
            // the sender's ClassId.
            TapGestureRecognizer selecionarEstabelecimento = new TapGestureRecognizer();

            selecionarEstabelecimento.Tapped += (s, e) =>
            {
                var idEstabelecimento = (s as View).ClassId;
                // With venue A selected, tapping B returns with no change; A must be tapped again
                // to clear it, which keeps at most one selection.
                if (!string.IsNullOrWhiteSpace(IdEstabelecimentoSelecionado) && idEstabelecimento != IdEstabelecimentoSelecionado)
                    return;

                if (IdEstabelecimentoSelecionado == idEstabelecimento)
                {
                    // Reset to empty rather than null; the check above treats both as no
                    // selection.
                    IdEstabelecimentoSelecionado = "";
                    (s as View).BackgroundColor = Color.White;
                    lbQuantidadeEstabelecimentosRestantes.Text = "1";
                }
                else
                {
                    IdEstabelecimentoSelecionado = idEstabelecimento;
                    (s as View).BackgroundColor = Color.FromHex("336685");
                    // The label shows choices remaining: 0 after a pick, 1 after clearing.
                    lbQuantidadeEstabelecimentosRestantes.Text = "0";
                }
            };

            // The loader and the venue list are updated on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = false;
                slEstabelecimentos.IsVisible = true;

                foreach (var item in EncontroServidor.EncontroEstabelecimento)
                {
                    var estabelecimento = new Views.ContentViews.EstabelecimentoVotacaoContentView(item.Estabelecimento, selecionarEstabelecimento);
                    slEstabelecimentos.Children.Add(estabelecimento);
                }
            });
        }

        async void SelecionarEstabelecimentos(object sender, EventArgs e)
        {
            // The selection is matched against Estabelecimento.Nome; with no selection or no
            // match, estabelecimento is null and is still posted.
            var estabelecimento = EncontroServidor.EncontroEstabelecimento?.Where(es => IdEstabelecimentoSelecionado == es.Estabelecimento.Nome).FirstOrDefault();

            var enviarRetorno = await WebServices.PostVotoEstabelecimentoEncontro(EncontroAtual.ID, App.UsuarioLogado.ID, estabelecimento);

            if (enviarRetorno)
            {
                // On success the whole navigation stack returns to its root, leaving this page.
                await App.NavegacaoApp.PopToRootAsync();
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Falha", "Falha ao selecionar o estabelecimentos. Por favor, tente novamente mais tarde.", "OK");
                });
            }
        }
    }
}
