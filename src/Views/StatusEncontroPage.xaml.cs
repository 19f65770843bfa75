using System;
using System.Linq;
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views
{
    /// <summary>
    /// Shows a meetup and its status, and leads the user to what the status asks of them.
    /// encontroExistente is false right after the meetup is created.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusEncontroPage : ContentPage
    {
        Encontro EncontroAtual;
        Func<Page> ProximaPagina;
        bool AbriuPagina;

        public StatusEncontroPage(Encontro encontro, bool encontroExistente)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            Title = "Status do Encontro";

            if (!encontroExistente)
            {
                lbMensagem.Text = "Encontro criado com sucesso!";
                lbMensagem.IsVisible = true;
            }

            ExibirEncontro(encontro);

            // Pages that change the meetup (presence, selection, vote) send this message on
            // return, so the status is read again from the server.
            MessagingCenter.Subscribe<RootPage>(this, AppConstants.MENSAGEM_ATUALIZAR_STATUS_ENCONTRO, (s) => AtualizarEncontro());

            // Back from a page it opened (details, where a guest may withdraw), the meetup is read again too.
            Appearing += (s, e) =>
            {
                Plugin.Analytics.CrossAnalytics.Current.TrackScreen("Status do Encontro");
                if (AbriuPagina)
                    AtualizarEncontro();
            };
        }

        async void AtualizarEncontro()
        {
            var encontroAtualizado = await WebServices.GetEncontro(EncontroAtual.ID);
            Device.BeginInvokeOnMainThread(() => ExibirEncontro(encontroAtualizado));
        }

        void ExibirEncontro(Encontro encontro)
        {
            EncontroAtual = encontro;

            lbNomeEncontro.Text = encontro.Nome;
            lbData.Text = "Quando: " + encontro.DataHorario.ToString("dd/MM/yyyy HH:mm");
            lbCategoria.Text = encontro.CategoriaID == "preselecionado"
                ? "Local: " + (encontro.Estabelecimento?.Nome ?? encontro.NomeLocalPreSelecionado)
                : "Tipo: " + Utils.ConverterCategoriaEncontroID(encontro.CategoriaID);
            lbStatus.Text = encontro.Status?.Trim() == "Cancelado" ? "Cancelado" : Utils.ConverterStatusEncontro(encontro.Status);

            slParticipantes.Children.Clear();
            if (encontro.Usuario != null)
                slParticipantes.Children.Add(new AmigoContentView(new AmigoDoFacebook { Id = encontro.Usuario.FacebookID, Nome = encontro.Usuario.Nome, Confirmado = true }, null, null));
            foreach (var convidado in encontro.EncontroUsuario ?? Enumerable.Empty<EncontroUsuario>())
                slParticipantes.Children.Add(new AmigoContentView(new AmigoDoFacebook { Id = convidado.Usuario?.FacebookID, Nome = convidado.Usuario?.Nome, Confirmado = convidado.Aceite }, null, null));

            DefinirAcao();
        }

        /// <summary>
        /// The action this user owes at this status: an invitee answers first; the organiser picks
        /// the places; an invitee who accepted votes; a settled meetup shows its details.
        /// </summary>
        void DefinirAcao()
        {
            var status = EncontroAtual.Status?.Trim();
            var organizador = EncontroAtual.UsuarioID == App.UsuarioLogado.ID;
            var convite = EncontroAtual.EncontroUsuario?.FirstOrDefault(u => u.UsuarioID == App.UsuarioLogado.ID);

            ProximaPagina = null;
            lbInstrucao.Text = "";

            if (status != "Cancelado" && EncontroAtual.EstaAguardandoConfirmacaoPresenca)
                DefinirAcao("CONFIRMAR PRESENÇA", "Você foi convidado para este Encontro.", () => new ConfirmacaoPresencaPage(EncontroAtual));
            else if (status == "Confirmacao" || status == "Cancelado")
                DefinirAcao("VER DETALHES", "", () => new DetalhesEncontroPage(EncontroAtual));
            else if (status == "Selecao" && organizador)
                DefinirAcao("SELECIONAR ESTABELECIMENTOS", "Todos responderam. Escolha as opções para a votação.", () => new SelecaoEstabelecimentosPage(EncontroAtual));
            else if (status == "Votacao" && convite?.Aceite == true && convite.Voto != true)
                DefinirAcao("VOTAR", "Vote no melhor ponto de encontro.", () => new VotacaoEstabelecimentosPage(EncontroAtual));
            else if (convite?.Aceite == false)
                lbInstrucao.Text = "Você recusou este Encontro.";
            else
                lbInstrucao.Text = "Aguardando os demais participantes.";

            btAcao.IsVisible = ProximaPagina != null;
        }

        void DefinirAcao(string textoBotao, string instrucao, Func<Page> proximaPagina)
        {
            btAcao.Text = textoBotao;
            lbInstrucao.Text = instrucao;
            ProximaPagina = proximaPagina;
        }

        async void ExecutarAcao(object sender, EventArgs e)
        {
            if (ProximaPagina != null)
            {
                AbriuPagina = true;
                await App.NavegacaoApp.PushAsync(ProximaPagina());
            }
        }
    }
}
