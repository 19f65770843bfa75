/*
 * Code-behind for a compiled XAML content view; construction only builds the elements declared in
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tela4 : ContentView
    {
        public Tela4()
        {
            InitializeComponent();
        }
    }
}
