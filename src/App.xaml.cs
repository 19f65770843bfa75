/*
 * Starts the Xamarin.Forms app by choosing its first page from the locally stored user and a
 * tutorial flag, and connects OneSignal push notifications to a local key-value store. Both
 * notification handlers copy the title, body, event id and launch URL into that store. The
 * received handler then schedules VerificarEAbrirItemNotificacao, which reads and deletes those
 * keys and then either shows a plain alert or fetches the meeting and offers to open its page. The
 * lifecycle overrides keep a static background flag that makes that method return early, and
 * NavegacaoApp chooses the right navigation stack whether or not a RootPage is the main page.
 */
using System;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Ixneto.Views.Tutorial;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace PELLATRA
{
    public partial class App : Application
    {
        /// <summary>
        /// Starts as true, so a notification that arrives before OnStart runs is stored but not
        /// shown. OnStart and OnResume clear it, and OnSleep sets it again.
        /// </summary>
        private static bool APP_EM_BACKGROUND = true;

        public static Action<string> PostSuccessFacebookAction { get; set; }
        /// <summary>
        /// Cache for UsuarioLogado. ApagarUsuarioLogado resets it, so the next read queries the
        /// database again.
        /// </summary>
        private static Usuario _usuarioLogado;

        public static INavigation NavegacaoApp
        {
            get
            {
                //Lógica necessária pois existe o MainPage, e o MasterPage/DetailPage
                if (Current.MainPage is RootPage)
                {
                    // Under a RootPage, pages must be pushed onto the detail page's stack so the
                    // master menu stays in place. Any other main page uses its own navigation.
                    return (Current.MainPage as RootPage).Detail.Navigation;
                }
                else
                {
                    return Current.MainPage.Navigation;

                }
            }
        }

        public static Usuario UsuarioLogado
        {
            get
            {
                // A null result is not cached, so while no user is stored, every read queries the
                // database again.
                if (_usuarioLogado == null)
                {
                    _usuarioLogado = DBContract.NewInstance().BuscarUsuario();
                }

                return _usuarioLogado;
            }
        }

        /// <summary>
        /// Clears only the in-memory cache. The stored user record is not changed here.
        /// </summary>
        public static void ApagarUsuarioLogado()
        {
            _usuarioLogado = null;
        }

        public App()
        {
            InitializeComponent();

            //Definindo a página inicial do app
            if (UsuarioLogado != null)
            {
                // A logged-in user goes straight to MainPage inside a navigation page with a dark
                // bar. Tutorial and login are only considered when there is no user.
                MainPage = new NavigationPage(new MainPage())
                {
                    BarBackgroundColor = Color.FromHex("1e1c20"),
                    BarTextColor = Color.White
                };
            }
            else if (DBContract.NewInstance().BuscarValorChave("USUARIO_VIU_APRESENTACAO")?.Valor == null)
            {
                // The tutorial shows while the USUARIO_VIU_APRESENTACAO key is missing or has a
                // null value. Any non-null stored value sends the app to LoginPage instead.
                MainPage = new TutorialPage();
            }
            else
            {
                MainPage = new LoginPage();
            }

            //Configurando o OneSignal
            OneSignal.Current.StartInit(AppConstants.ONESIGNAL_APP_ID)
                              .HandleNotificationReceived(HandlerNotificacaoRecebida)
                              .HandleNotificationOpened(HandlerNotificacaoAberta)
                              .InFocusDisplaying(OSInFocusDisplayOption.None)
                              .EndInit();
        }

        #region MetodosOneSignal

        /// <summary>
        /// Runs when a notification arrives. The init sets InFocusDisplaying to None, so the alert
        /// raised through VerificarEAbrirItemNotificacao is how the user sees it in the foreground.
        /// </summary>
        private void HandlerNotificacaoRecebida(OSNotification notification)
        {
            // Any exception from reading the payload or writing the store is swallowed, so a
            // malformed notification is simply dropped.
            try
            {
                var data = notification.payload.additionalData;
                var db = DBContract.NewInstance();

                // Insert-or-replace overwrites the previous notification's values, so only the
                // latest notification is kept.
                db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_TITULO_NOTIFICACAO, Valor = notification.payload.title });
                db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_MENSAGEM_NOTIFICACAO, Valor = notification.payload.body });

                if (data != null && data.Count > 0 &&
                    data.ContainsKey("idEvento"))
                {
                    // Stored as text and later read back with Convert.ToInt32, so the value must
                    // be an integer.
                    var idEvento = data["idEvento"].ToString();
                    db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_ID_ITEM_NOTIFICACAO, Valor = idEvento, Tipo = TipoChave.ControleInterno });
                }

                if (notification.payload.launchURL != null)
                {
                    db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_URL_NOTIFICACAO, Valor = notification.payload.launchURL });
                }

                //Abre a tela do item caso seja necessário
                if (Application.Current != null) //Caso aplicação estiver aberta
                {
                    if (notification.payload.launchURL != null)
                    {
                        db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_URL_NOTIFICACAO, Valor = notification.payload.launchURL });
                    }

                    //Na Thread separada por que é uma ação de UI
                    Task.Run(() => VerificarEAbrirItemNotificacao());
                }
            }
            catch (Exception)
            {

            }
            
        }

        /// <summary>
        /// Runs when the user taps a notification. It stores the same keys as the received handler,
        /// but instead of showing an alert it only returns to the root page.
        /// </summary>
        private void HandlerNotificacaoAberta(OSNotificationOpenedResult result)
        {
            try
            {
                var data = result.notification.payload.additionalData;
                var db = DBContract.NewInstance();

                db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_TITULO_NOTIFICACAO, Valor = result.notification.payload.title });
                db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_MENSAGEM_NOTIFICACAO, Valor = result.notification.payload.body });

                if (data != null && data.Count > 0 &&
                    data.ContainsKey("idEvento"))
                {
                    var idEvento = data["idEvento"].ToString();
                    db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_ID_ITEM_NOTIFICACAO, Valor = idEvento, Tipo = TipoChave.ControleInterno });
                }

                if (result.notification.payload.launchURL != null)
                {
                    db.InserirOuSubstituirModelo(new ChaveValor { Chave = AppConstants.CHAVE_URL_NOTIFICACAO, Valor = result.notification.payload.launchURL });
                }

                //Abre a tela do item caso seja necessário
                if (Application.Current != null) //Caso a aplicação estiver aberta
                {
                    // Navigation changes the UI, so it is queued on the main thread.
                    Device.BeginInvokeOnMainThread(async () => 
                    {
                        //Volta para a homepage da aplicacao
                        await NavegacaoApp.PopToRootAsync();
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Consumes the stored notification once: it reads the three keys, deletes them, then shows
        /// or opens it.
        /// </summary>
        public static async Task VerificarEAbrirItemNotificacao()
        {
            if (APP_EM_BACKGROUND)
            {
                // Returning before anything is read leaves the keys stored for a later call.
                return;
            }

            var db = DBContract.NewInstance();

            //Carrega as configuracoes salvas anteriormente
            var chaveTitulo = db.BuscarValorChave(AppConstants.CHAVE_TITULO_NOTIFICACAO);
            var chaveMensagem = db.BuscarValorChave(AppConstants.CHAVE_MENSAGEM_NOTIFICACAO);
            var chaveIdEvento = db.BuscarValorChave(AppConstants.CHAVE_ID_ITEM_NOTIFICACAO);

            //Verifica se existem valores
            if (chaveTitulo == null && chaveMensagem == null && chaveIdEvento == null)
            {
                return;
            }

            //Apaga a configuracao
            db.ApagarChaveValor(AppConstants.CHAVE_TITULO_NOTIFICACAO);
            // Keys are deleted before anything is shown, so a notification is handled at most
            // once, even when the fetch below returns nothing.
            db.ApagarChaveValor(AppConstants.CHAVE_MENSAGEM_NOTIFICACAO);
            db.ApagarChaveValor(AppConstants.CHAVE_ID_ITEM_NOTIFICACAO);

            //Se for apenas uma mensagem simples
            if (chaveIdEvento == null)
            {
                // Having no event id means a plain message, shown as a single-button alert.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert(chaveTitulo.Valor, chaveMensagem.Valor, "Fechar");
                });
                return;
            }

            // Fetches the meeting by its id. If the result is null, the method ends silently
            // because the keys are already gone.
            var modelo = await WebServices.GetEncontro(Convert.ToInt32(chaveIdEvento.Valor));
            if (modelo == null)
            {
                return;
            }

            //Espera 0.5 segundo e abre um alerta
            await Task.Delay(500).ContinueWith(arg =>
            {
                // The alert and navigation run on the main thread, since the delay continuation
                // runs off it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var visualizarAgora = await Application.Current.MainPage.DisplayAlert(chaveTitulo.Valor, chaveMensagem.Valor + " - Deseja visualizar agora?", "Sim", "Não");

                    if (visualizarAgora)
                    {
                        //Volta para a homepage da aplicacao
                        await NavegacaoApp.PopToRootAsync();

                        //Caso o encontro tenha sido confirmado por outro usuario
                        if (modelo.EstaAguardandoConfirmacaoPresenca == false && (modelo.Status.Trim() == "Confirmacao" || modelo.Status.Trim() == "Cancelado"))
                        {
                            // For example, a meeting that is not awaiting confirmation and whose
                            // status is "Cancelado " (trimmed to "Cancelado") opens its details.
                            // Every other case opens StatusEncontroPage with the flag set to true.
                            await NavegacaoApp.PushAsync(new DetalhesEncontroPage(modelo));
                        }
                        else
                        {
                            await NavegacaoApp.PushAsync(new StatusEncontroPage(modelo, true));
                        }
                    }
                });
            });
        }

        #endregion

        #region EstadosDoApp

        /// <summary>
        /// Clearing the flag lets VerificarEAbrirItemNotificacao show stored notifications.
        /// </summary>
        protected override void OnStart()
        {
            APP_EM_BACKGROUND = false;
        }

        /// <summary>
        /// While this flag is set, VerificarEAbrirItemNotificacao returns without touching the
        /// stored keys.
        /// </summary>
        protected override void OnSleep()
        {
            //Handle when your app sleeps
            APP_EM_BACKGROUND = true;
        }

        protected override void OnResume()
        {
            APP_EM_BACKGROUND = false;
            //Handle when your app resumes
        }

        #endregion
    }
}
