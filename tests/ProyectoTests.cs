/*
 * Exercises the project endpoints through the Sitio client, with a fresh company per test so that
 * rows from other tests can't change the counts. The first test expects a save to return "1". It
 * expects a project still linked to a work centre to refuse deletion and keep its row, and to
 * delete with an empty reply once the centre is gone. The second test expects a repeated code on
 * insert to return "0" and a nonzero id to update in place.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class ProyectoTests
{
    [Fact]
    public async Task Post_guarda_y_Delete_se_niega_mientras_una_obra_lo_usa()
    {
        int emp = await Sitio.NuevaEmpresa();
        Assert.Equal("1", (await Sitio.Post("api/Proyecto/Post", new { id_proyecto = 0, id_emp = emp, cod_proyecto = "P1", nom_proyecto = "Etapa 1" })).GetString());
        var proyecto = (await Sitio.Get($"api/Proyecto/Get?id_emp={emp}")).EnumerateArray().Single();
        Assert.Equal("Etapa 1", proyecto.GetProperty("nom_proyecto").GetString());
        int id = proyecto.GetProperty("id_proyecto").GetInt32();

        // The centre is tied to the project through id_proyecto, and its reply is the new centre
        // id as a string, kept so it can be deleted later.
        int obra = int.Parse((await Sitio.Post("api/Centro/Post", new { id_obra = 0, id_emp = emp, cod_obra = "005", id_proyecto = id })).GetString());
        // "005" is the cod_obra posted above, so the refusal is expected to name the centre that
        // blocks it.
        Assert.Equal("005", (await Sitio.Delete($"api/Proyecto/Delete?id_proyecto={id}&id_emp={emp}")).GetString());
        Assert.Single((await Sitio.Get($"api/Proyecto/Get?id_emp={emp}")).EnumerateArray());

        // Removing the centre must come first, or the next delete would again return "005".
        await Sitio.Delete($"api/Centro/Delete?id_obra={obra}&id_emp={emp}");
        Assert.Equal("", (await Sitio.Delete($"api/Proyecto/Delete?id_proyecto={id}&id_emp={emp}")).GetString());
        Assert.Empty((await Sitio.Get($"api/Proyecto/Get?id_emp={emp}")).EnumerateArray());
    }

    [Fact]
    public async Task Post_con_id_actualiza_y_un_codigo_repetido_no_se_guarda()
    {
        int emp = await Sitio.NuevaEmpresa();
        var nuevo = new { id_proyecto = 0, id_emp = emp, cod_proyecto = "P2", nom_proyecto = "A" };
        await Sitio.Post("api/Proyecto/Post", nuevo);
        // The same object is posted again with id_proyecto still 0, so it is an insert with the
        // taken code "P2"; the Single below confirms only one row exists.
        Assert.Equal("0", (await Sitio.Post("api/Proyecto/Post", nuevo)).GetString());
        int id = (await Sitio.Get($"api/Proyecto/Get?id_emp={emp}")).EnumerateArray().Single().GetProperty("id_proyecto").GetInt32();
        // Keeping code "P2" with the stored id counts as an update, not a duplicate.
        Assert.Equal("1", (await Sitio.Post("api/Proyecto/Post", new { id_proyecto = id, id_emp = emp, cod_proyecto = "P2", nom_proyecto = "B" })).GetString());
        Assert.Equal("B", (await Sitio.Get($"api/Proyecto/Get?id_emp={emp}")).EnumerateArray().Single().GetProperty("nom_proyecto").GetString());
    }
}
