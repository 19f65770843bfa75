/*
 * Builds one list entry for a place result by filling the labels from the result and attaching the
 * caller's tap recognizer, so the caller decides what selecting the entry does.
 */
using PELLATRA.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemEstabelecimentoContentView : ContentView
    {
        public ItemEstabelecimentoContentView(ResultPlaceDetails estabelecimento, TapGestureRecognizer selecionarEstabelecimento)
        {
            InitializeComponent();

            BindingContext = estabelecimento;

            lbTitulo.Text = estabelecimento.name;
            lbDistancia.Text = estabelecimento.DistanceFromPoint + " metros";

            // Without a rating, lbAvaliacao keeps whatever text the XAML gives it; a rating of 4.5
            // shows as "4.5/5".
            if (estabelecimento.rating.HasValue)
            {
                lbAvaliacao.Text = estabelecimento.rating + "/5";
            }

            // If vicinity is null, empty or whitespace, the full formatted address is shown
            // instead.
            if (String.IsNullOrWhiteSpace(estabelecimento.vicinity))
            {
                lbEndereco.Text = estabelecimento.formatted_address;
            }
            else
            {
                lbEndereco.Text = estabelecimento.vicinity;
            }

            // Tapping anywhere inside slConteudo fires the caller's handler.
            slConteudo.GestureRecognizers.Add(selecionarEstabelecimento);
        }
    }
}
