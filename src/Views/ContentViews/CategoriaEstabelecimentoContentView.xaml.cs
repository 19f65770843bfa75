/*
 * Shows one establishment category by making the passed category object the binding context, so
 * the view's XAML bindings read their values from it.
 */
using PELLATRA.DataAccess;
using PELLATRA.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PELLATRA.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriaEstabelecimentoContentView : ContentView
    {
        public CategoriaEstabelecimentoContentView (CategoriaEstabelecimento categoriaEstabelecimento)
		{
			InitializeComponent ();

            BindingContext = categoriaEstabelecimento;
		}
	}
}
