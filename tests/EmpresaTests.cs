/*
 * Tests the empresa endpoints. A new empresa has id_unica equal to its own id and a single base
 * center coded 000. A later post updates fields without adding centers. Delete removes the empresa
 * together with its obras and answers 0 when repeated.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class EmpresaTests
{
    [Fact]
    public async Task Post_crea_la_empresa_con_su_centro_base_y_luego_la_actualiza()
    {
        int id = await Sitio.NuevaEmpresa();
        var empresa = (await Sitio.Get("api/Empresa/Get")).EnumerateArray().Single(e => e.GetProperty("id_emp").GetInt32() == id);
        Assert.Equal("Prueba", empresa.GetProperty("nomemp").GetString());
        Assert.Equal(id, empresa.GetProperty("id_unica").GetInt32());

        var obra = (await Sitio.Get($"api/Centro/Get/{id}")).EnumerateArray().Single();
        Assert.Equal("000", obra.GetProperty("cod_obra").GetString());
        Assert.Equal("BASE DE DATOS", obra.GetProperty("nom_obra").GetString());

        // Posting with the existing id updates the empresa and answers that id.
        string res = (await Sitio.Post("api/Empresa/Post", new { id_emp = id, nomemp = "Otra", ivareg = 19.5, chk1 = true })).GetString();
        Assert.Equal(id.ToString(), res);
        empresa = (await Sitio.Get("api/Empresa/Get")).EnumerateArray().Single(e => e.GetProperty("id_emp").GetInt32() == id);
        Assert.Equal("Otra", empresa.GetProperty("nomemp").GetString());
        Assert.Equal(19.5m, empresa.GetProperty("ivareg").GetDecimal());
        Assert.True(empresa.GetProperty("chk1").GetBoolean());
        // The update must not create another base center, so the empresa still lists exactly one.
        Assert.Single((await Sitio.Get($"api/Centro/Get/{id}")).EnumerateArray());
    }

    [Fact]
    public async Task Delete_borra_la_empresa_con_sus_obras()
    {
        int id = await Sitio.NuevaEmpresa();
        await Sitio.NuevaObra(id);
        Assert.Equal("1", (await Sitio.Delete($"api/Empresa/Delete?id_emp={id}")).GetString());
        Assert.DoesNotContain((await Sitio.Get("api/Empresa/Get")).EnumerateArray(), e => e.GetProperty("id_emp").GetInt32() == id);
        Assert.Empty((await Sitio.Get($"api/Centro/Get/{id}")).EnumerateArray());
        // The empresa is already gone, so a second Delete answers 0.
        Assert.Equal("0", (await Sitio.Delete($"api/Empresa/Delete?id_emp={id}")).GetString());
    }
}
