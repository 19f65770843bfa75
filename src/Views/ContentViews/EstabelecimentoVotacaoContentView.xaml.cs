/*
 * Builds one establishment's card from its data and attaches the caller's tap recognizer to it.
 */
using PELLATRA.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATRA.Views.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstabelecimentoVotacaoContentView : ContentView
    {
		public EstabelecimentoVotacaoContentView (DadosEstabelecimento estabelecimento, TapGestureRecognizer selecionarEstabelecimento)
		{
			InitializeComponent ();

            BindingContext = estabelecimento;

            lbTitulo.Text = estabelecimento.Nome;

            // With no rating the label is left untouched; a rating of 4 shows "4/5".
            if (estabelecimento.Nota != null)
            {
                lbAvaliacao.Text = estabelecimento.Nota + "/5";
            }


            // Endereco must not be null, or this line throws.
            lbEndereco.Text = estabelecimento.Endereco.Logradouro;
            
            // The caller supplies the tap recognizer, so the caller's handler decides what a tap
            // does.
            slConteudo.GestureRecognizers.Add(selecionarEstabelecimento);
		}
	}
}
