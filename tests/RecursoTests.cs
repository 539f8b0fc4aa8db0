/*
 * Tests the resource endpoints: posting, importing, querying, marking, bulk percentage and price
 * changes, copying between works, and deletion. Ver joins one field of every listed row into a
 * comma string, so a whole list can be checked against one expected value. Each test gets a new
 * company and work. BaseDe takes the first work that Centro/Get lists for the company, which the
 * tests fill as the source for CopiarBD and ActualizarPrecios. Marking with a user code picks the
 * rows that later bulk actions work on.
 */
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

public class RecursoTests
{
    /// <summary>
    /// Builds a minimal resource body: type "M", price 10, provider 0, and id 0 so that Post
    /// inserts.
    /// </summary>
    static object R(int id_obra, int id_emp, string cod_recurso, string tipo = "M", int preuni = 10, int id_prov = 0, int id_recurso = 0) =>
        new { id_recurso, id_obra, id_emp, tipo, cod_recurso, preuni, id_prov };
    static Task<JsonElement> P(string ruta, object cuerpo = null) => Sitio.Post("api/Recurso/" + ruta, cuerpo);
    static Task<JsonElement> G(string ruta) => Sitio.Get("api/Recurso/" + ruta);
    static Task<JsonElement> Lista(int obra, int emp, string opcion = "0") => G($"Get?opcion={opcion}&id_obra={obra}&id_emp={emp}");
    /// <summary>
    /// Each JsonElement prints as its value, numbers in their raw JSON text, so rows with poriva
    /// 19.0 and 0.0 give "19.0,0.0".
    /// </summary>
    static async Task<string> Ver(int obra, int emp, string campo = "cod_recurso", string opcion = "0") =>
        string.Join(",", (await Lista(obra, emp, opcion)).EnumerateArray().Select(r => r.GetProperty(campo)));
    static async Task<int> BaseDe(int emp) => (await Sitio.Get($"api/Centro/Get/{emp}"))[0].GetProperty("id_obra").GetInt32();

    [Fact]
    public async Task Post_Get_GetConsultas_Importar_sin_repetir_codigo_y_Delete()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = $"&id_obra={obra}&id_emp={emp}";
        Assert.Equal("1", (await P("Post", new { id_recurso = 0, id_obra = obra, id_emp = emp, tipo = "M", cod_recurso = "A", nom_recurso = "Cemento", ivarec = true, stock = 3 })).GetString());
        // Only one row is counted because "A" already exists from the Post above; only "B" is new.
        Assert.Equal(1, (await P("Importar", new[] { R(obra, emp, "A"), R(obra, emp, "B", "E") })).GetInt32());
        var a = (await G($"GetConsultas?opcion=1&tipo=M&cod_recurso=A{q}")).EnumerateArray().Single();
        Assert.Equal("Cemento 3 True", $"{a.GetProperty("nom_recurso")} {a.GetProperty("stock")} {a.GetProperty("ivarec")}");
        // An empty cod_recurso with opcion 0 and tipo E is expected to return "B", the only type E
        // resource.
        Assert.Equal("B", (await G($"GetConsultas?opcion=0&tipo=E&cod_recurso={q}"))[0].GetProperty("cod_recurso").GetString());
        Assert.Equal("", (await Sitio.Delete($"api/Recurso/Delete?id_recurso={a.GetProperty("id_recurso")}{q}")).GetString());
        Assert.Equal("B", await Ver(obra, emp));
    }

    [Fact]
    public async Task Marcar_elige_los_recursos_de_ActualizarPorcentajes_y_Eliminar_Opciones()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await P("Importar", new[] { R(obra, emp, "A"), R(obra, emp, "B") });
        string q = $"&id_obra={obra}&id_emp={emp}&codusu=ADM";
        // id_recurso 0 with opcion 2 marks every resource for user ADM, then the next call unmarks
        // the second listed row (B), so the opcion 1 list shows only "A".
        await G($"Marcar?estado=1&id_recurso=0&opcion=2{q}");
        await G($"Marcar?estado=0&opcion=1&id_recurso={(await Lista(obra, emp))[1].GetProperty("id_recurso")}{q}");
        Assert.Equal("A", await Ver(obra, emp, opcion: "1"));
        // switches on but act_descto (activo), on the fields as the controller maps them
        await P("ActualizarPorcentajes", new { codref = "1", id_obra = obra, id_emp = emp, ivarec = true, poriva = 19, ivaex = true, preuni = 5, pordes = 3,
            marrec = true, kprest = 2, temporal = true, factor = 4, trm = true, cod_fase = "F", conable = true, act_controlable = true, desconta = true, act_deducible = true });
        var r = (await Lista(obra, emp))[0];
        // The expected values trace the mapping: poriva 19, preuni 5 lands in por_ivaded, pordes
        // stays 0 because its switch is off, kprest 2 and factor 4.
        Assert.Equal("19.0 5.0 0.0 2.0 4.0 F True True", string.Join(" ", "poriva por_ivaded pordes kprest factor cod_fase conable desconta".Split(' ').Select(c => r.GetProperty(c))));
        // Only the marked "A" changed; "B" keeps poriva 0.0.
        Assert.Equal("19.0,0.0", await Ver(obra, emp, "poriva"));
        // Eliminar_Opciones with opcion 1 removes the rows marked for ADM, which leaves "B".
        Assert.Equal("", (await Sitio.Delete($"api/Recurso/Eliminar_Opciones?opcion=1{q}")).GetString());
        Assert.Equal("B", await Ver(obra, emp));
    }

    [Fact]
    public async Task CopiarBD_Trasladar_Copiar_Recurso_y_Clonar_copian_sin_repetir_codigo()
    {
        int emp = await Sitio.NuevaEmpresa(), w1 = await Sitio.NuevaObra(emp, "001"), w2 = await Sitio.NuevaObra(emp, "002"), bas = await BaseDe(emp);
        await P("Importar", new[] { R(bas, emp, "A"), R(bas, emp, "B", "E") });
        // Copying twice must not duplicate codes; w1 still lists just "A,B" below.
        for (int i = 0; i < 2; i++) await P($"CopiarBD?id_obra={w1}&id_emp={emp}");
        string q = $"&id_obraO={w1}&id_obraD={w2}&id_emp={emp}&codusu=ADM", w = $"&id_obra={w2}&id_emp={emp}";
        // opcion 3 with valor E copies the type E resources from w1 to w2, so w1 keeps "A,B" while
        // w2 gains "B".
        await G($"Trasladar?opcion=3&valor=E{q}");
        Assert.Equal("A,B B", await Ver(w1, emp) + " " + await Ver(w2, emp));
        await P($"Copiar_Recurso?tipo=M&cod_recurso=A{q}");
        var l = await Lista(w2, emp);
        // The first listed row (A) is marked, and Clonar on the second (B) then adds a copy coded
        // "BC" after it.
        await G($"Marcar?estado=1&opcion=1&codusu=ADM&id_recurso={l[0].GetProperty("id_recurso")}{w}");
        await P($"Clonar?id_recurso={l[1].GetProperty("id_recurso")}{w}");
        Assert.Equal("A,B,BC", await Ver(w2, emp));
    }

    [Fact]
    public async Task Post_edita_y_ActualizarPrecios_trae_de_la_base_todos_o_solo_los_del_proveedor()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp), bas = await BaseDe(emp);
        // The base gets "A" with provider 7 and "B" with provider 8, both at price 10, and the
        // work receives copies of them.
        await P("Importar", new[] { R(bas, emp, "A", id_prov: 7), R(bas, emp, "B", id_prov: 8) });
        await P($"CopiarBD?id_obra={obra}&id_emp={emp}");
        var b = await Lista(bas, emp);
        // Updates the base rows by their stored ids: i=0 gives "A" price 11 and provider 7, and
        // i=1 gives "B" price 12 and provider 8; "AB"[i..(i+1)] picks the one-letter code.
        for (int i = 0; i < 2; i++) await P("Post", R(bas, emp, "AB"[i..(i + 1)], preuni: 11 + i, id_prov: 7 + i, id_recurso: b[i].GetProperty("id_recurso").GetInt32()));
        string q = $"ActualizarPrecios?id_prov=7&id_obra={obra}&id_emp={emp}&codusu=ADM&opcion=";
        // opcion 2 with id_prov 7 refreshes only provider 7's resource from the base (11,10);
        // opcion 1 below refreshes all of them (11,12).
        await G(q + "2");
        Assert.Equal("11.0,10.0", await Ver(obra, emp, "preuni"));
        await G(q + "1");
        Assert.Equal("11.0,12.0", await Ver(obra, emp, "preuni"));
    }
}
