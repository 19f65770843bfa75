/*
 * Covers sign-up and login on the phone. This includes email sign-up and its validation messages,
 * email login, password recovery, and three Facebook paths: the button, a token already on the
 * phone, and the login web page. Each email test starts with Abrir and PularTutorial so the login
 * page is showing. Cadastrar then fills and submits the sign-up form. Results are checked against
 * dialog text and, for sign-ups, against the server's GetEmailCadastrado answer.
 */
using System;
using Xunit;

namespace PELLATRA.Tests
{
    public class LoginTests : TesteDoApp
    {
        /// <summary>
        /// A GUID in the local part gives each call an address the server has not seen before.
        /// </summary>
        string NovoEmail() => $"u{Guid.NewGuid():N}@exemplo.com";

        /// <summary>
        /// Opens the sign-up form, fills every field and submits it, returning the screen shown. A
        /// null confirmacao repeats senha, so only tests of a mismatch pass one.
        /// </summary>
        string Cadastrar(string email, string senha, string confirmacao = null)
        {
            Executar("tap btCadastrar", "type etNome Maria", "type etSobrenome Silva", "type etEmail " + email,
                "type etSenha " + senha, "type etSenhaConfirmacao " + (confirmacao ?? senha));
            return Executar("tap btRegistrarUsuario");
        }

        [Fact]
        public void CadastroEEntradaPorEmailESenha()
        {
            var email = NovoEmail();
            Abrir();
            PularTutorial();

            Assert.Contains("Usuário cadastrado com sucesso!", Cadastrar(email, "abcd1234"));
            Assert.Contains("=== LoginPage", Executar("tap FECHAR"));
            Assert.Equal("true", Servidor.Get("/api/Usuario/GetEmailCadastrado?email=" + email));

            Executar("type etLogin " + email, "type etSenha abcd1234", "tap btLogar");
            Aguardar("lbNomeUsuario: Maria Silva");
        }

        [Fact]
        public void EntradaPorEmailMostraAsMensagensDeCampoVazioESenhaErrada()
        {
            var email = NovoEmail();
            Abrir();
            PularTutorial();
            Cadastrar(email, "abcd1234");
            Executar("tap FECHAR");

            Assert.Contains("Informe seu login e senha para continuar.", Executar("tap btLogar"));
            Executar("type etLogin " + email, "type etSenha errada");
            Assert.Contains("Falha no acesso. Verifique os seus dados e tente novamente.", Executar("tap btLogar"));
            // No review login is set, so its former built-in credentials are a wrong login too.
            Assert.DoesNotContain("ALERTA", Executar("type etLogin apple", "type etSenha review_password_placeholder", "tap btLogar"));
        }

        [Fact]
        public void CadastroRecusaEmailJaUsadoSenhasDiferentesECamposInvalidos()
        {
            var email = NovoEmail();
            Abrir();
            PularTutorial();
            Cadastrar(email, "abcd1234");
            Executar("tap FECHAR");

            // The form keeps its values between attempts. First only the confirmation is changed,
            // then the name is shortened to two letters, and then the network goes off. The
            // offline message appears even though the name and confirmation are still invalid.
            Assert.Contains("E-mail já cadastrado.", Cadastrar(email, "abcd1234"));
            Executar("tap FECHAR", "type etSenhaConfirmacao outra123");
            Assert.Contains("As senhas digitadas não conferem.", Executar("tap btRegistrarUsuario"));
            Executar("tap FECHAR", "type etNome Ma");
            Assert.Contains("Preencha todos os dados corretamente antes de prosseguir.", Executar("tap btRegistrarUsuario"));
            global::Telefone.Conectividade.Conectado = false;
            Assert.Contains("Internet não disponível.", Executar("tap FECHAR", "tap btRegistrarUsuario"));
        }

        [Fact]
        public void EsqueciMinhaSenhaSoConfirmaParaEmailCadastrado()
        {
            Abrir();
            PularTutorial();
            // A malformed address gets the format message. A well-formed but unregistered one gets
            // the send failure. Only a registered address gets the confirmation.
            Executar("tap lbEsqueciMinhaSenha", "type etEmail ninguem", "tap btEnviarAlteracaoSenha");
            Assert.Contains("Digite seu e-mail corretamente.", Telefone.Tela());

            Executar("type etEmail " + NovoEmail());
            Assert.Contains("Falha ao enviar mensagem.", Executar("tap btEnviarAlteracaoSenha"));

            var email = NovoEmail();
            // btCancelar returns to the login page so that Cadastrar can open sign-up from there.
            Executar("tap FECHAR", "tap btCancelar");
            Cadastrar(email, "abcd1234");
            Executar("tap FECHAR", "tap lbEsqueciMinhaSenha", "type etEmail " + email);
            Assert.Contains("Foi enviado um e-mail com instruções", Executar("tap btEnviarAlteracaoSenha"));
        }

        [Fact]
        public void EntradaPeloBotaoDoFacebook()
        {
            EntrarComFacebook("token-carla", "Carla Dias");

            Assert.Equal("true", Servidor.Get("/api/Usuario/GetEmailCadastrado?email=carla@exemplo.com"));
        }

        [Fact]
        public void TokenDoFacebookJaNoTelefoneEntraAoAbrirOLogin()
        {
            // With sessaoFacebook true, the user's name appears once the tutorial is skipped,
            // without tapping the Facebook button.
            Abrir("token-bruno", sessaoFacebook: true);
            PularTutorial();

            Aguardar("lbNomeUsuario: Bruno Lima");
        }

        [Fact]
        public void TokenDoFacebookRecusadoMostraFalhaEEncerraASessao()
        {
            Abrir("token-desconhecido");
            PularTutorial();
            Executar("tap btFacebookLogin");

            Aguardar("ALERTA: Falha ao entrar");
            Assert.Contains("=== LoginPage", Executar("answer OK"));
        }

        [Fact]
        public void EntradaPelaPaginaWebDoFacebookSoComTokenNoRedirecionamento()
        {
            Abrir();
            PularTutorial();
            // Both steps run on the UI thread through Telefone.Principal.Invocar. Navegar
            // simulates a finished navigation of wvLogin to the given URL by calling
            // IWebViewController.SendNavigated.
            Telefone.Principal.Invocar(() => Xamarin.Forms.Application.Current.MainPage = new Views.FacebookLoginPage());
            void Navegar(string url) => Telefone.Principal.Invocar(() =>
                ((Xamarin.Forms.IWebViewController)Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.WebView>(Xamarin.Forms.Application.Current.MainPage, "wvLogin"))
                    .SendNavigated(new Xamarin.Forms.WebNavigatedEventArgs(Xamarin.Forms.WebNavigationEvent.NewPage, null, url, Xamarin.Forms.WebNavigationResult.Success)));

            // A redirect whose fragment holds only an error leaves the page open. A redirect
            // carrying access_token signs in with that token.
            Navegar("https://www.facebook.com/connect/login_success.html#error=access_denied");
            Assert.Contains("=== FacebookLoginPage", Telefone.Aguardar());

            Navegar("https://www.facebook.com/connect/login_success.html#access_token=token-bruno&expires_in=5183999");
            Aguardar("lbNomeUsuario: Bruno Lima");
        }
    }
}
