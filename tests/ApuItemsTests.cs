using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xunit;
using static Analisis;

// Shared by the APU tests: resources "tipo codigo prebas", items "tipcom codcom cancom prebas [rendim]"
// (each with distra 2 and porapl 10, which Post keeps only for T and H).
static class Analisis
{
    public static string Q(int obra, int emp) => $"&id_obra={obra}&id_emp={emp}";

    public static async Task<int> Nuevo(int emp, int obra, string cod, params string[] items)
    {
        await Sitio.Post("api/Apu/Post", new { id_apu = 0, cod_apu = cod, nom_apu = "A" + cod, cod_capitulo = "01", id_obra = obra, id_emp = emp });
        int id = await Id(emp, obra, cod);
        await Items(emp, obra, id, items);
        return id;
    }

    // id_obraO: the work that an item of type A brings its sub-analysis from
    public static async Task Items(int emp, int obra, int id, string[] items, int id_obraO = 0) =>
        (await Sitio.Http.PostAsJsonAsync("api/Apu_Items/Post", items.Select(i => i.Split(' ')).Select(c => new { id_apu_item = 0, id_apu = id, id_obra = obra, id_emp = emp,
            tipcom = c[0], codcom = c[1], cancom = decimal.Parse(c[2]), prebas = decimal.Parse(c[3]), rendim = c.Length > 4 ? decimal.Parse(c[4]) : 0, distra = 2, porapl = 10, id_obraO })))
        .EnsureSuccessStatusCode();

    public static async Task<int> BaseDe(int emp) => (await Sitio.Get($"api/Centro/Get/{emp}"))[0].GetProperty("id_obra").GetInt32();

    public static async Task<int> Id(int emp, int obra, string cod) =>
        (await Sitio.Get($"api/Apu/GetApu?cod_apu={cod}{Q(obra, emp)}"))[0].GetProperty("id_apu").GetInt32();

    public static Task Recursos(int emp, int obra, params string[] r) => Sitio.Post("api/Recurso/Importar", r.Select(x => x.Split(' '))
        .Select(c => new { id_recurso = 0, id_obra = obra, id_emp = emp, tipo = c[0], cod_recurso = c[1], prebas = decimal.Parse(c[2]), preuni = decimal.Parse(c[2]) }).ToArray());

    public static async Task<string> Ver(string ruta, string campo = "cod_apu") =>
        string.Join(",", (await Sitio.Get(ruta)).EnumerateArray().Select(a => a.GetProperty(campo)));

    public static async Task<string> Precios(int obra) =>
        (string)await Base.Valor("select string_agg(cod_apu || '=' || preana, ' ' order by cod_apu) from apus where id_obra = $1", obra);

    public static async Task<string> Costos(int id_apu, int obra, int emp) => string.Join(" ", (await Sitio.Get($"api/Apu_Items/Get?id_apu={id_apu}&id_actividad=0&opc={Q(obra, emp)}"))
        .EnumerateArray().Select(i => $"{i.GetProperty("codcom")}={i.GetProperty("coscom").GetDecimal():0.##}"));
}

public class ApuItemsTests
{
    [Fact]
    public async Task Post_costea_cada_tipo_las_herramientas_sobre_la_mano_de_obra_y_el_APU_suma()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        int a = await Nuevo(emp, obra, "1", "M C 2 10", "E E 3 5", "O O 4 50 2", "T T 2 3", "H H 0 0");
        await Nuevo(emp, obra, "2", "A 1 2 157", "E E 6 5 3");
        Assert.Equal("E=15 H=10 C=20 O=100 T=12", await Costos(a, obra, emp));
        Assert.Equal("1=157 2=324", await Precios(obra));
        // tools follow the labour when items change, and take Herramienta's percentage
        await Items(emp, obra, a, new[] { "O O2 1 100" });
        Assert.Equal("1=267", (await Precios(obra))[..5]);
        await Sitio.Post("api/Apu_Items/Herramienta", new { id_apu = 0, cod_apu = "1", porapl = 20, id_obra = obra, id_emp = emp });
        Assert.Equal("E=15 H=40 C=20 O=100 O2=100 T=12", await Costos(a, obra, emp));
    }

    [Fact]
    public async Task Actualizar_Precios_Cambiar_Recurso_GetConsultas_y_Delete()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Recursos(emp, obra, "M D 7");
        int a = await Nuevo(emp, obra, "1", "M C 2 10", "O O 1 100");
        var c = (await Sitio.Get($"api/Apu_Items/GetConsultas?opcion=0{Q(obra, emp)}")).EnumerateArray().First();
        await Sitio.Http.PostAsync($"api/Apu_Items/Actualizar_Precios?id_apu_item={c.GetProperty("id_apu_item")}&precio=15&id_emp={emp}", null);
        Assert.Equal("1=130", await Precios(obra));
        var item = new { tipcom = "M", codcom = "C", cod_apu = "1", id_obra = obra, id_emp = emp };
        Assert.Equal("1", (await Sitio.Post("api/Apu_Items/Cambiar_Recurso?codcomD=D", item)).GetString());
        Assert.Equal("D=14 O=100", await Costos(a, obra, emp));
        Assert.Equal("0", (await Sitio.Post("api/Apu_Items/Cambiar_Recurso?codcomD=X", item)).GetString());
        Assert.Equal("2", (await Sitio.Delete($"api/Apu_Items/Delete?id_apu={a}{Q(obra, emp)}")).GetString());
        Assert.Equal("1=0", await Precios(obra));
    }

    [Fact]
    public async Task Un_item_A_trae_su_subanalisis_y_GetBD_da_los_items_de_la_base()
    {
        int emp = await Sitio.NuevaEmpresa(), bas = await BaseDe(emp), obra = await Sitio.NuevaObra(emp);
        await Recursos(emp, bas, "M C 10", "O O 100");
        await Nuevo(emp, bas, "S", "M C 1 10");
        await Nuevo(emp, bas, "2", "A S 1 10", "O O 1 100");
        int a = await Nuevo(emp, obra, "1");
        await Items(emp, obra, a, new[] { "A 2 2 110" }, bas);
        Assert.Equal("1=220 2=110 S=10", await Precios(obra));
        Assert.Equal("C,O", await Ver($"api/Recurso/Get?opcion=0{Q(obra, emp)}", "cod_recurso"));
        string bd = $"api/Apu_Items/GetBD?id_apu={await Id(emp, obra, "2")}{Q(obra, emp)}&opcion=";
        Assert.Equal("S,O", await Ver(bd + "0", "codcom"));
        await Sitio.Delete($"api/Apu/Delete?id_apu={await Id(emp, obra, "S")}&validar=0{Q(obra, emp)}");
        Assert.Equal("S", await Ver(bd + "1", "codcom"));
    }

    [Fact]
    public async Task No_se_borra_un_recurso_que_usa_un_item()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Recursos(emp, obra, "M C 10", "M D 5", "O O 100");
        await Nuevo(emp, obra, "2", "M C 1 10");
        await Nuevo(emp, obra, "1", "M C 1 10", "O O 1 100");
        var c = (await Sitio.Get($"api/Recurso/Get?opcion=0{Q(obra, emp)}"))[0].GetProperty("id_recurso");
        Assert.Equal("1", (await Sitio.Delete($"api/Recurso/Delete?id_recurso={c}{Q(obra, emp)}")).GetString());
        Assert.Equal("\nNo eliminados, los usa un APU: C (APU 1), O (APU 1)", (await Sitio.Delete($"api/Recurso/Eliminar_Opciones?opcion=0&codusu=A{Q(obra, emp)}")).GetString());
        Assert.Equal(2L, await Base.Valor("select count(*) from recursos where id_obra = $1", obra));
    }
}
