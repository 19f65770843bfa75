/*
 * Lets the user share an invite link for the meeting given to the constructor, or skip that step;
 * both buttons then return to the root page. Screen tracking is sent each time the page appears.
 */
using PELLATRA.Models;
using Plugin.Analytics;
using Plugin.Share;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelecaoConvidadosExternosPage : ContentPage
    {
        Encontro EncontroAtual;

        List<String> idsAmigosSelecionados = new List<String>();

        public SelecaoConvidadosExternosPage(Encontro encontro)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            EncontroAtual = encontro;

            // Hooked to Appearing rather than run once, so returning to this page logs the screen
            // again.
            this.Appearing += (s, e) =>
            {
                CrossAnalytics.Current.TrackScreen("Criação do Encontro: Seleção de convidados");
            };
        }

        async void BtEnviarConvite_Clicked(object sender, EventArgs e)
        {

            // Awaited first so navigation waits until the share call completes.
            await CompartilhamentoUtils.CompartilharLinkConviteEncontro(EncontroAtual);
            // Pops every page above the root, not just this one.
            await Navigation.PopToRootAsync();
        }

        async void PularConvites_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }
}
