using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Analisis;

public class ApuTests
{
    [Fact]
    public async Task Post_Importar_Get_GetApu_y_Descriptores()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        var apu = new { id_apu = 0, cod_apu = "1", nom_apu = "Muro", preana = 9, id_obra = obra, id_emp = emp };
        Assert.Equal("1", (await Sitio.Post("api/Apu/Post", apu)).GetString());
        Assert.Equal(1, (await Sitio.Post("api/Apu/Importar", new[] { apu, apu with { cod_apu = "2" } })).GetInt32());
        Assert.Equal("1,2", await Ver($"api/Apu/Get?{Q(obra, emp)}"));
        Assert.Equal("1", (await Sitio.Post("api/Apu/Descriptores", new { id_apu = await Id(emp, obra, "1"), descriptor = "Ladrillo", archivo = "m.png", id_obra = obra, id_emp = emp })).GetString());
        var a = (await Sitio.Get($"api/Apu/GetApu?cod_apu=1{Q(obra, emp)}"))[0];
        Assert.Equal("Muro 9.0 Ladrillo m.png", string.Join(" ", "nom_largo_apu preana descriptor archivo".Split(' ').Select(c => a.GetProperty(c))));
    }

    [Fact]
    public async Task UpdateMarcados_GetConsultas_Agrupadores_y_ImportarAgrupadores()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        foreach (var c in "123") await Nuevo(emp, obra, c.ToString());
        string q = Q(obra, emp), m = $"api/Apu/UpdateMarcados?{q}&valores=1,%203&id_apu={await Id(emp, obra, "3")}";
        await Sitio.Get(m + "&marca=1&opcion=2");
        await Sitio.Get(m + "&marca=0&opcion=3");
        await Sitio.Get(m + "&marca=1&opcion=1");
        Assert.Equal("2,3", await Ver($"api/Apu/GetConsultas?opcion=1{q}"));
        await Sitio.Post("api/Apu/Agrupadores?opcion=2", new { agrupador = "G", id_obra = obra, id_emp = emp });
        await Sitio.Post("api/Apu/ImportarAgrupadores", new[] { new { cod_apu = "3", agrupador = "H", id_obra = obra, id_emp = emp } });
        Assert.Equal(",G,H", await Ver($"api/Apu/Get?{q}", "agrupador"));
    }

    [Fact]
    public async Task Delete_con_validar_respeta_un_subanalisis_en_uso_y_EliminarSinUso()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp);
        int s = await Nuevo(emp, obra, "S");
        await Nuevo(emp, obra, "1", "A S 1 0");
        await Nuevo(emp, obra, "2");
        Assert.Equal("0", (await Sitio.Delete($"api/Apu/Delete?id_apu={s}&validar=1{q}")).GetString());
        await Sitio.Post($"api/Apu/EliminarSinUso?codusu=A{q}");
        Assert.Equal("S", await Ver($"api/Apu/Get?{q}"));
        Assert.Equal("1", (await Sitio.Delete($"api/Apu/Delete?id_apu={s}&validar=1{q}")).GetString());
    }

    [Fact]
    public async Task ClonarAnalisis_copia_el_APU_con_sus_items_bajo_otro_codigo()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        var clon = new { id_apu = await Nuevo(emp, obra, "1", "M C 2 10"), cod_apu2 = "9", nom_apu = "Copia", id_obra = obra, id_emp = emp };
        Assert.Equal("10", (await Sitio.Post("api/Apu/ClonarAnalisis", clon)).GetString() + (await Sitio.Post("api/Apu/ClonarAnalisis", clon)).GetString());
        Assert.Equal("1=20 9=20", await Precios(obra));
        Assert.Equal("A1,Copia", await Ver($"api/Apu/Get?{Q(obra, emp)}", "nom_largo_apu"));
    }

    [Fact]
    public async Task ActualizarPrecios_trae_los_recursos_salvo_la_mano_de_obra_y_sube_el_precio()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Recursos(emp, obra, "M C 30", "O O 500", "T T 4");
        await Nuevo(emp, obra, "S", "M C 1 10", "O O 1 100", "T T 1 1");
        await Nuevo(emp, obra, "2", "A S 2 112");
        await Nuevo(emp, obra, "1", "A 2 1 224", "M C 1 10");
        Assert.Equal(138, (await Sitio.Post($"api/Apu/ActualizarPrecios?cod_apu=S&id_apu=0{Q(obra, emp)}")).GetDouble());
        Assert.Equal("1=286 2=276 S=138", await Precios(obra));
    }

    [Fact]
    public async Task Copiar_lleva_subanalisis_y_recursos_CopiarMarcados_y_CopiarTodo_a_otra_empresa()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp), w2 = await Sitio.NuevaObra(emp, "002"), w3 = await Sitio.NuevaObra(emp, "003");
        await Sitio.Post("api/Capitulo/Post", new { id_capitulo = 0, cod_capitulo = "01", id_obra = obra, id_emp = emp });
        await Recursos(emp, obra, "M C 10");
        await Nuevo(emp, obra, "T", "M C 1 10");
        await Nuevo(emp, obra, "S", "A T 1 10");
        await Nuevo(emp, obra, "1", "A S 1 10");
        string c = $"api/Apu/Copiar?cod_apu=1&cod_capitulo=01&id_apu=0&id_obra={obra}&id_obraDestino={w2}&id_emp={emp}&codusu=A";
        Assert.Equal("10", (await Sitio.Post(c)).GetString() + (await Sitio.Post(c)).GetString());
        Assert.Equal("1=10 S=10 T=10", await Precios(w2));
        Assert.Equal("C01", await Ver($"api/Recurso/Get?opcion=0{Q(w2, emp)}", "cod_recurso") + await Ver($"api/Capitulo/Get?{Q(w2, emp)}", "cod_capitulo"));
        await Sitio.Get($"api/Apu/UpdateMarcados?marca=1&opcion=3&valores=S&id_apu={Q(obra, emp)}");
        await Sitio.Get($"api/Apu/CopiarMarcados?agrupa=&id_obra={obra}&id_obraDest={w3}&id_emp={emp}&codusu=A");
        Assert.Equal("S=10 T=10", await Precios(w3));
        int emp2 = await Sitio.NuevaEmpresa(), w4 = await Sitio.NuevaObra(emp2);
        Assert.Equal("1", (await Sitio.Post($"api/Apu/CopiarTodo?cod_apu=T&cod_capitulo=01&id_apu=0&id_obra={obra}&id_obraDest={w4}&id_emp={emp}&id_empDest={emp2}&codusu=A")).GetString());
        Assert.Equal("T", await Ver($"api/Apu/Get?{Q(w4, emp2)}"));
    }

    [Fact]
    public async Task Subtotales_da_el_costo_de_cada_APU_por_tipo()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Nuevo(emp, obra, "1", "M C 1 10", "O O 1 100", "E E 1 7", "H H 0 0", "T T 1 1", "A S 1 5");
        await Sitio.Post($"api/Apu/Subtotales?{Q(obra, emp)}");
        Assert.Equal("10 100 17 2 5", await Base.Valor("select concat_ws(' ', premat, premob, preequ, pretra, prevar) from apus where id_obra = $1", obra));
    }
}
