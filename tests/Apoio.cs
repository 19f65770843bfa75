using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Telefone;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELLATRA.Tests
{
    /// <summary>
    /// The stand-in server, started once in this process on a free 127.0.0.1 port, with the app's
    /// hosts pointed at it (AppConstants reads them once).
    /// </summary>
    public static class Servidor
    {
        public static readonly string Url = Iniciar();

        static string Iniciar()
        {
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)ouvinte.LocalEndpoint).Port}";
            ouvinte.Stop();

            var programa = Assembly.Load("PELLATRA.Server").EntryPoint;
            new Thread(() => programa.Invoke(null, new object[] { new[] { "--urls", url } })) { IsBackground = true }.Start();
            using var cliente = new HttpClient();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    cliente.GetStringAsync(url + "/api/Estabelecimento/GetCategoriasEstabelecimento").Wait();
                    break;
                }
                catch (Exception)
                {
                    Thread.Sleep(100);
                }
            }
            foreach (var variavel in new[] { "PELLATRA_API_HOST", "PELLATRA_FACEBOOK_HOST", "PELLATRA_MAPS_HOST" })
                Environment.SetEnvironmentVariable(variavel, url);
            return url;
        }

        /// <summary>The user's meetup with this name, as the back end holds it.</summary>
        public static System.Text.Json.JsonElement Encontro(int idUsuario, string nome)
        {
            foreach (var encontro in System.Text.Json.JsonDocument.Parse(Get("/api/Encontro/GetEncontrosUsuario?idUsuario=" + idUsuario)).RootElement.EnumerateArray())
                if (encontro.GetProperty("nome").GetString() == nome)
                    return encontro;
            throw new InvalidOperationException("sem encontro " + nome);
        }

        /// <summary>Arranges a meetup on the back end as the app posts it (a chosen place when placeId is given), inviting these Facebook ids.</summary>
        public static int CriarEncontro(int idUsuario, string nome, DateTime quando, string placeId, params string[] amigos)
        {
            var corpo = System.Text.Json.JsonSerializer.Serialize(new
            {
                UsuarioID = idUsuario,
                Nome = nome,
                CategoriaID = "bar",
                Data = quando < DateTime.Now ? quando : DateTime.Now,
                DataHorario = quando,
                DataLimiteRespostaConvidado = quando.AddHours(-1),
                NomeLocalPreSelecionado = placeId == null ? null : "Mesa",
                EstabelecimentoSelecionadoCriacao = placeId == null ? null : new { place_id = placeId },
                Amigos = Array.ConvertAll(amigos, a => new { Id = a })
            });
            return System.Text.Json.JsonDocument.Parse(Post("/api/Encontro/Post", corpo)).RootElement.GetProperty("id").GetInt32();
        }

        public static string Post(string caminho, string json)
        {
            using var cliente = new HttpClient();
            var resposta = cliente.PostAsync(Url + caminho, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
            return resposta.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }

        public static string Get(string caminho)
        {
            using var cliente = new HttpClient();
            return cliente.GetStringAsync(Url + caminho).Result;
        }
    }

    /// <summary>
    /// Each test is a fresh install: a new app data folder and a new phone, as a new process
    /// would have, driven with the commands a user types.
    /// </summary>
    public abstract class TesteDoApp : IDisposable
    {
        protected Aparelho Telefone;
        readonly string _raiz = Path.Combine(Path.GetTempPath(), "pellatra-teste-" + Guid.NewGuid().ToString("N"));
        string _pasta;

        /// <summary>Starts the app on a fresh install (a new data folder), unless reinstalar is false.</summary>
        protected string Abrir(string tokenFacebook = null, bool sessaoFacebook = false, string posicao = "-23.5600,-46.6600", bool reinstalar = true)
        {
            _ = Servidor.Url;
            if (reinstalar || _pasta == null)
                _pasta = Path.Combine(_raiz, Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _pasta);
            Environment.SetEnvironmentVariable("PHONE_FACEBOOK_TOKEN", tokenFacebook);
            Environment.SetEnvironmentVariable("PHONE_FACEBOOK_LOGGED_IN", sessaoFacebook ? "true" : null);
            Environment.SetEnvironmentVariable("PHONE_POSITION", posicao);
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", null);
            ZerarEstadoDoProcesso();
            Telefone = new Aparelho { Quietude = TimeSpan.FromMilliseconds(300) };
            return Telefone.Abrir(() => new App());
        }

        /// <summary>Opens the app a second time on the same install, as a new start of the process.</summary>
        protected string Reabrir() => Abrir(Environment.GetEnvironmentVariable("PHONE_FACEBOOK_TOKEN"), reinstalar: false);

        protected string Executar(params string[] comandos)
        {
            string tela = null;
            foreach (var comando in comandos)
                tela = Telefone.Executar(comando);
            return tela;
        }

        protected string Aguardar(string texto, double segundos = 15)
        {
            var tela = Telefone.AguardarTexto(texto, segundos);
            Assert.True(tela.Contains(texto), $"Sem \"{texto}\" na tela:\n{tela}");
            return tela;
        }

        protected string PularTutorial() => Executar("swipe", "swipe", "swipe", "swipe", "swipe", "tap ABRIR APP");

        /// <summary>A fresh install logged in with this Facebook test account, on MainPage.</summary>
        protected string EntrarComFacebook(string token, string nome)
        {
            Abrir(token);
            PularTutorial();
            Executar("tap btFacebookLogin");
            return Aguardar("lbNomeUsuario: " + nome);
        }

        /// <summary>Statics a new process would start without: the database, the cached user, popups and message subscribers.</summary>
        static void ZerarEstadoDoProcesso()
        {
            typeof(DataAccess.DBContract).GetField("dbContract", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            App.ApagarUsuarioLogado();
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync().Wait();
            var assinaturas = typeof(MessagingCenter).GetField("_subscriptions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MessagingCenter.Instance);
            ((IDictionary)assinaturas).Clear();
        }

        public void Dispose()
        {
            try { Directory.Delete(_raiz, true); } catch (IOException) { }
        }
    }
}
