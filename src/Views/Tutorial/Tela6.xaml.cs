/*
 * Code-behind for a compiled XAML content view whose button replaces the app's root page with the
 * login page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tela6 : ContentView
    {
        public Tela6()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which assigns btIniciarApp.
            btIniciarApp.Clicked += (s, e) =>
            {
                Application.Current.MainPage = new LoginPage();
            };
        }
    }
}
