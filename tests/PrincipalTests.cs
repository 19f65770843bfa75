/*
 * Walks a logged-in user's main page: the meetup list and profile photo, opening a meetup offline,
 * the invite-friends prompt, and signing out.
 */
using System;
using Xunit;

namespace PELLATRA.Tests
{
    public class PrincipalTests : TesteDoApp
    {
        [Fact]
        public void PerfilEncontrosConviteESair()
        {
            EntrarComFacebook("token-davi", "Davi Rocha");
            var titulo = "Lista" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Servidor.CriarEncontro(App.UsuarioLogado.ID, titulo, DateTime.Now.AddDays(1), "lugar-sushi");
            var velho = "Velho" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // A meetup twenty days in the past is created so the test can check that the list
            // leaves it out.
            Servidor.CriarEncontro(App.UsuarioLogado.ID, velho, DateTime.Now.AddDays(-20), "lugar-sushi");

            var tela = Reabrir();
            tela = Aguardar(titulo.ToUpper());
            Assert.Contains("imFotoUsuario: " + Servidor.Url + "/1004/picture", tela);
            Assert.DoesNotContain(velho.ToUpper(), tela);
            // Offline, the reload fails and the tap opens the list's copy.
            global::Telefone.Conectividade.Conectado = false;
            Assert.Contains("DetalhesEncontroPage", Executar("tap " + titulo.ToUpper()));
            global::Telefone.Conectividade.Conectado = true;
            Executar("back");

            Assert.Contains("Não sabe onde marcar", Executar("tap btConvidarAmigos"));

            // Signing out empties the OneSignal userID tag and clears the Facebook session token.
            // Reopening after that no longer reaches MainPage.
            Assert.Equal(App.UsuarioLogado.ID.ToString(), Com.OneSignal.OneSignal.Current.Tags["userID"]);
            Assert.Contains("=== LoginPage", Executar("menu Sair"));
            Assert.Equal("", Com.OneSignal.OneSignal.Current.Tags["userID"]);
            Assert.Null(global::Telefone.SessaoFacebook.TokenDaSessao);
            Assert.DoesNotContain("MainPage", Reabrir());
        }
    }
}
