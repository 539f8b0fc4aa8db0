using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class IndirectoTests
{
    static object I(int id_emp, string codnov, string nomnov = "N", bool nuevo_reg = true) => new { codnov, nomnov, tipnov = "P", valnov = "10", id_emp, nuevo_reg };
    static object D(int id_emp) => new { codnov = "U", novapl = "A", id_emp };
    static async Task<int> Detalle(int emp) => (await Sitio.Get($"api/Indirecto/GetDetalle?codnov=U&id_emp={emp}")).GetArrayLength();

    [Fact]
    public async Task Post_Get_Detalle_y_Delete_con_lo_que_cuelga_del_indirecto()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string r = "", d = $"api/Indirecto/Delete?codnov=A&id_emp={emp}";
        // As with the other catalogs, the posts answer 1, 0, 1: insert, refused duplicate, then an
        // edit to Admin.
        foreach (var i in new[] { I(emp, "A"), I(emp, "A", "Otro"), I(emp, "A", "Admin", false) }) r += (await Sitio.Post("api/Indirecto/Post", i)).GetString();
        Assert.Equal("Admin", (await Sitio.Get($"api/Indirecto/Get/{emp}"))[0].GetProperty("nomnov").GetString());
        // Adding the same detail twice still leaves a single row, which Single checks.
        for (int i = 0; i < 2; i++) await Sitio.Post("api/Indirecto/AgregarDetalle", D(emp));
        var det = (await Sitio.Get($"api/Indirecto/GetDetalle?codnov=U&id_emp={emp}")).EnumerateArray().Single();
        // The detail row shows the name of the indirect it applies, here A's edited name.
        Assert.Equal("A Admin", $"{det.GetProperty("novapl")} {det.GetProperty("nomnov")}");
        await Sitio.Delete($"api/Indirecto/DeleteDetalle?codnov=U&novapl=A&id_emp={emp}");
        Assert.Equal(0, await Detalle(emp));
        await Sitio.Post("api/Indirecto/AgregarDetalle", D(emp));
        await Sitio.Post("api/Indirecto/Centro_Actualizar", new { codnov = "A", pornov = 5, id_obra = obra, id_emp = emp });
        // The two deletes add 1 and then 0, giving 10110.
        r += (await Sitio.Delete(d)).GetString() + (await Sitio.Delete(d)).GetString();
        Assert.Equal("10110", r);
        Assert.Equal(0, await Detalle(emp));
        // count(*) comes back as a long, hence 0L.
        Assert.Equal(0L, await Base.Valor("select count(*) from indirectos_centro where id_obra = $1", obra));
    }

    [Fact]
    public async Task Centro_guarda_porcentaje_y_detalle_de_la_obra_y_DeleteIndirectoCentro_los_borra()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        // Joins the percentage of every center of the empresa ordered by id_obra, so the base
        // center comes first.
        string pct = "select string_agg(pornov::text, ',' order by id_obra) from indirectos_centro where id_emp = $1";
        await Sitio.Post("api/Indirecto/Centro_Actualizar", new { codnov = "A", pornov = 7.5, id_obra = obra, id_emp = emp });
        Assert.Equal("7.5", await Base.Valor(pct, emp));
        // id_obra 0 applies the percentage to every center of the empresa, base included, giving
        // 3,3.
        await Sitio.Post("api/Indirecto/Centro_Actualizar", new { codnov = "A", pornov = 3, id_obra = 0, id_emp = emp });
        Assert.Equal("3,3", await Base.Valor(pct, emp));
        // Posting cantidad 1 and then 2 for the same code leaves one detail row with 2.
        foreach (var v in new[] { 1, 2 })
            await Sitio.Post($"api/Indirecto/Centro_Det_Actualizar?codnov=A&codigo=01&nombre=Director&unidad=mes&cantidad={v}&disp=0.5&valor=9&porcentaje=5&factor=1.5&codusu=ADM&id_obra={obra}&id_emp={emp}");
        Assert.Equal("Director 2 0.5 1.5", await Base.Valor("select concat_ws(' ', nombre, cantidad, disp, factor) from indirectos_centro_det where id_obra = $1", obra));
        await Sitio.Delete($"api/Indirecto/DeleteIndirectoCentro?codnov=A&id_obra={obra}&id_emp={emp}");
        // Only the obra's percentage and detail are removed, leaving the base center's 3 and no
        // detail rows.
        Assert.Equal("3 0", await Base.Valor($"select concat(({pct}), ' ', (select count(*) from indirectos_centro_det where id_emp = $1))", emp));
    }
}
