/*
 * Lets the user pick establishments for an Encontro before moving on to the next page. The
 * constructor starts a background fetch of candidates and meanwhile sets how many picks are
 * needed: one per participant whose Aceite is true, and at least one. CarregarEstabelecimentos
 * rebuilds the list on the main thread and gives every item one shared tap recognizer, which
 * toggles that place's id in IdsEstabelecimentosSelecionados and recolors the item. The two sort
 * handlers clear the selection, restyle their toggle buttons, reorder EstabelecimentosDisponiveis
 * and rebuild the list. SelecionarEstabelecimentos maps the chosen ids back to records and either
 * asks for more picks or pushes the time-limit page with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views;
using PELLATRA.Views.ContentViews;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using PELLATRA.Views.Popups;
using Plugin.Analytics;

namespace PELLATRA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelecaoEstabelecimentosPage : ContentPage
	{
		/// <summary>
		/// Replaced wholesale by the fetch result and by each sort; a null or empty result makes
		/// CarregarEstabelecimentos show the no-results message.
		/// </summary>
		private List<ResultPlaceDetails> EstabelecimentosDisponiveis = new List<ResultPlaceDetails>();
		/// <summary>
		/// Holds place_id values in tap order; index 0 is the first choice and is painted in its
		/// own highlight color.
		/// </summary>
		private List<string> IdsEstabelecimentosSelecionados = new List<string>();
		private Encontro EncontroAtual;
		/// <summary>
		/// Starts at 0 and is set once in the constructor; it caps how many ids a tap can add and
		/// how many the proceed handler requires.
		/// </summary>
		private int LimiteEstabelecimentosParaSelecao;

		public SelecaoEstabelecimentosPage (Encontro encontro)
		{
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Title = "Estabelecimentos";
            EncontroAtual = encontro;
            // The fetch is not awaited, so the limit and labels below are set before the list
            // arrives; CarregarEstabelecimentos moves its view work back to the main thread.
            Task.Run(async () =>
            {
                var estabelecimentos = await WebServices.GetEstabelecimentosParaSelecao(encontro.ID);
                EstabelecimentosDisponiveis = estabelecimentos;
                CarregarEstabelecimentos();
            });
            // One pick per accepting participant; for example, three participants with two
            // acceptances give a limit of 2.
            foreach (var usuario in EncontroAtual.EncontroUsuario)
            {
                if(usuario.Aceite == true)
                {
                    LimiteEstabelecimentosParaSelecao++;
                }
            }
            // With no acceptances the limit falls back to 1, so the page still asks for one
            // choice.
            if(LimiteEstabelecimentosParaSelecao == 0)
            {
                LimiteEstabelecimentosParaSelecao++;
            }
            // Plural wording is used only when more than one pick is needed.
            string SeEscolha = LimiteEstabelecimentosParaSelecao > 1 ? "opções" : "opção";
            lbTituloQuantidadeEscolhas.Text = string.Format("Escolha {0} {1}", LimiteEstabelecimentosParaSelecao, SeEscolha);
            // The selection is still empty here, so this shows the full limit.
            lbQuantidadeEstabelecimentosRestantes.Text = (LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count()).ToString();
            Appearing += (s, e) =>
            {
                CrossAnalytics.Current.TrackScreen("Seleção de estabelecimentos");
            };
        }

        private void CarregarEstabelecimentos()
        {
            // This runs after the background fetch and touches views, so the work is posted to the
            // main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing first lets the sort handlers call this again without duplicating items.
                slEstabelecimentos.Children.Clear();
                if (EstabelecimentosDisponiveis == null || EstabelecimentosDisponiveis.Count == 0)
                {
                    svResultados.IsVisible = false;
                    slNenhumResultadoDisponivel.IsVisible = true;
                    slNenhumResultadoDisponivel.Children.Clear();
                    slNenhumResultadoDisponivel.Children.Add(new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = "Nenhum estabelecimento disponível no momento entre os convidados. Tente criar outro tipo de Encontro.",
                        FontAttributes = FontAttributes.Bold,
                        Margin = new Thickness(10),
                        FontSize = 18,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    });
                    grProsseguir.IsVisible = false;
                    loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = false;
                }
                else
                {
                    slNenhumResultadoDisponivel.IsVisible = false;
                    grProsseguir.IsVisible = true;
                    // One recognizer serves every item; the sender's ClassId identifies which
                    // place was tapped.
                    var itemSelecionado = new TapGestureRecognizer();
                    itemSelecionado.Tapped += (s, e) =>
                    {
                        var id = (s as View).ClassId;
                        // Tapping a selected item deselects it; if another pick is left, the one
                        // now at index 0 is repainted in the first-choice color.
                        if (IdsEstabelecimentosSelecionados.Contains(id))
                        {
                            IdsEstabelecimentosSelecionados.Remove(id);
                            (s as View).BackgroundColor = Color.White;
                            if (IdsEstabelecimentosSelecionados.Count > 0)
                            {
                                // Finds the item whose ClassId matches the new first choice and
                                // repaints its Content.
                                foreach (var itens in slEstabelecimentos.Children)
                                {
                                    if (itens.ClassId == IdsEstabelecimentosSelecionados[0])
                                    {
                                        ((itens as ContentView).Content as View).BackgroundColor = Color.FromHex("fcde00");
                                    }
                                }
                            }
                        }
                        else 
                        {
                            // Once the limit is reached, taps on unselected items are ignored
                            // until one is deselected.
                            if (IdsEstabelecimentosSelecionados.Count() == LimiteEstabelecimentosParaSelecao)
                            {
                                return;
                            }
                            IdsEstabelecimentosSelecionados.Add(id);
                            // The first pick gets the first-choice color; later picks get the
                            // second color.
                            if(IdsEstabelecimentosSelecionados.Count == 1)
                            {
                                (s as View).BackgroundColor = Color.FromHex("fcde00");
                            }
                            else
                            {
                                (s as View).BackgroundColor = Color.FromHex("336685");
                            }
                        }
                        // Remaining picks; for example, a limit of 3 with 1 selected shows 2.
                        lbQuantidadeEstabelecimentosRestantes.Text = (LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count()).ToString();                        
                    };
                    loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = false;
                    svResultados.IsVisible = true;
                    foreach (var estabelecimento in EstabelecimentosDisponiveis)
                    {
                        var item = new ItemEstabelecimentoContentView(estabelecimento, itemSelecionado);
                        // ClassId carries place_id so the tap handler and the repaint loop can map
                        // views back to ids.
                        item.ClassId = estabelecimento.place_id;
                        slEstabelecimentos.Children.Add(item);
                    }
                }
            });
        }

        private async void SelecionarEstabelecimentos(object sender, EventArgs e)
        {
            var estabelecimentosParaSelecionar = new List<ResultPlaceDetails>();
            // Builds the records in the order they were tapped, so the first pick stays first for
            // the next page.
            foreach (var id in IdsEstabelecimentosSelecionados)
            {
                estabelecimentosParaSelecionar.Add(EstabelecimentosDisponiveis.Where(es => es.place_id == id).First());
            }
            // With too few picks a popup states the shortfall instead of moving on; for example, a
            // limit of 2 with 1 selected asks for 1 more.
            if(estabelecimentosParaSelecionar.Count() < LimiteEstabelecimentosParaSelecao)
            {
                await App.NavegacaoApp.PushPopupAsync(new MensagemPopupPage(string.Format("Selecione mais {0} estabelecimento(s) para prosseguir", LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count())), true);
            }
            else
            {
                // The next page receives the encounter and the chosen records.
                await App.NavegacaoApp.PushAsync(new SelecaoEstabelecimentosTempoLimitePage(EncontroAtual, estabelecimentosParaSelecionar));
            }
        }

        private void OrdernarPorDistancia(object sender, EventArgs e)
        {
            // Selection is reset because the list is rebuilt and the old item colors are lost.
            IdsEstabelecimentosSelecionados.Clear();
            lbQuantidadeEstabelecimentosRestantes.Text = (LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count()).ToString();
            svResultados.IsVisible = false;
            loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = true;
            // The active sort button is filled and the other shown outlined, mirroring
            // OrdernarPorNota.
            frOrdenarDistancia.BackgroundColor = Color.FromHex("336685");
            icPorDistancia.Foreground = Color.White;
            lbDistancia.TextColor = Color.White;
            frOrdernarNota.BackgroundColor = Color.White;
            icPorNota.Foreground = Color.FromHex("336685");
            lbNota.TextColor = Color.FromHex("336685");
            // Ascending DistanceFromPoint puts the nearest places first.
            EstabelecimentosDisponiveis = EstabelecimentosDisponiveis.OrderBy(es => es.DistanceFromPoint).ToList();
            CarregarEstabelecimentos();
        }

        private void OrdernarPorNota(object sender, EventArgs e)
        {
            // Same reset and loader steps as the distance sort, with the button styling swapped.
            IdsEstabelecimentosSelecionados.Clear();
            lbQuantidadeEstabelecimentosRestantes.Text = (LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count()).ToString();
            svResultados.IsVisible = false;
            loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = true;
            frOrdernarNota.BackgroundColor = Color.FromHex("336685");
            icPorNota.Foreground = Color.White;
            lbNota.TextColor = Color.White;
            frOrdenarDistancia.BackgroundColor = Color.White;
            icPorDistancia.Foreground = Color.FromHex("336685");
            lbDistancia.TextColor = Color.FromHex("336685");
            // Descending rating puts the best-rated places first.
            EstabelecimentosDisponiveis = EstabelecimentosDisponiveis.OrderByDescending(es => es.rating).ToList();
            CarregarEstabelecimentos();
        }
    }
}
