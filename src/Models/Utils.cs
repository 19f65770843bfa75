/*
 * Static helpers that turn Encontro data and server codes into text for users or other apps. They
 * give display labels for category and status codes and build an Uber deep link, a WhatsApp send
 * URL, map links for Android and iOS, and a plain share message. The link and text builders read
 * encontro.Estabelecimento directly, so it must not be null. Coordinates have decimal commas
 * replaced by periods because ToString follows the current culture.
 */
using System;

namespace PELLATRA.Models
{
    public static class Utils
    {
        #region| Conversão Categoria |

        public static string ConverterCategoriaEncontroID(string categoriaID)
        {
            if (categoriaID == null)
            {
                return null;
            }

            // Trimmed before matching and case-sensitive: " bar " gives "Bar" but "Bar" falls to
            // the default. An unknown code gives an empty string, and null gives null.
            switch (categoriaID.Trim())
            {
                case "atracao":
                    return "Atração";
                case "bar":
                    return "Bar";
                case "cafe":
                    return "Café";
                case "restaurante":
                    return "Restaurante";
                default:
                    return "";
            }
        }

        #endregion

        #region| Conversão Status |

        public static string ConverterStatusEncontro(string status)
        {
            if (status == null)
            {
                return null;
            }

            // The \n in some labels splits them over two lines when shown.
            switch (status.Trim())
            {
                case "Invitacao":
                    return "Aguardando confirmação\ndos convidados";
                case "Selecao":
                    return "Seleção de estabelecimentos";
                case "Votacao":
                    return "Em votação para o melhor\nponto de encontro";
                case "Confirmacao":
                    return "Encontro marcado";
                default:
                    return "";
            }
        }

        #endregion

        #region| Vinculo Uber|

        public static string Uber(Encontro encontro)
        {
            var uber = "https://m.uber.com/ul/?";
            uber = $"{uber}client_id=YOUR_UBER_CLIENT_ID";
            uber = $"{uber}&action=setPickup";
            uber = $"{uber}&pickup=my_location";
            // Street and number are joined, then escaped as one value, so "Rua A, 10" becomes
            // Rua%20A%2C%2010.
            uber = $"{uber}&dropoff[formatted_address]={Uri.EscapeDataString($"{encontro.Estabelecimento.Logradouro}, {encontro.Estabelecimento.Numero}")}";

            // Under a comma culture, -23,55 becomes -23.55 so the URL carries a dotted decimal.
            uber = $"{uber}&dropoff[latitude]={encontro.Estabelecimento.Latitude.ToString().Replace(",", ".")}";
            uber = $"{uber}&dropoff[longitude]={encontro.Estabelecimento.Longitude.ToString().Replace(",", ".")}";

            return uber;
        }

        #endregion

        #region| Vinculo Whatsapp |

        /// <summary>
        /// Shared by the WhatsApp URL and the share text, so both point to the same download pages.
        /// </summary>
        static string AppLink = "https://app.encontros.example/ios";
        static string AndroidLink = "https://app.encontros.example/android";
        public static string Whatsapp(Encontro encontro)
        {
            // %0A is a URL-encoded newline, used because the whole message travels inside the
            // URL's text parameter; only the venue name and address are escaped, and the fixed
            // phrases are appended as written.
            string vbQuebra = "%0A";
            string whatsapp = "whatsapp://send?text=";
            whatsapp += "Compareça em nosso evento: ";
            whatsapp += vbQuebra;
            // The name is trimmed, and the date and time render as e.g. 05/03 - 19:30.
            whatsapp += $"{Uri.EscapeDataString(encontro.Estabelecimento.Nome.Trim())} - {encontro.DataHorario.ToString("dd/MM")} - {encontro.DataHorario.ToString("HH:mm")}";
            whatsapp += vbQuebra;
            whatsapp += $"Endereço:";
            whatsapp += vbQuebra;
            whatsapp += Uri.EscapeDataString($"{encontro.Estabelecimento.Logradouro}, {encontro.Estabelecimento.Numero} - {encontro.Estabelecimento.Bairro} {encontro.Estabelecimento.Cidade}");
            whatsapp += vbQuebra;
            whatsapp += $"Baixe o app:";
            whatsapp += vbQuebra;
            whatsapp += $"Link: Android - {AndroidLink} / iOS - {AppLink}";
            whatsapp += vbQuebra;
            whatsapp += $" para participar do próximo Encontro";
            return whatsapp;
        }

        #endregion

        #region| Vinculo Fonte de Localização |

        public static string GeoLocationAndroid(Encontro encontro)
        {
            // The coordinates serve both as map center and as query, and the escaped name in
            // parentheses labels the pin, e.g. geo:-23.5,-46.6?q=-23.5,-46.6(Bar%20X).
            return $"geo:{encontro.Estabelecimento.Latitude.ToString().Replace(",", ".")},{encontro.Estabelecimento.Longitude.ToString().Replace(",", ".")}?q={encontro.Estabelecimento.Latitude.ToString().Replace(",", ".")},{encontro.Estabelecimento.Longitude.ToString().Replace(",", ".")}({Uri.EscapeDataString(encontro.Estabelecimento.Nome)})";
        }
        public static string GeoLocationIos(Encontro encontro)
        {
            // Same coordinate and label pattern as the Android link, but as a Google Maps web URL.
            return $"https://www.google.com.br/maps/search/{encontro.Estabelecimento.Latitude.ToString().Replace(",", ".")},{encontro.Estabelecimento.Longitude.ToString().Replace(",", ".")}?q={encontro.Estabelecimento.Latitude.ToString().Replace(",", ".")},{encontro.Estabelecimento.Longitude.ToString().Replace(",", ".")}({Uri.EscapeDataString(encontro.Estabelecimento.Nome)})";
        }

        #endregion

        #region| Vinculo Fonte de Compartilhamento |

        internal static string TextoCompartilhamentoEncontro(Encontro encontro)
        {
            // Same message as Whatsapp, but with real newlines and no escaping, since this text is
            // not placed inside a URL.
            string vbQuebra = "\n";
            string texto = $"Compareça em nosso evento: ";
            texto += vbQuebra;
            texto += $"{encontro.Estabelecimento.Nome.Trim()} - {encontro.DataHorario.ToString("dd/MM")} - {encontro.DataHorario.ToString("HH:mm")}";
            texto += vbQuebra;
            texto += $"Endereço:";
            texto += vbQuebra;
            texto += $"{encontro.Estabelecimento.Logradouro}, {encontro.Estabelecimento.Numero} - {encontro.Estabelecimento.Bairro} {encontro.Estabelecimento.Cidade}";
            texto += vbQuebra;
            texto += $"Baixe o app:";
            texto += vbQuebra;
            texto += $"Link: Android - {AndroidLink} / iOS - {AppLink}";
            texto += vbQuebra;
            texto += $" para participar do próximo Encontro";

            return texto;
        }

        #endregion
    }
}
