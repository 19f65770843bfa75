/*
 * Collects a CEP in a popup. Each text change re-checks the entry and sets the confirm button and
 * error label. Confirming broadcasts the entered text through MessagingCenter and then pops the
 * popup, while closing pops it without sending anything.
 */
using System;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace PELLATRA.Views.Popups
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CepPopupPage : PopupPage
	{

		public CepPopupPage()
		{
			InitializeComponent();
			Title = "CEP";

			// Enabling needs more than 8 characters plus a \d{5}-\d{2} match, so "12345-678"
			// qualifies and hides the error label. A non-matching input shows the error label and
			// disables the button.
			etCEP.TextChanged += (sender, e) => {
						if (e.NewTextValue.Length > 8)
						{
							string pattern = @"\d{5}[-]\d{2}";
							// The match is unanchored, so longer text such as "x12345-67" also
							// passes, since it contains five digits, a hyphen and two digits.
							var m = Regex.Match(e.NewTextValue, pattern);
							if (m.Success)
							{ 
								lbErroCEP.IsVisible = false;
								btConfirmar.IsEnabled = true;
								btConfirmar.BackgroundColor = Color.FromHex("#fcde00");
							}
							else
							{
								lbErroCEP.IsVisible = true;
								btConfirmar.IsEnabled = false;
								btConfirmar.BackgroundColor = Color.Gray;
							}
						}
						else
						{ 
							// At eight characters or fewer the error label keeps whatever
							// visibility it last had.
							btConfirmar.IsEnabled = false;
							btConfirmar.BackgroundColor = Color.Gray;
						}
					};
		}

		async void Fechar(object sender, EventArgs e)
		{
			await App.NavegacaoApp.PopPopupAsync();
		}

		async void Confirmar(object sender, EventArgs e)
		{
			MessagingCenter.Send<CepPopupPage,string>(this, AppConstants.MENSAGEM_CEP_SAIDA_INFORMADO, etCEP.Text);
			await App.NavegacaoApp.PopPopupAsync();
		}

	}
}
