// Stand-in for the phone's Xamarin.Forms platform (what Forms.Init gives on Android): one main
// thread with its own SynchronizationContext, timers, URIs printed instead of opened, and the
// system resources Application asks for.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telefone
{
    /// <summary>The phone's main thread: runs queued work one item at a time.</summary>
    public class ThreadPrincipal : SynchronizationContext
    {
        readonly BlockingCollection<Action> _fila = new BlockingCollection<Action>();
        readonly Thread _thread;
        int _emExecucao;

        public DateTime UltimaAtividade { get; private set; } = DateTime.Now;
        public Action AposCadaTrabalho { get; set; }
        public Action<Exception> AoFalhar { get; set; }

        public ThreadPrincipal()
        {
            _thread = new Thread(Executar) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool EstaNaThread => Thread.CurrentThread == _thread;

        public bool Ociosa => _fila.Count == 0 && _emExecucao == 0;

        public void Enfileirar(Action trabalho)
        {
            UltimaAtividade = DateTime.Now;
            _fila.Add(trabalho);
        }

        public override void Post(SendOrPostCallback d, object state) => Enfileirar(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invocar(() => d(state));

        /// <summary>Runs the work on the main thread and waits for it.</summary>
        public void Invocar(Action trabalho)
        {
            if (EstaNaThread)
            {
                trabalho();
                return;
            }
            var feito = new ManualResetEventSlim();
            Exception erro = null;
            Enfileirar(() =>
            {
                try { trabalho(); }
                catch (Exception e) { erro = e; }
                finally { feito.Set(); }
            });
            feito.Wait();
            if (erro != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(erro).Throw();
        }

        void Executar()
        {
            SetSynchronizationContext(this);
            foreach (var trabalho in _fila.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref _emExecucao);
                try
                {
                    trabalho();
                    AposCadaTrabalho?.Invoke();
                }
                catch (Exception e)
                {
                    AoFalhar?.Invoke(e);
                }
                finally
                {
                    Interlocked.Decrement(ref _emExecucao);
                    UltimaAtividade = DateTime.Now;
                }
            }
        }
    }

    class ServicosDaPlataforma : IPlatformServices
    {
        readonly ThreadPrincipal _principal;
        readonly Action<string> _escrever;

        public ServicosDaPlataforma(ThreadPrincipal principal, Action<string> escrever)
        {
            _principal = principal;
            _escrever = escrever;
        }

        public bool IsInvokeRequired => !_principal.EstaNaThread;

        /// <summary>
        /// The theme is always Light here, whereas on a phone Forms reports the system's light or
        /// dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _principal.Enfileirar(action);

        public Ticker CreateTicker() => new TickerDoAparelho(_principal);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// These sizes are fixed and ignore targetElementType and useOldSizes, while the Android
        /// platform chooses sizes by element type and by useOldSizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Large => 20,
            NamedSize.Title => 24,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Every view measures 100 by 20 whatever its content and constraints, unlike Android,
        /// which measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var cliente = new System.Net.Http.HttpClient();
            return new MemoryStream(await cliente.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new ArmazenamentoDoApp();

        /// <summary>
        /// The URI is only printed, while Android would start an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => _escrever("ABRIR URI: " + uri.OriginalString);

        /// <summary>
        /// Only prints: the app keeps running, unlike Android, where the activity is finished.
        /// </summary>
        public void QuitApplication() => _escrever("APP ENCERRADO");

        /// <summary>Each tick runs on the main thread; the timer stops when the callback returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(_ => _principal.Enfileirar(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                    lock (_timers) _timers.Remove(timer);
                }
            }), null, interval, interval);
            lock (_timers) _timers.Add(timer);
        }

        static readonly System.Collections.Generic.HashSet<System.Threading.Timer> _timers = new System.Collections.Generic.HashSet<System.Threading.Timer>();
    }

    /// <summary>The app's private storage (Forms keeps its image cache there), in a temporary folder.</summary>
    class ArmazenamentoDoApp : IIsolatedStorageFile
    {
        static readonly string Raiz = Path.Combine(Path.GetTempPath(), "pellatra-telefone-" + Environment.ProcessId);

        static string Caminho(string path) => Path.Combine(Raiz, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Caminho(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Caminho(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Caminho(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Caminho(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Caminho(path), mode, access, share));
    }

    /// <summary>The animation ticker: signals on the main thread about sixty times a second while enabled.</summary>
    class TickerDoAparelho : Ticker
    {
        readonly ThreadPrincipal _principal;
        System.Threading.Timer _timer;

        public TickerDoAparelho(ThreadPrincipal principal) => _principal = principal;

        protected override void EnableTimer() =>
            _timer = new System.Threading.Timer(_ => _principal.Enfileirar(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    class RecursosDoSistema : ISystemResourcesProvider
    {
        /// <summary>
        /// Gives an empty dictionary, while Android's provider fills it with the system text styles
        /// that the Device.Styles keys refer to.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
