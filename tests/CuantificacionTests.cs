/*
 * Checks how quantification prices follow the APUs and resources built with the helpers imported
 * from Analisis and ActividadTests. Costos reads the cosana field of the obra's quantification
 * list, so each assertion compares the activity's total cost as text.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Analisis;
using static ActividadTests;

public class CuantificacionTests
{
    static async Task<string> Costos(int obra, int emp) => await Ver($"api/Cuantificacion/Get?{Q(obra, emp)}", "cosana");

    [Fact]
    public async Task Get_los_precios_en_sus_dos_formas_Recalcular_tras_cambiar_un_recurso_y_GetAnalisis()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp);
        await Recursos(emp, obra, "M C 10");
        await Nuevo(emp, obra, "S", "M C 1 10");
        await Nuevo(emp, obra, "1", "M C 2 10", "A S 3 10");
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "1.01", 2));
        // Before Cuantificacion_Precios runs, the activity carries no cost.
        Assert.Equal("0.0", await Costos(obra, emp));
        // the activity's cost is its quantity by its APU's price (50)
        await Sitio.Post("api/Cuantificacion/Cuantificacion_Precios?" + q);
        Assert.Equal("100.0", await Costos(obra, emp));
        var r = (await Sitio.Get($"api/Recurso/Get?opcion=0{q}"))[0].GetProperty("id_recurso");
        await Sitio.Post("api/Recurso/Post", new { id_recurso = r, tipo = "M", cod_recurso = "C", prebas = 15, preuni = 15, id_obra = obra, id_emp = emp });
        // opc 1 keeps the stored total at 100 after the resource price rises, while opc 2 below
        // recomputes it to 150.
        await Sitio.Get($"api/Cuantificacion/Recalcular?opc=1{q}");
        Assert.Equal("100.0", await Costos(obra, emp));
        await Sitio.Get($"api/Cuantificacion/Recalcular?opc=2{q}");
        Assert.Equal("150.0", await Costos(obra, emp));
        Assert.Equal("M C 10 150", await Base.Valor("select concat_ws(' ', tipcom, codcom, cantidad, valor) from cuantificacion_det where id_obra = $1", obra));
        int id = (await Ids(obra, emp))[0];
        // The two analysis lines cost 90 and 60, which add up to the 150 just recomputed.
        Assert.Equal("S=6.0/90.0 C=4.0/60.0", string.Join(" ", (await Sitio.Get($"api/Cuantificacion/GetAnalisis?item={id}{q}")).EnumerateArray()
            .Select(i => $"{i.GetProperty("codcom")}={i.GetProperty("cantidad")}/{i.GetProperty("costo")}")));
    }

    [Fact]
    public async Task Herramienta_termina_con_los_precios_de_las_actividades_al_dia()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Nuevo(emp, obra, "1", "O O 1 100", "H H 0 0");
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "1.01", 2, 110));
        await Sitio.Post("api/Apu_Items/Herramienta", new { id_apu = 0, cod_apu = "1", porapl = 20, id_obra = obra, id_emp = emp });
        // No Cuantificacion_Precios call follows Herramienta, so the expected 240.0 has to come
        // from the Herramienta call alone.
        Assert.Equal("240.0", await Costos(obra, emp));
    }
}
