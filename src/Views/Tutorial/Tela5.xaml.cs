/*
 * Code-behind for a compiled XAML content view that has no logic beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PELLATRA.Views.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tela5 : ContentView
    {
        public Tela5()
        {
            InitializeComponent();
        }
    }
}
