using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

using PELLATRA.Models;
using PELLATRA.Views.ContentViews;
using PELLATRA.Views.Popups;

namespace PELLATRA.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ResumoConfirmacaoEncontroPage : ContentPage
	{
		Encontro Encontro;

		public ResumoConfirmacaoEncontroPage (Encontro encontro)
		{
			InitializeComponent ();

			this.Encontro = encontro;

			BindingContext = this.Encontro;

			var colorYellow = Color.FromHex ("fcde00");
			// Only the four known category ids highlight a tile; any other value, or null, leaves
			// every tile unhighlighted.
			switch (encontro.CategoriaID)
			{
				case "atracao":
					cvAtracao.BackgroundColor = colorYellow;
					break;

				case "bar":
					cvBar.BackgroundColor = colorYellow;
					break;

				case "cafe":
					cvCafe.BackgroundColor = colorYellow;
					break;

				case "restaurante":
					cvRestaurante.BackgroundColor = colorYellow;
					break;
			}

			// A preselected place replaces the category grid with the place name and address.
			if (encontro.EstabelecimentoSelecionadoCriacao != null) {
				frCategoriaEstabelecimento.IsVisible = false;
				frLocalEncontro.IsVisible = true;
				lbLocal.Text = "Local do Encontro";
				lbComplemento.Text = encontro.NomeLocalPreSelecionado;
				lbEnderecoLocalEncontro.Text = "Endereço: " + encontro.EstabelecimentoSelecionadoCriacao.formatted_address;
			}

			btConfirmar.Clicked += BtConfirmar_Clicked;
			// Cancel discards the meetup without saving and returns to the root page.
			btCancelar.Clicked += (s, e) => App.NavegacaoApp.PopToRootAsync ();

			// desenhando círculos dos amigos do facebook
			if (encontro.Amigos == null || encontro.Amigos.Count == 0) {
				frQuemVai.IsVisible = false;
			} else {
				foreach (AmigoDoFacebook amigo in encontro.Amigos) {
					AmigoContentView contentView = new AmigoContentView (amigo, null, null);
					slConvidados.Children.Add (contentView);
				}
			}

			Appearing += (s, e) => Plugin.Analytics.CrossAnalytics.Current.TrackScreen("Criação do Encontro: Resumo / Confirmação");
		}

		/// <summary>
		/// The loading popup is pushed before the web call and popped before any alert or
		/// navigation, so the alert never sits under it. If PostEncontro throws instead of
		/// returning null, the popup stays open.
		/// </summary>
		async void BtConfirmar_Clicked (object sender, EventArgs e)
		{
			// Mostrar popup de carregamento
			await Navigation.PushPopupAsync (new LoadingPopupPage ());


			// A missing reply deadline defaults to two hours before the meetup, e.g. 20:00 gives
			// 18:00. It is set on the same object that is posted and bound to this page.
			if (!Encontro.DataLimiteRespostaConvidado.HasValue) {
				Encontro.DataLimiteRespostaConvidado = Encontro.DataHorario.AddHours (-2);
			}

			Encontro encontroSalvo = await DataAccess.WebServices.PostEncontro (Encontro, null);


			// Remove popup de carregamento
			await Navigation.PopPopupAsync ();


			// Mostrar mensagem de erro se não conseguir salvar o encontro
			if (encontroSalvo == null) {
				await DisplayAlert ("Falha", "Falha ao criar o Encontro. Por favor, tente novamente mais tarde.", "OK");
			} else {

				// Remover a tela de cadastro de encontro da pilha de telas e colar a tela passada
				await App.NavegacaoApp.PopToRootAsync ();

				#region Convidar Amigos

				// Abrir a tela de status do encontro criado e em seguida o convite de amigos
				await App.NavegacaoApp.PushAsync (new StatusEncontroPage (encontroSalvo, false));

				// Users without a Facebook id get a popup offering other invitation routes instead
				// of the friend picker.
				if (App.UsuarioLogado.FacebookID != null) {
					await App.NavegacaoApp.PushAsync (new SelecaoConvidadosFacebookPage (encontroSalvo));
				} else {
					// Abrir popup para falar que tem quer convidar pelo Facebook ou por Email
					await App.NavegacaoApp.PushPopupAsync (new ConvidarAmigosPopupPage(encontroSalvo, true));
				}

				#endregion Convidar Amigos

			}
		}
	}
}
