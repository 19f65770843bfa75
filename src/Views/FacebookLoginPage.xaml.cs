/*
 * Runs the Facebook sign-in inside a web view and turns the returned token into a local account.
 * The constructor points the web view at the OAuth dialog and subscribes to its navigation events.
 * Each navigated URL is scanned by ExtractAccessTokenFromUrl. Once a token appears, the handler
 * fetches the profile, registers the user with the server, stores the server's copy locally, tags
 * the push service with its ID and swaps in the main page. A failed profile fetch or server post
 * shows an alert and returns to LoginPage.
 */
using PELLATRA.DataAccess;
using PELLATRA.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacebookLoginPage : ContentPage
    {
        public FacebookLoginPage()
        {
            InitializeComponent();

            var _urlFacebookAuth = "https://www.facebook.com/dialog/oauth?client_id="
            + AppConstants.FACEBOOK_APP_ID
            + "&display=popup&response_type=token&scope=public_profile,email,user_friends&redirect_uri="
            + "http://www.facebook.com/connect/login_success.html";

            this.wvLogin.Source = _urlFacebookAuth;
            this.wvLogin.HeightRequest = 1;

            this.wvLogin.Navigated += WebViewOnNavigated;
        }

        /// <summary>
        /// Fires for every page the web view finishes loading. Only a URL carrying a token passes
        /// the check below, so intermediate login pages are ignored.
        /// </summary>
        private async void WebViewOnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var _accessToken = ExtractAccessTokenFromUrl(e.Url);

            if (_accessToken != "")
            {
                Device.BeginInvokeOnMainThread(() => {
                    wvLogin.IsVisible = false;
                    slCarregando.IsVisible = true;
                });

                FacebookServices _facebookServices = new FacebookServices();
                FacebookProfile _facebookProfile = await _facebookServices.GetFacebookProfileAsync(_accessToken);

                if (_facebookProfile == null)
                {
                    Device.BeginInvokeOnMainThread(async () => {
                        await this.DisplayAlert("Falha ao entrar", "Por favor, tente novamente mais tarde.", "OK");

                        Application.Current.MainPage = new LoginPage();
                    });

                    return;
                }

                Usuario _usuario = _facebookServices.ConverterPerfilFacebookParaUsuarioLocal(_facebookProfile, _accessToken);
                _usuario.DataCadastro = DateTime.Now;
                _usuario.Ativo = true;

                // The server's reply replaces the local object, so the ID used for the local store
                // and the push tag comes from the server. A null reply means the post failed.
                _usuario = await WebServices.PostUsuario(_usuario);

                if (_usuario == null)
                {
                    Device.BeginInvokeOnMainThread(async () => {
                        await this.DisplayAlert("Falha ao conectar com o servidor", "Por favor, tente novamente mais tarde.", "OK");

                        Application.Current.MainPage = new LoginPage();
                    });

                    return;
                }

                DBContract.NewInstance().InserirOuSubstituirModelo(_usuario);

                // SET APP SERVICES TO USER
                Com.OneSignal.OneSignal.Current.SendTag("userID", _usuario.ID.ToString());

                Application.Current.MainPage = new NavigationPage(new MainPage())
                {
                    BarBackgroundColor = Color.FromHex("2a3e50"),
                    BarTextColor = Color.White
                };
            }
        }

        private string ExtractAccessTokenFromUrl(string url)
        {
            var accessTokenPattern = "access_token";
            var expiresInPattern = "&expires_in=";

            if (url.Contains(accessTokenPattern) && url.Contains(expiresInPattern))
            {
                // 13 is the length of "access_token=", so the start lands on the token's first
                // character. For "...#access_token=ABC&expires_in=3600", start and end bracket
                // "ABC".
                var _startIndex = url.IndexOf("access_token=") + 13;
                var _endIndex = url.IndexOf(expiresInPattern);

                return url.Substring(_startIndex, _endIndex - _startIndex);
            }

            // An empty string tells WebViewOnNavigated that this navigation carried no token.
            return string.Empty;
        }
    }
}
