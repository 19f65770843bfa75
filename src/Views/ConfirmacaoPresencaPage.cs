namespace PELLATRA.Views {
    using System;
    using System.Reflection;
    using Rg.Plugins.Popup.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\ConfirmacaoPresencaPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public class ConfirmacaoPresencaPage : global::Xamarin.Forms.ContentPage {
        
        private PELLATRA.Models.Encontro EncontroAtual;
        
        private global::Plugin.Geolocator.Abstractions.Position LocalizacaoUsuario;
        
        private string CepDeSaida;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::PELLATRA.Views.ContentViews.SelecaoDeLocalContentView selecaoLocal;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Label lbMensagens;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Button btConfirmarConvite;
        
        public ConfirmacaoPresencaPage() {
            this.InitializeComponent();
            base.Title = "Confirmação de Presença";
            this.RegistrarListenersLocalizacaoDeSaida();

            this.Appearing += (s, e) => 
            {
                Plugin.Analytics.CrossAnalytics.Current.TrackScreen("Confirmação de presença");
            };
        }
        
        public ConfirmacaoPresencaPage(PELLATRA.Models.Encontro encontro) {
            this.InitializeComponent();
            EncontroAtual = encontro;
            base.Title = "Confirmação de Presença";

            if (encontro.CategoriaID == "preselecionado")
            {
                this.selecaoLocal.IsVisible = false;
                this.btConfirmarConvite.IsEnabled = true;
                this.LocalizacaoUsuario = new Plugin.Geolocator.Abstractions.Position { Latitude = 1, Longitude = 1 };
            }
            else
            {
                this.RegistrarListenersLocalizacaoDeSaida();
            }
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<PELLATRA.Views.Popups.BuscaDeEnderecoPopupPage, Locator.Portable.Repositories.GeocodingWebServiceController.Contracts.GeocodingResultContract>(this, AppConstants.MENSAGEM_ENDERECO_SAIDA_INFORMADO);
            MessagingCenter.Unsubscribe<PELLATRA.Views.Popups.CepPopupPage, string>(this, AppConstants.MENSAGEM_CEP_SAIDA_INFORMADO);
            MessagingCenter.Unsubscribe<PELLATRA.Views.ContentViews.SelecaoDeLocalContentView>(this, AppConstants.MENSAGEM_LOCAL_SAIDA_ALTERADO);
            MessagingCenter.Unsubscribe<PELLATRA.Views.ContentViews.SelecaoDeLocalContentView, Plugin.Geolocator.Abstractions.Position>(this, AppConstants.MENSAGEM_LOCALIZACAO_INFORMADA);
            base.OnDisappearing();
        }

        private void RegistrarListenersLocalizacaoDeSaida()
        {
            MessagingCenter.Subscribe<PELLATRA.Views.ContentViews.SelecaoDeLocalContentView>(this, AppConstants.MENSAGEM_LOCAL_SAIDA_ALTERADO, (s) =>
            {
                this.btConfirmarConvite.IsEnabled = false;
            });

            MessagingCenter.Subscribe<PELLATRA.Views.Popups.CepPopupPage, string>(this, AppConstants.MENSAGEM_CEP_SAIDA_INFORMADO, ReceberCepInformado);

            MessagingCenter.Subscribe<PELLATRA.Views.Popups.BuscaDeEnderecoPopupPage, Locator.Portable.Repositories.GeocodingWebServiceController.Contracts.GeocodingResultContract>(this, AppConstants.MENSAGEM_ENDERECO_SAIDA_INFORMADO, ReceberEnderecoInformado);

            MessagingCenter.Subscribe<PELLATRA.Views.ContentViews.SelecaoDeLocalContentView, Plugin.Geolocator.Abstractions.Position>(this, AppConstants.MENSAGEM_LOCALIZACAO_INFORMADA, ReceberLocalizacaoInformada);
        }

        private async void AceitarPresenca(object sender, EventArgs e)
        {
            await this.Navigation.PushPopupAsync(new PELLATRA.Views.Popups.LoadingPopupPage());

            double latitude = this.LocalizacaoUsuario != null ? this.LocalizacaoUsuario.Latitude : 0;
            double longitude = this.LocalizacaoUsuario != null ? this.LocalizacaoUsuario.Longitude : 0;

            var sucesso = await PELLATRA.DataAccess.WebServices.GetAtualizarPresencaConvidado(App.UsuarioLogado.ID, this.EncontroAtual.ID, true, this.CepDeSaida, latitude, longitude);
            await this.Navigation.PopPopupAsync();
            if (sucesso)
            {
                this.lbMensagens.IsVisible = false;
                await App.NavegacaoApp.PopAsync();
				MessagingCenter.Send(new RootPage(), AppConstants.MENSAGEM_ATUALIZAR_STATUS_ENCONTRO);
			}
            else
            {
                this.lbMensagens.IsVisible = true;
                this.lbMensagens.TextColor = Color.Gray;
                this.lbMensagens.Text = "Falha ao registrar. Verifique a localização informada e tente novamente.";
            }
        }

        private async void RecusarPresenca(object sender, EventArgs e)
        {
            await App.NavegacaoApp.PushPopupAsync(new PELLATRA.Views.Popups.LoadingPopupPage());

            var sucesso = await PELLATRA.DataAccess.WebServices.GetAtualizarPresencaConvidado(App.UsuarioLogado.ID, this.EncontroAtual.ID, false, null, 0, 0);
            await App.NavegacaoApp.PopPopupAsync();
            
            if (sucesso)
            {
                await App.NavegacaoApp.PopAsync();
				MessagingCenter.Send(new RootPage(), AppConstants.MENSAGEM_ATUALIZAR_STATUS_ENCONTRO);
			}
            else
            {
                this.lbMensagens.IsVisible = true;
                this.lbMensagens.TextColor = Color.Gray;
                this.lbMensagens.Text = "Falha ao recusar. Tente novamente mais tarde.";
            }
        }

        private void ReceberLocalizacaoInformada(Views.ContentViews.SelecaoDeLocalContentView sender, Plugin.Geolocator.Abstractions.Position localizacao)
        {
            this.LocalizacaoUsuario = localizacao;
            this.CepDeSaida = null;
            this.btConfirmarConvite.IsEnabled = true;
        }

        private void ReceberEnderecoInformado(Views.Popups.BuscaDeEnderecoPopupPage sender, Locator.Portable.Repositories.GeocodingWebServiceController.Contracts.GeocodingResultContract endereco)
        {
            this.LocalizacaoUsuario = new Plugin.Geolocator.Abstractions.Position { Latitude = endereco.geometry.location.lat, Longitude = endereco.geometry.location.lng };
            this.CepDeSaida = null;
            this.btConfirmarConvite.IsEnabled = true;
        }

        private void ReceberCepInformado(Views.Popups.CepPopupPage sender, string cep)
        {
            this.LocalizacaoUsuario = null;
            this.CepDeSaida = cep;
            this.btConfirmarConvite.IsEnabled = true;
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery {AssemblyName = typeof(ConfirmacaoPresencaPage).GetTypeInfo().Assembly.GetName(), ResourcePath = "Views/ConfirmacaoPresencaPage.xaml"})) {
                __InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                __InitComponentRuntime();
                return;
            }
            global::Xamarin.Forms.StackLayout stackLayout = new global::Xamarin.Forms.StackLayout();
            global::Xamarin.Forms.ScrollView scrollView = new global::Xamarin.Forms.ScrollView();
            global::Xamarin.Forms.Internals.INameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("selecaoLocal", this.selecaoLocal = new PELLATRA.Views.ContentViews.SelecaoDeLocalContentView());
            if ((this.selecaoLocal.StyleId == null))  {
                this.selecaoLocal.StyleId = "selecaoLocal";
            }
            nameScope.RegisterName("lbMensagens", this.lbMensagens = new global::Xamarin.Forms.Label());
            if ((this.lbMensagens.StyleId == null))  {
                this.lbMensagens.StyleId = "lbMensagens";
            }
            nameScope.RegisterName("btConfirmarConvite", this.btConfirmarConvite = new global::Xamarin.Forms.Button());
            if ((this.btConfirmarConvite.StyleId == null))  {
                this.btConfirmarConvite.StyleId = "btConfirmarConvite";
            }
            this.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.White);
            scrollView.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            stackLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            stackLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            stackLayout.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0D);
            stackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0, 20, 0, 0));
            global::Xamarin.Forms.Label label = new global::Xamarin.Forms.Label();
            label.SetValue(global::Xamarin.Forms.Label.TextProperty, "CONFIRME SUA PRESENÇA!");
            label.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, ((global::Xamarin.Forms.FontAttributes)(new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold"))));
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            object[] cacheProvider = new object[4];
            cacheProvider[0] = label;
            cacheProvider[1] = stackLayout;
            cacheProvider[2] = scrollView;
            cacheProvider[3] = this;
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider provider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(cacheProvider, global::Xamarin.Forms.Label.FontSizeProperty, nameScope);
            serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), provider);
            serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), provider);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver xmlNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            xmlNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
            xmlNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            xmlNamespaceResolver.Add("localIncludes", "clr-namespace:PELLATRA.Views.ContentViews");
            serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(xmlNamespaceResolver, typeof(ConfirmacaoPresencaPage).GetTypeInfo().Assembly));
            serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(11, 76)));
            label.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("18", serviceProvider));
            label.SetValue(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Color(0.11764705926179886D, 0.10980392247438431D, 0.125490203499794D, 1D));
            label.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"))));
            stackLayout.Children.Add(label);
            this.selecaoLocal.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10D));
            stackLayout.Children.Add(this.selecaoLocal);
            this.lbMensagens.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Gray);
            this.lbMensagens.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, ((global::Xamarin.Forms.FontAttributes)(new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold"))));
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider serviceProvider1 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            object[] cacheProvider1 = new object[4];
            cacheProvider1[0] = this.lbMensagens;
            cacheProvider1[1] = stackLayout;
            cacheProvider1[2] = scrollView;
            cacheProvider1[3] = this;
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider provider1 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(cacheProvider1, global::Xamarin.Forms.Label.FontSizeProperty, nameScope);
            serviceProvider1.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), provider1);
            serviceProvider1.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), provider1);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver xmlNamespaceResolver1 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            xmlNamespaceResolver1.Add("", "http://xamarin.com/schemas/2014/forms");
            xmlNamespaceResolver1.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            xmlNamespaceResolver1.Add("localIncludes", "clr-namespace:PELLATRA.Views.ContentViews");
            serviceProvider1.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(xmlNamespaceResolver1, typeof(ConfirmacaoPresencaPage).GetTypeInfo().Assembly));
            serviceProvider1.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(15, 84)));
            this.lbMensagens.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("20", serviceProvider1));
            this.lbMensagens.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"))));
            this.lbMensagens.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, ((bool)(new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("True"))));
            stackLayout.Children.Add(this.lbMensagens);
            global::Xamarin.Forms.Grid grid = new global::Xamarin.Forms.Grid();
            grid.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            grid.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(20, 10, 20, 20));
            global::Xamarin.Forms.ColumnDefinition columnDefinition1 = new global::Xamarin.Forms.ColumnDefinition();
            columnDefinition1.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"))));
            ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)(grid.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty))).Add(columnDefinition1);
            global::Xamarin.Forms.ColumnDefinition columnDefinition2 = new global::Xamarin.Forms.ColumnDefinition();
            columnDefinition2.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"))));
            ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)(grid.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty))).Add(columnDefinition2);
            global::Xamarin.Forms.RowDefinition rowDefinition = new global::Xamarin.Forms.RowDefinition();
            rowDefinition.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("50"))));
            ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.RowDefinition>)(grid.GetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty))).Add(rowDefinition);
            global::Xamarin.Forms.Button button = new global::Xamarin.Forms.Button();
            button.SetValue(global::Xamarin.Forms.Button.TextProperty, " RECUSAR ");
            button.SetValue(global::Xamarin.Forms.Button.TextColorProperty, global::Xamarin.Forms.Color.White);
            button.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.800000011920929D, 0D, 0D, 1D));
			button.Clicked += RecusarPresenca;
            button.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
            grid.Children.Add(button);
            this.btConfirmarConvite.SetValue(global::Xamarin.Forms.Button.TextProperty, " CONFIRMAR ");
            this.btConfirmarConvite.SetValue(global::Xamarin.Forms.Button.TextColorProperty, global::Xamarin.Forms.Color.White);
            this.btConfirmarConvite.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.062745101749897D, 0.5372549295425415D, 0.3529411852359772D, 1D));
			this.btConfirmarConvite.Clicked += AceitarPresenca;
			this.btConfirmarConvite.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
            this.btConfirmarConvite.SetValue(global::Xamarin.Forms.VisualElement.IsEnabledProperty, false);
            grid.Children.Add(this.btConfirmarConvite);
            stackLayout.Children.Add(grid);
            scrollView.Content = stackLayout;
            this.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, scrollView);
        }
        
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ConfirmacaoPresencaPage));
            this.selecaoLocal = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PELLATRA.Views.ContentViews.SelecaoDeLocalContentView>(this, "selecaoLocal");
            this.lbMensagens = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbMensagens");
            this.btConfirmarConvite = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btConfirmarConvite");
        }
    }
}
