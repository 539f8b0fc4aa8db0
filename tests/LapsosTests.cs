/*
 * Tests the period (lapso) endpoints of an empresa, all on code 202601. Post sends a full lapso
 * under a given name, and Lapso reads one column of that row, so the assertions check stored
 * values directly. Post with an existing code updates the row instead of adding one, and Centro
 * needs the lapso to exist first.
 */
using System.Threading.Tasks;
using Xunit;

public class LapsosTests
{
    static Task<object> Lapso(string campo, int emp) => Base.Valor($"select {campo} from lapsos where id_emp = $1 and codlap = '202601'", emp);

    static async Task<string> Post(int emp, string nomlap) =>
        (await Sitio.Post($"api/Lapsos/Post?codlap=202601&nomlap={nomlap}&fecini=2026-01-01&fecfin=2026-01-31&estcie=false&codusu=ADM&fecact=2026-01-02&id_emp={emp}")).GetString();

    [Fact]
    public async Task Post_guarda_el_lapso_y_con_el_mismo_codigo_lo_actualiza()
    {
        int emp = await Sitio.NuevaEmpresa();
        Assert.Equal("1", await Post(emp, "Enero"));
        Assert.Equal("2026-01-31", await Lapso("fecfin::text", emp));
        // The same code with a new name still answers 1 and overwrites the row, so the count below
        // stays at 1.
        Assert.Equal("1", await Post(emp, "Enero2"));
        Assert.Equal("Enero2", await Lapso("nomlap", emp));
        Assert.Equal(1L, await Base.Valor("select count(*) from lapsos where id_emp = $1", emp));
    }

    [Fact]
    public async Task Centro_guarda_el_estado_de_la_obra_y_responde_0_sin_el_lapso()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Post(emp, "Enero");
        // The lapso code is left open at the end, so the same route can be tried with an existing
        // lapso and with a missing one.
        string ruta = $"api/Lapsos/Centro?estcie=true&codusu=ADM&fecact=2026-01-05&programa=P1&tipobr=2&id_obra={obra}&id_emp={emp}&codlap=";
        Assert.Equal("1", (await Sitio.Post(ruta + "202601")).GetString());
        Assert.Equal(true, await Base.Valor("select estcie from lapsos_centros where id_obra = $1 and codlap = '202601'", obra));
        Assert.Equal("P1", await Base.Valor("select programa from centros where id_obra = $1", obra));
        // No lapso 209901 exists, so the call answers 0.
        Assert.Equal("0", (await Sitio.Post(ruta + "209901")).GetString());
    }

    [Fact]
    public async Task Centro_Actualizar_cambia_el_programa_y_el_tipo_de_obra()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Sitio.Post($"api/Lapsos/Centro_Actualizar?codusu=ADM&fecact=2026-01-06&programa=P2&tipobr=3&id_obra={obra}&id_emp={emp}");
        Assert.Equal("P2 3", await Base.Valor("select programa || ' ' || tipobr from centros where id_obra = $1", obra));
    }

    [Fact]
    public async Task Activo_activa_y_desactiva_el_lapso()
    {
        int emp = await Sitio.NuevaEmpresa();
        await Post(emp, "Enero");
        // Switching the flag on and then off checks that each call stores the value it is given.
        foreach (bool activo in new[] { true, false })
        {
            await Sitio.Post($"api/Lapsos/Activo?codlap=202601&codusu=ADM&activo={activo}&id_emp={emp}");
            Assert.Equal(activo, await Lapso("activo", emp));
        }
    }
}
