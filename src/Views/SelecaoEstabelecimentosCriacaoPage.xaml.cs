/*
 * Shows a list of places for the meeting being created, lets the user tap to select up to a fixed
 * number of them, and passes the first selected place on to the guest selection page. The
 * constructor stores the list and builds the item views via CarregarEstabelecimentos, which
 * redraws everything on the main thread. A single tap handler, shared by every item, keeps
 * IdsEstabelecimentosSelecionados in tap order and recolors the items. The two sort handlers clear
 * the selection, reorder the list and rebuild the view.
 */
using System;
using PELLATRA.CustomControls;
using PELLATRA.Models;
using PELLATRA.Views.ContentViews;
using Plugin.Analytics;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelecaoEstabelecimentosCriacaoPage : ContentPage
	{
		/// <summary>
		/// Replaced by the constructor and by each sort handler; may be null, which the view
		/// renders as a "no places" message.
		/// </summary>
		List<ResultPlaceDetails> EstabelecimentosDisponiveis = new List<ResultPlaceDetails>();
		/// <summary>
		/// Place ids in the order they were tapped; index 0 is the one highlighted yellow and the
		/// one stored on the meeting.
		/// </summary>
		List<string> IdsEstabelecimentosSelecionados = new List<string>();
		Encontro EncontroAtual;

		/// <summary>
		/// Upper bound on selections; the remaining counter shows limit minus count, e.g. 1 - 0 =
		/// "1".
		/// </summary>
		int LimiteEstabelecimentosParaSelecao = 1;

		public SelecaoEstabelecimentosCriacaoPage(Encontro encontro, List<ResultPlaceDetails> estabelecimentos)
		{
			InitializeComponent();

			NavigationPage.SetBackButtonTitle(this, "");
			Title = "Estabelecimentos";
			EncontroAtual = encontro;

			// The list is assigned and rendered from a worker thread; CarregarEstabelecimentos
			// does its view changes through the main thread.
			Task.Run(() =>
			{
				EstabelecimentosDisponiveis = estabelecimentos;
				CarregarEstabelecimentos();
			});

			// Picks the plural only when the limit exceeds 1, so a limit of 1 gives "Escolha 1
			// opção".
			var msgEstabelecimentos = (LimiteEstabelecimentosParaSelecao > 1) ? "opções" : "opção";
			lbTituloQuantidadeEscolhas.Text = $"Escolha {LimiteEstabelecimentosParaSelecao} {msgEstabelecimentos}";
			lbQuantidadeEstabelecimentosRestantes.Text = $"{LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count()}";

			Appearing += (s, e) =>
			{
				Plugin.Analytics.CrossAnalytics.Current.TrackScreen("Criação do Encontro: Seleção de estabelecimentos");
			};
		}

		void CarregarEstabelecimentos()
		{
			// Marshalled to the main thread because callers include the Task.Run in the
			// constructor.
			Device.BeginInvokeOnMainThread(() =>
			{
				slEstabelecimentos.Children.Clear();
				// A null list shows the message, hides the loader and returns before any item or
				// tap handler is built.
				if (EstabelecimentosDisponiveis == null)
				{
					slEstabelecimentos.Children.Add(
						new Xamarin.Forms.Label
						{
							HorizontalTextAlignment = TextAlignment.Center,
							Text = "Nenhum estabelecimento disponível no momento. Tente novamente mais tarde, ou tente buscar por outro local.",
							FontAttributes = FontAttributes.Bold,
							FontSize = 18
						});
					loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = false;
					svResultados.IsVisible = true;
					return;
				}

				// One recognizer is shared by all items; the tapped item is identified by the
				// ClassId set when it is added below.
				TapGestureRecognizer SelecionarEstabelecimento = new TapGestureRecognizer();
				SelecionarEstabelecimento.Tapped += (s, e) =>
				{
					var IdEstabelecimento = (s as View).ClassId;

					//Cancela a seleção
					if (IdsEstabelecimentosSelecionados.Contains(IdEstabelecimento))
					{
						IdsEstabelecimentosSelecionados.Remove(IdEstabelecimento);
						(s as View).BackgroundColor = Color.White;

						// After a deselection, whichever id is now first gets the yellow highlight
						// by matching the ContentView's ClassId and painting its Content.
						if (IdsEstabelecimentosSelecionados.Count > 0)
						{
							//Atualizar a cor do estabelecimento como amarelo
							foreach (View child in slEstabelecimentos.Children)
							{
								if (child.ClassId == IdsEstabelecimentosSelecionados[0])
								{
									(child as ContentView).Content.BackgroundColor = Color.FromHex("ddd732");
								}
							}
						}
					}
					else
					{
						//Já foram escolhidos o limite de votos
						if (IdsEstabelecimentosSelecionados.Count() == LimiteEstabelecimentosParaSelecao)
						{
							return;
						}
						IdsEstabelecimentosSelecionados.Add(IdEstabelecimento);

						//Primeira opção de escolha, vai deixar a cor de destaque
						if (IdsEstabelecimentosSelecionados.Count == 1)
						{
							(s as View).BackgroundColor = Color.FromHex("ddd732");
						}
						else
						{
							(s as View).BackgroundColor = Color.FromHex("336685");
						}
					}
					lbQuantidadeEstabelecimentosRestantes.Text = $"{LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count()}";
				};

				loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = false;
				svResultados.IsVisible = true;

				foreach (var est in EstabelecimentosDisponiveis)
				{
					var itemEstabelecimento = new ItemEstabelecimentoContentView(est, SelecionarEstabelecimento);
					// place_id links the view back to its data for both the tap handler and the
					// continue handler.
					itemEstabelecimento.ClassId = est.place_id;

					slEstabelecimentos.Children.Add(itemEstabelecimento);
				}
			});
		}

		async void SelecionarEstabelecimentos(object sender, EventArgs e)
		{
			//Mostrar alerta caso não esteja selecionado a quantidade mínima

			List<ResultPlaceDetails> estabelecimentosSelecionados = new List<ResultPlaceDetails>();
			// Maps ids back to places in tap order; sorting clears the ids, so each id comes from
			// the current list.
			foreach (var id in IdsEstabelecimentosSelecionados)
			{
				estabelecimentosSelecionados.Add(EstabelecimentosDisponiveis.Where(es => es.place_id == id).First());
			}

			// With limit 1 and nothing chosen, the popup asks for 1 more and navigation stops.
			if(estabelecimentosSelecionados.Count() < LimiteEstabelecimentosParaSelecao)
			{
				await App.NavegacaoApp.PushPopupAsync(new Popups.MensagemPopupPage($"Selecione mais {LimiteEstabelecimentosParaSelecao-IdsEstabelecimentosSelecionados.Count()} estabelecimento(s) para prosseguir"));
				return;
			}

			// Only the first selected place is stored, whatever the limit.
			EncontroAtual.EstabelecimentoSelecionadoCriacao = estabelecimentosSelecionados[0];

			//Ir para seleção de convidados
			await App.NavegacaoApp.PushAsync(new SelecaoConvidadosFacebookPage(EncontroAtual));
		}

		void OrdernarPorDistancia(object sender, EventArgs e)
		{
			// Selections are reset because the rebuild below recreates every item with its default
			// color.
			IdsEstabelecimentosSelecionados.Clear();
			lbQuantidadeEstabelecimentosRestantes.Text = $"{LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count()}";

			svResultados.IsVisible = false;
			loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = true;

			frOrdenarDistancia.BackgroundColor = Color.FromHex("336685");
			icPorDistancia.Foreground = Color.White;
			lbDistancia.TextColor = Color.White;

			frOrdernarNota.BackgroundColor = Color.White;
			icPorNota.Foreground = Color.FromHex("336685");
			lbNota.TextColor = Color.FromHex("336685");

			// Ascending distance; the null-conditional keeps a null list null.
			EstabelecimentosDisponiveis = EstabelecimentosDisponiveis?.OrderBy(es => es.DistanceFromPoint).ToList();
			CarregarEstabelecimentos();
		}

		void OrdernarPorNota(object sender, EventArgs e)
		{
			IdsEstabelecimentosSelecionados.Clear();
			lbQuantidadeEstabelecimentosRestantes.Text = $"{LimiteEstabelecimentosParaSelecao - IdsEstabelecimentosSelecionados.Count()}";

			svResultados.IsVisible = false;
			loaderEstabelecimentos.IsVisible = loaderEstabelecimentos.IsRunning = true;

			frOrdernarNota.BackgroundColor = Color.FromHex("336685");
			icPorNota.Foreground = Color.White;
			lbNota.TextColor = Color.White;

			frOrdenarDistancia.BackgroundColor = Color.White;
			icPorDistancia.Foreground = Color.FromHex("336685");
			lbDistancia.TextColor = Color.FromHex("336685");

			// Highest rating first.
			EstabelecimentosDisponiveis = EstabelecimentosDisponiveis?.OrderByDescending(es => es.rating).ToList();
			CarregarEstabelecimentos();
		}
	}
}
