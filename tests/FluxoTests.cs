/*
 * Drives the midpoint meetup end to end on the phone. Each stage is a helper, and the test calls
 * them in order: creation and invitation, the guests' answers, place selection, then the vote in
 * the test body. Each helper logs in as the user who acts next and relies on the server state the
 * previous stage left. Each also waits for or asserts the screen text its stage should produce.
 * The second test builds the voting state through the API instead, then checks the voting page
 * with connectivity switched off.
 */
using System;
using Xunit;

namespace PELLATRA.Tests
{
    /// <summary>
    /// A midpoint meetup from invitation to its result: the organiser (Ana) invites a friend
    /// (Bruno), who confirms; the organiser picks the places and the deadline; the guest votes.
    /// </summary>
    public class FluxoTests : TesteDoApp
    {
        readonly string Titulo = "Fluxo" + Guid.NewGuid().ToString("N").Substring(0, 6);
        /// <summary>
        /// Dia is static, so every test in a run uses the same day, two days ahead, in the pickers'
        /// dd/MM/yyyy format. The meetup and its deadlines all use that day and differ only by
        /// time.
        /// </summary>
        static readonly string Dia = DateTime.Now.AddDays(2).ToString("dd/MM/yyyy");

        /// <summary>
        /// Both guests log in first so they can be found as friends. The organiser logs in last and
        /// creates a Bar meetup at their current location: 20:00 start, 18:00 answer deadline, same
        /// day.
        /// </summary>
        void CriarEConvidarBrunoECarla()
        {
            EntrarComFacebook("token-bruno", "Bruno Lima");
            EntrarComFacebook("token-carla", "Carla Dias");
            EntrarComFacebook("token-ana", "Ana Souza");
            Executar("tap btCriarEncontro", "tap Bar", "type etTitulo " + Titulo, "date dpDataEncontro " + Dia, "time tpHorario 20:00",
                "date dpDataLimiteResposta " + Dia, "time tpHorarioLimiteResposta 18:00", "tap Usar minha localização atual", "tap PROSSEGUIR", "tap btConfirmar");
            Executar("tap Bruno Lima", "tap Carla Dias");
            var convite = Executar("tap CONVIDAR");
            Assert.Contains("ConvidarAmigosPopupPage", convite);
            Assert.Contains("COMPARTILHAR: " + Titulo, Executar("tap Convidar"));
        }

        /// <summary>
        /// Returns the screen as soon as any btAcao label appears, so callers can assert which
        /// action the current user is offered.
        /// </summary>
        string AbrirEncontro(string token, string nome)
        {
            EntrarComFacebook(token, nome);
            Aguardar(Titulo.ToUpper());
            Executar("tap " + Titulo.ToUpper());
            return Aguardar("btAcao: [");
        }

        void BrunoConfirmaECarlaRecusa()
        {
            // The accepting guest shares their location when confirming. The status stays on
            // waiting for confirmation until the second guest declines, and then it moves to place
            // selection.
            Assert.Contains("btAcao: [CONFIRMAR PRESENÇA]", AbrirEncontro("token-bruno", "Bruno Lima"));
            Executar("tap btAcao", "tap Usar minha localização atual");
            Executar("tap CONFIRMAR");
            Aguardar("Aguardando os demais participantes.");
            Assert.Contains("lbStatus: Aguardando confirmação dos convidados", Telefone.Tela());

            AbrirEncontro("token-carla", "Carla Dias");
            Executar("tap btAcao", "tap RECUSAR");
            Aguardar("Você recusou este Encontro.");
            Assert.Contains("lbStatus: Seleção de estabelecimentos", Telefone.Tela());
        }

        void AnaSelecionaOsLocais()
        {
            Assert.Contains("btAcao: [SELECIONAR ESTABELECIMENTOS]", AbrirEncontro("token-ana", "Ana Souza"));
            Executar("tap btAcao");
            var lista = Aguardar("Bar da Esquina");
            // One pick per guest who accepted; the places are the category's, nearest the midpoint first.
            Assert.Contains("lbTituloQuantidadeEscolhas: Escolha 1 opção", lista);
            // Places appear in the dump in display order, so comparing IndexOf positions checks
            // that order. The whole list is passed as the failure message.
            Assert.True(lista.IndexOf("Bar da Esquina") < lista.IndexOf("Boteco da Vila") && lista.IndexOf("Boteco da Vila") < lista.IndexOf("Choperia Central"), lista);
            Assert.False(lista.Contains("Café do Grão"), lista);
            Assert.Contains("Selecione mais 1 estabelecimento(s) para prosseguir", Executar("tap PROSSEGUIR"));
            Executar("tap FECHAR", "tap Bar da Esquina");
            var selecao = Executar("tap Boteco da Vila");
            Assert.Contains("slConteudo: (tocável) (cor #FFFCDE00)", selecao);
            Assert.DoesNotContain("slConteudo: (tocável) (cor #FF336685)", selecao);
            Assert.Contains("lbQuantidadeEstabelecimentosRestantes: 0", selecao);

            // The deadline rules are tried in turn. 19:55 is less than ten minutes before the
            // 20:00 start and is refused; yesterday's date is refused as past; 19:00 on the day is
            // accepted and returns to MainPage.
            Executar("tap PROSSEGUIR", "date dpDataLimiteResposta " + Dia, "time tpHorarioLimiteResposta 19:55");
            Assert.Contains("Informe ao menos 10 minutos de antecedência", Executar("tap ENVIAR"));
            Executar("date dpDataLimiteResposta " + DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy"));
            Assert.Contains("lbErroLimite: Informe uma data futura", Executar("tap ENVIAR"));
            Executar("date dpDataLimiteResposta " + Dia, "time tpHorarioLimiteResposta 19:00", "tap ENVIAR");
            Aguardar("=== NavigationPage > MainPage");
        }

        [Fact]
        public void ConvidadoConfirmaOrganizadorSelecionaConvidadoVotaEODetalheMostraOLocal()
        {
            CriarEConvidarBrunoECarla();
            BrunoConfirmaECarlaRecusa();
            AnaSelecionaOsLocais();
            // App.UsuarioLogado is still the organiser at this point.
            Assert.Equal("Votacao", Servidor.Encontro(App.UsuarioLogado.ID, Titulo).GetProperty("status").GetString());

            Assert.Contains("btAcao: [VOTAR]", AbrirEncontro("token-bruno", "Bruno Lima"));
            Executar("tap btAcao");
            Aguardar("Bar da Esquina");
            // Each tap on a place toggles its #FF336685 highlight, so the third tap leaves it
            // chosen before ENVIAR.
            Assert.Contains("slConteudo: (tocável) (cor #FF336685)", Executar("tap Bar da Esquina"));
            Assert.DoesNotContain("slConteudo: (tocável) (cor #FF336685)", Executar("tap Bar da Esquina"));
            Executar("tap Bar da Esquina", "tap ENVIAR");
            Aguardar("=== NavigationPage > MainPage");
            Aguardar("Encontro marcado");

            var detalhes = Executar("tap " + Titulo.ToUpper());
            Assert.Contains("DetalhesEncontroPage", detalhes);
            Assert.Contains("lbEnderecoLocal: Bar da Esquina", detalhes);
            Aguardar("wvMapa: HTML");
        }

        [Fact]
        public void SemRedeAVotacaoAvisaQueNaoHaEstabelecimentosEOVotoFalhaNaPagina()
        {
            EntrarComFacebook("token-bruno", "Bruno Lima");
            var bruno = App.UsuarioLogado.ID;
            EntrarComFacebook("token-ana", "Ana Souza");
            var id = Servidor.CriarEncontro(App.UsuarioLogado.ID, Titulo, DateTime.Now.AddDays(1), null, "1002");
            Servidor.Get($"/api/Encontro/GetAtualizarPresencaConvidado?idUsuario={bruno}&idEncontro={id}&comparecera=True&cep=&latitude=-23.55&longitude=-46.65");
            Servidor.Post($"/api/Encontro/PostEstabelecimentosVotacaoEncontro?idEncontro={id}&dataLimiteRespostaConvidado={Uri.EscapeDataString(DateTime.Now.AddHours(20).ToString("yyyy-MM-dd HH:mm:ss"))}", "[{\"place_id\":\"lugar-bar-esquina\"}]");

            Assert.Contains("btAcao: [VOTAR]", AbrirEncontro("token-bruno", "Bruno Lima"));
            // Connectivity is switched off only after the details screen has opened. The voting
            // page therefore loads with no places, and ENVIAR fails with an alert while the page
            // stays on VotacaoEstabelecimentosPage with no ERRO line.
            global::Telefone.Conectividade.Conectado = false;
            Executar("tap btAcao");
            Aguardar("Nenhum estabelecimento disponível no momento.");
            Executar("tap ENVIAR");
            var tela = Aguardar("ALERTA: Falha | Falha ao selecionar o estabelecimentos.");
            Assert.Contains("=== NavigationPage > VotacaoEstabelecimentosPage", tela);
            Assert.DoesNotContain("ERRO:", tela);
        }
    }
}
