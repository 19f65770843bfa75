/*
 * Drives the meetup creation flow as a user would: each test logs in on a fresh install, fills the
 * form through PreencherDados, then picks a starting point or a chosen place and checks the text
 * on screen. Failures are forced by switching off the phone's connectivity or clearing its GPS
 * position, and each forced failure is followed by restoring them and repeating the same step,
 * which must then succeed. The chosen-place test ends by reading the saved meetup back from the
 * back end.
 */
using System;
using Xunit;

namespace PELLATRA.Tests
{
    public class CriacaoTests : TesteDoApp
    {
        /// <summary>
        /// Three days ahead, computed once for the class, so a 20:00 meetup with an 18:00 response
        /// limit passes the future-date and lead-time checks on any run.
        /// </summary>
        static readonly string Dia = DateTime.Now.AddDays(3).ToString("dd/MM/yyyy");

        /// <summary>
        /// A null categoria taps no category, leaving it unset. A null dia uses Dia for both the
        /// meetup and the limit dates. The default 18:00 limit is two hours before the default
        /// 20:00, enough for the one-hour minimum. Returns the screen after the last command.
        /// </summary>
        string PreencherDados(string titulo, string categoria = "Bar", string dia = null, string hora = "20:00", string limite = "18:00")
        {
            Executar("tap btCriarEncontro");
            if (categoria != null)
                Executar("tap " + categoria);
            return Executar("type etTitulo " + titulo, "date dpDataEncontro " + (dia ?? Dia), "time tpHorario " + hora,
                "date dpDataLimiteResposta " + (dia ?? Dia), "time tpHorarioLimiteResposta " + limite);
        }

        [Fact]
        public void EncontroNoPontoMedioPeloGpsESalvoEApareceNaLista()
        {
            // The server runs once for the whole process and accounts are shared, so a random
            // suffix keeps this title unique in the list and the back end.
            var titulo = "Gps" + Guid.NewGuid().ToString("N").Substring(0, 6);
            EntrarComFacebook("token-ana", "Ana Souza");
            PreencherDados(titulo);
            // PROSSEGUIR stays disabled until a starting point is chosen.
            Assert.Contains("btAvancar: [PROSSEGUIR] (desativado)", Telefone.Tela());

            Assert.Contains("Utilizando sua localização atual", Executar("tap Usar minha localização atual"));
            // Qualified with global:: because the inherited field Telefone hides the namespace of
            // the same name. Offline, saving the starting point fails, and answering the alert
            // returns to the form.
            global::Telefone.Conectividade.Conectado = false;
            Assert.Contains("ALERTA: Falha | Houve um problema ao salvar o ponto de partida.", Executar("tap PROSSEGUIR"));
            Assert.Contains("=== NavigationPage > CriarEncontroPage", Executar("answer OK"));
            global::Telefone.Conectividade.Conectado = true;
            var resumo = Executar("tap PROSSEGUIR");
            Assert.Contains("ResumoConfirmacaoEncontroPage", resumo);
            Assert.Contains("lbTitulo: " + titulo, resumo);

            Assert.Contains("SelecaoConvidadosFacebookPage", Executar("tap btConfirmar"));
            Assert.Contains("Encontro criado com sucesso!", Executar("back"));
            Executar("back");
            // The list fills asynchronously and shows titles upper-cased, so this polls for the
            // upper-case form.
            Aguardar("lbTitulo: " + titulo.ToUpper());
            Assert.Contains("Aguardando confirmação dos convidados", Telefone.Tela());
        }

        [Fact]
        public void PontoDePartidaPorCepOuPorEnderecoLevaAoResumo()
        {
            EntrarComFacebook("token-ana", "Ana Souza");
            PreencherDados("Cep");
            // With no GPS position, "current location" fails and shows a popup closed by FECHAR.
            global::Telefone.Gps.Posicao = null;
            Assert.Contains("Falha ao obter localização", Executar("tap Usar minha localização atual"));
            Executar("tap FECHAR");

            // Four digits keep Confirmar disabled; the full eight digits are shown masked as
            // 01307-002.
            Executar("tap Informar o CEP de saída", "type etCEP 0130");
            Assert.Contains("btConfirmar: [Confirmar] (desativado)", Telefone.Tela());
            var cep = Executar("type etCEP 01307002");
            Assert.Contains("etCEP: <01307-002>", cep);
            Assert.Contains("lbLocalizacaoInformada: 01307-002", Executar("tap btConfirmar"));
            Assert.Contains("ResumoConfirmacaoEncontroPage", Executar("tap PROSSEGUIR"));

            // Changing the address from the summary clears the start point, disabling PROSSEGUIR
            // again.
            Executar("back", "tap btAlterarEndereco");
            Assert.Contains("btAvancar: [PROSSEGUIR] (desativado)", Telefone.Tela());
            // A lookup that fails offline lets the next one run.
            global::Telefone.Conectividade.Conectado = false;
            // Waiting four seconds lets the offline lookup fail before connectivity returns.
            Executar("tap Buscar endereço de saída", "type etBuscaEndereco Rua Frei Caneca 999", "wait 4");
            global::Telefone.Conectividade.Conectado = true;
            Executar("type etBuscaEndereco Rua Frei Caneca 1000");
            Aguardar("lbEnderecoSugerido: Rua Frei Caneca, 1000");
            Assert.Contains("lbLocalizacaoInformada: Rua Frei Caneca, 1000", Executar("tap btConfirmar"));
            Assert.Contains("ResumoConfirmacaoEncontroPage", Executar("tap PROSSEGUIR"));
        }

        [Fact]
        public void DadosDoEncontroSaoValidados()
        {
            EntrarComFacebook("token-ana", "Ana Souza");
            // An empty title and no category give two errors on one tap.
            PreencherDados("", categoria: null);
            Executar("tap Usar minha localização atual");
            var tela = Executar("tap PROSSEGUIR");
            Assert.Contains("lbErroCategoria: Selecione o tipo de Estabelecimento", tela);
            Assert.Contains("lbErroTitulo: Digite o título do encontro", tela);

            // Today at now plus 30 minutes is under the two-hour minimum for a midpoint meetup.
            Executar("tap Bar", "type etTitulo Teste", "date dpDataEncontro " + DateTime.Now.ToString("dd/MM/yyyy"),
                "time tpHorario " + DateTime.Now.AddMinutes(30).ToString("HH:mm"));
            Assert.Contains("Para Encontros no ponto médio, defina um tempo superior a 2h.", Executar("tap PROSSEGUIR"));

            // A 19:30 limit for a 20:00 meetup leaves 30 minutes, short of one hour.
            Executar("date dpDataEncontro " + Dia, "time tpHorario 20:00", "time tpHorarioLimiteResposta 19:30");
            Assert.Contains("Informe ao menos 1 horas de antecedência", Executar("tap PROSSEGUIR"));
            // A limit date of yesterday is rejected as not in the future.
            Executar("date dpDataLimiteResposta " + DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy"));
            Assert.Contains("lbErroLimite: Informe uma data futura", Executar("tap PROSSEGUIR"));
        }

        [Fact]
        public void EncontroNumLocalEscolhidoESalvoComOLocal()
        {
            var titulo = "Local" + Guid.NewGuid().ToString("N").Substring(0, 6);
            EntrarComFacebook("token-carla", "Carla Dias");
            PreencherDados(titulo, categoria: null);
            // The switch enables PROSSEGUIR without a starting point and leads to the place page
            // instead.
            Assert.Contains("btAvancar: [PROSSEGUIR]", Executar("toggle swDefinicaoLocalEncontro"));
            Assert.Contains("DefinicaoLocalEncontroPage", Executar("tap PROSSEGUIR"));

            Assert.Contains("lbErroBuscaPorNome: Preencha o nome do local", Executar("tap btBuscar"));
            // The search below needs a connection but not a GPS position: offline it alerts,
            // online it finds the place.
            global::Telefone.Gps.Posicao = null;
            global::Telefone.Conectividade.Conectado = false;
            Assert.Contains("ALERTA: Falha | Houve um problema ao buscar o local.", Executar("type etBuscaNomeLocal Cantina", "tap btBuscar"));
            Assert.Contains("=== NavigationPage > DefinicaoLocalEncontroPage", Executar("answer OK"));
            global::Telefone.Conectividade.Conectado = true;
            Executar("tap btBuscar");
            Aguardar("Cantina Bela Vista, Rua Treze de Maio");
            Executar("select lvResultadosEndereco 0", "tap Confirmar");
            Assert.Contains("lbLocalSelecionado: Cantina Bela Vista", Telefone.Tela());
            // A selected place still needs a name for the spot inside it.
            Assert.Contains("lbErroNomeDoLocal: Forneça mais informações", Executar("tap btAvancar"));

            global::Telefone.Conectividade.Conectado = false;
            Assert.Contains("ALERTA: Falha | Houve um problema ao carregar os dados do local.", Executar("type etNomeDoLocal Mesa dos fundos", "tap btAvancar"));
            Assert.Contains("=== NavigationPage > DefinicaoLocalEncontroPage", Executar("answer OK"));
            global::Telefone.Conectividade.Conectado = true;
            var resumo = Executar("tap btAvancar");
            Assert.Contains("lbEnderecoLocalEncontro: Endereço: Rua Treze de Maio, 700", resumo);
            Executar("tap btConfirmar");
            Aguardar("SelecaoConvidadosFacebookPage");

            // The back end records this meetup with category "preselecionado", status
            // "Confirmacao" and the chosen place, though no category was tapped.
            var salvo = Servidor.Encontro(App.UsuarioLogado.ID, titulo);
            Assert.Equal("preselecionado", salvo.GetProperty("categoriaID").GetString());
            Assert.Equal("Confirmacao", salvo.GetProperty("status").GetString());
            Assert.Equal("Cantina Bela Vista", salvo.GetProperty("estabelecimento").GetProperty("nome").GetString());
        }
    }
}
