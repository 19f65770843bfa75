/*
 * Signs a user in either with a Facebook access token or with login and password, then saves the
 * returned user locally, tags the OneSignal device with the user's ID and replaces the app's main
 * page with a navigation page. The constructor resumes a Facebook session when a token is already
 * stored and sets App.PostSuccessFacebookAction so that a later Facebook login takes the same
 * path. Each flow shows a loading popup first and removes it on every exit, whether it succeeds or
 * fails.
 */
using Com.OneSignal;
using PELLATRA.CustomControls;
using PELLATRA.DataAccess;
using PELLATRA.Dependencias;
using PELLATRA.Models;
using PELLATRA.Views.Login;
using Plugin.Analytics;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage

    {
        #region MyRegion

        public LoginPage()
        {

            InitializeComponent();
            btLogar.Clicked += BtLogar_Clicked;

            var tokenUsuario = DependencyService.Get<IFacebookLoginServices>().ObterTokenAcesso();

            // Task.Run keeps the profile and server calls out of the constructor, so the method
            // below must send all UI work to the main thread.
            if (!string.IsNullOrWhiteSpace(tokenUsuario))
                Task.Run(() => TrabalharInformacoesUsuario(tokenUsuario));

            App.PostSuccessFacebookAction = async (token) => await TrabalharInformacoesUsuario(token);

            Appearing += (s, e) => CrossAnalytics.Current.TrackScreen("Login");

            var gesture = new TapGestureRecognizer();
            gesture.Tapped += async (s, e) => await Navigation.PushModalAsync(new EsqueciMinhaSenhaPage());

            lbEsqueciMinhaSenha.GestureRecognizers.Add(gesture);
        }

        async Task TrabalharInformacoesUsuario(string token)

        {
            // The popup is pushed through the main thread because this method may be running on a
            // pool thread.
            Device.BeginInvokeOnMainThread(async () => await Navigation.PushPopupAsync(new Views.Popups.LoadingPopupPage(), true));

            var facebookServices = new FacebookServices();
            var perfil = await facebookServices.GetFacebookProfileAsync(token);

            // On a missing profile the popup is closed, an alert is shown and DeslogarUsuario is
            // called before returning.
            if (perfil == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopPopupAsync(true);
                    await DisplayAlert("Falha ao entrar", "Por favor, tente novamente mais tarde.", "OK");
                    DependencyService.Get<IFacebookLoginServices>().DeslogarUsuario();
                });

                return;
            }

            var usuarioFacebook = facebookServices.ConverterPerfilFacebookParaUsuarioLocal(perfil, token);
            // The registration date and active flag are set on the client before the user is
            // posted to the server.
            usuarioFacebook.DataCadastro = DateTime.Now;
            usuarioFacebook.Ativo = true;



            // A null result means the server call failed, and it gets the same close, alert and
            // log-out handling as a missing profile.
            var usuario = await WebServices.PostUsuario(usuarioFacebook, null);

            if (usuario == null)
            {

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopPopupAsync(true);
                    await DisplayAlert("Falha ao conectar com o servidor", "Por favor, tente novamente mais tarde.", "OK");
                    DependencyService.Get<IFacebookLoginServices>().DeslogarUsuario();
                });

                return;
            }

            // The user is stored and the device is tagged with its ID before the main page is
            // replaced.
            DBContract.NewInstance().InserirOuSubstituirModelo<Usuario>(usuario);
            OneSignal.Current.SendTag("userID", usuario.ID.ToString());


            Device.BeginInvokeOnMainThread(async () =>
            {
                // PopAllPopupAsync clears the whole popup stack, not just the loading popup pushed
                // above.
                await Navigation.PopAllPopupAsync(true);

                Application.Current.MainPage = new NavigationPage(new MainPage())
                {
                    BarBackgroundColor = Color.FromHex("1e1c20"),
                    BarTextColor = Color.White
                };
            });

        }



        async void BtLogar_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushPopupAsync(new Views.Popups.LoadingPopupPage(), true);

            // Because the popup is already showing, this early exit has to pop it again.
            if (string.IsNullOrWhiteSpace(etLogin.Text) || string.IsNullOrWhiteSpace(etSenha.Text))
            {
                lbMensagens.IsVisible = true;
                lbMensagens.Text = "Informe seu login e senha para continuar.";
                await Navigation.PopPopupAsync(true);
                return;
            }

            //Pra passar na análise da Apple
            if (AppConstants.LOGIN_REVISAO != null && etLogin.Text?.ToLower() == AppConstants.LOGIN_REVISAO && etSenha.Text?.ToLower() == AppConstants.SENHA_REVISAO)
            {
                var token = await WebServices.GetTokenUsuarioSalvo();
                // The popup is closed before the Facebook flow runs, since that flow pushes its
                // own loading popup.
                await Navigation.PopPopupAsync(true);
                await TrabalharInformacoesUsuario(token);
                return;
            }

            // The login is lowercased but the password is sent exactly as typed.
            var usuario = await WebServices.LogarUsuario(etLogin.Text.ToLower(), etSenha.Text);

            // The popup is closed before the result is checked, so it is removed on both success
            // and failure.
            await Navigation.PopPopupAsync(true);

            if (usuario != null)
            {

                DBContract.NewInstance().InserirOuSubstituirModelo<Usuario>(usuario);
                OneSignal.Current.SendTag("userID", usuario.ID.ToString());

                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new MainPage())
                    {
                        BarBackgroundColor = Color.FromHex("1e1c20"),
                        BarTextColor = Color.White
                    };
                });
            }

            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    lbMensagens.IsVisible = true;
                    lbMensagens.Text = "Falha no acesso. Verifique os seus dados e tente novamente.";
                });
            }

        }

        async void btCadastrar_Clicked(object sender, System.EventArgs e)
        {
            // The registration page is opened modally through App.NavegacaoApp, not through this
            // page's Navigation.
            await App.NavegacaoApp.PushModalAsync(new CadastroUsuarioPage());
        }

        #endregion
    }
}
