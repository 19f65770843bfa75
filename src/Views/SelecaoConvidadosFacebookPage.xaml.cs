/*
 * Lists the user's stored Facebook friends for an encounter, lets the user toggle each one by
 * tapping, and sends the chosen ids to the web service. One tap recognizer, shared by all friend
 * views, keeps idsAmigosSelecionados in step with each tile's color. On send, a loading popup is
 * shown around the service call. The page then pops itself and opens the invite popup for the same
 * encounter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PELLATRA.Models;
using PELLATRA.DataAccess;
using Rg.Plugins.Popup.Extensions;
using PELLATRA.Views.Popups;
using PELLATRA.Views.ContentViews;
using Plugin.Analytics;

namespace PELLATRA.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SelecaoConvidadosFacebookPage : ContentPage
	{
		//VARIÁVEIS
		private Encontro Encontro;
		/// <summary>
		/// Holds the ClassId of each selected friend view. The tap handler adds an id or removes
		/// it, so no id is listed twice.
		/// </summary>
		private List<string> idsAmigosSelecionados = new List<string>();

		//CONSTRUTORES
		public SelecaoConvidadosFacebookPage (Encontro encontro)
		{
			InitializeComponent ();
			NavigationPage.SetBackButtonTitle(this, "");

			Encontro = encontro;

			FormattedString fs = new FormattedString();
			fs.Spans.Add(new Span { Text = "Selecione seus convidados do Facebook que já utilizam o ", FontSize = 16, TextColor = Color.FromHex("#2a3e50") });
			fs.Spans.Add(new Span { Text = "VamoMarcar", FontAttributes = FontAttributes.Bold, FontSize = 18, TextColor = Color.FromHex("#2a3e50") });
			fs.Spans.Add(new Span { Text = ".", FontSize = 18, TextColor = Color.FromHex("#2a3e50") });
			lbTituloConvite.FormattedText = fs;

			List<AmigoDoFacebook> amigosDoFace = DBContract.NewInstance().ListarAmigosUsuario();
			var tapGestureSelecionarAmigo = new TapGestureRecognizer();
			tapGestureSelecionarAmigo.Tapped += (s, e) => {
				// The id is read from the tapped view's ClassId, so the later filter on a.Id
				// matches only if AmigoContentView sets that to the friend id.
				var id = (s as View).ClassId;
				if(idsAmigosSelecionados.Contains(id)){
					idsAmigosSelecionados.Remove(id);
					(s as View).BackgroundColor = Color.FromHex("F5F5F5");
				}else{
					idsAmigosSelecionados.Add(id);
					(s as View).BackgroundColor = Color.FromHex("3acea5");
				}
			};

			foreach(AmigoDoFacebook amigo in amigosDoFace){
				// Every friend view gets the same recognizer instance, and the sender tells the
				// handler which view was tapped.
				var amigoContentView = new AmigoContentView(amigo, tapGestureSelecionarAmigo, null);
				slAmigos.Children.Add(amigoContentView);
			}
			btEnviarConvite.Clicked += BtEnviarConvite_Clicked;

			this.Appearing += (s, e) =>
				{
					CrossAnalytics.Current.TrackScreen("Criação do Encontro: Seleção de convidados do Facebook");
				};
		}

		//MÉTODOS
		private async void BtEnviarConvite_Clicked (object sender, EventArgs e)
		{
			if (idsAmigosSelecionados.Count == 0)
			{
				// If the user confirms with "Sim", the call below still runs with an empty id
				// list, and Encontro.Amigos is left unchanged.
				bool convitarSemAmigos = await DisplayAlert("Você não selecionou nenhum amigo do Facebook", "Tem certeza que deseja prosseguir?", "Sim", "Não");
				if (!convitarSemAmigos)
					return;
			}
			else
				Encontro.Amigos = DBContract.NewInstance().ListarAmigosUsuario(a => idsAmigosSelecionados.Contains(a.Id));

			await Navigation.PushPopupAsync(new LoadingPopupPage());
			await WebServices.AcrescentarConvidados(Encontro.ID, idsAmigosSelecionados);
			await Navigation.PopPopupAsync();

			await App.NavegacaoApp.PopAsync();

			await Navigation.PushPopupAsync(new ConvidarAmigosPopupPage(Encontro, true));
		}
	}
}
