using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Analisis;

public class CapituloTests
{
    static object C(int obra, int emp, string cod, string nom = "N", int id = 0) =>
        new { id_capitulo = id, cod_capitulo = cod, nom_capitulo = nom, id_obra = obra, id_emp = emp };

    [Fact]
    public async Task Capitulo_Post_Importar_Get_y_Delete_segun_sus_APU()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp), g = "api/Capitulo/Get?" + q;
        Assert.Equal("1", (await Sitio.Post("api/Capitulo/Post", C(obra, emp, "01"))).GetString());
        Assert.Equal(1, (await Sitio.Post("api/Capitulo/Importar", new[] { C(obra, emp, "01"), C(obra, emp, "02") })).GetInt32());
        int id = (await Sitio.Get(g))[0].GetProperty("id_capitulo").GetInt32();
        await Sitio.Post("api/Capitulo/Post", C(obra, emp, "03", "Muros", id));
        Assert.Equal("02,03 N,Muros", await Ver(g, "cod_capitulo") + " " + await Ver(g, "nom_capitulo"));
        await Nuevo(emp, obra, "1");
        await Sitio.Post("api/Apu/Post", new { id_apu = await Id(emp, obra, "1"), cod_apu = "1", id_capitulo = id, id_obra = obra, id_emp = emp });
        string d = $"api/Capitulo/Delete?id_capitulo={id}{q}&opcion=";
        Assert.Equal("01", (await Sitio.Delete(d + "0")).GetString() + (await Sitio.Delete(d + "1")).GetString());
        Assert.Equal("02", await Ver(g, "cod_capitulo"));
        Assert.Equal("", await Ver($"api/Apu/Get?{q}", "cod_capitulo"));
    }

    [Fact]
    public async Task Prefijo_CopiarCapitulosBD_y_ClonarCapitulo()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp), bas = await BaseDe(emp);
        await Sitio.Post("api/Capitulo/Importar", new[] { C(bas, emp, "01", "Obra"), C(bas, emp, "02", "Muros") });
        await Sitio.Post("api/Capitulo/Post", C(obra, emp, "02", "Otros"));
        string q = Q(obra, emp), g = "api/Capitulo/Get?" + q;
        await Sitio.Post("api/Capitulo/CopiarCapitulosBD?" + q);
        for (int i = 0; i < 2; i++) await Sitio.Post("api/Capitulo/Prefijo?opcion=1" + q);
        Assert.Equal("01 Obra,02 Otros", await Ver(g, "nom_capitulo"));
        await Sitio.Post("api/Capitulo/Prefijo?opcion=0" + q);
        var clon = new { id_capitulo = (await Sitio.Get(g))[0].GetProperty("id_capitulo").GetInt32(), cod_capituloD = "05", nom_capituloD = "Copia", id_frenteO = 0, id_frenteD = 0, id_obra = obra, id_emp = emp };
        Assert.Equal("10", (await Sitio.Post("api/Capitulo/ClonarCapitulo", clon)).GetString() + (await Sitio.Post("api/Capitulo/ClonarCapitulo", clon)).GetString());
        Assert.Equal("Obra,Otros,Copia", await Ver(g, "nom_capitulo"));
    }

    [Fact]
    public async Task Frente_Post_Clonar_Get_y_Delete()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp), g = "api/Frente/Get?" + q;
        var f = new { id_frente = 0, cod_frente = "F1", nom_frente = "Torre", canfre = 2, area = 50.5, id_obra = obra, id_emp = emp };
        Assert.Equal("10", (await Sitio.Post("api/Frente/Post", f)).GetString() + (await Sitio.Post("api/Frente/Post", f)).GetString());
        int id = (await Sitio.Get(g))[0].GetProperty("id_frente").GetInt32();
        Assert.Equal("1", (await Sitio.Post("api/Frente/Clonar", f with { id_frente = id, cod_frente = "F2", nom_frente = "Torre B" })).GetString());
        Assert.Equal("1", (await Sitio.Delete($"api/Frente/Delete?id_frente={id}&codusu=A&opcion={q}")).GetString());
        var b = (await Sitio.Get(g)).EnumerateArray().Single();
        Assert.Equal("F2 Torre B 2.0 50.5", string.Join(" ", "cod_frente nom_frente canfre area".Split(' ').Select(c => b.GetProperty(c))));
    }

    [Fact]
    public async Task Copiar_y_borrar_la_obra_llevan_capitulos_frentes_APU_e_items()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Sitio.Post("api/Capitulo/Post", C(obra, emp, "01"));
        await Sitio.Post("api/Frente/Post", new { id_frente = 0, cod_frente = "F1", id_obra = obra, id_emp = emp });
        await Nuevo(emp, obra, "1", "M C 1 10", "O O 1 5");
        string sql = "select concat((select count(*) from capitulos where id_obra = $1), (select count(*) from frentes where id_obra = $1), (select string_agg(cod_apu || cod_capitulo, ',') from apus a where id_obra = $1 and id_capitulo is not null), (select count(*) from apu_items where id_obra = $1))";
        int copia = int.Parse((await Sitio.Delete($"api/Centro/Copiar?id_obraO={obra}&cod_obraD=002&nom_obraD=C&id_emp={emp}&id_empD={emp}&codusu=A")).GetString());
        Assert.Equal("111012", await Base.Valor(sql, copia));
        await Sitio.Delete($"api/Centro/Delete?id_obra={obra}&id_emp={emp}");
        Assert.Equal("000", await Base.Valor(sql, obra));
    }
}
