using PELLATRA.Models;
using Xamarin.Forms;

namespace PELLATRA.Views
{
    /// <summary>
    /// The meetup's place on a map, in a WebView.
    /// </summary>
    public class MapaPopupPage : ContentPage
    {
        public MapaPopupPage(Encontro encontro)
        {
            Title = encontro.Estabelecimento.Nome;

            Content = new WebView
            {
                StyleId = "wvMapa",
                Source = Utils.GeoLocationIos(encontro),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }
    }
}
