/*
 * Shows the current user's friends who are not yet guests of the given encounter, lets the user
 * select them by tapping, and sends the selected ids to a web service. The constructor loads
 * friends from the local database and filters out anyone already linked to the encounter. It adds
 * one friend view per remaining friend, and all of them share a single tap handler that fills
 * IdsAmigosSelecionados. The send button handler reads that list and, on success, broadcasts a
 * refresh message before closing the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views.ContentViews;
using PELLATRA.Views.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Analytics;

namespace PELLATRA.Views.DetalhesEncontro
{


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcrescentarConvidadosPage : ContentPage
    {
        /// <summary>
        /// Filled and emptied by the tap handler and read by BtEnviarConvite_Clicked; toggling
        /// keeps each id in the list at most once.
        /// </summary>
        List<string> IdsAmigosSelecionados = new List<string>();
        Encontro EncontroAtual;

        public AcrescentarConvidadosPage(Encontro encontro)
        {
            InitializeComponent();

            Title = "Acrescentar Convidados";
            NavigationPage.SetBackButtonTitle(this, "");

            EncontroAtual = encontro;

            var amigos = DBContract.NewInstance().ListarAmigosUsuario();

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // Selection is keyed by the tapped view's ClassId, and a second tap on the same
                // view deselects it and restores the neutral background.
                string id = (s as View).ClassId;
                if (IdsAmigosSelecionados.Contains(id))
                {
                    IdsAmigosSelecionados.Remove(id);
                    (s as View).BackgroundColor = Color.FromHex("F5F5F5");
                }
                else
                {
                    IdsAmigosSelecionados.Add(id);
                    (s as View).BackgroundColor = Color.FromHex("3acea5");

                }
            };

            // A guest matches a friend when the guest's FacebookID equals the friend's Id; with
            // friends A, B and C and only B invited, A and C remain.
            var idsConvidados = EncontroAtual.EncontroUsuario.Select(u => u.Usuario.FacebookID).ToList();
            var amigosRestantes = amigos.Where(a => !idsConvidados.Contains(a.Id));

            // amigosRestantes is a deferred query, so both Count() and the foreach evaluate it
            // over the already loaded lists.
            if(amigosRestantes.Count() > 0)
            {
                foreach (var amigo in amigosRestantes)
                {
                    // The one recognizer is shared by every friend view, and the handler tells
                    // them apart through the sender.
                    var amigoCv = new AmigoContentView(amigo, tap, null);

                    slAmigos.Children.Add(amigoCv);
                }
            }
            else
            {
                // With nobody left to invite, the send button is replaced by a back button that
                // pops the app's navigation stack.
                cvTitulo.IsVisible = false;
                btEnviarConvite.IsVisible = false;
                btVoltar.IsVisible = true;
                btVoltar.Clicked += async (s, e) =>
                {
                    await App.NavegacaoApp.PopAsync();
                };

                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = "Não há mais amigos do Facebook disponíveis.",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18
                };

                slAmigos.Children.Add(label);
            }

            btEnviarConvite.Clicked += BtEnviarConvite_Clicked;

            this.Appearing += (s, e) =>
            {

                CrossAnalytics.Current.TrackScreen("Detalhes do Encontro: Acrescentar convidados");

            };
        }

        async void BtEnviarConvite_Clicked(object sender, EventArgs e)
        {
            // An empty selection only shows a message, and no request is made.
            if(IdsAmigosSelecionados.Count == 0)
            {
                await Navigation.PushPopupAsync(new MensagemPopupPage("Selecione ao menos um amigo", false));
            }
            else
            {
                // The loading popup is removed before any result popup is shown, so it is never
                // left on top.
                await Navigation.PushPopupAsync(new LoadingPopupPage());
                bool sucesso = await WebServices.AcrescentarConvidados(EncontroAtual.ID, IdsAmigosSelecionados);
                await Navigation.PopPopupAsync();

                if(sucesso)
                {
                    // The message goes out before the page pops, so subscribers can refresh the
                    // guest list; on failure the selection is kept and the user can retry.
                    MessagingCenter.Send<AcrescentarConvidadosPage>(this, AppConstants.MENSAGEM_ATUALIZAR_CONVIDADOS_ENCONTRO);

                    await Navigation.PushPopupAsync(new MensagemPopupPage("Convites enviados com sucesso.", true));
                    await Navigation.PopAsync();
                }
                else
                {
                    await Navigation.PushPopupAsync(new MensagemPopupPage("Falha ao convidar amigos. Tente novamente mais tarde.", false));
                }
            }

        }

    }
}
