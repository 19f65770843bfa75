// The stand-in server: one process for the three servers the app calls, each reached through a
// host setting: the meetup back end (/api/...), Facebook's Graph API (/v2.9/me) and Google's Maps
// web services (/maps/api/...). Accounts, users and meetups live in memory; places, addresses and
// Facebook test accounts come from dados.json beside it. Every reply is computed from the request.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var opcoesJson = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var dados = JsonSerializer.Deserialize<Dados>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dados.json")), opcoesJson);
var banco = new Banco(dados);

// ---- Meetup back end: users ----
app.MapGet("/api/Usuario/GetEmailCadastrado", (string email) => banco.Executar(() => Results.Json(banco.PorEmail(email) != null)));

app.MapGet("/api/Usuario/GetEnviarEsqueciMinhaSenha", (string email) => banco.Executar(() =>
{
    var usuario = banco.PorEmail(email);
    if (usuario != null)
        Console.WriteLine($"E-MAIL: instruções para nova senha enviadas a {usuario.Email}");
    return Results.Json(usuario != null);
}));

app.MapGet("/api/Usuario/GetTokenUsuario", (int id) => banco.Executar(() =>
{
    var usuario = banco.Usuarios.FirstOrDefault(u => u.ID == id);
    return usuario?.FacebookToken == null ? Results.NotFound() : Results.Json(usuario.FacebookToken);
}));

app.MapGet("/api/Usuario/GetUsuario", (string email, string senha) => banco.Executar(() =>
{
    var usuario = banco.PorEmail(email);
    return usuario != null && banco.Senhas.TryGetValue(usuario.ID, out var correta) && correta == senha ? Results.Json(usuario) : Results.NotFound();
}));

app.MapPost("/api/Usuario/PostUsuarioCadastroManual", (Usuario novo) => banco.Executar(() =>
{
    if (string.IsNullOrWhiteSpace(novo.Email) || string.IsNullOrEmpty(novo.Senha) || banco.PorEmail(novo.Email) != null)
        return Results.Conflict();
    var senha = novo.Senha;
    novo.Senha = null;
    novo.ID = banco.ProximoId();
    banco.Usuarios.Add(novo);
    banco.Senhas[novo.ID] = senha;
    return Results.Json(novo);
}));

app.MapPost("/api/Usuario/Post", (Usuario perfil) => banco.Executar(() =>
{
    if (string.IsNullOrEmpty(perfil.FacebookID))
        return Results.BadRequest();
    var existente = banco.Usuarios.FirstOrDefault(u => u.FacebookID == perfil.FacebookID);
    perfil.Senha = null;
    perfil.ID = existente?.ID ?? banco.ProximoId();
    perfil.Latitude ??= existente?.Latitude;
    perfil.Longitude ??= existente?.Longitude;
    if (existente != null)
        banco.Usuarios.Remove(existente);
    banco.Usuarios.Add(perfil);
    return Results.Json(perfil);
}));

app.MapPost("/api/Usuario/PostLocalizacaoUsuario", (Usuario informado) => banco.Executar(() =>
{
    var usuario = banco.Usuarios.FirstOrDefault(u => u.ID == informado.ID);
    if (usuario == null)
        return Results.NotFound();
    var ponto = informado.Latitude.HasValue && informado.Longitude.HasValue
        ? (informado.Latitude.Value, informado.Longitude.Value)
        : banco.LocalizarCep(informado.CEP);
    if (ponto == null)
        return Results.BadRequest();
    (usuario.Latitude, usuario.Longitude) = ponto.Value;
    usuario.CEP = informado.CEP;
    return Results.Json(usuario);
}));

// ---- Meetup back end: meetups ----
app.MapGet("/api/Encontro/GetEncontrosUsuario", (int idUsuario) => banco.Executar(() =>
    Results.Json(banco.Encontros.Where(e => e.UsuarioID == idUsuario || e.EncontroUsuario.Any(c => c.UsuarioID == idUsuario))
        .Select(banco.Atualizar).OrderBy(e => e.DataHorario).ToList())));

app.MapGet("/api/Encontro/Get/{id}", (int id) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == id);
    return encontro == null ? Results.NotFound() : Results.Json(banco.Atualizar(encontro));
}));

app.MapPost("/api/Encontro/Post", (Encontro novo) => banco.Executar(() =>
{
    var organizador = banco.Usuarios.FirstOrDefault(u => u.ID == novo.UsuarioID);
    if (organizador == null || string.IsNullOrWhiteSpace(novo.Nome))
        return Results.BadRequest();
    novo.ID = banco.Encontros.Count + 1;
    novo.Usuario = organizador;
    novo.EncontroUsuario = new List<EncontroUsuario>();
    novo.OrigemOrganizador = organizador.Latitude.HasValue ? (organizador.Latitude.Value, organizador.Longitude.Value) : null;
    if (novo.EstabelecimentoSelecionadoCriacao != null)
    {
        // A meetup at a chosen place skips selection and voting.
        var lugar = banco.Lugares.FirstOrDefault(l => l.Id == novo.EstabelecimentoSelecionadoCriacao.place_id);
        if (lugar == null)
            return Results.BadRequest();
        novo.CategoriaID = "preselecionado";
        novo.Estabelecimento = banco.ComoEstabelecimento(lugar);
        novo.Status = "Confirmacao";
    }
    else
    {
        novo.Status = "Invitacao";
    }
    banco.Encontros.Add(novo);
    banco.Convidar(novo, novo.Amigos?.Select(a => a.Id) ?? Enumerable.Empty<string>());
    return Results.Json(novo);
}));

app.MapPost("/api/Encontro/PostAcrescentarConvidados", (int idEncontro, List<string> idsFacebook) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro);
    if (encontro == null || encontro.Status == "Cancelado")
        return Results.NotFound();
    banco.Convidar(encontro, idsFacebook);
    return Results.Json(true);
}));

app.MapPost("/api/Encontro/PostReenviarConvite", (int idEncontro, List<int> idsUsuario) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro);
    if (encontro == null)
        return Results.NotFound();
    foreach (var convite in encontro.EncontroUsuario.Where(c => idsUsuario.Contains(c.UsuarioID) && c.Aceite != true))
    {
        convite.Aceite = null;
        convite.DataRecusa = null;
        Console.WriteLine($"PUSH: convite para \"{encontro.Nome}\" reenviado a {convite.Usuario.Nome}");
    }
    return Results.Json(true);
}));

app.MapGet("/api/Encontro/GetAtualizarPresencaConvidado", (HttpRequest req) => banco.Executar(() =>
{
    var q = req.Query;
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == int.Parse(q["idEncontro"]));
    var convite = encontro?.EncontroUsuario.FirstOrDefault(c => c.UsuarioID == int.Parse(q["idUsuario"]));
    if (convite == null || encontro.Status == "Cancelado")
        return Results.NotFound();
    if (bool.Parse(q["comparecera"]))
    {
        double.TryParse(q["latitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat);
        double.TryParse(q["longitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng);
        var ponto = lat != 0 || lng != 0 ? (lat, lng) : banco.LocalizarCep(q["cep"]);
        if (ponto == null)
            return Results.BadRequest();
        convite.Origem = ponto;
        convite.Aceite = true;
        convite.DataAceite = DateTime.Now;
        convite.DataRecusa = null;
    }
    else
    {
        // A refusal after an acceptance keeps DataAceite: the organiser sees a withdrawal.
        convite.Aceite = false;
        convite.DataRecusa = DateTime.Now;
    }
    banco.Atualizar(encontro);
    return Results.Json(true);
}));

app.MapGet("/api/Encontro/GetRemoverAvisoCancelamentoParticipacao", (int idEncontro, int idUsuario) => banco.Executar(() =>
{
    var convite = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro)?.EncontroUsuario.FirstOrDefault(c => c.UsuarioID == idUsuario);
    if (convite == null)
        return Results.NotFound();
    // The organiser has seen the withdrawal: the guest is left as one to invite again.
    convite.DataAceite = null;
    convite.Aceite = null;
    return Results.Json(true);
}));

app.MapGet("/api/Encontro/GetCancelarEncontro", (int idEncontro) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro);
    if (encontro == null)
        return Results.NotFound();
    encontro.Status = "Cancelado";
    return Results.Json(true);
}));

app.MapGet("/api/Encontro/GetAtualizarStatusEncontro", (int idEncontro, string status) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro);
    if (encontro == null || !new[] { "Invitacao", "Selecao", "Votacao", "Confirmacao", "Cancelado" }.Contains(status))
        return Results.NotFound();
    encontro.Status = status;
    if (status == "Selecao")
    {
        encontro.Votos.Clear();
        encontro.EncontroEstabelecimento.Clear();
        encontro.EncontroUsuario.ForEach(c => c.Voto = null);
    }
    return Results.Json(true);
}));

app.MapGet("/api/Encontro/GetEstabelecimentosParaSelecao", (int idEncontro) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro);
    if (encontro == null)
        return Results.NotFound();
    var pontos = encontro.EncontroUsuario.Where(c => c.Aceite == true && c.Origem != null).Select(c => c.Origem.Value).ToList();
    if (encontro.OrigemOrganizador != null)
        pontos.Add(encontro.OrigemOrganizador.Value);
    if (pontos.Count == 0)
        return Results.Json(new List<object>());
    var meio = (pontos.Average(p => p.Item1), pontos.Average(p => p.Item2));
    return Results.Json(banco.Lugares.Where(l => l.Categoria == encontro.CategoriaID)
        .Select(l => (lugar: l, distancia: Banco.Distancia(meio, (l.Lat, l.Lng))))
        .Where(x => x.distancia <= Banco.RaioEmMetros)
        .OrderBy(x => x.distancia)
        .Select(x => banco.ComoPlaceDetails(x.lugar, x.distancia)).ToList());
}));

app.MapGet("/api/Encontro/GetEstabelecimentosParaCriacao", (string textoBuscado, int idUsuario) => banco.Executar(() =>
{
    var usuario = banco.Usuarios.FirstOrDefault(u => u.ID == idUsuario);
    return Results.Json(banco.Lugares.Where(l => Banco.Corresponde(textoBuscado, l.Nome + " " + l.Endereco))
        .Select(l => banco.ComoPlaceDetails(l, usuario?.Latitude != null ? Banco.Distancia((usuario.Latitude.Value, usuario.Longitude.Value), (l.Lat, l.Lng)) : 0)).ToList());
}));

app.MapGet("/api/Estabelecimento/GetCategoriasEstabelecimento", () => banco.Executar(() =>
    Results.Json(banco.Lugares.Select(l => l.Categoria).Distinct().Select(c => new { ID = c, Nome = Banco.NomesCategorias.GetValueOrDefault(c, c), Ativo = true }).ToList())));

app.MapPost("/api/Encontro/PostEstabelecimentosVotacaoEncontro", (int idEncontro, string dataLimiteRespostaConvidado, List<PlaceRef> estabelecimentos) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro);
    var lugares = estabelecimentos?.Select(p => banco.Lugares.FirstOrDefault(l => l.Id == p.place_id)).ToList();
    if (encontro == null || encontro.Status != "Selecao" || lugares == null || lugares.Count == 0 || lugares.Contains(null)
        || !Banco.LerData(dataLimiteRespostaConvidado, out var limite))
        return Results.BadRequest();
    encontro.DataLimiteRespostaConvidado = limite;
    encontro.EncontroEstabelecimento = lugares.Select(l => new DadosEncontroEstabelecimento
    {
        Id = l.Id,
        Estabelecimento = new DadosEstabelecimento { Nome = l.Nome, Nota = l.Nota, Endereco = new DadosEndereco { Logradouro = l.Logradouro + ", " + l.Numero } }
    }).ToList();
    // The organiser's first pick is the organiser's vote.
    encontro.Votos[encontro.UsuarioID] = lugares[0].Id;
    encontro.Status = "Votacao";
    return Results.Json(banco.Atualizar(encontro));
}));

app.MapGet("/api/Encontro/GetEstabelecimentosDoEncontroParaVotacao", (int idEncontro) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro);
    return encontro == null ? Results.NotFound() : Results.Json(banco.Atualizar(encontro));
}));

app.MapPost("/api/Encontro/PostVotoEstabelecimentoEncontro", (int idEncontro, int idUsuario, DadosEncontroEstabelecimento voto) => banco.Executar(() =>
{
    var encontro = banco.Encontros.FirstOrDefault(e => e.ID == idEncontro);
    var convite = encontro?.EncontroUsuario.FirstOrDefault(c => c.UsuarioID == idUsuario && c.Aceite == true);
    var escolhido = encontro?.EncontroEstabelecimento.FirstOrDefault(o => o.Id == voto?.Id || o.Estabelecimento.Nome == voto?.Estabelecimento?.Nome);
    if (convite == null || escolhido == null || encontro.Status != "Votacao")
        return Results.BadRequest();
    encontro.Votos[idUsuario] = escolhido.Id;
    convite.Voto = true;
    banco.Atualizar(encontro);
    return Results.Json(true);
}));

// ---- Facebook Graph API ----
app.MapGet("/v2.9/me", (string access_token, HttpRequest req) => banco.Executar(() =>
{
    // Any fields query parameter is ignored and every field below is returned, whereas the Graph
    // API returns only the fields asked for, or id and name when none are asked for.
    var conta = dados.ContasFacebook.FirstOrDefault(c => c.Token == access_token);
    if (conta == null)
        return Results.Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, statusCode: 400);
    // The profile link and picture URL point at this server, built from the request's scheme and
    // host, rather than at Facebook.
    var hostFotos = $"{req.Scheme}://{req.Host}";
    // The friends value here is a bare data list, without the paging and summary objects the Graph
    // API adds to it.
    return Results.Json(new Dictionary<string, object>
    {
        ["id"] = conta.Id,
        ["name"] = conta.Nome,
        ["first_name"] = conta.PrimeiroNome,
        ["last_name"] = conta.Sobrenome,
        ["email"] = conta.Email,
        ["gender"] = conta.Genero,
        ["locale"] = "pt_BR",
        ["is_verified"] = true,
        ["link"] = $"{hostFotos}/{conta.Id}",
        ["picture"] = new { data = new { is_silhouette = false, url = $"{hostFotos}/{conta.Id}/picture" } },
        // Like the Graph API, only friends who use the app (have a user in the back end).
        ["friends"] = new { data = conta.Amigos.Where(id => banco.Usuarios.Any(u => u.FacebookID == id)).Select(id => dados.ContasFacebook.First(c => c.Id == id)).Select(a => new { id = a.Id, name = a.Nome }).ToList() }
    });
}));

// ---- Google Maps web services ----
app.MapGet("/maps/api/geocode/json", (string address) =>
{
    // Matching is by the words of the address inside each place's or address's text (see
    // Corresponde), not real geocoding. Any key or other parameter is ignored. Each result carries
    // only formatted_address, place_id and geometry.location, without the address_components,
    // types and other fields Google returns.
    var resultados = dados.Lugares.Select(l => (texto: l.Nome + " " + l.Endereco, l.Endereco, l.Lat, l.Lng, l.Id))
        .Concat(dados.Enderecos.Select(e => (texto: e.Endereco, e.Endereco, e.Lat, e.Lng, Id: "endereco-" + e.Cep)))
        .Where(c => Banco.Corresponde(address, c.texto))
        .Select(c => new { formatted_address = c.Endereco, place_id = c.Id, geometry = new { location = new { lat = c.Lat, lng = c.Lng } } }).ToList();
    return Results.Json(new { results = resultados, status = resultados.Count > 0 ? "OK" : "ZERO_RESULTS" });
});

app.MapGet("/maps/api/place/autocomplete/json", (string input) =>
{
    // Predictions carry no matched_substrings, terms or structured_formatting as Google's do, and
    // their types is always establishment.
    var previsoes = dados.Lugares.Where(l => Banco.Corresponde(input, l.Nome + " " + l.Endereco))
        .Select(l => new { description = l.Nome + ", " + l.Endereco, place_id = l.Id, id = l.Id, reference = l.Id, types = new[] { "establishment" } }).ToList();
    return Results.Json(new { predictions = previsoes, status = previsoes.Count > 0 ? "OK" : "ZERO_RESULTS" });
});

app.MapGet("/maps/api/place/details/json", (string placeid) =>
{
    var lugar = dados.Lugares.FirstOrDefault(l => l.Id == placeid);
    // The result comes from ComoPlaceDetails, so it includes a DistanceFromPoint field, 0 here,
    // that Google's Place Details does not return.
    return lugar == null
        ? Results.Json(new { status = "NOT_FOUND" })
        : Results.Json(new { result = banco.ComoPlaceDetails(lugar, 0), status = "OK" });
});

app.Run();

// ---- Data and rules ----
class Banco
{
    public const double RaioEmMetros = 10000;

    public static readonly Dictionary<string, string> NomesCategorias = new() { ["atracao"] = "Atração", ["bar"] = "Bar", ["cafe"] = "Café", ["restaurante"] = "Restaurante" };

    readonly object _trava = new();
    readonly Dados _dados;
    int _ultimoId;

    public Banco(Dados dados) => _dados = dados;

    public List<Usuario> Usuarios { get; } = new();
    public Dictionary<int, string> Senhas { get; } = new();
    public List<Encontro> Encontros { get; } = new();
    public List<Lugar> Lugares => _dados.Lugares;

    public IResult Executar(Func<IResult> acao)
    {
        lock (_trava) return acao();
    }

    public int ProximoId() => ++_ultimoId;

    public Usuario PorEmail(string email) =>
        Usuarios.FirstOrDefault(u => u.Email != null && string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>Invites the app's users with these Facebook ids who are not yet in the meetup.</summary>
    public void Convidar(Encontro encontro, IEnumerable<string> idsFacebook)
    {
        foreach (var usuario in Usuarios.Where(u => u.FacebookID != null && idsFacebook.Contains(u.FacebookID) && u.ID != encontro.UsuarioID))
        {
            if (encontro.EncontroUsuario.Any(c => c.UsuarioID == usuario.ID))
                continue;
            encontro.EncontroUsuario.Add(new EncontroUsuario
            {
                ID = encontro.ID * 1000 + encontro.EncontroUsuario.Count + 1,
                EncontroID = encontro.ID,
                UsuarioID = usuario.ID,
                Usuario = usuario,
                DataCadastro = DateTime.Now
            });
            Console.WriteLine($"PUSH: {usuario.Nome} convidado para \"{encontro.Nome}\"");
        }
    }

    /// <summary>
    /// Moves the status on: the invitation ends when every guest has answered or the reply
    /// deadline passed; the vote ends when every guest who accepted has voted or the voting
    /// deadline passed, and the most-voted place (the first listed on a tie) is the meetup's place.
    /// </summary>
    public Encontro Atualizar(Encontro e)
    {
        var prazoEncerrado = e.DataLimiteRespostaConvidado.HasValue && e.DataLimiteRespostaConvidado <= DateTime.Now;
        if (e.Status == "Invitacao" && (prazoEncerrado || (e.EncontroUsuario.Count > 0 && e.EncontroUsuario.All(c => c.Aceite != null))))
            e.Status = "Selecao";
        if (e.Status == "Votacao" && (prazoEncerrado || e.EncontroUsuario.Where(c => c.Aceite == true).All(c => e.Votos.ContainsKey(c.UsuarioID))))
        {
            var vencedor = e.EncontroEstabelecimento.OrderByDescending(o => e.Votos.Values.Count(v => v == o.Id)).First();
            foreach (var opcao in e.EncontroEstabelecimento)
                opcao.Voto = e.Votos.Values.Count(v => v == opcao.Id);
            e.Estabelecimento = ComoEstabelecimento(Lugares.First(l => l.Id == vencedor.Id));
            e.Status = "Confirmacao";
        }
        return e;
    }

    public (double, double)? LocalizarCep(string cep)
    {
        var digitos = new string((cep ?? "").Where(char.IsDigit).ToArray());
        if (digitos.Length != 8)
            return null;
        var pontos = _dados.Enderecos.Select(e => (e.Cep, e.Lat, e.Lng)).Concat(Lugares.Select(l => (l.Cep, l.Lat, l.Lng)))
            .Select(p => (cep: new string(p.Cep.Where(char.IsDigit).ToArray()), p.Lat, p.Lng)).ToList();
        var ponto = pontos.FirstOrDefault(p => p.cep == digitos);
        if (ponto.cep == null)
            ponto = pontos.FirstOrDefault(p => p.cep.Substring(0, 5) == digitos.Substring(0, 5));
        return ponto.cep == null ? null : (ponto.Lat, ponto.Lng);
    }

    public Estabelecimento ComoEstabelecimento(Lugar l) => new()
    {
        ID = Lugares.IndexOf(l) + 1,
        Nome = l.Nome,
        Logradouro = l.Logradouro,
        Numero = l.Numero,
        Bairro = l.Bairro,
        Cidade = l.Cidade,
        Estado = l.Estado,
        Latitude = l.Lat,
        Longitude = l.Lng
    };

    public object ComoPlaceDetails(Lugar l, double distancia) => new
    {
        place_id = l.Id,
        name = l.Nome,
        rating = l.Nota,
        vicinity = $"{l.Logradouro}, {l.Numero} - {l.Bairro}",
        formatted_address = l.Endereco,
        geometry = new { location = new { lat = l.Lat, lng = l.Lng } },
        types = new[] { l.Categoria },
        address_components = new[]
        {
            new { long_name = l.Numero, short_name = l.Numero, types = new[] { "street_number" } },
            new { long_name = l.Logradouro, short_name = l.Logradouro, types = new[] { "route" } },
            new { long_name = l.Bairro, short_name = l.Bairro, types = new[] { "sublocality" } },
            new { long_name = l.Cidade, short_name = l.Cidade, types = new[] { "locality" } },
            new { long_name = l.Estado, short_name = l.Estado, types = new[] { "administrative_area_level_1" } },
            new { long_name = l.Cep, short_name = l.Cep, types = new[] { "postal_code" } }
        },
        DistanceFromPoint = (int)Math.Round(distancia)
    };

    /// <summary>Great-circle distance in metres.</summary>
    public static double Distancia((double lat, double lng) a, (double lat, double lng) b)
    {
        const double raioTerra = 6371000;
        double rad(double g) => g * Math.PI / 180;
        var h = Math.Pow(Math.Sin(rad(b.lat - a.lat) / 2), 2) + Math.Cos(rad(a.lat)) * Math.Cos(rad(b.lat)) * Math.Pow(Math.Sin(rad(b.lng - a.lng) / 2), 2);
        return 2 * raioTerra * Math.Asin(Math.Sqrt(h));
    }

    /// <summary>Every word of the query (accents and case aside) appears in the text.</summary>
    public static bool Corresponde(string consulta, string texto)
    {
        var palavras = Normalizar(consulta).Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(p => p.Length > 1).ToList();
        var alvo = Normalizar(texto);
        return palavras.Count > 0 && palavras.All(alvo.Contains);
    }

    static string Normalizar(string texto)
    {
        var sb = new StringBuilder();
        foreach (var c in (texto ?? "").Normalize(NormalizationForm.FormD).ToLowerInvariant())
            if (char.IsLetterOrDigit(c)) sb.Append(c);
            else if (char.IsWhiteSpace(c) || char.IsPunctuation(c)) sb.Append(' ');
        return sb.ToString();
    }

    /// <summary>The app writes the deadline with its culture's DateTime.ToString.</summary>
    public static bool LerData(string texto, out DateTime data) =>
        DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out data)
        || DateTime.TryParse(texto, new CultureInfo("pt-BR"), DateTimeStyles.None, out data);
}

class Dados
{
    public List<Lugar> Lugares { get; set; }
    public List<Lugar> Enderecos { get; set; }
    public List<ContaFacebook> ContasFacebook { get; set; }
}

class Lugar
{
    public string Id { get; set; }
    public string Nome { get; set; }
    public string Categoria { get; set; }
    public string Logradouro { get; set; }
    public string Numero { get; set; }
    public string Bairro { get; set; }
    public string Cidade { get; set; }
    public string Estado { get; set; }
    public string Cep { get; set; }
    public double Lat { get; set; }
    public double Lng { get; set; }
    public double? Nota { get; set; }
    public string Endereco => $"{Logradouro}, {Numero} - {Bairro}, {Cidade} - {Estado}, {Cep}";
}

class ContaFacebook
{
    public string Token { get; set; }
    public string Id { get; set; }
    public string Nome { get; set; }
    public string PrimeiroNome { get; set; }
    public string Sobrenome { get; set; }
    public string Email { get; set; }
    public string Genero { get; set; }
    public List<string> Amigos { get; set; }
}

class Usuario
{
    public int ID { get; set; }
    public string FacebookID { get; set; }
    public string PrimeiroNome { get; set; }
    public string Sobrenome { get; set; }
    public string Email { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Senha { get; set; }
    public string Local { get; set; }
    public string Link { get; set; }
    public string Genero { get; set; }
    public bool IsVerified { get; set; }
    public string FotoUrl { get; set; }
    public string FacebookToken { get; set; }
    public string Nome { get; set; }
    public bool Ativo { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public string CEP { get; set; }
    public DateTime DataCadastro { get; set; }
}

class Encontro
{
    public int ID { get; set; }
    public int UsuarioID { get; set; }
    public Usuario Usuario { get; set; }
    public string CategoriaID { get; set; }
    public string Categoria { get; set; }
    public DateTime Data { get; set; }
    public DateTime DataHorario { get; set; }
    public string Status { get; set; }
    public string Nome { get; set; }
    public DateTime? DataLimiteRespostaConvidado { get; set; }
    public Estabelecimento Estabelecimento { get; set; }
    public List<EncontroUsuario> EncontroUsuario { get; set; } = new();
    public List<DadosEncontroEstabelecimento> EncontroEstabelecimento { get; set; } = new();
    public string NomeLocalPreSelecionado { get; set; }
    public PlaceRef EstabelecimentoSelecionadoCriacao { get; set; }
    public List<AmigoRef> Amigos { get; set; }
    [JsonIgnore] public (double, double)? OrigemOrganizador { get; set; }
    [JsonIgnore] public Dictionary<int, string> Votos { get; } = new();
}

class EncontroUsuario
{
    public int ID { get; set; }
    public int EncontroID { get; set; }
    public int UsuarioID { get; set; }
    public bool? Aceite { get; set; }
    public DateTime? DataAceite { get; set; }
    public DateTime? DataRecusa { get; set; }
    public DateTime? DataCadastro { get; set; }
    public bool? Voto { get; set; }
    public Usuario Usuario { get; set; }
    [JsonIgnore] public (double, double)? Origem { get; set; }
}

class Estabelecimento
{
    public int ID { get; set; }
    public string Nome { get; set; }
    public string Logradouro { get; set; }
    public string Numero { get; set; }
    public string Bairro { get; set; }
    public string Cidade { get; set; }
    public string Estado { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}

class DadosEncontroEstabelecimento
{
    public string Id { get; set; }
    public int? Voto { get; set; }
    public DadosEstabelecimento Estabelecimento { get; set; }
}

class DadosEstabelecimento
{
    public double? Nota { get; set; }
    public DadosEndereco Endereco { get; set; }
    public string Nome { get; set; }
}

class DadosEndereco
{
    public string Logradouro { get; set; }
}

class PlaceRef
{
    public string place_id { get; set; }
}

class AmigoRef
{
    public string Id { get; set; }
}
