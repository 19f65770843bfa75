/*
 * Shows the address suggestions passed in by the caller as a selectable list and remembers the
 * chosen suggestion. Confirming broadcasts that choice through MessagingCenter and closes the
 * popup. Closing dismisses the popup without sending anything.
 */
using System;
using System.Collections.Generic;
using PELLATRA.Models;
using PELLATRA.Models.PlacesAutoComplete;
using PELLATRA.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SugestoesDeEnderecoPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
		#region variaveis privadas
        /// <summary>
        /// Stays null until a row is selected, and Confirmar sends whatever value is held here.
        /// </summary>
        private Prediction LocalSelecionado;
		#endregion

        #region variaveis publicas
        public string Query = string.Empty;
        #endregion
        public SugestoesDeEnderecoPopupPage(List<Prediction> sugestoesGoogle)
        {
            InitializeComponent();
            Title = "Sugestões de Endereço";
            lvResultadosEndereco.ItemsSource = sugestoesGoogle;
            lvResultadosEndereco.ItemSelected += LvResultadosEndereco_ItemSelected;
        }

        private void LvResultadosEndereco_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            btConfirmar.IsEnabled = true;
            // The ListView can report a null item when its selection is cleared, so this field may
            // become null again.
            LocalSelecionado = (Prediction)e.SelectedItem;
        }

        private async void Fechar(object sender, EventArgs e)
        {
            await App.NavegacaoApp.PopPopupAsync();
        }

        private async void Confirmar(object sender, EventArgs e)
        {
            // Only subscribers registered for this message key and this page type receive the
            // Prediction.
            MessagingCenter.Send(this, AppConstants.MENSAGEM_LOCAL_ENCONTRO_SELECIONADO, LocalSelecionado);
            await App.NavegacaoApp.PopPopupAsync();
        }
    }
}
