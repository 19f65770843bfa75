/*
 * Fetches the current user's profile from the Facebook Graph API and maps it to the app's local
 * models. GetFacebookProfileAsync sends one GET with the wanted fields and the access token in the
 * query string, then deserializes the JSON into FacebookProfile; it returns null on any failure.
 * The two converters take that profile: one builds an active Usuario that keeps the token, and the
 * other turns the profile's friends list into AmigoDoFacebook rows.
 */
using PELLATRA.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
namespace PELLATRA.DataAccess
{
    public class FacebookServices
    {
        public async Task<FacebookProfile> GetFacebookProfileAsync(string accessToken)
        {
            // The friends field makes the same reply carry the friends list that
            // ConverterAmigoDoPerfilParaAmigoLocal reads.
            var requestUrl = AppConstants.HOST_FACEBOOK + "/v2.9/me/?fields=" +
                "name" +
                ",picture.width(700).height(700)" +
                ",email" +
                ",location" +
                ",locale" +
                ",link" +
                ",cover" +
                ",age_range" +
                ",first_name" +
                ",last_name" +
                ",gender" +
                ",is_verified" +
                ",languages" +
                ",friends" +
                "&access_token=" + accessToken;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    var userJson = await httpClient.GetStringAsync(requestUrl);
                    return JsonConvert.DeserializeObject<FacebookProfile>(userJson);
                }
            }
            catch (Exception)
            {
                // GetStringAsync throws on a non-success status, so network errors, error statuses
                // and malformed JSON all end up as null here.
                return null;
            }
        }

        public Usuario ConverterPerfilFacebookParaUsuarioLocal(FacebookProfile _facebookProfile, string accessToken)
        {
            // Picture and its Data may be absent, so FotoUrl is read null-conditionally; the token
            // passed in is stored on the user alongside the profile fields.
            return new Usuario()
            {
                Genero = _facebookProfile.Gender,
                IsVerified = _facebookProfile.IsVerified,
                Link = _facebookProfile.Link,
                Local = _facebookProfile.Locale,
                Nome = _facebookProfile.Name,
                PrimeiroNome = _facebookProfile.FirstName,
                Sobrenome = _facebookProfile.LastName,
                FotoUrl = _facebookProfile.Picture?.Data?.Url,
                FacebookID = _facebookProfile.Id,
                FacebookToken = accessToken,
                Email = _facebookProfile.Email,
                Ativo = true
            };
        }

        public List<AmigoDoFacebook> ConverterAmigoDoPerfilParaAmigoLocal(FacebookProfile _facebookProfile)
        {
            List<AmigoDoFacebook> listaAmigos = new List<AmigoDoFacebook>();
            // Friends and Friends.Data are dereferenced directly, so a profile without friends
            // data throws here instead of yielding an empty list.
            foreach (var amigo in _facebookProfile.Friends.Data)
            {
                listaAmigos.Add(new AmigoDoFacebook() { Id = amigo.Id, Nome = amigo.Name });
            }
            return listaAmigos;
        }
    }
}
