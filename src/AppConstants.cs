namespace PELLATRA
{
    /// <summary>
    /// Gathers the app's hosts, identifiers and string keys; const members are fixed at compile
    /// time and copied into callers, while static readonly ones are set once when the class is
    /// first used.
    /// </summary>
    public class AppConstants
    {
        public const string HOST_PELLATRA_CONFIRMACAO = "https://confirmacao.example";

        /// <summary>
        /// These two hosts are const and ignore the environment, unlike the hosts below, so
        /// changing them means rebuilding every caller that uses them.
        /// </summary>
        public const string HOST_API = "http://api.homologacao.example";

        /// <summary>
        /// Hosts read at run time from the environment, defaulting to the production ones.
        /// </summary>
        public static readonly string HOST_SERVIDOR = System.Environment.GetEnvironmentVariable("PELLATRA_API_HOST") ?? "https://api.encontros.example";
        /// <summary>
        /// An unset variable falls back to the default shown, but a variable set to an empty string
        /// is kept, because ?? only replaces null.
        /// </summary>
        public static readonly string HOST_FACEBOOK = System.Environment.GetEnvironmentVariable("PELLATRA_FACEBOOK_HOST") ?? "https://graph.facebook.com";
        public static readonly string HOST_GOOGLE_MAPS = System.Environment.GetEnvironmentVariable("PELLATRA_MAPS_HOST") ?? "https://maps.googleapis.com";

        /// <summary>
        /// The store review's login and password, read from the environment; unset, there is no
        /// review login.
        /// </summary>
        public static readonly string LOGIN_REVISAO = System.Environment.GetEnvironmentVariable("PELLATRA_REVIEW_LOGIN");
        /// <summary>
        /// With either variable unset the field stays null, so comparisons against it must cope
        /// with null.
        /// </summary>
        public static readonly string SENHA_REVISAO = System.Environment.GetEnvironmentVariable("PELLATRA_REVIEW_PASSWORD");

        public static readonly string APP_NAME = "NormeTia";
        public static readonly int TEMPO_DE_VOTACAO_EM_MINUTOS = 3;
        public static readonly string ONESIGNAL_APP_ID = "YOUR_ONESIGNAL_APP_ID";
        public static readonly string API_KEY_MAPS = "YOUR_MAPS_API_KEY";
        public static readonly string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
        
         /// <summary>
         /// Callers match on the string text, not the constant name, so editing a value changes
         /// which entries are found.
         /// </summary>
         public const string CHAVE_TITULO_NOTIFICACAO = "TituloNotificacao";
         public const string CHAVE_MENSAGEM_NOTIFICACAO = "MensagemNotificacao";
         public const string CHAVE_ID_ITEM_NOTIFICACAO = "IdItemNotificacao";
         public const string CHAVE_APP_JA_AVALIADO = "AppJaAvaliado";
        public const string CHAVE_URL_NOTIFICACAO = "UrlNotificacao";




        public const string MENSAGEM_ATUALIZAR_STATUS_ENCONTRO = "MensagemAtualizarStatusEncontro";
        public const string MENSAGEM_CEP_SAIDA_INFORMADO = "CepSaidaInformado";
        public const string MENSAGEM_ENDERECO_SAIDA_INFORMADO = "EnderecoSaidaInformado";
        /// <summary>
        /// The value is "LocalizacaoAlterada" despite the constant's name, and matching code sees
        /// that text.
        /// </summary>
        public const string MENSAGEM_LOCALIZACAO_INFORMADA = "LocalizacaoAlterada";
        public const string MENSAGEM_LOCAL_SAIDA_ALTERADO = "LocalSaidaAlterado";
        public const string MENSAGEM_ATUALIZAR_CONVIDADOS_ENCONTRO = "AtualizarConvidados";
        public const string MENSAGEM_LOCAL_ENCONTRO_SELECIONADO = "LocalEncontroSelecionado";
    }
}
