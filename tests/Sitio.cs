/*
 * Supplies the HTTP client all tests use against the API, plus a direct database reader. Pedir
 * sends the request with an optional JSON body and throws on a non-success status. Otherwise it
 * returns the parsed root element, or default when the reply is empty. NuevaEmpresa and NuevaObra
 * create fixtures and parse their string replies into ids. Base.Valor opens its own connection for
 * each call and returns the first column of the first row.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Npgsql;

// Calls the running site at SITE_URL, as a client of the API would.
public static class Sitio
{
    public static readonly HttpClient Http = new HttpClient
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080")
    };

    public static async Task<JsonElement> Pedir(HttpMethod metodo, string ruta, object cuerpo = null)
    {
        var pedido = new HttpRequestMessage(metodo, ruta);
        if (cuerpo != null) pedido.Content = JsonContent.Create(cuerpo, cuerpo.GetType());
        var respuesta = await Http.SendAsync(pedido);
        string texto = await respuesta.Content.ReadAsStringAsync();
        // The message carries the method, route, status and body, so a failing test shows the
        // server's reply.
        if (!respuesta.IsSuccessStatusCode) throw new Exception($"{metodo} {ruta}: {(int)respuesta.StatusCode} {texto}");
        // An empty body returns default instead of being parsed, so calls whose result is ignored
        // don't fail on a reply with no content.
        return texto.Length == 0 ? default : JsonDocument.Parse(texto).RootElement;
    }

    public static Task<JsonElement> Get(string ruta) => Pedir(HttpMethod.Get, ruta);
    public static Task<JsonElement> Post(string ruta, object cuerpo = null) => Pedir(HttpMethod.Post, ruta, cuerpo);
    public static Task<JsonElement> Delete(string ruta) => Pedir(HttpMethod.Delete, ruta);

    public static async Task<int> NuevaEmpresa() =>
        int.Parse((await Post("api/Empresa/Post", new { id_emp = 0, nomemp = "Prueba" })).GetString());

    public static async Task<int> NuevaObra(int id_emp, string cod_obra = "001") =>
        int.Parse((await Post("api/Centro/Post", new { id_obra = 0, id_emp, cod_obra, nom_obra = "Obra " + cod_obra, fecpro = "2026-01-15" })).GetString());
}

// Reads a job's result from the database where no action reads it back.
public static class Base
{
    public static async Task<object> Valor(string sql, params object[] valores)
    {
        await using var con = new NpgsqlConnection(Environment.GetEnvironmentVariable("DB_CONNECTION")
            ?? "Host=127.0.0.1;Port=5433;Database=backend;Username=backend;Password=backend");
        await con.OpenAsync();
        await using var cmd = new NpgsqlCommand(sql, con);
        // Parameters are added unnamed and in order, matching the positional $1, $2 placeholders
        // in the SQL.
        foreach (var valor in valores) cmd.Parameters.Add(new NpgsqlParameter { Value = valor });
        // The first column of the first row comes back as its database type, so a count(*) arrives
        // as a long, hence the 0L in TerceroTests.
        return await cmd.ExecuteScalarAsync();
    }
}
