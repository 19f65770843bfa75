/*
 * Runs the meetup details screen through three scenarios. Each scenario first sets up server state
 * directly through Servidor, then acts on the phone with text commands and checks the screen dumps
 * those commands return. Each test then confirms the result on both sides: the text on screen and
 * the status or invite fields the server reports afterwards. The random Titulo is what
 * AbrirDetalhes looks for and taps in the meetup list.
 */
using System;
using Xunit;

namespace PELLATRA.Tests
{
    public class DetalhesTests : TesteDoApp
    {
        /// <summary>
        /// Six hex characters from a new GUID make each instance's title different. The list shows
        /// titles upper-cased, so every lookup uses Titulo.ToUpper().
        /// </summary>
        readonly string Titulo = "Det" + Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>
        /// Logs the user in through Facebook and returns App.UsuarioLogado.ID. Calling it several
        /// times in a row leaves the last user named as the one logged in.
        /// </summary>
        int UsuarioDe(string token, string nome)
        {
            EntrarComFacebook(token, nome);
            return App.UsuarioLogado.ID;
        }

        string AbrirDetalhes()
        {
            Aguardar(Titulo.ToUpper());
            Executar("tap " + Titulo.ToUpper());
            return Aguardar("DetalhesEncontroPage");
        }

        [Fact]
        public void OrganizadorNavegaChamaUberCompartilhaVeOMapaAcrescentaConvidadosECancela()
        {
            // The guest logs in first so their account exists when the organiser later picks them
            // from the friends list. The organiser logs in last and stays logged in.
            UsuarioDe("token-bruno", "Bruno Lima");
            var carla = UsuarioDe("token-carla", "Carla Dias");
            var id = Servidor.CriarEncontro(carla, Titulo, DateTime.Now.AddDays(1), "lugar-cantina");
            Reabrir();

            var tela = AbrirDetalhes();
            Assert.Contains("lbEnderecoLocal: Mesa - Cantina Bela Vista", tela);
            // Each tap is checked by the URI the phone was asked to open. Navegar builds a geo URI
            // from the place's coordinates and its URL-encoded name; Uber builds a deep link whose
            // dropoff is the encoded street address.
            Assert.Contains("ABRIR URI: geo:-23.56,-46.645?q=-23.56,-46.645(Cantina%20Bela%20Vista)", Executar("tap Navegar"));
            Assert.Contains("ABRIR URI: https://m.uber.com/ul/?client_id=YOUR_UBER_CLIENT_ID&action=setPickup&pickup=my_location&dropoff[formatted_address]=Rua%20Treze%20de%20Maio%2C%20700&", Executar("tap Uber"));

            // Compartilhar has to be tapped again before each choice. Link shares the title with
            // the invitation text, and Imagem shares a URL that ends in the meetup's id.
            Executar("tap Compartilhar");
            Assert.Contains($"COMPARTILHAR: {Titulo} | Você foi convidado para o encontro: \"{Titulo}\"", Executar("tap Link"));
            Executar("tap Compartilhar");
            Assert.Contains("COMPARTILHAR IMAGEM: https://app.encontros.example/Encontro/PrintScreen/?id=" + id, Executar("tap Imagem"));

            Assert.Contains("=== NavigationPage > MapaPopupPage: Cantina Bela Vista", Executar("tap Endereço"));
            Executar("back");

            // Sending with nobody selected shows an error, which FECHAR dismisses before the guest
            // is picked. After a successful send, the guest is listed with a resend button.
            Executar("tap btAdicionarConvidados", "tap Amigos do Facebook");
            Assert.Contains("AcrescentarConvidadosPage", Telefone.Tela());
            Assert.Contains("Selecione ao menos um amigo", Executar("tap btEnviarConvite"));
            Executar("tap FECHAR", "tap Bruno Lima");
            Assert.Contains("Convites enviados com sucesso.", Executar("tap btEnviarConvite"));
            Executar("tap FECHAR");
            Aguardar("lbNomeAmigo: Bruno Lima");
            Assert.Contains("Convite enviado novamente.", Executar("tap btReenviarConvites"));
            Executar("tap FECHAR");

            Executar("tap btCancelarEncontro");
            Aguardar("ALERTA: Confirme a ação | Deseja cancelar esse Encontro?");
            Executar("answer SIM");
            Aguardar("=== NavigationPage > MainPage");
            Assert.Equal("Cancelado", Servidor.Encontro(carla, Titulo).GetProperty("status").GetString());
        }

        [Fact]
        public void DesistenciaDoConvidadoAvisaOOrganizadorAntesDoEncontroEOConviteEReenviado()
        {
            var quando = DateTime.Now.AddDays(1);
            var ana = UsuarioDe("token-ana", "Ana Souza");
            var carla = UsuarioDe("token-carla", "Carla Dias");
            Servidor.CriarEncontro(carla, Titulo, quando, "lugar-cafe-grao", "1001");

            EntrarComFacebook("token-ana", "Ana Souza");
            Aguardar(Titulo.ToUpper());
            Executar("tap " + Titulo.ToUpper());
            Aguardar("btAcao: [CONFIRMAR PRESENÇA]");
            Executar("tap btAcao");
            Executar("tap CONFIRMAR");
            Aguardar("btAcao: [VER DETALHES]");
            Executar("tap btAcao", "tap btCancelarParticipacao");
            Aguardar("ALERTA: Cancelar Participação");
            Executar("answer SIM");
            Aguardar("=== NavigationPage > StatusEncontroPage");
            Aguardar("imRecusado");

            EntrarComFacebook("token-carla", "Carla Dias");
            AbrirDetalhes();
            // Only the organiser's next visit after the withdrawal shows the alert naming who
            // dropped out. After OK and back, the details screen offers a resend for that guest.
            Aguardar("ALERTA: Desistências do Encontro | Os seguintes amigos cancelaram a presença nesse encontro: Ana Souza.");
            Executar("answer OK", "back");

            AbrirDetalhes();
            Aguardar("btReenviarConvite: [Reenviar Convite]");
            Executar("tap btReenviarConvite");
            // Resending clears the refusal, so dataRecusa on the meetup's first invite comes back
            // as JSON null.
            var convite = Servidor.Encontro(carla, Titulo).GetProperty("encontroUsuario")[0];
            Assert.Equal(System.Text.Json.JsonValueKind.Null, convite.GetProperty("dataRecusa").ValueKind);
        }

        [Fact]
        public void DesistenciaDepoisDaVotacaoPodeReiniciarASelecao()
        {
            var ana = UsuarioDe("token-ana", "Ana Souza");
            var bruno = UsuarioDe("token-bruno", "Bruno Lima");
            var carla = UsuarioDe("token-carla", "Carla Dias");
            var quando = DateTime.Now.AddDays(1);
            // All setup before the app opens goes through the API. Both guests accept with
            // coordinates, one place is offered with the meetup time as its deadline, both guests
            // vote for it, and then one guest withdraws with comparecera=False.
            var id = Servidor.CriarEncontro(carla, Titulo, quando, null, "1001", "1002");
            foreach (var convidado in new[] { ana, bruno })
                Servidor.Get($"/api/Encontro/GetAtualizarPresencaConvidado?idUsuario={convidado}&idEncontro={id}&comparecera=True&cep=&latitude=-23.55&longitude=-46.65");
            // The deadline is escaped because its space would otherwise break the query string.
            Servidor.Post($"/api/Encontro/PostEstabelecimentosVotacaoEncontro?idEncontro={id}&dataLimiteRespostaConvidado={Uri.EscapeDataString(quando.ToString("yyyy-MM-dd HH:mm:ss"))}", "[{\"place_id\":\"lugar-bar-esquina\"}]");
            foreach (var convidado in new[] { ana, bruno })
                Servidor.Post($"/api/Encontro/PostVotoEstabelecimentoEncontro?idEncontro={id}&idUsuario={convidado}", "{\"Id\":\"lugar-bar-esquina\"}");
            Servidor.Get($"/api/Encontro/GetAtualizarPresencaConvidado?idUsuario={ana}&idEncontro={id}&comparecera=False");

            Reabrir();
            AbrirDetalhes();
            // Because voting already took place, the withdrawal alert adds a choice. Restarting
            // brings back the selection button, and the server status changes to Selecao.
            Aguardar("ALERTA: Desistências do Encontro | Os seguintes amigos cancelaram a presença nesse encontro: Ana Souza. O que você deseja fazer? [Manter o local escolhido] [Iniciar novamente a votação]");
            Executar("answer Iniciar novamente a votação");
            Aguardar("btAcao: [SELECIONAR ESTABELECIMENTOS]");
            Assert.Equal("Selecao", Servidor.Encontro(carla, Titulo).GetProperty("status").GetString());
        }
    }
}
