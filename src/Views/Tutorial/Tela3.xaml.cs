/*
 * Code-behind for a compiled XAML content view whose constructor does nothing but load its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PELLATRA.Views.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tela3 : ContentView
    {
        public Tela3()
        {
            InitializeComponent();
        }
    }
}
