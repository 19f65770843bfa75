/*
 * Shows the signed-in user's home screen: the profile header, recent meetings, and actions to
 * create a meeting, invite friends or sign out. The constructor starts a background refresh of the
 * user's profile and, after a three-second delay, a location request. OnAppearing reloads the
 * meeting list each time the page shows. Where these paths read App.UsuarioLogado, they fall back
 * to LoginPage when it is null. Control changes made from background work go through
 * Device.BeginInvokeOnMainThread.
 */
using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views.ContentViews;
using Plugin.Analytics;
using Plugin.Geolocator;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PELLATRA.Views
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            this.btCriarEncontro.Clicked += BtCriarEncontro_Clicked;

            // Sign-out clears the logged user, the local database and the Facebook session before
            // showing LoginPage. It then blanks the push tag so the device is no longer tagged
            // with the user ID.
            this.ToolbarItems.Add(new ToolbarItem("Sair", "icone_sair.png", () => {
                App.ApagarUsuarioLogado();
                DBContract.NewInstance().ClearDatabase();

                // LOGOUT FACEBOOK
                DependencyService.Get<Dependencias.IFacebookLoginServices>().DeslogarUsuario();

                Application.Current.MainPage = new LoginPage();

                Com.OneSignal.OneSignal.Current.SendTag("userID", "");
            }));

            Task.Run(async () => await this.CarregarInformacoesUsuario());

            // The position is requested with accuracy 100 and a ten-second timeout; the result is
            // not used here.
            Task.Delay(3000).ContinueWith(async (r) => {
                var _locator = CrossGeolocator.Current;
                _locator.DesiredAccuracy = 100;

                await _locator.GetPositionAsync(TimeSpan.FromSeconds(10), null, false);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var _usuario = App.UsuarioLogado;

            if (_usuario == null)
            {
                Application.Current.MainPage = new LoginPage();
            }
            else
            {
                // Runs off the UI thread so the server call does not block the page. The loader
                // stays visible until the last BeginInvokeOnMainThread hides it, whether or not
                // meetings came back.
                Task.Run(async () =>
                {
                    Device.BeginInvokeOnMainThread(() => {
                        loaderEncontros.IsVisible = loaderEncontros.IsRunning = true;
                        cvEncontrosMarcados.IsVisible = false;
                    });

                    List<Encontro> _encontros = await WebServices.GetEncontrosDoUsuario(_usuario.ID);
                    if (_encontros != null && _encontros.Count > 0)
                    {
                        StackLayout _sltemp = new StackLayout();

                        Device.BeginInvokeOnMainThread(() => {
                            foreach (Encontro _encontro in _encontros)
                            {
                                // Keeps meetings dated from 15 days ago onward, future ones
                                // included, so one from 16 days ago is dropped. Each kept item is
                                // followed by a one-unit black separator.
                                if (_encontro.Data >= DateTime.Now.AddDays(-15))
                                {
                                    _sltemp.Children.Add(new ItemEncontroContentView(_encontro));
                                    _sltemp.Children.Add(new BoxView { Color = Color.FromHex("#000000"), HeightRequest = 1 });
                                }
                            }

                            cvEncontrosMarcados.Content = _sltemp;
                        });
                    }

                    Device.BeginInvokeOnMainThread(() => {
                        loaderEncontros.IsVisible = loaderEncontros.IsRunning = false;
                        cvEncontrosMarcados.IsVisible = true;
                    });

                    // Called on each appearance, after the meeting list has been rebuilt.
                    await App.VerificarEAbrirItemNotificacao();

                    CrossAnalytics.Current.TrackScreen("Página principal");
                });
            }
        }

        /// <summary>
        /// Refreshes the cached user from Facebook when a token is stored; without a token, the
        /// cached record is shown unchanged. A null profile wipes the local database and sends the
        /// user to LoginPage.
        /// </summary>
        private async Task CarregarInformacoesUsuario()
        {
            var _usuario = App.UsuarioLogado;

            if (_usuario == null)
            {
                Device.BeginInvokeOnMainThread(() => {
                    Application.Current.MainPage = new LoginPage();
                });
                return;
            }

            if (!string.IsNullOrWhiteSpace(_usuario.FacebookToken))
            {
                FacebookServices _facebookServices = new FacebookServices();
                FacebookProfile _facebookProfile = await _facebookServices.GetFacebookProfileAsync(_usuario.FacebookToken);

                if (_facebookProfile == null)
                {
                    DBContract.NewInstance().ClearDatabase();

                    Device.BeginInvokeOnMainThread(() => {
                        Application.Current.MainPage = new LoginPage();
                    });
                    return;
                }

                _usuario = _facebookServices.ConverterPerfilFacebookParaUsuarioLocal(_facebookProfile, _usuario.FacebookToken);

                // The server's returned user replaces the local one. The profile's friends are
                // converted and stored alongside it.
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
                DBContract.NewInstance().InserirOuSubstituirListaModelo(_facebookServices.ConverterAmigoDoPerfilParaAmigoLocal(_facebookProfile));
            }

            // Reached both after a refresh and for users without a token. The photo is set only
            // when a URL exists; otherwise the image source is left untouched.
            Device.BeginInvokeOnMainThread(() => {
                this.lbNomeUsuario.Text = _usuario.Nome;

                if (!string.IsNullOrWhiteSpace(_usuario.FotoUrl))
                {
                    this.imFotoUsuario.Source = _usuario.FotoUrl;
                }

                this.loaderPerfilUsuario.IsVisible = this.loaderPerfilUsuario.IsRunning = false;
                this.slConteudo.IsVisible = true;
            });
        }

        private void BtConvidarAmigos_Clicked(object sender, EventArgs e)
        {
            // Opens the platform share sheet with a fixed invitation text and "Selecione" as the
            // chooser title.
            CrossShare.Current.Share(new ShareMessage
            {
                Title = "VamoMarcar",
                Text = "Não sabe onde marcar os seus encontros, rolês ou reuniões? "
                + "O *VamoMarcar* te ajuda. App disponível para Android: http://android-app.example e iOS: http://ios-app.example"
            }, new ShareOptions() { ChooserTitle = "Selecione" });
        }

        private void BtCriarEncontro_Clicked(object sender, EventArgs e)
        {
            App.NavegacaoApp.PushAsync(new CriarEncontroPage());
        }
    }
}
