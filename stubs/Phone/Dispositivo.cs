// Stand-ins for the device SDKs a phone head hands the app: the Facebook SDK session, the share
// sheet, the GPS, connectivity (offline, requests fail too) and analytics. Each prints what a
// user would see happen.
using System;
using System.Threading;
using System.Threading.Tasks;
using PELLATRA.Dependencias;
using Plugin.Analytics;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.Share.Abstractions;

namespace Telefone
{
    /// <summary>The phone's Facebook session: the account's token once logged in, else null.</summary>
    public class SessaoFacebook : IFacebookLoginServices
    {
        public static string TokenDaConta { get; set; }
        public static string TokenDaSessao { get; set; }

        public string ObterTokenAcesso() => TokenDaSessao;

        public void DeslogarUsuario() => TokenDaSessao = null;

        /// <summary>What the login button's renderer does: the SDK logs the phone's account in.</summary>
        public static string Logar()
        {
            TokenDaSessao = TokenDaConta;
            return TokenDaSessao;
        }
    }

    class Compartilhamento : IShare, IShareService
    {
        readonly Action<string> _escrever;

        public Compartilhamento(Action<string> escrever) => _escrever = escrever;

        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            _escrever($"COMPARTILHAR: {message.Title} | {message.Text} | {message.Url}");
            return Task.FromResult(true);
        }

        public void ShareImage(string urlImagem, string texto) => _escrever($"COMPARTILHAR IMAGEM: {urlImagem} | {texto}");
    }

    /// <summary>The GPS: answers the phone's set position, and fails as a phone without a fix does.</summary>
    public class Gps : IGeolocator
    {
        public static Position Posicao { get; set; }

        public double DesiredAccuracy { get; set; }

        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            await Task.Delay(10);
            if (Posicao == null)
                throw new TimeoutException("Sem sinal de GPS.");
            return new Position { Latitude = Posicao.Latitude, Longitude = Posicao.Longitude };
        }
    }

    /// <summary>
    /// The connection. It is also the phone's proxy (HttpClient.DefaultProxy): offline, every
    /// request goes to a closed port on this machine and fails, as it would with no network.
    /// </summary>
    public class Conectividade : IConnectivity, System.Net.IWebProxy
    {
        static readonly Uri PortaFechada = AcharPortaFechada();

        public static bool Conectado { get; set; } = true;

        public bool IsConnected => Conectado;

        public System.Net.ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri destino) => PortaFechada;

        public bool IsBypassed(Uri destino) => Conectado;

        static Uri AcharPortaFechada()
        {
            var ouvinte = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            ouvinte.Start();
            var porta = ((System.Net.IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            return new Uri("http://127.0.0.1:" + porta);
        }
    }

    class Analise : IAnalytics
    {
        readonly Action<string> _escrever;

        public Analise(Action<string> escrever) => _escrever = escrever;

        public void TrackScreen(string screenName) => _escrever("TELA ANALISADA: " + screenName);
    }
}
