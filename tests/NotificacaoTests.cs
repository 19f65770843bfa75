/*
 * Pushes notifications to a logged-in user through phone commands and checks how each one
 * surfaces. In the foreground, an alert offers to open the meetup. While the app sleeps, the alert
 * is held until MainPage shows again. Opening a push returns to MainPage. EntrarComEncontro
 * creates the meetup and waits for MainPage's create button; the id it returns goes after the
 * payload's second |.
 */
using System;
using Xunit;

namespace PELLATRA.Tests
{
    public class NotificacaoTests : TesteDoApp
    {
        readonly string Titulo = "Push" + Guid.NewGuid().ToString("N").Substring(0, 6);

        int EntrarComEncontro()
        {
            EntrarComFacebook("token-davi", "Davi Rocha");
            var id = Servidor.CriarEncontro(App.UsuarioLogado.ID, Titulo, DateTime.Now.AddDays(1), "lugar-parque");
            Aguardar("btCriarEncontro");
            return id;
        }

        [Fact]
        public void PushRecebidoComOAppAbertoOfereceAbrirOEncontro()
        {
            var id = EntrarComEncontro();

            Executar($"push Encontro marcado|{Titulo} foi confirmado|{id}");
            Aguardar($"ALERTA: Encontro marcado | {Titulo} foi confirmado - Deseja visualizar agora? [Sim] [Não]");
            Executar("answer Sim");
            Aguardar("=== NavigationPage > DetalhesEncontroPage");
            Aguardar("lbNomeEncontro: " + Titulo);

            // An empty id after the last | gives an alert with only Fechar.
            Executar("push Aviso|Sem encontro|");
            Aguardar("ALERTA: Aviso | Sem encontro [Fechar]");
        }

        [Fact]
        public void PushRecebidoComOAppEmSegundoPlanoFicaGuardadoAteAPaginaPrincipalAparecer()
        {
            var id = EntrarComEncontro();

            Executar("sleep", $"push Novo convite|Venha|{id}", "resume", "wait 1");
            Assert.DoesNotContain("ALERTA", Telefone.Tela());

            // Leaving and returning to MainPage shows the held alert once. After Não, a second
            // round shows no alert.
            Executar("tap btCriarEncontro", "back");
            Aguardar("ALERTA: Novo convite | Venha - Deseja visualizar agora?");
            Executar("answer Não");
            Executar("tap btCriarEncontro", "back", "wait 1");
            Assert.DoesNotContain("ALERTA", Telefone.Tela());
        }

        [Fact]
        public void PushAbertoVoltaParaAPaginaInicial()
        {
            var id = EntrarComEncontro();
            Assert.Contains("CriarEncontroPage", Executar("tap btCriarEncontro"));

            Executar($"open-push Lembrete|Hoje|{id}");
            Aguardar("=== NavigationPage > MainPage");
        }
    }
}
