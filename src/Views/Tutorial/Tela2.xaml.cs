/*
 * Code-behind for a compiled XAML content view that only loads its markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tela2 : ContentView
    {
        public Tela2()
        {
            InitializeComponent();
        }
    }
}
