/*
 * A compiled-XAML popup page whose code-behind only builds its layout and sets the title
 * "Carregando".
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            InitializeComponent();
            Title = "Carregando";
        }
    }
}
