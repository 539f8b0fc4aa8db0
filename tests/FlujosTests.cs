/*
 * Checks the cash-flow rows built from actas and the progress figures reported by Avance. Results
 * are read straight from the database or through the Consultas endpoint. The three Flujos calls
 * run in sequence after all actas are stored.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Analisis;
using static ActividadTests;

public class FlujosTests
{
    [Fact]
    public async Task El_acta_da_las_fechas_del_flujo_de_caja_por_obra_por_capitulo_y_proyectado()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = Q(obra, emp);
        await Lugares(obra, emp);
        await Nuevo(emp, obra, "1");
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "A", 2, 30));
        await Sitio.Post("api/Actividad/Post", Act(obra, emp, "1", "B", 1, 60, cap: ""));
        await Acta(obra, emp, "A", "2026-01-01", "2026-01-31", 0);
        await Acta(obra, emp, "B", "2026-01-01", "", 0);
        await Acta(obra, emp, "A", "2026-01-22", "2026-02-10", 0);
        // Actualizar, Capitulos and Proyectado run in this order over the same actas.
        foreach (var f in new[] { "Actualizar", "Capitulos", "Proyectado" }) await Sitio.Post($"api/Flujos/{f}?{q}");
        // Each entry reads tipo, cod_capitulo, a dash, the two-digit month and the value with
        // trailing zeros trimmed. Rows sort by tipo, then chapter descending, then month, so
        // C01-01=30 is type C, chapter 01, month 01, value 30.
        Assert.Equal("C01-01=30 C01-02=30 C-01=60 O-01=90 O-02=30 P-01=90.73 P-02=29.27", await Base.Valor(
            "select string_agg(tipo || cod_capitulo || '-' || to_char(mes, 'MM') || '=' || trim_scale(valor), ' ' order by tipo, cod_capitulo desc, mes) from flujos where id_obra = $1", obra));
    }

    [Fact]
    public async Task Avance_da_el_progreso_de_las_obras_y_las_lineas_del_acta()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Sitio.NuevaObra(emp, "002");
        await Acta(obra, emp, "A", "2026-01-01", "", 40);
        await Acta(obra, emp, "B", "2026-01-01", "", 0, true);
        var o = (await Sitio.Get($"api/Avance/Get/{emp}")).EnumerateArray().Select(w => string.Join(" ", "cod_obra lineas completadas avance".Split(' ').Select(k => w.GetProperty(k))));
        // Each obra reads as code, line count, completed lines and progress; the second obra has
        // no acta lines, so every figure is zero.
        Assert.Equal("001 2 1 70.00,002 0 0 0.00", string.Join(",", o));
        string c = $"api/Avance/Consultas?{Q(obra, emp)}&opcion=";
        Assert.Equal("B|A|A,B|A", string.Join("|", await Ver(c + "1&auxiliar=", "codigo"), await Ver(c + "2&auxiliar=", "codigo"), await Ver(c + "&auxiliar=", "codigo"), await Ver(c + "&auxiliar=A", "codigo")));
    }
}
