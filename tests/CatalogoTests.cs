/*
 * Checks catalog endpoints that hang off an obra or an empresa: fase, moneda and cuadrilla rows
 * that a second post renames, incidencias keyed by code, and the carrying of catalog rows when an
 * obra is copied or deleted and when ActualizarEmpresa fills a child empresa. Llenar puts one row
 * into each of the six tables that Filas counts, so a result of 111111 means one row per table and
 * 000000 means none. Each test starts from its own new empresa, so rows left by other tests do not
 * change the counts.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class CatalogoTests
{
    [Fact]
    public async Task Fase_Moneda_y_Cuadrilla_Post_guardan_o_renombran_las_de_la_obra()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        string q = $"&codusu=ADM&id_obra={obra}&id_emp={emp}";
        // Names A then B are posted under the same codes, so each code must end with a single row
        // carrying B; the Single call and the B values in the cross join below both depend on the
        // second post replacing the first.
        foreach (var n in new[] { "A", "B" })
        {
            await Sitio.Post($"api/Fase/Post?cod_fase=F1&nom_fase={n}{q}");
            await Sitio.Post($"api/Moneda/Post?codigo=USD&descripcion={n}&tipo=E&tasa=2.5{q}");
            await Sitio.Post($"api/Cuadrilla/Post?cod_cuadrilla=C1&nom_cuadrilla={n}&observacion={q}");
        }
        var fase = (await Sitio.Get($"api/Fase/Get?id_emp={emp}")).EnumerateArray().Single();
        Assert.Equal($"B {obra}", $"{fase.GetProperty("nom_fase")} {fase.GetProperty("id_obra")}");
        Assert.Equal("B 2.5 B", await Base.Valor("select concat_ws(' ', m.descripcion, m.tasa, c.nom_cuadrilla) from monedas m, cuadrillas c where m.id_obra = $1 and c.id_obra = $1", obra));
    }

    [Fact]
    public async Task Incidencia_Post_sin_repetir_codigo_Get_y_Delete()
    {
        int emp = await Sitio.NuevaEmpresa();
        string r = "", d = $"api/Incidencia/Delete?codinc=I1&id_emp={emp}";
        foreach (var (nominc, nuevo_reg) in new[] { ("Lluvia", true), ("Otra", true), ("Paro", false) })
            r += (await Sitio.Post("api/Incidencia/Post", new { codinc = "I1", nominc, id_emp = emp, nuevo_reg })).GetString();
        Assert.Equal("Paro", (await Sitio.Get($"api/Incidencia/Get/{emp}"))[0].GetProperty("nominc").GetString());
        // The first delete answers 1 and the second answers 0 because the code is already gone,
        // completing 10110.
        r += (await Sitio.Delete(d)).GetString() + (await Sitio.Delete(d)).GetString();
        Assert.Equal("10110", r);
    }

    /// <summary>
    /// Reads the first center the empresa lists, which for a new empresa is the base center created
    /// with it.
    /// </summary>
    static async Task<int> BaseDe(int emp) => (await Sitio.Get($"api/Centro/Get/{emp}"))[0].GetProperty("id_obra").GetInt32();

    /// <summary>
    /// Builds one concat of six count subqueries in table order, so the answer is a digit string
    /// such as 111111.
    /// </summary>
    static Task<object> Filas(int obra) => Base.Valor("select concat(" + string.Join(",", "recursos fases monedas cuadrillas indirectos_centro indirectos_centro_det"
        .Split(' ').Select(t => $"(select count(*) from {t} where id_obra = $1)")) + ")", obra);

    static async Task Llenar(int emp, int obra)
    {
        string q = $"&codusu=ADM&id_obra={obra}&id_emp={emp}";
        await Sitio.Post("api/Recurso/Post", new { id_recurso = 0, id_obra = obra, id_emp = emp, cod_recurso = "A" });
        await Sitio.Post($"api/Fase/Post?cod_fase=F1&nom_fase=F{q}");
        await Sitio.Post($"api/Moneda/Post?codigo=USD&descripcion=D&tipo=E&tasa=1{q}");
        await Sitio.Post($"api/Cuadrilla/Post?cod_cuadrilla=C1&nom_cuadrilla=C&observacion={q}");
        await Sitio.Post("api/Indirecto/Centro_Actualizar", new { codnov = "A", pornov = 5, id_obra = obra, id_emp = emp });
        await Sitio.Post($"api/Indirecto/Centro_Det_Actualizar?codnov=A&codigo=1&nombre=&unidad=&cantidad=&disp=&valor=&porcentaje=&factor={q}");
    }

    [Fact]
    public async Task Copiar_y_borrar_una_obra_llevan_sus_filas()
    {
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Llenar(emp, obra);
        // Copiar is reached with a DELETE request and answers the new obra's id as a string.
        string copia = (await Sitio.Delete($"api/Centro/Copiar?id_obraO={obra}&cod_obraD=002&nom_obraD=C&id_emp={emp}&id_empD={emp}&codusu=ADM")).GetString();
        Assert.Equal("111111", await Filas(int.Parse(copia)));
        await Sitio.Delete($"api/Centro/Delete?id_obra={obra}&id_emp={emp}");
        Assert.Equal("000000", await Filas(obra));
    }

    [Fact]
    public async Task ActualizarEmpresa_copia_los_catalogos_de_su_empresa_unica()
    {
        int emp = await Sitio.NuevaEmpresa();
        // The child empresa points at emp through id_unica, and ActualizarEmpresa copies from that
        // empresa.
        int hija = int.Parse((await Sitio.Post("api/Empresa/Post", new { id_emp = 0, nomemp = "Hija", id_unica = emp })).GetString());
        await Llenar(emp, await BaseDe(emp));
        // One anonymous object carries the fields of every catalog posted below, and each endpoint
        // reads only the fields it needs.
        var fila = new { cod_grupo = "01", cod_linea = "01001", codinc = "I1", codnov = "A", novapl = "A", id_emp = emp, nuevo_reg = true };
        foreach (var a in "Grupo/Post Linea/Post Incidencia/Post Indirecto/Post Indirecto/AgregarDetalle".Split(' ')) await Sitio.Post("api/" + a, fila);
        Assert.Equal("1", (await Sitio.Delete($"api/Empresa/ActualizarEmpresa?id_emp={hija}&codusu=ADM")).GetString());
        foreach (var ruta in new[] { "Grupo/Get/", "Linea/Get?opc=0&cod_grupo=&id_emp=", "Incidencia/Get/", "Indirecto/Get/", "Indirecto/GetDetalle?codnov=A&id_emp=" })
            Assert.Single((await Sitio.Get($"api/{ruta}{hija}")).EnumerateArray());
        Assert.Equal("111111", await Filas(await BaseDe(hija)));
        // For emp itself, whose id_unica is its own id, the call answers 0.
        Assert.Equal("0", (await Sitio.Delete($"api/Empresa/ActualizarEmpresa?id_emp={emp}&codusu=ADM")).GetString());
    }
}
