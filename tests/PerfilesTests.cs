/*
 * Tests profiles, users, module permissions and the assignment of users to centers, plus the
 * permission lookup and the codificar endpoint. Profile and user codes are not tied to an empresa,
 * so Sufijo gives each test fresh codes from a new Guid and separate runs do not collide. Perfil
 * and Usuario post a profile or a user and return the answer, 1 on success and 0 when refused.
 * LeerUsuario finds one user by code in the full list. Deleting a profile is refused while a user
 * still holds it.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

public class PerfilesTests
{
    /// <summary>
    /// The N format gives 32 hex digits without dashes, and the first 10 are kept.
    /// </summary>
    static string Sufijo() => Guid.NewGuid().ToString("N")[..10];

    static async Task<string> Perfil(string codperf, bool nuevo_reg = true, string nomperf = "Perfil") =>
        (await Sitio.Post("api/Perfiles/Post", new { codperf, nomperf, codusu = "ADM", nuevo_reg })).GetString();

    static async Task<string> Usuario(string codusr, string codperf, bool nuevo_reg = true, string nomusu = "Ana") =>
        (await Sitio.Post("api/Perfiles/ActualizarUsuario", new { codusr, nomusu, codperf, fecexp2 = "2026-12-31", ssl = true, nuevo_reg })).GetString();

    static async Task<JsonElement> LeerUsuario(string codusr) =>
        (await Sitio.Get("api/Perfiles/GetUsuarios")).EnumerateArray().Single(u => u.GetProperty("codusr").GetString() == codusr);

    [Fact]
    public async Task Post_guarda_no_repite_y_edita_el_perfil()
    {
        string p = "P" + Sufijo();
        Assert.Equal("1", await Perfil(p));
        // Inserting the same code again is refused with 0, and nuevo_reg false then edits the
        // profile.
        Assert.Equal("0", await Perfil(p, true, "Otro"));
        Assert.Equal("1", await Perfil(p, false, "Editado"));
        var leido = (await Sitio.Get($"api/Perfiles/GetPerfiles?codperf={p}&opc=1")).EnumerateArray().Single();
        Assert.Equal("Editado", leido.GetProperty("nomperf").GetString());
        // opc 1 reads one profile by code, while opc 2 with an empty code lists them all.
        Assert.Contains((await Sitio.Get("api/Perfiles/GetPerfiles?codperf=&opc=2")).EnumerateArray(), x => x.GetProperty("codperf").GetString() == p);
    }

    [Fact]
    public async Task Det_Actualizar_guarda_los_permisos_y_AsignarPerfil_los_marca_en_todos_los_modulos()
    {
        string p = "P" + Sufijo();
        await Perfil(p);
        foreach (var m in new[] { "M1", "M2" })
            await Sitio.Post("api/Perfiles/Det_Actualizar", new { codperf = p, codmod = m, modent = true, modedi = m == "M1" });
        // Turns the flags modent, modnue, modedi, modeli and modimp, in that order, into a
        // five-digit 1/0 string, so M1 with modent and modedi reads 10100.
        string Banderas(JsonElement d) => string.Concat(new[] { "modent", "modnue", "modedi", "modeli", "modimp" }.Select(c => d.GetProperty(c).GetBoolean() ? 1 : 0));
        async Task<string[]> Detalle() => (await Sitio.Get($"api/Perfiles/GetDetallePerfil?codperf={p}")).EnumerateArray().Select(Banderas).ToArray();
        Assert.Equal(new[] { "10100", "10000" }, await Detalle());
        // opc 5 with auxiliar true sets the fifth flag, modimp, on every module of the profile,
        // turning 10100 into 10101 and 10000 into 10001.
        await Sitio.Post($"api/Perfiles/AsignarPerfil?codperf={p}&auxiliar=true&opc=5&codusu=ADM");
        Assert.Equal(new[] { "10101", "10001" }, await Detalle());
        // opc 0 with auxiliar false clears all five flags on every module.
        await Sitio.Post($"api/Perfiles/AsignarPerfil?codperf={p}&auxiliar=false&opc=0&codusu=ADM");
        Assert.Equal(new[] { "00000", "00000" }, await Detalle());
    }

    [Fact]
    public async Task ActualizarUsuario_guarda_y_edita_y_Usuarios_Email_le_pone_el_correo()
    {
        string s = Sufijo(), u = "U" + s;
        Assert.Equal("1", await Usuario(u, "P" + s));
        var leido = await LeerUsuario(u);
        // The date is posted as fecexp2 and read back as fecexp, and only its date prefix is
        // compared.
        Assert.StartsWith("2026-12-31", leido.GetProperty("fecexp").GetString());
        Assert.True(leido.GetProperty("ssl").GetBoolean());
        Assert.Equal("1", await Usuario(u, "P" + s, false, "Beatriz"));
        // Usuarios_Email stores the asociado value as the user's email.
        await Sitio.Post($"api/Perfiles/Usuarios_Email?codusr={u}&asociado=ana@obra.co");
        leido = await LeerUsuario(u);
        Assert.Equal("Beatriz", leido.GetProperty("nomusu").GetString());
        Assert.Equal("ana@obra.co", leido.GetProperty("email").GetString());
    }

    [Fact]
    public async Task Importar_no_cuenta_los_codigos_que_ya_existen()
    {
        string s = Sufijo();
        // Code A appears twice, so only two codes are new and Importar answers 2; the user import
        // is checked the same way.
        var perfiles = new[] { "A", "B", "A" }.Select(c => new { codperf = c + s, nuevo_reg = true });
        Assert.Equal(2, (await Sitio.Post("api/Perfiles/Importar", perfiles)).GetInt32());
        var usuarios = new[] { "A", "B", "A" }.Select(c => new { codusr = c + s, nuevo_reg = true });
        Assert.Equal(2, (await Sitio.Post("api/Perfiles/ImportarUsuario", usuarios)).GetInt32());
    }

    [Fact]
    public async Task Delete_se_niega_mientras_un_usuario_tiene_el_perfil()
    {
        string s = Sufijo(), p = "P" + s, u = "U" + s;
        await Perfil(p);
        await Usuario(u, p);
        // The delete is refused with 0 while the user holds the profile; after DeleteUsuario the
        // same call answers 1.
        Assert.Equal("0", (await Sitio.Delete($"api/Perfiles/Delete?codperf={p}")).GetString());
        await Sitio.Delete($"api/Perfiles/DeleteUsuario?codusr={u}");
        Assert.DoesNotContain((await Sitio.Get("api/Perfiles/GetUsuarios")).EnumerateArray(), x => x.GetProperty("codusr").GetString() == u);
        Assert.Equal("1", (await Sitio.Delete($"api/Perfiles/Delete?codperf={p}")).GetString());
        Assert.Empty((await Sitio.Get($"api/Perfiles/GetPerfiles?codperf={p}&opc=1")).EnumerateArray());
    }

    [Fact]
    public async Task AsignarCentros_da_y_quita_una_obra_o_todas()
    {
        string u = "U" + Sufijo();
        int emp = await Sitio.NuevaEmpresa(), obra = await Sitio.NuevaObra(emp);
        await Usuario(u, "");
        string ruta = $"api/Perfiles/AsignarCentros?codusr={u}&codusu=ADM&id_obra={obra}&id_emp={emp}";
        // Marks come back for each center of the empresa: the base center first, then the obra.
        async Task<bool[]> Marcas() => (await Sitio.Get($"api/Perfiles/GetCentrosUsuario?codusr={u}&id_emp={emp}")).EnumerateArray().Select(o => o.GetProperty("marca").GetBoolean()).ToArray();
        // opc 1 marks only the given obra, opc 2 marks every center, and marca false with opc 2
        // clears them all.
        await Sitio.Post(ruta + "&marca=true&opc=1");
        Assert.Equal(new[] { false, true }, await Marcas());
        await Sitio.Post(ruta + "&marca=true&opc=2");
        Assert.Equal(new[] { true, true }, await Marcas());
        await Sitio.Post(ruta + "&marca=false&opc=2");
        Assert.Equal(new[] { false, false }, await Marcas());
    }

    [Fact]
    public async Task GetPermisos_da_las_cinco_marcas_del_perfil_del_usuario_o_00000()
    {
        string s = Sufijo(), p = "P" + s, u = "U" + s;
        await Perfil(p);
        await Usuario(u, p);
        await Sitio.Post("api/Perfiles/Det_Actualizar", new { codperf = p, codmod = "M1", modent = true, modedi = true, modimp = true });
        // The flags for M1 come from the user's profile; a module without a row, or an unknown
        // user, gives 00000.
        Assert.Equal("10101", (await Sitio.Get($"api/DB/GetPermisos?codusu={u}&codmod=M1")).GetString());
        Assert.Equal("00000", (await Sitio.Get($"api/DB/GetPermisos?codusu={u}&codmod=M2")).GetString());
        Assert.Equal("00000", (await Sitio.Get($"api/DB/GetPermisos?codusu=X{s}&codmod=M1")).GetString());
    }

    [Fact]
    public async Task Codificar_corre_cada_caracter_cinco_y_lo_devuelve()
    {
        // Each character moves five places: a becomes f with Ocultar true, and false moves it
        // back.
        Assert.Equal("fgh", (await Sitio.Post("api/Perfiles/codificar?unicodeString=abc&Ocultar=true")).GetString());
        Assert.Equal("abc", (await Sitio.Post("api/Perfiles/codificar?unicodeString=fgh&Ocultar=false")).GetString());
    }
}
