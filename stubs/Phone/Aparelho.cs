// The stand-in phone: starts the platform, shows each page that comes on screen as a phone's
// renderers would (enabled, Appearing; the page it covers Disappearing), holds alerts until the
// user answers, and prints the top page as text after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telefone
{
    public class Aparelho
    {
        static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        readonly object _trava = new object();
        readonly StringBuilder _eventos = new StringBuilder();
        readonly List<AlertArguments> _alertas = new List<AlertArguments>();
        List<Page> _visiveis = new List<Page>();

        public ThreadPrincipal Principal { get; } = new ThreadPrincipal();

        /// <summary>How long the main thread must stay quiet to count as idle.</summary>
        public TimeSpan Quietude { get; set; } = TimeSpan.FromMilliseconds(800);

        /// <summary>
        /// Starts the phone's platform. The Facebook account (PHONE_FACEBOOK_TOKEN, and
        /// PHONE_FACEBOOK_LOGGED_IN=true when the SDK already holds its session), the position
        /// (PHONE_POSITION=lat,lng) and PHONE_OFFLINE=true are read from the environment.
        /// </summary>
        public Aparelho()
        {
            Rede.Observar();
            Principal.AposCadaTrabalho = AtualizarPaginasVisiveis;
            Principal.AoFalhar = e => Escrever("ERRO: " + e);

            Device.PlatformServices = new ServicosDaPlataforma(Principal, Escrever);
            Device.Info = new InfoDoAparelho();
            DependencyService.Register<ISystemResourcesProvider, RecursosDoSistema>();
            DependencyService.Register<PELLATRA.Dependencias.IFacebookLoginServices, SessaoFacebook>();
            var compartilhamento = new Compartilhamento(Escrever);
            DependencyService.RegisterSingleton<PELLATRA.Dependencias.IShareService>(compartilhamento);
            Plugin.Share.CrossShare.Current = compartilhamento;
            Plugin.Geolocator.CrossGeolocator.Current = new Gps();
            var conectividade = new Conectividade();
            Plugin.Connectivity.CrossConnectivity.Current = conectividade;
            System.Net.Http.HttpClient.DefaultProxy = conectividade;
            Plugin.Analytics.CrossAnalytics.Current = new Analise(Escrever);

            SessaoFacebook.TokenDaConta = Environment.GetEnvironmentVariable("PHONE_FACEBOOK_TOKEN");
            SessaoFacebook.TokenDaSessao = Environment.GetEnvironmentVariable("PHONE_FACEBOOK_LOGGED_IN") == "true" ? SessaoFacebook.TokenDaConta : null;
            Conectividade.Conectado = Environment.GetEnvironmentVariable("PHONE_OFFLINE") != "true";
            var posicao = Environment.GetEnvironmentVariable("PHONE_POSITION")?.Split(',');
            Gps.Posicao = posicao?.Length == 2
                ? new Position { Latitude = double.Parse(posicao[0], CultureInfo.InvariantCulture), Longitude = double.Parse(posicao[1], CultureInfo.InvariantCulture) }
                : null;

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (pagina, alerta) =>
            {
                lock (_trava) _alertas.Add(alerta);
            });
            PopupNavigation.Instance.Pushed += pagina => IsPlatformEnabled.SetValue(pagina, true);
        }

        /// <summary>Loads the app as a phone head does, starts it and waits until it settles.</summary>
        public string Abrir(Func<Application> criarApp)
        {
            Principal.Invocar(() =>
            {
                var app = criarApp();
                Application.Current = app;
                app.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage") AtualizarPaginasVisiveis(); };
                AtualizarPaginasVisiveis();
                app.SendStart();
            });
            return Aguardar();
        }

        public void Escrever(string linha)
        {
            lock (_trava) _eventos.AppendLine(linha);
        }

        /// <summary>Runs one command as the user gives it and returns the screen once the app is idle.</summary>
        public string Executar(string comando)
        {
            comando = comando.Trim();
            var espaco = comando.IndexOf(' ');
            var verbo = espaco < 0 ? comando : comando.Substring(0, espaco);
            var resto = espaco < 0 ? "" : comando.Substring(espaco + 1).Trim();

            if (verbo == "wait")
            {
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(resto, CultureInfo.InvariantCulture)));
                return Aguardar();
            }
            if (verbo == "push" || verbo == "open-push")
            {
                if (!OneSignal.Current.Initialized)
                    throw new InvalidOperationException("o OneSignal não foi iniciado pelo app");
                var partes = resto.Split('|');
                var notificacao = new OSNotification
                {
                    payload = new OSNotificationPayload
                    {
                        title = partes[0],
                        body = partes.Length > 1 ? partes[1] : "",
                        additionalData = partes.Length > 2 && partes[2] != "" ? new Dictionary<string, object> { ["idEvento"] = partes[2] } : null
                    }
                };
                // OneSignal calls its handlers off the main thread.
                if (verbo == "push")
                    Task.Run(() => OneSignal.Current.NotificationReceived(notificacao)).Wait();
                else
                    Task.Run(() => OneSignal.Current.NotificationOpened(new OSNotificationOpenedResult { notification = notificacao })).Wait();
                return Aguardar();
            }

            try
            {
                Principal.Invocar(() => ExecutarNaThreadPrincipal(verbo, resto));
            }
            catch (Exception e)
            {
                Escrever("COMANDO RECUSADO: " + e.Message);
            }
            return Aguardar();
        }

        void ExecutarNaThreadPrincipal(string verbo, string resto)
        {
            var app = Application.Current;
            switch (verbo)
            {
                case "tap":
                    Tocar(Encontrar(resto));
                    break;
                case "type":
                    {
                        var partes = resto.Split(' ', 2);
                        var campo = Encontrar(partes[0]);
                        var texto = partes.Length > 1 ? partes[1] : "";
                        if (campo is InputView entrada)
                            entrada.Text = texto;
                        else
                            throw new InvalidOperationException(partes[0] + " não é um campo de texto");
                        break;
                    }
                case "enter":
                    ((Entry)Encontrar(resto)).SendCompleted();
                    break;
                case "toggle":
                    {
                        var chave = (Switch)Encontrar(resto);
                        chave.IsToggled = !chave.IsToggled;
                        break;
                    }
                case "date":
                    {
                        var partes = resto.Split(' ', 2);
                        ((DatePicker)Encontrar(partes[0])).Date = DateTime.ParseExact(partes[1], "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        break;
                    }
                case "time":
                    {
                        var partes = resto.Split(' ', 2);
                        ((TimePicker)Encontrar(partes[0])).Time = TimeSpan.ParseExact(partes[1], @"hh\:mm", CultureInfo.InvariantCulture);
                        break;
                    }
                case "select":
                    {
                        var partes = resto.Split(' ', 2);
                        var indice = int.Parse(partes[1]);
                        var elemento = Encontrar(partes[0]);
                        if (elemento is Picker seletor)
                            seletor.SelectedIndex = indice;
                        else if (elemento is ListView lista)
                            lista.SelectedItem = lista.ItemsSource.Cast<object>().ElementAt(indice);
                        break;
                    }
                case "answer":
                    {
                        AlertArguments alerta;
                        lock (_trava) alerta = _alertas.LastOrDefault();
                        if (alerta == null)
                            throw new InvalidOperationException("nenhum alerta aberto");
                        if (resto != alerta.Accept && resto != alerta.Cancel)
                            throw new InvalidOperationException("o alerta não tem o botão " + resto);
                        lock (_trava) _alertas.Remove(alerta);
                        alerta.SetResult(resto == alerta.Accept);
                        break;
                    }
                case "back":
                    Voltar(app);
                    break;
                case "swipe":
                    {
                        var carrossel = _visiveis.OfType<CarouselPage>().LastOrDefault() ?? throw new InvalidOperationException("nenhum carrossel na tela");
                        var indice = carrossel.Children.IndexOf(carrossel.CurrentPage);
                        if (indice + 1 < carrossel.Children.Count)
                            carrossel.CurrentPage = carrossel.Children[indice + 1];
                        break;
                    }
                case "menu":
                    {
                        var item = _visiveis.SelectMany(p => p.ToolbarItems).FirstOrDefault(t => t.Text == resto)
                            ?? throw new InvalidOperationException("nenhum item de menu " + resto);
                        ((IMenuItemController)item).Activate();
                        break;
                    }
                case "sleep":
                    app.SendSleep();
                    break;
                case "resume":
                    app.SendResume();
                    break;
                case "":
                    break;
                default:
                    throw new InvalidOperationException("comando desconhecido: " + verbo);
            }
        }

        static void Voltar(Application app)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            else if (app.MainPage.Navigation.ModalStack.Count > 0)
                app.MainPage.Navigation.PopModalAsync();
            else if (app.MainPage is NavigationPage navegacao && navegacao.StackDepth > 1)
                navegacao.PopAsync();
        }

        /// <summary>A button is clicked (the Facebook button logs the phone's account in, as its renderer does); anything else fires the nearest tap gesture.</summary>
        static void Tocar(Element elemento)
        {
            if (elemento is PELLATRA.CustomControls.FacebookLoginButton)
            {
                var token = SessaoFacebook.Logar();
                if (token != null)
                    PELLATRA.App.PostSuccessFacebookAction?.Invoke(token);
                return;
            }
            if (elemento is Button botao)
            {
                ((IButtonController)botao).SendClicked();
                return;
            }
            for (var atual = elemento; atual != null; atual = atual.Parent)
            {
                // A touch lands on the view itself, or on a view laid over the same grid cell.
                var candidatos = new List<Element> { atual };
                if (atual.Parent is Grid grade && atual is View celula)
                    candidatos.AddRange(grade.Children.Where(v => v != atual && v.IsVisible && Grid.GetRow(v) == Grid.GetRow(celula)
                        && Grid.GetColumn(v) <= Grid.GetColumn(celula) && Grid.GetColumn(celula) < Grid.GetColumn(v) + Grid.GetColumnSpan(v)));
                foreach (var vista in candidatos.OfType<View>())
                {
                    // Only the first tap recogniser is fired, and only once, whatever its
                    // NumberOfTapsRequired; on a phone, a recogniser that asks for two taps needs
                    // a double tap.
                    if (vista.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer toque)
                    {
                        toque.SendTapped(vista);
                        return;
                    }
                }
            }
            throw new InvalidOperationException("nada a tocar em " + elemento);
        }

        /// <summary>The visible element named NAME (x:Name), else the first whose text is TEXT.</summary>
        Element Encontrar(string nomeOuTexto)
        {
            var elementos = ElementosVisiveis(PaginaDoTopo()).ToList();
            return elementos.FirstOrDefault(e => e.StyleId == nomeOuTexto)
                ?? elementos.FirstOrDefault(e => Texto(e)?.Trim() == nomeOuTexto.Trim())
                ?? throw new InvalidOperationException("nada na tela chamado " + nomeOuTexto);
        }

        static IEnumerable<Element> ElementosVisiveis(Element raiz)
        {
            if (raiz == null || (raiz is VisualElement ve && !ve.IsVisible))
                yield break;
            yield return raiz;
            IEnumerable<Element> filhos = raiz is ListView lista ? CelulasDaLista(lista) : ((IElementController)raiz).LogicalChildren;
            foreach (var filho in filhos.ToList())
                foreach (var e in ElementosVisiveis(filho))
                    yield return e;
        }

        /// <summary>A list's rows, made from its template as a phone's list would.</summary>
        static IEnumerable<Element> CelulasDaLista(ListView lista)
        {
            var itens = lista.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            // Every item gets a fresh row built from the template on each call, so rows keep no
            // state between commands, unlike a phone's ListView, which realises only the rows on
            // screen and keeps them; templates that are not ViewCell give no rows.
            for (var i = 0; i < itens.Count; i++)
            {
                var celula = lista.ItemTemplate?.CreateContent() as ViewCell;
                if (celula == null)
                    continue;
                celula.BindingContext = itens[i];
                celula.View.StyleId = celula.View.StyleId ?? $"{lista.StyleId}[{i}]";
                yield return celula.View;
            }
        }

        static string Texto(Element e) => e switch
        {
            Label rotulo => rotulo.FormattedText != null ? string.Concat(rotulo.FormattedText.Spans.Select(s => s.Text)) : rotulo.Text,
            Button botao => botao.Text,
            _ => null,
        };

        /// <summary>The top page: a popup, else the top modal, else the current page of the main page.</summary>
        Page PaginaDoTopo()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
                return popups[popups.Count - 1];
            return _visiveis.LastOrDefault();
        }

        static List<Page> CalcularPaginasVisiveis()
        {
            var lista = new List<Page>();
            var app = Application.Current;
            if (app?.MainPage == null)
                return lista;
            var modais = app.MainPage.Navigation.ModalStack;
            for (var pagina = modais.Count > 0 ? modais[modais.Count - 1] : app.MainPage; pagina != null;)
            {
                lista.Add(pagina);
                pagina = pagina is IPageContainer<Page> conteiner ? conteiner.CurrentPage : (pagina as MasterDetailPage)?.Detail;
            }
            lista.AddRange(PopupNavigation.Instance.PopupStack);
            return lista;
        }

        /// <summary>As a phone's renderers do: what left the screen disappears, what came on it appears.</summary>
        void AtualizarPaginasVisiveis()
        {
            var novas = CalcularPaginasVisiveis();
            var antigas = _visiveis;
            _visiveis = novas;
            foreach (var pagina in antigas.Where(p => !novas.Contains(p) && !(p is PopupPage)))
                pagina.SendDisappearing();
            foreach (var pagina in novas.Where(p => !antigas.Contains(p)))
            {
                IsPlatformEnabled.SetValue(pagina, true);
                if (!(pagina is PopupPage))
                    pagina.SendAppearing();
            }
        }

        /// <summary>Waits until no request is on the network and the main thread has been idle for Quietude (at most 15 s), then returns the screen.</summary>
        public string Aguardar()
        {
            var limite = DateTime.Now.AddSeconds(15);
            while (DateTime.Now < limite && !(Rede.Ociosa && Principal.Ociosa && DateTime.Now - Principal.UltimaAtividade > Quietude))
                Thread.Sleep(20);
            return Tela();
        }

        /// <summary>Waits until the screen shows the text (at most the given seconds) and returns it.</summary>
        public string AguardarTexto(string texto, double segundos = 15)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            string tela;
            while (!(tela = Tela()).Contains(texto) && DateTime.Now < limite)
                Thread.Sleep(100);
            return tela;
        }

        /// <summary>What happened since the last screen (shares, URIs, errors), then the top page and any open alert.</summary>
        public string Tela()
        {
            var sb = new StringBuilder();
            lock (_trava)
            {
                sb.Append(_eventos);
                _eventos.Clear();
            }
            Principal.Invocar(() =>
            {
                var pagina = PaginaDoTopo();
                if (pagina == null)
                    return;
                sb.AppendLine($"=== {string.Join(" > ", (pagina is PopupPage ? new List<Page> { pagina } : _visiveis).Select(p => p.GetType().Name))}: {(pagina is PopupPage ? pagina.Title : pagina.Title ?? _visiveis.LastOrDefault(p => p.Title != null)?.Title)} ===");
                var menu = _visiveis.SelectMany(p => p.ToolbarItems).Select(t => $"[{t.Text}]").ToList();
                if (menu.Count > 0 && !(pagina is PopupPage))
                    sb.AppendLine("menu: " + string.Join(" ", menu));
                foreach (var elemento in ElementosVisiveis(pagina))
                {
                    var linha = Descrever(elemento);
                    if (linha != null)
                        sb.AppendLine("  " + linha);
                }
            });
            lock (_trava)
                foreach (var alerta in _alertas)
                    sb.AppendLine($"ALERTA: {alerta.Title} | {alerta.Message} " + string.Join(" ", new[] { alerta.Accept, alerta.Cancel }.Where(b => b != null).Select(b => $"[{b}]")));
            return sb.ToString();
        }

        static string Descrever(Element e)
        {
            var nome = e.StyleId != null ? e.StyleId + ": " : "";
            var cor = e is View v && v.GestureRecognizers.Count > 0 && v.BackgroundColor != Color.Default && v.BackgroundColor != Color.White
                ? $" (cor {v.BackgroundColor.ToHex()})" : "";
            switch (e)
            {
                case Button b:
                    return $"{nome}[{b.Text?.Trim()}]" + (b.IsEnabled ? "" : " (desativado)");
                case Label l:
                    var texto = Texto(l);
                    return string.IsNullOrWhiteSpace(texto) ? null : nome + texto.Replace("\n", " ");
                case Entry en:
                    return $"{nome}<{en.Text}>" + (string.IsNullOrEmpty(en.Text) ? $" ({en.Placeholder})" : "");
                case Editor ed:
                    return $"{nome}<{ed.Text}>";
                case Switch s:
                    return nome + (s.IsToggled ? "ligado" : "desligado");
                case DatePicker d:
                    return nome + d.Date.ToString("dd/MM/yyyy");
                case TimePicker t:
                    return nome + t.Time.ToString(@"hh\:mm");
                case Picker p:
                    return nome + string.Join(" | ", p.Items.Select((item, i) => i == p.SelectedIndex ? $"*{item}*" : item));
                case ActivityIndicator a:
                    return a.IsRunning ? nome + "(carregando)" : null;
                case WebView w:
                    return nome + (w.Source is UrlWebViewSource url ? url.Url : w.Source is HtmlWebViewSource html ? $"HTML ({html.Html?.Length} caracteres)" : "");
                case ContentView c when c.GetType().Assembly == typeof(PELLATRA.App).Assembly && c.StyleId == null:
                    return $"({c.GetType().Name})";
                case Image i when e.StyleId != null:
                    return nome + (i.Source is FileImageSource arquivo ? arquivo.File : i.Source is UriImageSource uri ? uri.Uri?.ToString() : "");
                default:
                    return cor != "" ? nome + "(tocável)" + cor : null;
            }
        }
    }

    /// <summary>The phone's network activity: HTTP requests started and not yet answered, from .NET's HTTP events.</summary>
    sealed class Rede : System.Diagnostics.Tracing.EventListener
    {
        static int _emAndamento;
        static Rede _instancia;

        public static bool Ociosa => Volatile.Read(ref _emAndamento) == 0;

        public static void Observar() => _instancia ??= new Rede();

        protected override void OnEventSourceCreated(System.Diagnostics.Tracing.EventSource fonte)
        {
            if (fonte.Name == "System.Net.Http")
                EnableEvents(fonte, System.Diagnostics.Tracing.EventLevel.Informational);
        }

        protected override void OnEventWritten(System.Diagnostics.Tracing.EventWrittenEventArgs evento)
        {
            if (evento.EventName == "RequestStart")
                Interlocked.Increment(ref _emAndamento);
            else if (evento.EventName == "RequestStop")
                Interlocked.Decrement(ref _emAndamento);
        }
    }

    class InfoDoAparelho : DeviceInfo
    {
        /// <summary>
        /// These are fixed values, so every run reports a 1080×1920 pixel screen at scale 3
        /// (360×640 units), whereas DeviceInfo on a real device reports that device's own screen.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }
}
