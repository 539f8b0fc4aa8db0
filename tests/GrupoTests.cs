/*
 * Tests the grupo and linea catalogs of an empresa. G and L build the posted bodies, with
 * nuevo_reg true for inserts unless an edit is asked for, and Ver joins one string field of a GET
 * result with commas. Post answers 1 or 0, while Importar answers how many rows it added.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class GrupoTests
{
    static object G(int id_emp, string cod_grupo, string nom_grupo = "G", bool nuevo_reg = true) => new { cod_grupo, nom_grupo, tipo = "M", id_emp, nuevo_reg };
    static object L(int id_emp, string cod_linea, string cod_grupo = "01") => new { cod_linea, cod_grupo, id_emp, nuevo_reg = true };
    static async Task<string> Ver(string ruta, string campo) =>
        string.Join(",", (await Sitio.Get(ruta)).EnumerateArray().Select(f => f.GetProperty(campo).GetString()));

    [Fact]
    public async Task Grupos_y_lineas_se_guardan_editan_e_importan_sin_repetir_codigo()
    {
        int emp = await Sitio.NuevaEmpresa();
        string r = "";
        foreach (var g in new[] { G(emp, "01"), G(emp, "01", "Otro"), G(emp, "01", "Materiales", false) }) r += (await Sitio.Post("api/Grupo/Post", g)).GetString();
        r += (await Sitio.Post("api/Grupo/Importar", new[] { G(emp, "01"), G(emp, "02") })).GetInt32();
        r += (await Sitio.Post("api/Linea/Post", L(emp, "01001"))).GetString();
        r += (await Sitio.Post("api/Linea/Importar", new[] { L(emp, "01001"), L(emp, "01002"), L(emp, "02001", "02") })).GetInt32();
        // Traced: the grupo posts give 1, 0, 1; importing 01 and 02 adds only 02, giving 1; the
        // linea post gives 1; importing 01001, 01002 and 02001 adds the last two, giving 2.
        Assert.Equal("101112", r);
        Assert.Equal("Materiales,G", await Ver($"api/Grupo/Get/{emp}", "nom_grupo"));
        // opc 1 filters by cod_grupo, while opc 0 with an empty group lists every linea.
        Assert.Equal("01001,01002", await Ver($"api/Linea/Get?opc=1&cod_grupo=01&id_emp={emp}", "cod_linea"));
        Assert.Equal("01001,01002,02001", await Ver($"api/Linea/Get?opc=0&cod_grupo=&id_emp={emp}", "cod_linea"));
    }

    [Fact]
    public async Task Borrar_grupo_o_linea_se_niega_con_el_codigo_que_depende()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Sitio.Post("api/Grupo/Post", G(emp, "01"));
        await Sitio.Post("api/Linea/Post", L(emp, "01001"));
        await Sitio.Post("api/Recurso/Post", new { id_recurso = 0, id_obra = obra, id_emp = emp, cod_recurso = "0100101", cod_linea = "01001" });
        string g = $"api/Grupo/Delete?cod_grupo=01&id_emp={emp}", l = $"api/Linea/Delete?cod_linea=01001&id_emp={emp}";
        // A blocked delete answers the first dependent code: the linea for the grupo, the resource
        // for the linea.
        Assert.Equal("01001", (await Sitio.Delete(g)).GetString());
        Assert.Equal("0100101", (await Sitio.Delete(l)).GetString());
        // Deleting the obra removes its resource. The linea is then deleted before the grupo,
        // because the grupo still holds it, and each call answers an empty string.
        await Sitio.Delete($"api/Centro/Delete?id_obra={obra}&id_emp={emp}");
        Assert.Equal("", (await Sitio.Delete(l)).GetString() + (await Sitio.Delete(g)).GetString());
        Assert.Equal("", await Ver($"api/Grupo/Get/{emp}", "cod_grupo"));
    }
}
