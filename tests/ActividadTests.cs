using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Analisis;

public class ActividadTests
{
    // A new activity of APU cod in chapter cap and front fr, its ids found from the codes
    internal static object Act(int obra, int emp, string cod, string alt, decimal canana, decimal preana = 0, string fr = "", string cap = "01") =>
        new { id_actividad = 0, id_apu = 0, cod_apu = cod, cod_capitulo = cap, cod_frente = fr, cod_alterno = alt, canana, preana, id_obra = obra, id_emp = emp };

    internal static Task Acta(int obra, int emp, string cod, string fecini, string fecfin, int avance, bool completado = false) =>
        Sitio.Post($"api/Acta_Ini/Post?codigo={cod}&descripcion=D&fecini={fecini}&fecfin={fecfin}&chkfecini=&chkfecfin=&duracion=&responsable=&avance={avance}&completado={completado}&observacion=&sci=&scc=&sic={Q(obra, emp)}");

    internal static async Task<int[]> Ids(int obra, int emp) =>
        (await Sitio.Get($"api/Actividad/Get?opc={Q(obra, emp)}")).EnumerateArray().Select(t => t.GetProperty("id_actividad").GetInt32()).ToArray();

    internal static Task Lugares(int obra, int emp) => Task.WhenAll(Sitio.Post("api/Capitulo/Post", new { id_capitulo = 0, cod_capitulo = "01", id_obra = obra, id_emp = emp }),
        Sitio.Post("api/Frente/Post", new { id_frente = 0, cod_frente = "F1", id_obra = obra, id_emp = emp }));

    [Fact]
    public async Task Post_Get_Consultas_y_GetConsultas()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp);
        await Lugares(obra, emp);
        int a = await Nuevo(emp, obra, "1", "M C 2 10");
        Assert.Equal("10", (await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "1.01", 3, 20, "F1"))).GetString() + (await Sitio.Post("api/Actividad/Post", Act(obra, emp, "X", "2", 1))).GetString());
        var t = (await Sitio.Get($"api/Actividad/Get?opc={q}")).EnumerateArray().Single();
        string c = "GetConsultas?auxiliar=", v = string.Join(" ", await Task.WhenAll(new[] { c + "1&opcion=1", c + "01&opcion=2", c + "F1&opcion=3", c + "1.01&opcion=4" }.Select(async r => (await Sitio.Get($"api/Actividad/{r}{q}")).GetString())));
        Assert.Equal(v, string.Join(" ", "id_apu id_capitulo id_frente".Split(' ').Select(k => t.GetProperty(k))) + " 1");
        Assert.Equal("60.0", t.GetProperty("cosana").ToString());
        int id = t.GetProperty("id_actividad").GetInt32();
        await Sitio.Post("api/Actividad/Post", new { id_actividad = id, id_apu = a, cod_apu = "1", cod_capitulo = "01", cod_alterno = "1.01", canana = 4, preana = 20, id_obra = obra, id_emp = emp });
        Assert.Equal("80.0|1.01||1.01|C", string.Join("|", await Ver($"api/Actividad/Get?opc={q}", "cosana"), await Ver($"api/Actividad/Consultas?opcion=1&auxiliar=01{q}", "cod_alterno"),
            await Ver($"api/Actividad/Consultas?opcion=2&auxiliar=F1{q}", "cod_alterno"), await Ver($"api/Actividad/Consultas?opcion=3&auxiliar=1{q}", "cod_alterno"),
            await Ver($"api/Apu_Items/Get?id_apu=0&id_actividad={id}&opc={q}", "codcom")));
    }

    [Fact]
    public async Task guardarActividades_copia_el_APU_guarda_la_actividad_y_refresca_el_precio_del_APU()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp), dest = await Sitio.NuevaObra(emp, "002");
        await Recursos(emp, obra, "M C 10");
        await Recursos(emp, dest, "M C 15");
        await Nuevo(emp, obra, "1", "M C 2 10");
        var a = new { id_obraO = obra, id_obra = dest, id_emp = emp, cod_apu = "1", cod_capitulo = "01", canana = 2, preana = 20 };
        Assert.Equal("", (await Sitio.Post("api/Actividad/guardarActividades", new[] { a })).GetString());
        Assert.Equal("0", (await Sitio.Post("api/Actividad/guardarActividades", new[] { a with { cod_apu = "9" }, a })).GetString());
        Assert.Equal("1=30", await Precios(dest));
        Assert.Equal("1 40.0", await Ver($"api/Actividad/Get?opc={Q(dest, emp)}", "cod_alterno") + " " + await Ver($"api/Actividad/Get?opc={Q(dest, emp)}", "cosana"));
    }

    [Fact]
    public async Task Delete_EliminarMarcadas_y_GenerarAlternos_guardan_las_que_tienen_avance()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp);
        await Nuevo(emp, obra, "1");
        foreach (var alt in new[] { "", "B" }) await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", alt, 1));
        Assert.Equal("", (await Sitio.Delete($"api/Actividad/GenerarAlternos?{q}")).GetString());
        Assert.Equal("1,B", await Ver($"api/Actividad/Get?opc={q}", "cod_alterno"));
        await Acta(obra, emp, "1", "2026-01-01", "2026-01-31", 50);
        await Sitio.Post("api/Actividad/Opciones", new { id_actividad = 0, opcion = "marana", sw = true, id_obra = obra, id_emp = emp });
        Assert.Equal("No eliminadas, tienen avance: 1", (await Sitio.Delete($"api/Actividad/EliminarMarcadas?codusu=A{q}")).GetString());
        int[] ids = await Ids(obra, emp);
        string d = $"api/Actividad/Delete?id_apu={await Id(emp, obra, "1")}&sw=1{q}&id_actividad={ids.Single()}";
        Assert.Equal("0", (await Sitio.Delete(d)).GetString());
        await Acta(obra, emp, "1", "2026-01-01", "2026-01-31", 0);
        Assert.Equal("10", (await Sitio.Delete(d)).GetString() + (await Sitio.Delete(d)).GetString());
        Assert.Equal("", await Ver($"api/Apu/Get?{q}"));
    }

    [Fact]
    public async Task Opciones_Descriptor_ClonarActividad_Escenarios_y_Auditoria()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Lugares(obra, emp);
        await Nuevo(emp, obra, "1");
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "1.01", 2, 5));
        int id = (await Ids(obra, emp))[0], f = (await Sitio.Get($"api/Frente/Get?{Q(obra, emp)}"))[0].GetProperty("id_frente").GetInt32();
        await Sitio.Post("api/Actividad/Opciones", new { id_actividad = id, opcion = "aditivo", sw = true, id_obra = obra, id_emp = emp });
        await Sitio.Post("api/Actividad/Descriptor", new { id_actividad = id, descriptor = "Ladrillo", id_obra = obra, id_emp = emp });
        var clon = new { id_actividad = id, cod_alterno = "1.02", id_capitulo = 0, id_frente = f, id_obra = obra, id_emp = emp };
        Assert.True(int.Parse((await Sitio.Post("api/Actividad/ClonarActividad", clon)).GetString()) > id);
        Assert.Equal("0", (await Sitio.Post("api/Actividad/ClonarActividad", clon with { id_actividad = 0 })).GetString());
        var c = (await Sitio.Get($"api/Actividad/Get?opc={Q(obra, emp)}"))[1];
        Assert.Equal($"1.02 {f} True Ladrillo 10.0", string.Join(" ", "cod_alterno id_frente aditivo descriptor cosana".Split(' ').Select(k => c.GetProperty(k))));
        for (int i = 0; i < 2; i++) await Sitio.Post($"api/Actividad/Escenarios?escenario=E&codusu=A{Q(obra, emp)}");
        await Sitio.Post($"api/Actividad/Auditoria?codusu=A{Q(obra, emp)}");
        Assert.Equal("2 2 20", await Base.Valor("select concat_ws(' ', (select count(*) from actividades_escenarios where id_obra = $1), actividades, total) from actividades_auditoria where id_obra = $1", obra));
    }

    [Fact]
    public async Task importarObraAsociada_trae_las_actividades_de_la_obra_de_su_obrasoc()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Lugares(obra, emp);
        await Nuevo(emp, obra, "1", "M C 2 10");
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "1.01", 3, 20, "F1"));
        int asoc = int.Parse((await Sitio.Post("api/Centro/Post", new { id_obra = 0, id_emp = emp, cod_obra = "002", obrasoc = "001", fecpro = "2026-01-15" })).GetString());
        Assert.Equal("1", (await Sitio.Post($"api/Actividad/importarObraAsociada?codusu=A&id_obra={asoc}&id_emp={emp}")).GetString());
        var t = (await Sitio.Get($"api/Cuantificacion/Get?{Q(asoc, emp)}"))[0];
        Assert.Equal("01 F1 1.01 1 60.0", string.Join(" ", "cod_capitulo cod_frente cod_alterno cod_apu cosana".Split(' ').Select(k => t.GetProperty(k))));
        Assert.Equal("1=20", await Precios(asoc));
    }

    [Fact]
    public async Task Un_APU_que_usa_una_actividad_no_se_borra_y_la_copia_de_la_obra_lleva_el_presupuesto()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp);
        int a = await Nuevo(emp, obra, "1");
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "1.01", 3, 20));
        await Acta(obra, emp, "1.01", "2026-01-01", "2026-01-31", 0);
        Assert.Equal("0", (await Sitio.Delete($"api/Apu/Delete?id_apu={a}&validar=1{q}")).GetString());
        await Sitio.Post($"api/Apu/EliminarSinUso?codusu=A{q}");
        int copia = int.Parse((await Sitio.Delete($"api/Centro/Copiar?id_obraO={obra}&cod_obraD=002&nom_obraD=C&id_emp={emp}&id_empD={emp}&codusu=A")).GetString());
        string sql = "select concat((select string_agg(cod_alterno || '=' || cosana, ',') from actividades where id_obra = $1), (select count(*) from actas_iniciacion where id_obra = $1))";
        Assert.Equal("1.01=601", await Base.Valor(sql, copia));
        Assert.Equal("1", (await Sitio.Delete($"api/Apu/Delete?id_apu={a}&validar=0{q}")).GetString());
        Assert.Equal("1", await Base.Valor(sql, obra));
    }

    [Fact]
    public async Task ClonarCapitulo_y_Frente_Clonar_llevan_sus_actividades_y_Frente_Delete_con_opcion_1_las_borra()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp);
        await Lugares(obra, emp);
        await Nuevo(emp, obra, "1");
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "A", 1, 0, "F1"));
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "B", 1));
        int c = (await Sitio.Get($"api/Capitulo/Get?{q}"))[0].GetProperty("id_capitulo").GetInt32(), f = (await Sitio.Get($"api/Frente/Get?{q}"))[0].GetProperty("id_frente").GetInt32();
        await Sitio.Post("api/Capitulo/ClonarCapitulo", new { id_capitulo = c, cod_capituloD = "02", nom_capituloD = "C", id_frenteO = 0, id_frenteD = f, id_obra = obra, id_emp = emp });
        await Sitio.Post("api/Frente/Clonar", new { id_frente = f, cod_frente = "F2", id_obra = obra, id_emp = emp });
        string b = $"api/Cuantificacion/Get?{q}", s = "cod_capitulo cod_frente cod_alterno";
        async Task<string> Bill() => string.Join(",", (await Sitio.Get(b)).EnumerateArray().Select(t => string.Concat(s.Split(' ').Select(k => t.GetProperty(k).ToString()))));
        Assert.Equal("01F1A,01F2A,01B,02F1B,02F2B", await Bill());
        Assert.Equal("1", (await Sitio.Delete($"api/Frente/Delete?id_frente={f}&codusu=A&opcion=1{q}")).GetString());
        Assert.Equal("01F2A,01B,02F2B", await Bill());
    }
}
