/*
 * Builds a card for one meeting. It fills the title, date and a coloured status label from the
 * meeting, then attaches a tap handler to the content area. On tap it shows a loading popup,
 * reloads the meeting from the web service, closes the popup and opens a page chosen by the
 * attendance flag and the status. Confirmed or cancelled meetings open the detail page, and every
 * other case opens the status page.
 */
using System;
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views.Popups;
using Plugin.Share;
using Plugin.Share.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

namespace PELLATRA.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemEncontroContentView : ContentView
    {
        public ItemEncontroContentView(Encontro encontro)
        {
            InitializeComponent();

            lbTitulo.Text = encontro.Nome.ToUpper();
            // The quoted ', às' is literal text, so the label reads day/month/two-digit year, then
            // ", às" and a 24-hour hour:minute.
            lbData.Text = encontro.DataHorario.ToString("dd/MM/yy', às' HH:mm");

            // Each status is trimmed before comparing, so padded values still match. A status that
            // matches none of the branches leaves lbStatus as it was.
            if (encontro.Status.Trim() == "Invitacao")
            {
                lbStatus.Text = "Aguardando confirmação\ndos convidados";
                lbStatus.TextColor = Color.FromHex("#e1c600");
            }
            else if (encontro.Status.Trim() == "Selecao")
            {
                lbStatus.Text = "Seleção de estabelecimentos";
                lbStatus.TextColor = Color.FromHex("#e1c600");
            }
            else if (encontro.Status.Trim() == "Votacao")
            {
                lbStatus.Text = "Votação para o melhor\nponto de encontro";
                lbStatus.TextColor = Color.FromHex("#e1c600");
            }
            else if (encontro.Status.Trim() == "Confirmacao")
            {
                lbStatus.Text = "Encontro marcado";
                lbStatus.TextColor = Color.FromHex("#24e024");
            }
            else if (encontro.Status.Trim() == "Cancelado")
            {
                lbStatus.Text = "Cancelado";
                lbStatus.TextColor = Color.FromHex("#c60202");
            }

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                // carrega o encontro
                await Navigation.PushPopupAsync(new LoadingPopupPage());
                // Reassigning the captured meeting makes later taps reload by the refreshed ID and
                // route on current server state.
                // A failed reload gives an empty meeting; the list's copy is kept then.
                var recarregado = await WebServices.GetEncontro(encontro.ID);
                if (recarregado.ID == encontro.ID)
                    encontro = recarregado;
                // The popup is closed before navigating, so it does not stay above the next page.
                await Navigation.PopPopupAsync();

                // Members still waiting to confirm their attendance always go to the status page,
                // whatever the meeting's status.
                if (!encontro.EstaAguardandoConfirmacaoPresenca)
                {
                    // página com os detalhes do encontro
                    if (encontro.Status.Trim() == "Confirmacao" || encontro.Status.Trim() == "Cancelado")
                        await App.NavegacaoApp.PushAsync(new DetalhesEncontroPage(encontro));

                    else
                        await App.NavegacaoApp.PushAsync(new StatusEncontroPage(encontro, true));
                }
                else
                {
                    // página para o usuário informar a sua presença no encontro
                    await App.NavegacaoApp.PushAsync(new StatusEncontroPage(encontro, true));
                }
            };

            // Only taps on slContent fire the handler.
            slContent.GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
