/*
 * Checks what the site serves without touching the data: the home page under two routes, the
 * version text from Get2, and the CORS headers sent when a request carries an Origin. Requests go
 * through Sitio.Http directly so that headers and status codes can be read.
 */
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class InicioTests
{
    [Theory]
    [InlineData("/")]
    [InlineData("/Home")]
    public async Task La_pagina_muestra_su_titulo(string ruta)
    {
        string html = await Sitio.Http.GetStringAsync(ruta);
        Assert.Contains("<title>Home Page</title>", html);
    }

    [Fact]
    public async Task Get2_responde_la_version_sin_base_de_datos()
    {
        Assert.Contains("version: '10.1'", (await Sitio.Get("api/Grupo/Get2")).GetString());
    }

    [Fact]
    public async Task Cors_responde_el_origen_y_la_consulta_previa()
    {
        var pedido = new HttpRequestMessage(HttpMethod.Get, "api/Grupo/Get2");
        pedido.Headers.Add("Origin", "http://cliente.example");
        var respuesta = await Sitio.Http.SendAsync(pedido);
        // Any origin is allowed, as the wildcard shows.
        Assert.Equal("*", respuesta.Headers.GetValues("Access-Control-Allow-Origin").Single());

        var previa = new HttpRequestMessage(HttpMethod.Options, "api/Empresa/Post");
        previa.Headers.Add("Origin", "http://cliente.example");
        // A preflight OPTIONS request names the method and headers it wants, and the answer echoes
        // them back.
        previa.Headers.Add("Access-Control-Request-Method", "POST");
        previa.Headers.Add("Access-Control-Request-Headers", "content-type");
        respuesta = await Sitio.Http.SendAsync(previa);
        Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
        Assert.Equal("POST", respuesta.Headers.GetValues("Access-Control-Allow-Methods").Single());
        Assert.Equal("content-type", respuesta.Headers.GetValues("Access-Control-Allow-Headers").Single());
    }

    [Fact]
    public async Task Sin_origen_no_hay_cabeceras_cors()
    {
        var respuesta = await Sitio.Http.GetAsync("api/Grupo/Get2");
        // Without an Origin header, no CORS header is added.
        Assert.False(respuesta.Headers.Contains("Access-Control-Allow-Origin"));
    }
}
