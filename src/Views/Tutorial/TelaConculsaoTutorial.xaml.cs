/*
 * Closing tutorial view whose button swaps the application's main page for a new login page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TelaConculsaoTutorial : ContentView
    {
        public TelaConculsaoTutorial()
        {
            // Must run first, since it creates the XAML-named btIniciarApp used below.
            InitializeComponent();
            btIniciarApp.Clicked += delegate
            {
                Application.Current.MainPage = new LoginPage();
            };

        }
    }
}
