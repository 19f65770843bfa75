/*
 * Runs a sign-up page. Editing the confirmation field updates a match icon. The register button
 * checks connectivity, validates the form locally, asks the web service whether the e-mail is
 * already taken, then submits a new active user. A loading popup covers both service calls. On
 * success the page closes itself with PopModalAsync, as the cancel button does.
 */
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views.Popups;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroUsuarioPage : ContentPage
    {
        public CadastroUsuarioPage()
        {
            InitializeComponent();

            // Only edits to the confirmation field refresh the icon, so changing the first
            // password afterwards leaves the old icon until the confirmation is edited again.
            etSenhaConfirmacao.TextChanged += (s, e) =>
            {
                if (etSenha.Text == etSenhaConfirmacao.Text)
                    imConfirmacaoSenha.Source = "success.png";
                else
                    imConfirmacaoSenha.Source = "error.png";

            };
        }

        async void BtRegistrarUsuario_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Navigation.PushPopupAsync(new MensagemPopupPage("Internet não disponível. Conecte-se à internet para realizar o cadastro"));
                return;
            }

            // Name and surname each need at least three characters. The password patterns are
            // anchored only at the start, so any text whose first four characters come from the
            // allowed set passes; "abcd é" matches, for example.
            if (!String.IsNullOrEmpty(etNome.Text) && etNome.Text.Length >= 3
                && !String.IsNullOrEmpty(etSobrenome.Text) && etSobrenome.Text.Length >= 3
                && !String.IsNullOrEmpty(etEmail.Text) && Regex.Match(etEmail.Text, "^[a-zA-Z0-9.!#$%&'*+\\/=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:\\.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$").Success
                && !String.IsNullOrEmpty(etSenha.Text) && Regex.Match(etSenha.Text, "^[a-zA-Z0-9.!#$%&'*+\\/=?^_`{|}~-]{4}").Success
                && !String.IsNullOrEmpty(etSenhaConfirmacao.Text) && Regex.Match(etSenhaConfirmacao.Text, "^[a-zA-Z0-9.!#$%&'*+\\/=?^_`{|}~-]{4}").Success )
            {
                // Equality is checked here rather than in the condition above so that a mismatch
                // gets its own message instead of the generic one at the end.
                if (etSenha.Text != etSenhaConfirmacao.Text)
                {
                    await Navigation.PushPopupAsync(new MensagemPopupPage("As senhas digitadas não conferem. Por favor digite sua senha novamente."));
                    return;
                }

                // The leading space joins the parts, as in "Ana" + " Silva" giving "Ana Silva". A
                // surname of only spaces passes the length check but adds nothing.
                string sobrenome = String.Empty;
                if (!String.IsNullOrWhiteSpace(etSobrenome.Text))
                    sobrenome = " " + etSobrenome.Text;

                // Every path after this point pops this popup before pushing its message popup.
                await Navigation.PushPopupAsync(new LoadingPopupPage());

                var verificarEmailCadastrado = await WebServices.VerificarEmailCadastrado(etEmail.Text);

                // A null result means the check itself could not be done, which is reported apart
                // from an e-mail already in use.
                if(!verificarEmailCadastrado.HasValue)
                {
                    await Navigation.PopPopupAsync();
                    await Navigation.PushPopupAsync(new MensagemPopupPage("Não foi possível verificar seu e-mail. Tente novamente mais tarde."));
                    return;
                }

                if (verificarEmailCadastrado.Value == true)
                {
                    await Navigation.PopPopupAsync();
                    await Navigation.PushPopupAsync(new MensagemPopupPage("E-mail já cadastrado. Esqueceu sua senha? Acesse a seção \"Esqueci minha senha\"."));
                    return;
                }

                bool usuarioCadastrado = false;

                try
                {
                    // An exception here is caught and leaves usuarioCadastrado false, so it ends
                    // in the same failure message as a false return.
                    usuarioCadastrado = await WebServices.CadastrarUsuario(new Usuario
                    {
                        Nome = etNome.Text + sobrenome,
                        PrimeiroNome = etNome.Text,
                        Sobrenome = etSobrenome.Text,
                        Ativo = true,
                        DataCadastro = DateTime.Now,
                        Email = etEmail.Text.ToLower(),
                        Senha = etSenha.Text
                    });
                }
                catch (Exception)
                {

                }

                await Navigation.PopPopupAsync();

                if (usuarioCadastrado)
                {
                    await Navigation.PushPopupAsync(new MensagemPopupPage("Usuário cadastrado com sucesso!",true));
                    await Navigation.PopModalAsync();
                }
                else
                    await Navigation.PushPopupAsync(new MensagemPopupPage("Falha ao cadastrar o usuário! Verifique os dados e/ou tente novamente mais tarde.",false));
            }
            else
                await Navigation.PushPopupAsync(new MensagemPopupPage("Preencha todos os dados corretamente antes de prosseguir."));
        }

        /// <summary>
        /// Closes the page without sending anything to the service.
        /// </summary>
        async void BtCancelar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
