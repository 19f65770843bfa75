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
        static readonly string Dia = DateTime.Now.AddDays(2).ToString("dd/MM/yyyy");

        void CriarEConvidarBruno()
        {
            EntrarComFacebook("token-bruno", "Bruno Lima");
            EntrarComFacebook("token-ana", "Ana Souza");
            Executar("tap btCriarEncontro", "tap Bar", "type etTitulo " + Titulo, "date dpDataEncontro " + Dia, "time tpHorario 20:00",
                "date dpDataLimiteResposta " + Dia, "time tpHorarioLimiteResposta 18:00", "tap Usar minha localização atual", "tap PROSSEGUIR", "tap btConfirmar");
            Executar("tap Bruno Lima");
            var convite = Executar("tap CONVIDAR");
            Assert.Contains("ConvidarAmigosPopupPage", convite);
            Assert.Contains("COMPARTILHAR: " + Titulo, Executar("tap Convidar"));
        }

        string AbrirEncontro(string token, string nome)
        {
            EntrarComFacebook(token, nome);
            Aguardar(Titulo.ToUpper());
            return Executar("tap " + Titulo.ToUpper());
        }

        void BrunoConfirma()
        {
            Assert.Contains("btAcao: [CONFIRMAR PRESENÇA]", AbrirEncontro("token-bruno", "Bruno Lima"));
            Executar("tap btAcao", "tap Usar minha localização atual");
            Executar("tap CONFIRMAR");
            Aguardar("Aguardando os demais participantes.");
            Assert.Contains("lbStatus: Seleção de estabelecimentos", Telefone.Tela());
        }

        void AnaSelecionaOsLocais()
        {
            Assert.Contains("btAcao: [SELECIONAR ESTABELECIMENTOS]", AbrirEncontro("token-ana", "Ana Souza"));
            Executar("tap btAcao");
            Aguardar("Bar da Esquina");
            Executar("tap Bar da Esquina", "tap PROSSEGUIR");
            Executar("date dpDataLimiteResposta " + Dia, "time tpHorarioLimiteResposta 19:00", "tap ENVIAR");
            Aguardar("=== NavigationPage > MainPage");
        }

        [Fact]
        public void ConvidadoConfirmaOrganizadorSelecionaConvidadoVotaEODetalheMostraOLocal()
        {
            CriarEConvidarBruno();
            BrunoConfirma();
            AnaSelecionaOsLocais();
            Assert.Equal("Votacao", Servidor.Encontro(App.UsuarioLogado.ID, Titulo).GetProperty("status").GetString());

            Assert.Contains("btAcao: [VOTAR]", AbrirEncontro("token-bruno", "Bruno Lima"));
            Executar("tap btAcao");
            Aguardar("Bar da Esquina");
            Executar("tap Bar da Esquina", "tap ENVIAR");
            Aguardar("=== NavigationPage > MainPage");
            Aguardar("Encontro marcado");

            var detalhes = Executar("tap " + Titulo.ToUpper());
            Assert.Contains("DetalhesEncontroPage", detalhes);
            Assert.Contains("lbEnderecoLocal: Bar da Esquina", detalhes);
            Aguardar("wvMapa: HTML");
        }
    }
}
