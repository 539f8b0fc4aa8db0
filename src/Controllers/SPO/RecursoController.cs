/*
 * Manages the recursos of an obra and company over ASP.NET Web API. Each action turns its
 * arguments, or the fields of a posted Recurso, into a SqlParameter array and runs a procedure,
 * named by proc plus a suffix, through the ConexionBD instance in bd. The two queries return
 * DataTables with status 200. Post and Delete read an output parameter back and return it as text,
 * Importar counts the Posts that succeed, and Eliminar_Opciones returns a message from the
 * procedure. The remaining actions mark, move, copy, clone or bulk-update recursos and return an
 * empty string once their call completes. All actions pass one static error string by ref.
 */
using System;
using System.Net.Http;
using System.Data;
using System.Data.SqlClient;
using System.Web.Http;
using System.Net;

using Edificar10.BD;
using Edificar10.Models;

namespace Edificar10.Controllers.SPO
{
    public class RecursoController : ApiController
    {
        /// <summary>
        /// One instance per controller instance carries every procedure call made by the actions.
        /// </summary>
        public ConexionBD bd = new ConexionBD();

        /// <summary>
        /// Static, so the same string is passed by ref from every request of this controller.
        /// </summary>
        static string error = "";
        /// <summary>
        /// Prefix for every procedure here; e.g. proc + "eliminar_opc" gives
        /// proc_spo_recursos_eliminar_opc.
        /// </summary>
        static string proc = "proc_spo_recursos_";

        /// <summary>
        /// Sends opcion with the obra and company to the consulta procedure and returns its rows
        /// with status 200.
        /// </summary>
        public HttpResponseMessage Get(string opcion, string id_obra, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[3];
            parametros[0] = new SqlParameter("@id_obra", id_obra);
            parametros[1] = new SqlParameter("@id_emp", id_emp);
            parametros[2] = new SqlParameter("@opcion", opcion);

            DataTable dt = bd.Select(proc + "consulta", parametros, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        /// <summary>
        /// Reachable by GET under the action name GetConsultas. It adds tipo and cod_recurso to the
        /// values sent to the consultas procedure.
        /// </summary>
        [HttpGet, ActionName("GetConsultas")]
        public HttpResponseMessage GetConsultas(string opcion, string tipo, string cod_recurso, string id_obra, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[5];
            parametros[0] = new SqlParameter("@opcion", opcion);
            parametros[1] = new SqlParameter("@tipo", tipo);
            parametros[2] = new SqlParameter("@cod_recurso", cod_recurso);            
            parametros[3] = new SqlParameter("@id_obra", id_obra);
            parametros[4] = new SqlParameter("@id_emp", id_emp);

            DataTable dt = bd.Select(proc + "consultas", parametros, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        public string Post(Recurso recurso)
        {
            try
            {
                // Slots 0 to 30 take Recurso fields, except slot 5, which takes the current time.
                // Slot 31 is the output.
                SqlParameter[] parametros = new SqlParameter[32];

                parametros[0] = new SqlParameter("@tipo", recurso.tipo);
                parametros[1] = new SqlParameter("@cod_recurso", recurso.cod_recurso);
                parametros[2] = new SqlParameter("@nom_recurso", recurso.nom_recurso);
                parametros[3] = new SqlParameter("@und_recurso", recurso.und_recurso);
                parametros[4] = new SqlParameter("@cod_linea", recurso.cod_linea);
                // @fecuni is the web server's local time at the moment of the call, not a value
                // from the posted recurso.
                parametros[5] = new SqlParameter("@fecuni", DateTime.Now);
                parametros[6] = new SqlParameter("@ivarec", recurso.ivarec);
                parametros[7] = new SqlParameter("@desconta", recurso.desconta);
                parametros[8] = new SqlParameter("@activo", recurso.activo);
                parametros[9] = new SqlParameter("@conable", recurso.conable);
                parametros[10] = new SqlParameter("@poriva", recurso.poriva);
                parametros[11] = new SqlParameter("@preuni", recurso.preuni);
                parametros[12] = new SqlParameter("@pordes", recurso.pordes);
                parametros[13] = new SqlParameter("@prebas", recurso.prebas);
                parametros[14] = new SqlParameter("@kprest", recurso.kprest);
                parametros[15] = new SqlParameter("@ivaex", recurso.ivaex);
                parametros[16] = new SqlParameter("@codref", recurso.codref);
                parametros[17] = new SqlParameter("@stock", recurso.stock);
                parametros[18] = new SqlParameter("@preunialt", recurso.preunialt);
                parametros[19] = new SqlParameter("@trm", recurso.trm);
                parametros[20] = new SqlParameter("@temporal", recurso.temporal);
                parametros[21] = new SqlParameter("@moneda", recurso.moneda);
                parametros[22] = new SqlParameter("@cod_fase", recurso.cod_fase);
                parametros[23] = new SqlParameter("@peso", recurso.peso);
                parametros[24] = new SqlParameter("@factor", recurso.factor);                
                parametros[25] = new SqlParameter("@codusu", recurso.codusu);
                parametros[26] = new SqlParameter("@codobr", recurso.codobr);
                parametros[27] = new SqlParameter("@id_recurso", recurso.id_recurso);
                parametros[28] = new SqlParameter("@id_prov", recurso.id_prov);
                parametros[29] = new SqlParameter("@id_obra", recurso.id_obra);
                parametros[30] = new SqlParameter("@id_emp", recurso.id_emp);
                // An Int output with no input value; only the procedure sets it, and it is read
                // after bd.Update returns.
                parametros[31] = new SqlParameter("@retorno", SqlDbType.Int);
                parametros[31].Direction = ParameterDirection.Output;

                bd.Update(proc + "actualizar", parametros, ref error);

                // A null or DBNull output becomes "", so callers see "" rather than "0" when the
                // procedure leaves it unset.
                string retorno = "" + parametros[31].Value;
                return retorno;
            }
            catch (Exception ex)
            {
                // Any exception becomes "0", the same as a write the procedure reports as not
                // done, and Importar does not count it.
                return "0";
            }
        }
        public string Delete(string id_recurso, string id_obra, string id_emp)
        {
            SqlParameter[] parameters = new SqlParameter[4];
            parameters[0] = new SqlParameter("@id_recurso", id_recurso);
            parameters[1] = new SqlParameter("@id_obra", id_obra);
            parameters[2] = new SqlParameter("@id_emp", id_emp);
            // A Char output of length 6 that returns a code. Because a char value is space-padded,
            // the result is trimmed below.
            parameters[3] = new SqlParameter("@cod_apu", SqlDbType.Char, 6);
            parameters[3].Direction = ParameterDirection.Output;

            bd.Delete(proc + "eliminar", parameters, ref error);
            string retorno = "" + parameters[3].Value;
            // An unset output becomes "" after concatenation and Trim. This action has no try, so
            // a failing call throws to Web API.
            return retorno.Trim();
        }

        /// <summary>
        /// Posts each recurso in order and returns how many answered exactly "1"; e.g. results "1",
        /// "0" and "1" give 2. A null element only adds a "0" because Post catches its own
        /// exceptions, and a null array is caught here and returns 0.
        /// </summary>
        public int Importar(Recurso[] recursos)
        {
            int i = 0;
            try
            {
                for (int k = 0; k < recursos.Length; k++)
                {
                    Recurso recurso = recursos[k];
                    string rta = Post(recurso);
                    if (rta == "1") i++;
                }
                return i;
            }
            catch (Exception ex)
            {
                return i;
            }
        }

        /// <summary>
        /// GET only, under the method name as its action. opcion must bind as an int, while the
        /// other values go to the opciones procedure as text.
        /// </summary>
        [HttpGet]
        public string Marcar(string estado, string id_recurso, int opcion, string id_obra, string id_emp, string codusu)
        {
            SqlParameter[] parametros = new SqlParameter[6];
            parametros[0] = new SqlParameter("@estado", estado);
            parametros[1] = new SqlParameter("@id_recurso", id_recurso);
            parametros[2] = new SqlParameter("@opcion", opcion);
            parametros[3] = new SqlParameter("@id_obra", id_obra);
            parametros[4] = new SqlParameter("@id_emp", id_emp);
            parametros[5] = new SqlParameter("@codusu", codusu);

            // Returns "" once the call finishes, so the outcome of the procedure is not reported
            // to the caller.
            bd.Update(proc + "opciones", parametros, ref error);
            return "";
        }
        /// <summary>
        /// GET only under Trasladar. It sends opcion, valor, the obra pair id_obraO and id_obraD,
        /// the company and the user to trasladar.
        /// </summary>
        [HttpGet,ActionName("Trasladar")]
        public string Trasladar(string opcion, string valor, string id_obraO, string id_obraD, string id_emp, string codusu)
        {
            SqlParameter[] parametros = new SqlParameter[6];
            parametros[0] = new SqlParameter("@opcion", opcion);
            parametros[1] = new SqlParameter("@valor", valor);
            parametros[2] = new SqlParameter("@id_obraO", id_obraO);
            parametros[3] = new SqlParameter("@id_obraD", id_obraD);
            parametros[4] = new SqlParameter("@id_emp", id_emp);
            parametros[5] = new SqlParameter("@codusu", codusu);

            bd.Update(proc + "trasladar", parametros, ref error);
            return "";
        }

        [HttpPost, ActionName("ActualizarPorcentajes")]
        public string ActualizarPorcentajes(Recurso recurso)
        {
            SqlParameter[] parametros = new SqlParameter[21];
            parametros[0] = new SqlParameter("@opcion", recurso.codref);
            parametros[1] = new SqlParameter("@opcion_valor", recurso.cod_linea);
            parametros[2] = new SqlParameter("@act_iva", recurso.ivarec);
            parametros[3] = new SqlParameter("@por_iva", recurso.poriva);
            parametros[4] = new SqlParameter("@act_ivaded", recurso.ivaex);
            parametros[5] = new SqlParameter("@por_ivaded", recurso.preuni);
            parametros[6] = new SqlParameter("@act_descto", recurso.activo);
            parametros[7] = new SqlParameter("@por_descto", recurso.pordes);
            // marrec is used only here and becomes @act_kprest, while kprest carries @por_kprest.
            parametros[8] = new SqlParameter("@act_kprest", recurso.marrec);
            parametros[9] = new SqlParameter("@por_kprest", recurso.kprest);
            parametros[10] = new SqlParameter("@rev_factor", recurso.temporal);
            parametros[11] = new SqlParameter("@por_factor", recurso.factor);
            // trm carries the @act_fase value that goes with cod_fase in the next slot.
            parametros[12] = new SqlParameter("@act_fase", recurso.trm);
            parametros[13] = new SqlParameter("@cod_fase", recurso.cod_fase);
            // conable goes to @act_controlable while act_controlable fills @controlable. desconta
            // and act_deducible below follow the same crossed pairing.
            parametros[14] = new SqlParameter("@act_controlable", recurso.conable);
            parametros[15] = new SqlParameter("@controlable", recurso.act_controlable);
            parametros[16] = new SqlParameter("@act_deducible", recurso.desconta);
            parametros[17] = new SqlParameter("@deducible", recurso.act_deducible);            
            parametros[18] = new SqlParameter("@codusu", recurso.codusu);
            parametros[19] = new SqlParameter("@id_obra", recurso.id_obra);
            parametros[20] = new SqlParameter("@id_emp", recurso.id_emp);

            // Returns "" once the porcentajes procedure finishes.
            bd.Update(proc + "porcentajes", parametros, ref error);
            return "";
        }

        /// <summary>
        /// GET only under ActualizarPrecios. id_obra must bind as an int, and this is the only
        /// action that sends it as a number.
        /// </summary>
        [HttpGet,ActionName("ActualizarPrecios")]
        public string ActualizarPrecios(string opcion, string id_prov, int id_obra, string id_emp, string codusu)
        {
            SqlParameter[] parametros = new SqlParameter[7];
            // opcion is sent as @choice and id_prov as @id_proveedor, the names the banco_datos
            // procedure receives.
            parametros[0] = new SqlParameter("@choice", opcion);
            parametros[1] = new SqlParameter("@id_proveedor", id_prov);
            // @fecvig is the web server's current local time, not a value from the caller.
            parametros[2] = new SqlParameter("@fecvig", DateTime.Now);
            parametros[3] = new SqlParameter("@id_obra", id_obra);
            parametros[4] = new SqlParameter("@id_emp", id_emp);
            parametros[5] = new SqlParameter("@codusu", codusu);
            parametros[6] = new SqlParameter("@retorno", SqlDbType.Int);
            parametros[6].Direction = ParameterDirection.Output;
            
            // The method returns "" once this call finishes.
            bd.Update(proc + "banco_datos", parametros, ref error);
            return "";
        }

        /// <summary>
        /// Has no verb attribute and a name that does not start with a verb, so Web API's default
        /// rule accepts it by POST. The same holds for Importar, Clonar and Copiar_Recurso.
        /// </summary>
        public string CopiarBD(string id_obra, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[2];
            parametros[0] = new SqlParameter("@id_obra", id_obra);
            parametros[1] = new SqlParameter("@id_emp", id_emp);
                       
            // Sends only the obra and company to copiarBD and returns "" once the call finishes.
            bd.Update(proc + "copiarBD", parametros, ref error);
            return "";
        }

        /// <summary>
        /// Sends the recurso id with the obra and company to clonar. Unlike the capitulo clone, no
        /// output is read and "" is returned.
        /// </summary>
        public string Clonar(string id_recurso, string id_obra, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[3];            
            parametros[0] = new SqlParameter("@id_obra", id_obra);
            parametros[1] = new SqlParameter("@id_emp", id_emp);
            parametros[2] = new SqlParameter("@id_recurso", id_recurso);
                       
            bd.Update(proc + "clonar", parametros, ref error);
            return "";
        }

        /// <summary>
        /// Sends tipo and cod_recurso with the obra pair id_obraO and id_obraD, the company and the
        /// user.
        /// </summary>
        public string Copiar_Recurso(string tipo, string cod_recurso, string id_obraO, string id_obraD, string id_emp, string codusu)
        {
            SqlParameter[] parametros = new SqlParameter[6];
            parametros[0] = new SqlParameter("@tipo", tipo);
            parametros[1] = new SqlParameter("@cod_recurso", cod_recurso);
            parametros[2] = new SqlParameter("@id_obraO", id_obraO);
            parametros[3] = new SqlParameter("@id_obraD", id_obraD);
            parametros[4] = new SqlParameter("@id_emp", id_emp);
            parametros[5] = new SqlParameter("@codusu", codusu);

            // Runs the copiar procedure through bd.Delete and returns "" once it completes.
            bd.Delete(proc + "copiar", parametros, ref error);
            return "";
        }

        /// <summary>
        /// DELETE only under Eliminar_Opciones. opcion, the obra, the company and the user go to
        /// eliminar_opc.
        /// </summary>
        [HttpDelete, ActionName("Eliminar_Opciones")]
        public string Eliminar_Opciones(string opcion, string id_obra, string id_emp, string codusu)
        {
            SqlParameter[] parametros = new SqlParameter[5];
            parametros[0] = new SqlParameter("@opcion", opcion);
            parametros[1] = new SqlParameter("@id_obra", id_obra);
            parametros[2] = new SqlParameter("@id_emp", id_emp);
            parametros[3] = new SqlParameter("@codusu", codusu);
            // A Char output of length 500, so the message comes back space-padded to that length
            // and is trimmed below.
            parametros[4] = new SqlParameter("@msj", SqlDbType.Char, 500);
            parametros[4].Direction = ParameterDirection.Output;

            bd.Delete(proc + "eliminar_opc", parametros, ref error);
            string retorno = "" + parametros[4].Value;
            // A non-blank message is returned trimmed, with a leading newline; e.g. "Done" padded
            // to 500 characters becomes "\nDone". Otherwise "" is returned.
            if (retorno.Trim() != "") return "\n" + retorno.Trim();
            return "";
        }

    }
}
