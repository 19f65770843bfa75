/*
 * Checks the start page: the tutorial on the first run, the login page once the tutorial is
 * skipped and on every later launch, and MainPage when a user is logged in.
 */
using Xunit;

namespace PELLATRA.Tests
{
    public class InicioTests : TesteDoApp
    {
        [Fact]
        public void PrimeiraExecucaoMostraTutorialESegundaVaiParaLogin()
        {
            Assert.Contains("TutorialPage", Abrir());
            Assert.Contains("LoginPage", PularTutorial());

            Assert.Contains("LoginPage", Reabrir());
        }

        [Fact]
        public void UsuarioLogadoComecaNaPaginaPrincipal()
        {
            EntrarComFacebook("token-davi", "Davi Rocha");

            var tela = Reabrir();
            Assert.Contains("NavigationPage > MainPage", tela);
        }
    }
}
