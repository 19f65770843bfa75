using PELLATRA.DataAccess;
using PELLATRA.Models;
using PELLATRA.Views.Tutorial;
using Xamarin.Forms;

namespace Ixneto.Views.Tutorial
{
    /// <summary>
    /// The first-run walkthrough: one page per tutorial screen, swiped in order. Leaving it
    /// records USUARIO_VIU_APRESENTACAO, so later starts go to the login page.
    /// </summary>
    public class TutorialPage : CarouselPage
    {
        public TutorialPage()
        {
            BackgroundColor = Color.FromHex("2B2623");

            foreach (var tela in new View[] { new Tela2(), new Tela3(), new Tela4(), new Tela5(), new Tela6(), new TelaConculsaoTutorial() })
            {
                Children.Add(new ContentPage { Content = tela });
            }
        }

        protected override void OnDisappearing()
        {
            DBContract.NewInstance().InserirOuSubstituirModelo(new ChaveValor { Chave = "USUARIO_VIU_APRESENTACAO", Valor = "true", Tipo = TipoChave.ControleInterno });
            base.OnDisappearing();
        }
    }
}
