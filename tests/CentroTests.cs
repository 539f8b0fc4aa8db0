/*
 * Exercises the obra (center) endpoints over HTTP: creating and updating with Post, refusing a
 * repeated code or a value the database rejects, listing with GetConsultas, and copying an obra to
 * another empresa before deleting it. Obra finds one center by id in the empresa's list, and its
 * Single throws if that center is missing or repeated. Every new empresa already has a base
 * center, which is why the Single and DoesNotContain checks on the lists hold.
 */
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

public class CentroTests
{
    static async Task<JsonElement> Obra(int id_emp, int id_obra) =>
        (await Sitio.Get($"api/Centro/Get/{id_emp}")).EnumerateArray().Single(o => o.GetProperty("id_obra").GetInt32() == id_obra);

    [Fact]
    public async Task Post_guarda_la_obra_y_la_actualiza()
    {
        int emp = await Sitio.NuevaEmpresa();
        var obra = new { id_obra = 0, id_emp = emp, cod_obra = "010", nom_obra = "Torre", direcc = "Calle 1", dias = 1.5, vis = true, estado = 2, fecpro = "2026-02-03" };
        int id = int.Parse((await Sitio.Post("api/Centro/Post", obra)).GetString());
        var leida = await Obra(emp, id);
        Assert.Equal("Torre", leida.GetProperty("nom_obra").GetString());
        Assert.Equal("Calle 1", leida.GetProperty("direcc").GetString());
        Assert.Equal(1.5m, leida.GetProperty("dias").GetDecimal());
        Assert.True(leida.GetProperty("vis").GetBoolean());
        Assert.Equal(2, leida.GetProperty("estado").GetInt32());
        Assert.StartsWith("2026-02-03", leida.GetProperty("fecpro").GetString());

        // Posting the same body again, still with id_obra 0 and code 010, answers 0 and does not
        // create a second obra.
        Assert.Equal("0", (await Sitio.Post("api/Centro/Post", obra)).GetString());
        // With the real id, the post updates the obra in place and answers that id.
        Assert.Equal(id.ToString(), (await Sitio.Post("api/Centro/Post", new { id_obra = id, id_emp = emp, cod_obra = "010", nom_obra = "Torre B" })).GetString());
        Assert.Equal("Torre B", (await Obra(emp, id)).GetProperty("nom_obra").GetString());
    }

    [Fact]
    public async Task Un_error_de_la_base_de_datos_no_guarda_y_responde_0()
    {
        int emp = await Sitio.NuevaEmpresa();
        // fecpro is not a date, so the insert fails and the endpoint answers 0; the list still
        // holds only the base center.
        Assert.Equal("0", (await Sitio.Post("api/Centro/Post", new { id_obra = 0, id_emp = emp, cod_obra = "011", fecpro = "no es fecha" })).GetString());
        Assert.Single((await Sitio.Get($"api/Centro/Get/{emp}")).EnumerateArray());
    }

    [Fact]
    public async Task GetConsultas_da_una_obra_o_las_de_la_empresa_sin_la_base()
    {
        int emp = await Sitio.NuevaEmpresa();
        int a = await Sitio.NuevaObra(emp, "001");
        await Sitio.NuevaObra(emp, "002");
        var una = await Sitio.Get($"api/Centro/GetConsultas?opc=1&id_obra={a}&id_emp={emp}&codusu=ADM");
        Assert.Equal(a, una.EnumerateArray().Single().GetProperty("id_obra").GetInt32());
        // opc 2 lists the empresa's obras without the base center, so only 001 and 002 appear, in
        // that order.
        var todas = await Sitio.Get($"api/Centro/GetConsultas?opc=2&id_obra=0&id_emp={emp}&codusu=ADM");
        Assert.Equal(new[] { "001", "002" }, todas.EnumerateArray().Select(o => o.GetProperty("cod_obra").GetString()));
    }

    [Fact]
    public async Task Copiar_crea_la_obra_en_otra_empresa_y_Delete_la_borra()
    {
        int emp = await Sitio.NuevaEmpresa(), empD = await Sitio.NuevaEmpresa();
        int id = int.Parse((await Sitio.Post("api/Centro/Post", new { id_obra = 0, id_emp = emp, cod_obra = "020", nom_obra = "Origen", porpre = 7.25 })).GetString());
        string ruta = $"api/Centro/Copiar?id_obraO={id}&cod_obraD=021&nom_obraD=Copia&id_emp={emp}&id_empD={empD}&codusu=ADM";
        int copia = int.Parse((await Sitio.Delete(ruta)).GetString());
        var leida = await Obra(empD, copia);
        Assert.Equal("021", leida.GetProperty("cod_obra").GetString());
        Assert.Equal("Copia", leida.GetProperty("nom_obra").GetString());
        Assert.Equal(7.25m, leida.GetProperty("porpre").GetDecimal());
        // Running the same copy again answers 0, because code 021 already exists in empD.
        Assert.Equal("0", (await Sitio.Delete(ruta)).GetString());

        await Sitio.Delete($"api/Centro/Delete?id_obra={id}&id_emp={emp}");
        Assert.DoesNotContain((await Sitio.Get($"api/Centro/Get/{emp}")).EnumerateArray(), o => o.GetProperty("id_obra").GetInt32() == id);
    }
}
