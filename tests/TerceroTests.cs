/*
 * Tests the third-party endpoints: saving, editing and duplicate codes, bulk import and next-code
 * numbering, the Ciiu and Clases lookups, and the discount, payment and group sub-records. The
 * Post helper returns the raw reply, which the tests expect to be the saved id, or "0" when the
 * code is taken. Rows that no endpoint reads back are checked straight in the database through
 * Base.Valor.
 */
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

public class TerceroTests
{
    static async Task<string> Post(int id_emp, string codpro, int id_prov = 0, string nompro = "Ferreteria") =>
        (await Sitio.Post("api/Tercero/Post", new { id_prov, id_emp, codpro, nompro, fecter = "2025-03-04", tarifa = 9.66, proveedor = true })).GetString();

    static async Task<JsonElement[]> Terceros(int emp) => (await Sitio.Get($"api/Tercero/Get?id_emp={emp}")).EnumerateArray().ToArray();

    [Fact]
    public async Task Post_guarda_no_repite_el_codigo_y_edita()
    {
        int emp = await Sitio.NuevaEmpresa();
        string id = await Post(emp, "000001");
        var leido = (await Terceros(emp)).Single();
        // The Post reply is expected to equal the stored id_prov.
        Assert.Equal(id, leido.GetProperty("id_prov").GetInt32().ToString());
        Assert.Equal(9.66m, leido.GetProperty("tarifa").GetDecimal());
        Assert.True(leido.GetProperty("proveedor").GetBoolean());
        // StartsWith lets any time part after the date pass.
        Assert.StartsWith("2025-03-04", leido.GetProperty("fecter").GetString());
        // Same code with id 0 is an insert of a taken code, so "0".
        Assert.Equal("0", await Post(emp, "000001"));
        // Passing the stored id with the same code updates the row and replies with that id.
        Assert.Equal(id, await Post(emp, "000001", int.Parse(id), "Otra"));
        Assert.Equal("Otra", (await Terceros(emp)).Single().GetProperty("nompro").GetString());
    }

    [Fact]
    public async Task Importar_no_cuenta_el_repetido_y_GetConsecutivo_sigue_al_mayor_codigo()
    {
        int emp = await Sitio.NuevaEmpresa();
        async Task<string> Consecutivo() => (await Sitio.Get($"api/Tercero/GetConsecutivo?opcion=1&id_emp={emp}")).GetString();
        // With no third parties yet, the next code is "000001".
        Assert.Equal("000001", await Consecutivo());
        // Four rows with "000009" twice: the repeat is not counted, so 3 are expected.
        var terceros = new[] { "000009", "000010", "A1", "000009" }.Select(codpro => new { id_prov = 0, id_emp = emp, codpro });
        Assert.Equal(3, (await Sitio.Post("api/Tercero/Importar", terceros)).GetInt32());
        // The next code follows the highest numeric code "000010", giving "000011"; "A1" doesn't
        // affect it.
        Assert.Equal("000011", await Consecutivo());
    }

    [Fact]
    public async Task Ciiu_y_Clases_se_leen_en_GetConsultas()
    {
        int emp = await Sitio.NuevaEmpresa();
        await Sitio.Post($"api/Tercero/Ciiu?codciiu=4752&nomciiu=Ferreterias&codusu=ADM&fecact=2026-01-01&id_emp={emp}");
        await Sitio.Post($"api/Tercero/Clases?codclase=A&nomclase=Mayorista&codusu=ADM&fecact=2026-01-01&id_emp={emp}");
        // opcion 2 reads the Ciiu codes and opcion 3 the classes, each returned as codigo and
        // nombre.
        foreach (var (opcion, codigo, nombre) in new[] { ("2", "4752", "Ferreterias"), ("3", "A", "Mayorista") })
        {
            var fila = (await Sitio.Get($"api/Tercero/GetConsultas?opcion={opcion}&id_emp={emp}")).EnumerateArray().Single();
            Assert.Equal(codigo + nombre, fila.GetProperty("codigo").GetString() + fila.GetProperty("nombre").GetString());
        }
    }

    [Fact]
    public async Task Dsctos_Pagos_y_Grupos_se_guardan_y_Delete_los_borra_con_el_tercero()
    {
        int emp = await Sitio.NuevaEmpresa();
        string id = await Post(emp, "000001");
        // One query string serves both Dsctos and Pagos; Pagos gets porcent 0 by replacing "2.5".
        string datos = $"codigo=C30&nro_dias=30&porcent=2.5&predetermi=true&id_prov={id}&id_emp={emp}";
        await Sitio.Post("api/Tercero/Dsctos?" + datos);
        await Sitio.Post("api/Tercero/Pagos?" + datos.Replace("2.5", "0"));
        await Sitio.Post($"api/Tercero/Grupos?codgru=01&codusu=ADM&id_prov={id}&id_emp={emp}");
        // string.Format puts the table name in {0}, while $1 stays a bound parameter; concat_ws
        // joins with spaces, and PostgreSQL prints true as "t".
        const string sql = "select concat_ws(' ', codigo, nro_dias, porcent, predetermi) from {0} where id_prov = $1";
        Assert.Equal("C30 30 2.5 t", await Base.Valor(string.Format(sql, "prov_dsctos"), int.Parse(id)));
        Assert.Equal("C30 30 0 t", await Base.Valor(string.Format(sql, "prov_pagos"), int.Parse(id)));
        Assert.Equal("01", await Base.Valor("select codgru from prov_grupos where id_prov = $1", int.Parse(id)));

        // Deleting the third party is expected to remove its discount rows too, so the count below
        // is 0.
        await Sitio.Delete($"api/Tercero/Delete?id_prov={id}&id_emp={emp}");
        Assert.Empty(await Terceros(emp));
        Assert.Equal(0L, await Base.Valor("select count(*) from prov_dsctos where id_prov = $1", int.Parse(id)));
    }
}
