/*
 * Static client for the app's REST server at AppConstants.HOST_SERVIDOR, covering login and
 * registration and the life of an Encontro: listing, creation, selection of establishments,
 * voting, attendance and cancellation. Each call opens and disposes its own HttpClient. Most
 * methods catch every exception, so failures reach callers as null, false, an empty list or a
 * blank Encontro, depending on the method. GET calls pass their arguments in the query string.
 * POST calls send a UTF-8 JSON body and read the JSON reply with Json.NET. Get is the shared
 * string fetch that several methods build on, and it returns null on any failure.
 */
using Newtonsoft.Json;
using PELLATRA.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace PELLATRA.DataAccess
{
    public static class WebServices
    {
        #region| Servidor Homologacao
        /// <summary>
        /// Read once when the class is first used; every URL below is built on it.
        /// </summary>
        static readonly string Servidor = AppConstants.HOST_SERVIDOR;
        #endregion

        public static async Task<bool?> VerificarEmailCadastrado(string email)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // A null email is sent as an empty value, and the escaping keeps characters
                    // such as + or & from breaking the query.
                    var url = $"{Servidor}/api/Usuario/GetEmailCadastrado?email={Uri.EscapeDataString(email ?? string.Empty)}";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        var conteudo = await respostaHttp.Content.ReadAsStringAsync();
                        // Three outcomes: true or false from the body, or null when the request
                        // fails. A body that Convert.ToBoolean cannot parse, such as the quoted
                        // "true", throws and is caught, which also gives null.
                        return Convert.ToBoolean(conteudo);
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static async Task<bool?> EnviarEsqueciMinhaSenha(string email)
        {
            var retorno = await Get($"{Servidor}/api/Usuario/GetEnviarEsqueciMinhaSenha?email=" + Uri.EscapeDataString(email ?? string.Empty));

            // Null covers both a failed request (Get returned null) and an empty reply.
            if (string.IsNullOrWhiteSpace(retorno))
            {
                return null;
            }
            else
            {
                // This parse is outside any try, so a body that is not true/false makes the
                // exception reach the caller.
                return Convert.ToBoolean(retorno);
            }
        }

        public static async Task<List<Encontro>> GetEncontrosDoUsuario(int idServidorUsuario)
        {
            // Starts as an empty list so that a failure returns an empty list, not null; a reply
            // body of JSON null would still make the result null.
            List<Encontro> encontrosUsuario = new List<Encontro>();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Encontro/GetEncontrosUsuario?idUsuario={idServidorUsuario}";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                        encontrosUsuario = JsonConvert.DeserializeObject<List<Encontro>>(await respostaHttp.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }
            return encontrosUsuario;
        }

        public static async Task<Encontro> GetEncontro(int id)
        {
            // A failure returns this default Encontro, so callers cannot tell a failed request
            // from a blank record by checking for null.
            Encontro encontro = new Encontro();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Encontro/Get/{id}";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                        encontro = JsonConvert.DeserializeObject<Encontro>(await respostaHttp.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }
            return encontro;
        }

        public static async Task<string> GetTokenUsuarioSalvo()
        {
            #region API - Token Usuario
            //
            // Caso seja necessário buscar o token do usuário, para enviar uma
            // notificação por exemplo.
            //
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // The user id is fixed in the URL, so this method always asks for the same
                    // user.
                    var url = $"{Servidor}/api/Usuario/GetTokenUsuario?id=15";
                    var json = await httpClient.GetStringAsync(url);
                    // Strips every double quote, which turns a JSON string reply such as "abc"
                    // (with its quotes) into the bare text abc.
                    return json.Replace("\"", "");
                }
            }
            catch (Exception)
            {
            }
            #endregion
            return null;
        }

        public static async Task<Usuario> LogarUsuario(string email, string senha)
        {
            // Both values are escaped into the query string; Get returns null on any failure.
            var resposta = await Get($"{Servidor}/api/Usuario/GetUsuario?email={Uri.EscapeDataString(email ?? string.Empty)}&senha={Uri.EscapeDataString(senha ?? string.Empty)}");
            try
            {
                // Json.NET throws on a null string, so a failed Get lands in the catch and yields
                // null, as does a reply that is not a Usuario.
                return JsonConvert.DeserializeObject<Usuario>(resposta);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public static async Task<List<CategoriaEstabelecimento>> GetCategoriasDosEstabelecimentos()
        {
            List<CategoriaEstabelecimento> categoriasEstabelecimentos = new List<CategoriaEstabelecimento>();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Estabelecimento/GetCategoriasEstabelecimento";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                        categoriasEstabelecimentos = JsonConvert.DeserializeObject<List<CategoriaEstabelecimento>>(await respostaHttp.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }
            return categoriasEstabelecimentos;
        }

        public static async Task<List<ResultPlaceDetails>> GetEstabelecimentosParaCriacao(string textoBuscado)
        {
            List<ResultPlaceDetails> estabelecimentos = new List<ResultPlaceDetails>();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Needs App.UsuarioLogado to be set, and a null textoBuscado makes
                    // EscapeDataString throw; both cases are caught and give an empty list.
                    var url = $"{Servidor}/api/Encontro/GetEstabelecimentosParaCriacao?textoBuscado={Uri.EscapeDataString(textoBuscado)}&idUsuario={App.UsuarioLogado.ID}";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                        estabelecimentos = JsonConvert.DeserializeObject<List<ResultPlaceDetails>>(await respostaHttp.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }
            return estabelecimentos;
        }

        public static async Task<List<ResultPlaceDetails>> GetEstabelecimentosParaSelecao(int idEncontro)
        {
            List<ResultPlaceDetails> estabelecimentos = new List<ResultPlaceDetails>();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Encontro/GetEstabelecimentosParaSelecao?idEncontro={idEncontro}";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                        estabelecimentos = JsonConvert.DeserializeObject<List<ResultPlaceDetails>>(await respostaHttp.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }
            return estabelecimentos;
        }

        /// <summary>
        /// Despite the method name, the reply is read as one Encontro carrying the establishments
        /// up for voting, with the same blank-object fallback as GetEncontro.
        /// </summary>
        public static async Task<Encontro> GetEstabelecimentosParaVotacao(int idEncontro)
        {
            Encontro encontro = new Encontro();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Encontro/GetEstabelecimentosDoEncontroParaVotacao?idEncontro={idEncontro}";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                        encontro = JsonConvert.DeserializeObject<Encontro>(await respostaHttp.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }
            return encontro;
        }

        public static async Task<bool> GetAtualizarPresencaConvidado(int idUsuario, int idEncontro, bool comparecera, string cep = null, double latitude = 0, double longitude = 0)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // double.ToString follows the current culture, so a decimal comma is replaced
                    // by a period: -23,5 becomes -23.5. A null cep gives an empty value, and
                    // comparecera renders as True or False.
                    var url = $"{Servidor}/api/Encontro/GetAtualizarPresencaConvidado?idUsuario={ idUsuario }&idEncontro={idEncontro}&comparecera={comparecera}&cep={cep}&latitude={latitude.ToString().Replace(",", ".")}&longitude={longitude.ToString().Replace(",", ".")}";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        // Success is judged only by the status code; the body is never read.
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async Task<bool> GetCancelarEncontro(int idEncontro)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Encontro/GetCancelarEncontro?idEncontro={idEncontro}";
                    var respostaHttp = await httpClient.GetAsync(url);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static async Task<bool> GetRemoverAvisoCancelamentoParticipacao(int idEncontro, List<int> idsUsuarios)
        {
            bool sucesso = true;
            // One request per user. A failure marks the result false but does not stop the rest,
            // and an empty list returns true without any request.
            foreach (var id in idsUsuarios)
            {
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        var url = $"{Servidor}/api/Encontro/GetRemoverAvisoCancelamentoParticipacao?idEncontro={idEncontro}&idUsuario={id}";
                        var respostaHttp = await httpClient.GetAsync(url);

                        if (!respostaHttp.IsSuccessStatusCode)
                        {
                            sucesso = false;
                        }
                    }
                }
                catch (Exception)
                {
                    sucesso = false;
                }
            }
            return sucesso;
        }

        public static async Task<bool> AtualizarStatusEncontro(int idEncontro, string status)
        {
            // Any non-null reply counts as success, even an empty body, because Get returns null
            // only on failure.
            return await Get($"{Servidor}/api/Encontro/GetAtualizarStatusEncontro?idEncontro={idEncontro}&status={status}") != null;
        }

        public static async Task<string> Get(string url)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // GetStringAsync throws on a non-success status, so error responses also reach
                    // the catch and become null.
                    return await httpClient.GetStringAsync(url);
                }
            }
            catch (Exception erro)
            {
                return null;
            }
        }

        public static async Task<Usuario> PostLocalizacaoUsuario(Usuario usuario)
        {
            // Reuses PostUsuario with a different endpoint, so it inherits its ID copy-back and
            // null-on-failure behavior.
            return await PostUsuario(usuario, $"{Servidor}/api/Usuario/PostLocalizacaoUsuario");
        }

        public static async Task<Usuario> PostUsuario(Usuario usuario, string url = null)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // A null url selects the default user endpoint.
                    url = url ?? $"{Servidor}/api/Usuario/Post";

                    var corpoMsg = new StringContent(JsonConvert.SerializeObject(usuario), Encoding.UTF8, "application/json");
                    var respostaHttp = await httpClient.PostAsync(url, corpoMsg);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        var usuarioServidor = JsonConvert.DeserializeObject<Usuario>(await respostaHttp.Content.ReadAsStringAsync());
                        // Only the server-assigned ID is copied back onto the object that was
                        // sent, and that object is returned. If it was sent with ID 0 and the
                        // server answers ID 42, the caller gets its own object with ID 42, and any
                        // other server values are dropped.
                        usuario.ID = usuarioServidor.ID;
                    }
                    else
                    {
                        // Null signals a rejected request; an exception also yields null below.
                        usuario = null;
                    }
                }
            }
            catch (Exception e)
            {
                usuario = null;
            }
            return usuario;
        }

        public static async Task<Encontro> PostEncontro(Encontro encontro, string url = null)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    url = url ?? $"{Servidor}/api/Encontro/Post";

                    var corpoMsg = new StringContent(JsonConvert.SerializeObject(encontro), Encoding.UTF8, "application/json");
                    var respostaHttp = await httpClient.PostAsync(url, corpoMsg);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        // Unlike PostUsuario, this returns the server's deserialized Encontro, not
                        // the object that was sent.
                        return JsonConvert.DeserializeObject<Encontro>(await respostaHttp.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                encontro = null;
            }
            // Reached only after an exception, because both branches of the try return.
            return null;
        }

        public static async Task<Encontro> PostEstabelecimentosVotacaoEncontro(int idEncontro, DateTime? dataLimiteResposta, IEnumerable<ResultPlaceDetails> estabelecimentos)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // The deadline is interpolated with the current culture's default DateTime
                    // format, and a null deadline leaves the value empty.
                    var url = $"{Servidor}/api/Encontro/PostEstabelecimentosVotacaoEncontro?idEncontro={idEncontro}&dataLimiteRespostaConvidado={dataLimiteResposta}";

                    // The establishments travel as a JSON array in the body, while the meeting id
                    // and deadline go in the query string.
                    var corpoMsg = new StringContent(JsonConvert.SerializeObject(estabelecimentos), Encoding.UTF8, "application/json");
                    var respostaHttp = await httpClient.PostAsync(url, corpoMsg);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<Encontro>(await respostaHttp.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public static async Task<bool> PostVotoEstabelecimentoEncontro(int idEncontro, int idUsuario, DadosEncontroEstabelecimento dadosEncontroEstabelecimento)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Encontro/PostVotoEstabelecimentoEncontro?idEncontro={idEncontro}&idUsuario={idUsuario}";

                    // The vote details go in the JSON body; the meeting and voter ids go in the
                    // query string.
                    var corpoMsg = new StringContent(JsonConvert.SerializeObject(dadosEncontroEstabelecimento), Encoding.UTF8, "application/json");
                    var respostaHttp = await httpClient.PostAsync(url, corpoMsg);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public static async Task<bool> ReenviarConvite(int idEncontro, List<int> idsUsuario)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Encontro/PostReenviarConvite?idEncontro={idEncontro}";

                    // The body is a plain JSON array of ids, for example [3,7].
                    var corpoMsg = new StringContent(JsonConvert.SerializeObject(idsUsuario), Encoding.UTF8, "application/json");
                    var respostaHttp = await httpClient.PostAsync(url, corpoMsg);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public static async Task<bool> AcrescentarConvidados(int idEncontro, List<string> idsFacebookUsuarios)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Encontro/PostAcrescentarConvidados?idEncontro={idEncontro}";

                    // These are Facebook ids (strings), not server ids, so the body looks like
                    // ["a","b"].
                    var corpoMsg = new StringContent(JsonConvert.SerializeObject(idsFacebookUsuarios), Encoding.UTF8, "application/json");
                    var respostaHttp = await httpClient.PostAsync(url, corpoMsg);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike PostUsuario, this reports only success or failure and writes nothing back onto
        /// usuario.
        /// </summary>
        public static async Task<bool> CadastrarUsuario(Usuario usuario)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var url = $"{Servidor}/api/Usuario/PostUsuarioCadastroManual";

                    var corpoMsg = new StringContent(JsonConvert.SerializeObject(usuario), Encoding.UTF8, "application/json");
                    var respostaHttp = await httpClient.PostAsync(url, corpoMsg);

                    if (respostaHttp.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
