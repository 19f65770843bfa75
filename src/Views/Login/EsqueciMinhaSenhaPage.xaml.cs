/*
 * Lets the user request password-reset instructions by e-mail. The typed address must pass a
 * pattern check before the web service is called, and a loading popup covers the page during the
 * call. On success the warning label turns green; on failure an error popup appears.
 */
using System;
using System.Text.RegularExpressions;
using PELLATRA.Views.Popups;
using PELLATRA.DataAccess;
using Rg.Plugins.Popup.Extensions;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EsqueciMinhaSenhaPage : ContentPage
	{
		public EsqueciMinhaSenhaPage ()
		{
			InitializeComponent ();
		}

        async void BtEnviarAlteracaoSenha_Clicked(object sender, EventArgs e)
        {
            // Blank input is rejected first, so IsMatch never gets null. Each dot-separated domain
            // label must be 1 to 63 characters with no hyphen at either end, and no dot is
            // required, so "a@b" passes.
            if (String.IsNullOrWhiteSpace(etEmail.Text) || !Regex.IsMatch(etEmail.Text, @"^[a-zA-Z0-9.!#$%&'*+\/=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:\.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$"))
            {
                lbMensagemAviso.Text = "Digite seu e-mail corretamente.";
                lbMensagemAviso.IsVisible = true;
                lbMensagemAviso.TextColor = Color.FromHex("#B91919");
            }//end if
            else
            {
                await Navigation.PushPopupAsync(new LoadingPopupPage(), true);
                bool? sucesso = await PELLATRA.DataAccess.WebServices.EnviarEsqueciMinhaSenha(etEmail.Text);
                // The loading popup is removed before the result is checked, so the failure popup
                // does not stack on top of it.
                await Navigation.PopPopupAsync(true);

                // A null result counts as failure, the same as false.
                if (!sucesso.HasValue || !sucesso.Value)
                {
                    await Navigation.PushPopupAsync(new MensagemPopupPage("Falha ao enviar mensagem. Tente novamente mais tarde.", false), true);            
                }//end if
                else
                {
                    lbMensagemAviso.Text = "Foi enviado um e-mail com instruções para alterar sua senha. Siga as instruções e retorne para o aplicativo.";
                    lbMensagemAviso.IsVisible = true;
                    lbMensagemAviso.TextColor = Color.FromHex("#28a33b");
                    // Hiding the button after success stops a second request from this page.
                    btEnviarAlteracaoSenha.IsVisible = false;
                }//end else

            }//end else


        }//end BtEnviarAlteracaoSenha_Clicked

        async void BtCancelar_Clicked(object sender, EventArgs e)
        {
            // This only closes the page when it was pushed modally.
            await Navigation.PopModalAsync();
        }//end BtCancelar_Clicked
    }
}
