/*
 * Lets the user choose a date and time by which guests must answer, writes that deadline onto the
 * meeting, checks it, and posts the chosen places along with it. The constructor keeps the meeting
 * and the place list and presets the time picker. The tap handler builds the deadline, validates
 * it, and shows a loading popup during the web call. On success it returns to the root page; on a
 * null result it shows an alert.
 */
using Plugin.Analytics;
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelecaoEstabelecimentosTempoLimitePage : ContentPage
    {
        Encontro EncontroAtual;
        List<ResultPlaceDetails> EstabelecimentosSelecionados;

        public SelecaoEstabelecimentosTempoLimitePage(Encontro encontroAtual, List<ResultPlaceDetails> estabelecimentosSelecionados)
        {
            InitializeComponent();

            this.Title = "Estabelecimentos";

            this.EncontroAtual = encontroAtual;
            this.EstabelecimentosSelecionados = estabelecimentosSelecionados;

            // Seconds are dropped, so at 14:45:20 the picker shows 15:15; the date picker keeps
            // its own default.
            DateTime horaLimitePadrao = DateTime.Now.AddMinutes(30);
            tpHorarioLimiteResposta.Time = new TimeSpan(horaLimitePadrao.Hour, horaLimitePadrao.Minute, 0);

            dpDataLimiteResposta.Format = "dd/MM/yyyy";

            this.Appearing += (s, e) =>
            {
                CrossAnalytics.Current.TrackScreen("Seleção de estabelecimentos - Tempo limite");
            };
        }

        private async void SelecionarEstabelecimentos(object sender, EventArgs e)
        {
            // The deadline is stored on the shared meeting before validation, so a rejected value
            // stays on the object even though nothing is posted.
            this.EncontroAtual.DataLimiteRespostaConvidado = new DateTime(dpDataLimiteResposta.Date.Year, dpDataLimiteResposta.Date.Month, dpDataLimiteResposta.Date.Day, tpHorarioLimiteResposta.Time.Hours, tpHorarioLimiteResposta.Time.Minutes, 0);

            if (!this.ValidarInformacoes())
                return;

            // The loading popup is closed below whether the post succeeds or returns null.
            await App.NavegacaoApp.PushPopupAsync(new LoadingPopupPage(), true);

            Encontro encontroAtualizado = await WebServices.PostEstabelecimentosVotacaoEncontro(this.EncontroAtual.ID, this.EncontroAtual.DataLimiteRespostaConvidado, this.EstabelecimentosSelecionados);

            await App.NavegacaoApp.PopPopupAsync(true);

            // A null result is the only failure signal checked here.
            if (encontroAtualizado != null)
                await App.NavegacaoApp.PopToRootAsync();
            else
                Device.BeginInvokeOnMainThread(async () => await this.DisplayAlert("Falha", "Falha ao selecionar os estabelecimentos. Por favor, tente novamente mais tarde.", "OK"));
        }

        /// <summary>
        /// The first failing rule sets the error text and turns the frame red; passing both rules
        /// clears that styling.
        /// </summary>
        private bool ValidarInformacoes()
        {
            bool valido = true;

            if (this.EncontroAtual.DataLimiteRespostaConvidado < DateTime.Now)
            {
                string errorMessage = "Informe uma data futura";

                this.lbErroLimite.Text = errorMessage;
                this.frLimite.BackgroundColor = Color.Red;
                this.lbErroLimite.IsVisible = true;

                valido = false;
            }
            else if (this.EncontroAtual.DataLimiteRespostaConvidado > this.EncontroAtual.DataHorario.AddMinutes(-10))
            {
                string errorMessage = "Informe ao menos 10 minutos de antecedência ao horário do Encontro";

                this.lbErroLimite.Text = errorMessage;
                this.frLimite.BackgroundColor = Color.Red;
                this.lbErroLimite.IsVisible = true;

                valido = false;
            }
            else
            {
                this.frLimite.BackgroundColor = Color.Transparent;
                this.lbErroLimite.IsVisible = false;
            }

            return valido;
        }
    }
}
