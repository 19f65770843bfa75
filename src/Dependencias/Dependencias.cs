using SQLite;

namespace PELLATRA.Dependencias
{
    /// <summary>The app's local database connection.</summary>
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }

    /// <summary>The phone's Facebook SDK session, handed in by the phone head.</summary>
    public interface IFacebookLoginServices
    {
        string ObterTokenAcesso();
        void DeslogarUsuario();
    }

    /// <summary>The phone's share sheet for an image at a URL, handed in by the phone head.</summary>
    public interface IShareService
    {
        void ShareImage(string urlImagem, string texto);
    }
}
