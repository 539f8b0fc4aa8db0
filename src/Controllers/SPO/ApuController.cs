/*
 * Serves APU records for one work and company (id_obra, id_emp) over Web API, binding each
 * action's inputs to a stored procedure named by the proc prefix plus a suffix and running it
 * through bd. Reads return the procedure's DataTable in a 200 response. Writes return the @retorno
 * output as text, an empty string, or "0" when an exception is caught. Importar and
 * ImportarAgrupadores loop over arrays, call Post or Agrupadores for each item and count the
 * results. Copiar and CopiarMarcados copy records to another work and then run copiarSub, which
 * repeatedly selects sub-analysis rows and copies each through CopiarTodo. ActualizarPrecios
 * refreshes prices and then calls Subanalisis, parsing its decimal output with convertirDouble.
 */
using Edificar10.Models;
using Edificar10.BD;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;


namespace Edificar10.Controllers.SPO
{
    public class ApuController : ApiController
    {
        /// <summary>
        /// Data-access helper. Select returns a DataTable, while Update and Delete run a procedure
        /// whose output parameters are read back from the same array afterwards.
        /// </summary>
        public ConexionBD bd = new ConexionBD();

        /// <summary>
        /// Static, so one value is shared by all instances; it is passed by reference to every bd
        /// call.
        /// </summary>
        private static string error = "";
        /// <summary>
        /// Procedure name prefix, so the suffix "consulta" gives proc_spo_apus_consulta.
        /// </summary>
        private static string proc = "proc_spo_apus_";

        /// <summary>
        /// Lists the APUs of a work and company; there is no try/catch here, so an exception is not
        /// turned into a "0" reply.
        /// </summary>
        public HttpResponseMessage Get(int id_obra, int id_emp)
        {
            SqlParameter[] paramOut = new SqlParameter[2];
            paramOut[0] = new SqlParameter("@id_obra", id_obra);
            paramOut[1] = new SqlParameter("@id_emp", id_emp);

            DataTable table = bd.Select(proc + "consulta", paramOut, ref error);

            return Request.CreateResponse(HttpStatusCode.OK, table);
        }

        // GET /api/APU/GetApu?cod_apu=x&id_obra=x&id_emp=x
        [AcceptVerbs("GET")]
        [ActionName("GetApu")]
        public HttpResponseMessage GetApu(string cod_apu, string id_obra, string id_emp)
        {
            // Same pattern as Get, filtered by cod_apu; here the ids arrive as strings, not the
            // int parameters used by Get.
            SqlParameter[] paramOut = new SqlParameter[3];
            paramOut[0] = new SqlParameter("@cod_apu", cod_apu);
            paramOut[1] = new SqlParameter("@id_obra", id_obra);
            paramOut[2] = new SqlParameter("@id_emp", id_emp);

            DataTable table = bd.Select(proc + "consulta_apu", paramOut, ref error);

            return Request.CreateResponse(HttpStatusCode.OK, table);
        }

        // GET /api/APU/GetConsultas?opcion=x&id_obra=x&id_emp=x
        [AcceptVerbs("GET")]
        [ActionName("GetConsultas")]
        public HttpResponseMessage GetConsultas(string opcion, string id_obra, string id_emp)
        {
            // opcion is forwarded unchanged, and the consultas procedure decides what each value
            // selects.
            SqlParameter[] paramOut = new SqlParameter[3];
            paramOut[0] = new SqlParameter("@opcion", opcion);
            paramOut[1] = new SqlParameter("@id_obra", id_obra);
            paramOut[2] = new SqlParameter("@id_emp", id_emp);

            DataTable table = bd.Select(proc + "consultas", paramOut, ref error);

            return Request.CreateResponse(HttpStatusCode.OK, table);
        }

        public string Post(Edificar10.Models.Apu apu)
        {
            try
            {

                // An empty or null long name falls back to the short name, so nom_apu "Muro" with
                // a null nom_largo_apu saves "Muro" in both fields.
                if (apu.nom_largo_apu == "" || apu.nom_largo_apu == null)
                {
                    apu.nom_largo_apu = apu.nom_apu;
                }

                SqlParameter[] paramOut = new SqlParameter[16];
                paramOut[0] = new SqlParameter("@cod_apu", apu.cod_apu);
                paramOut[1] = new SqlParameter("@tipo", apu.tipo);
                paramOut[2] = new SqlParameter("@nom_apu", apu.nom_apu);
                paramOut[3] = new SqlParameter("@nom_largo_apu", apu.nom_largo_apu);
                paramOut[4] = new SqlParameter("@und_apu", apu.und_apu);
                paramOut[5] = new SqlParameter("@agrupador", apu.agrupador);
                paramOut[6] = new SqlParameter("@preana", apu.preana);
                paramOut[7] = new SqlParameter("@adirecto", apu.adirecto);
                paramOut[8] = new SqlParameter("@inactiva", apu.inactiva);
                paramOut[9] = new SqlParameter("@codusu", apu.codusu);
                paramOut[10] = new SqlParameter("@id_apu", apu.id_apu);
                paramOut[11] = new SqlParameter("@id_capitulo", apu.id_capitulo);
                paramOut[12] = new SqlParameter("@id_obra", apu.id_obra);
                paramOut[13] = new SqlParameter("@id_emp", apu.id_emp);
                paramOut[14] = new SqlParameter("@cod_capitulo", apu.cod_capitulo);
                // @retorno is the only output parameter; its value is read from this same array
                // slot after the call.
                paramOut[15] = new SqlParameter("@retorno", SqlDbType.Int);
                paramOut[15].Direction = ParameterDirection.Output;

                bd.Update(proc + "actualizar", paramOut, ref error);

                // Concatenating with "" turns a null or DBNull output into "" instead of throwing,
                // so an unset @retorno replies "" rather than "0".
                string respuesta = "" + paramOut[15].Value;

                return respuesta;
            }
            catch (Exception e)
            {

                return "0";
            }
        }


        /// <summary>
        /// Runs the agrupadores procedure for one APU's grouping with the given opcion. Returns ""
        /// when the call completes and "0" on exception.
        /// </summary>
        public string Agrupadores(Edificar10.Models.Apu apu, string opcion)
        {
            try
            {


                SqlParameter[] paramOut = new SqlParameter[5];
                paramOut[0] = new SqlParameter("@agrupador", apu.agrupador);
                paramOut[1] = new SqlParameter("@cod_apu", apu.cod_apu);
                paramOut[2] = new SqlParameter("@opcion", opcion);
                paramOut[3] = new SqlParameter("@id_obra", apu.id_obra);
                paramOut[4] = new SqlParameter("@id_emp", apu.id_emp);

                bd.Update(proc + "agrupadores", paramOut, ref error);

                return "";
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        /// <summary>
        /// Applies Agrupadores with opcion "9" to each APU and counts replies other than "0".
        /// Because Agrupadores returns "" on success, every call that does not throw is counted;
        /// for example, 5 items with one failure give 4. A null array throws on Length, and the
        /// method returns 0.
        /// </summary>
        public int ImportarAgrupadores(Edificar10.Models.Apu[] analisis)
        {

            int respuesta = 0;

            try
            {
                for (int i = 0; i < analisis.Length; i++)
                {
                    Edificar10.Models.Apu apu = analisis[i];
                    string resp = Agrupadores(apu, "9");
                    if (resp != "0")
                    {
                        respuesta++;
                    }
                }

                return respuesta;
            }
            catch (Exception e)
            {

                return respuesta;
            }
        }


        [AcceptVerbs("POST")]
        [ActionName("ClonarAnalisis")]
        public string Clonar(Edificar10.Models.Apu apu)
        {
            try
            {
                SqlParameter[] paramOut = new SqlParameter[12];
                paramOut[0] = new SqlParameter("@id_apu", apu.id_apu);
                paramOut[1] = new SqlParameter("@id_capitulo", apu.id_capitulo);
                paramOut[2] = new SqlParameter("@cod_apuDest", apu.cod_apu2);
                paramOut[3] = new SqlParameter("@nom_apu", apu.nom_apu);
                paramOut[4] = new SqlParameter("@nom_largo_apu", apu.nom_largo_apu);
                paramOut[5] = new SqlParameter("@und_apu", apu.und_apu);
                paramOut[6] = new SqlParameter("@agrupador", apu.agrupador);
                paramOut[7] = new SqlParameter("@porcentaje", SqlDbType.BigInt);
                paramOut[8] = new SqlParameter("@codusu", apu.codusu);
                paramOut[9] = new SqlParameter("@id_obra", apu.id_obra);
                paramOut[10] = new SqlParameter("@id_emp", apu.id_emp);
                paramOut[11] = new SqlParameter("@retorno", SqlDbType.Int);
                paramOut[11].Direction = ParameterDirection.Output;

                bd.Update(proc + "clonar", paramOut, ref error);

                string respuesta = "" + paramOut[11].Value;

                return respuesta;
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        public string Descriptores(Edificar10.Models.Apu apu)
        {
            try
            {

                SqlParameter[] paramOut = new SqlParameter[7];
                paramOut[0] = new SqlParameter("@descriptor", apu.descriptor);
                paramOut[1] = new SqlParameter("@grafico", "");
                paramOut[2] = new SqlParameter("@archivo", apu.archivo);
                paramOut[3] = new SqlParameter("@id_apu", apu.id_apu);
                paramOut[4] = new SqlParameter("@id_obra", apu.id_obra);
                paramOut[5] = new SqlParameter("@id_emp", apu.id_emp);
                paramOut[6] = new SqlParameter("@retorno", SqlDbType.Int);
                paramOut[6].Direction = ParameterDirection.Output;

                bd.Update(proc + "descriptor", paramOut, ref error);

                string respuesta = "" + paramOut[6].Value;

                return respuesta;
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        [ActionName("Delete")]
        public string Delete(string id_apu, string id_obra, string id_emp, int validar)
        {
            try
            {
                SqlParameter[] paramOut = new SqlParameter[5];
                paramOut[0] = new SqlParameter("@id_apu", id_apu);
                paramOut[1] = new SqlParameter("@id_obra", id_obra);
                paramOut[2] = new SqlParameter("@id_emp", id_emp);
                paramOut[3] = new SqlParameter("@validar", validar);
                paramOut[4] = new SqlParameter("@retorno", SqlDbType.Int);
                paramOut[4].Direction = ParameterDirection.Output;

                bd.Update(proc + "eliminar", paramOut, ref error);

                string respuesta = "" + paramOut[4].Value;

                return respuesta;
            }
            catch (Exception e)
            {

                return "0";
            }
        }



        /// <summary>
        /// Runs eliminarSinUso for a work and user. There is no try/catch, so an exception from
        /// bd.Delete is not converted to "0"; otherwise the reply is always "".
        /// </summary>
        [AcceptVerbs("GET", "POST", "DELETE")]
        [ActionName("EliminarSinUso")]
        public string EliminarSinUso(string id_obra, string id_emp, string codusu)
        {

            SqlParameter[] paramOut = new SqlParameter[3];
            paramOut[0] = new SqlParameter("@id_obra", id_obra);
            paramOut[1] = new SqlParameter("@id_emp", id_emp);
            paramOut[2] = new SqlParameter("@codusu", codusu);

            bd.Delete(proc + "eliminarSinUso", paramOut, ref error);

            return "";
        }


        /// <summary>
        /// valores travels as a single string parameter together with marca and opcion. The reply
        /// is "" on completion and "0" on exception.
        /// </summary>
        [AcceptVerbs("GET","POST")]
        [ActionName("UpdateMarcados")]        
        public string Marcar(string marca, string opcion, string valores, string id_apu, string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] paramOut = new SqlParameter[6];
                paramOut[0] = new SqlParameter("@marca", marca);
                paramOut[1] = new SqlParameter("@opcion", opcion);
                paramOut[2] = new SqlParameter("@valores", valores);
                paramOut[3] = new SqlParameter("@id_apu", id_apu);
                paramOut[4] = new SqlParameter("@id_obra", id_obra);
                paramOut[5] = new SqlParameter("@id_emp", id_emp);                

                bd.Update(proc + "marcar", paramOut, ref error);

                return "";
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        [AcceptVerbs("POST")]
        [ActionName("ActualizarPrecios")]
        public double ActualizarPrecios(string cod_apu, string id_apu, string id_obra, string id_emp)
        {
            try
            {
                //Actualizar materiales, equipos y otros, excluida la mano de obra
                SqlParameter[] paramOut = new SqlParameter[5];
                paramOut[0] = new SqlParameter("@opc", "0");
                paramOut[1] = new SqlParameter("@cod_apu", cod_apu);
                paramOut[2] = new SqlParameter("@id_apu", id_apu);
                paramOut[3] = new SqlParameter("@id_obra", id_obra);
                paramOut[4] = new SqlParameter("@id_emp", id_emp);
                bd.Update(proc + "precios", paramOut, ref error);

                // convertirDouble maps "" (an unset output) or unparsable text to 0, so a 0 result
                // can mean either no value or an error inside Subanalisis.
                double subanalisis = convertirDouble(Subanalisis(cod_apu, id_apu, id_obra, id_emp));

                return subanalisis;
            }
            catch (Exception e)
            {

                return 0;
            }
        }

        public string Subanalisis(string cod_apu, string id_apu, string id_obra, string id_emp)
        {
            //Si este APU contiene subanalisis relacionados, se actualizan todos aquellos que apunten al cod_apu recibido, tomando los precios de este.
            //Se ejecuta al agregar o editar el precio del APU recibido
            try
            {
                SqlParameter[] paramOut = new SqlParameter[5];
                paramOut[0] = new SqlParameter("@cod_apu", cod_apu);
                paramOut[1] = new SqlParameter("@id_apu", id_apu);
                paramOut[2] = new SqlParameter("@id_obra", id_obra);
                paramOut[3] = new SqlParameter("@id_emp", id_emp);
                // A decimal output parameter needs its precision and scale set; with scale left at
                // 0, SqlClient would return the value without its two decimal places.
                paramOut[4] = new SqlParameter("@retorno", SqlDbType.Decimal);
                paramOut[4].Direction = ParameterDirection.Output;
                paramOut[4].Precision = 18;
                paramOut[4].Scale = 2;

                bd.Update(proc + "subanalisis", paramOut, ref error);

                // The decimal becomes text in the current culture, and convertirDouble parses it
                // back with that same culture.
                string respuesta = "" + paramOut[4].Value;

                return respuesta;
            }
            catch (Exception e)
            {

                return "0";
            }

        }


        //CODIGO PARA COPIAR EL REGISTRO CON LOS SUBANALISIS.
        public string Copiar(string cod_apu, string cod_capitulo, string id_apu, string id_obra, string id_obraDestino, string id_emp, string codusu)
        {
            // Copies one APU to id_obraDestino. cod_capitulo is trimmed first, so a null value
            // throws there and the reply is "0".
            try
            {
                SqlParameter[] paramOut = new SqlParameter[8];
                paramOut[0] = new SqlParameter("@cod_apu", cod_apu);
                paramOut[1] = new SqlParameter("@cod_capitulo", cod_capitulo.Trim());
                paramOut[2] = new SqlParameter("@id_apu", id_apu);
                paramOut[3] = new SqlParameter("@id_obra", id_obra);
                paramOut[4] = new SqlParameter("@id_obraDestino", id_obraDestino);
                paramOut[5] = new SqlParameter("@id_emp", id_emp);
                paramOut[6] = new SqlParameter("@codusu", codusu);
                paramOut[7] = new SqlParameter("@retorno", SqlDbType.Int);
                paramOut[7].Direction = ParameterDirection.Output;
                bd.Update(proc + "copiar", paramOut, ref error);

                string respuesta = "" + paramOut[7].Value;

                // Any result other than "0", including "" from an unset output, starts the
                // sub-analysis copy pass.
                if (respuesta != "0")
                {
                    copiarSub(id_obra, id_obraDestino, id_emp, codusu);
                }

                return respuesta;
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        [AcceptVerbs("GET")]
        [ActionName("CopiarMarcados")]
        public string CopiarMarcados(string agrupa, string id_obra, string id_obraDest, string id_emp, string codusu)
        {
            try
            {
                // agrupa selects which marked APUs copiarMarcados copies to id_obraDest.
                SqlParameter[] paramOut = new SqlParameter[5];
                paramOut[0] = new SqlParameter("@agrupa", agrupa);
                paramOut[1] = new SqlParameter("@id_obra", id_obra);
                paramOut[2] = new SqlParameter("@id_obraDest", id_obraDest);
                paramOut[3] = new SqlParameter("@id_emp", id_emp);
                paramOut[4] = new SqlParameter("@codusu", codusu);                

                bd.Update(proc + "copiarMarcados", paramOut, ref error);
                // copiarSub always runs after the bulk copy, without checking what copiarMarcados
                // did; the reply is "" or "0" on exception.
                copiarSub(id_obra, id_obraDest, id_emp, codusu);

                return "";
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        /// <summary>
        /// Copies one APU, with trimmed code and chapter, to another work and company; copiarSub
        /// passes the same company as both id_emp and id_empDest. A null cod_apu or cod_capitulo
        /// throws on Trim, and the reply is "0".
        /// </summary>
        public string CopiarTodo(string cod_apu, string cod_capitulo, string id_apu, string id_obra, string id_obraDest, string id_emp, string id_empDest, string codusu)
        {
            try
            {
                SqlParameter[] paramOut = new SqlParameter[9];
                paramOut[0] = new SqlParameter("@cod_apu", cod_apu.Trim());
                paramOut[1] = new SqlParameter("@cod_capitulo", cod_capitulo.Trim());
                paramOut[2] = new SqlParameter("@id_apu", id_apu);
                paramOut[3] = new SqlParameter("@id_obra", id_obra);
                paramOut[4] = new SqlParameter("@id_obraDest", id_obraDest);
                paramOut[5] = new SqlParameter("@id_emp", id_emp);
                paramOut[6] = new SqlParameter("@id_empDest", id_empDest);
                paramOut[7] = new SqlParameter("@codusu", codusu);
                paramOut[8] = new SqlParameter("@retorno", SqlDbType.Int);
                paramOut[8].Direction = ParameterDirection.Output;

                bd.Update(proc + "copiarTodo", paramOut, ref error);

                string respuesta = "" + paramOut[8].Value;

                return respuesta;
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        public void copiarSub(string id_obra, string id_obraDest, string id_emp, string codusu)
        {
            string id_apu = "";
            string cod_apu = "";
            string cod_capitulo = "";
            string retorno = "";

            // Starts at 1 so the first select always runs.
            int salir = 1;

            while (salir > 0)
            {
                SqlParameter[] paramOut = new SqlParameter[3];
                paramOut[0] = new SqlParameter("@id_obra", id_obra);
                paramOut[1] = new SqlParameter("@id_obraDest", id_obraDest);
                paramOut[2] = new SqlParameter("@id_emp", id_emp);

                DataTable table = bd.Select(proc + "select_subanalisis", paramOut, ref error);

                // salir starts each pass at the row count and drops by one for every copy that
                // returns "0". The loop stops once the select returns no rows or every copy in a
                // pass returned "0"; for example, 3 rows with 2 failures leave salir at 1, so
                // another pass runs.
                salir = table.Rows.Count;

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    id_apu = table.Rows[i]["id_apu"].ToString();
                    // The APU code passed to CopiarTodo comes from the codcom column.
                    cod_apu = table.Rows[i]["codcom"].ToString();
                    cod_capitulo = table.Rows[i]["cod_capitulo"].ToString();

                    retorno = CopiarTodo(cod_apu, cod_capitulo, id_apu, id_obra, id_obraDest, id_emp, id_emp, codusu);
                    if (retorno == "0") salir--;

                }
            }

        }

        //Inserta los subtotales de mano de obra de cada APU en el presupuesto
        public string Subtotales(string id_obra, string id_emp)
        {

            try
            {
                SqlParameter[] paramOut = new SqlParameter[2];
                paramOut[0] = new SqlParameter("@id_obra", id_obra);
                paramOut[1] = new SqlParameter("@id_emp", id_emp);

                // Returns "" once the Subtotales procedure completes and "0" on exception.
                bd.Update(proc + "Subtotales", paramOut, ref error);

                return "";
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        /// <summary>
        /// Returns 0 for blank, whitespace-only or unparsable text and parses with the current
        /// culture. A null argument throws on Trim inside the try and also yields 0.
        /// </summary>
        public double convertirDouble(string var)
        {
            //convertir en double                       

            double valor = 0;

            try
            {
                if (var.Trim().Length > 0)
                {
                    valor = double.Parse(var);
                }
            }
            catch { }

            return valor;
        }

        public int Importar(Edificar10.Models.Apu[] analisis)
        {

            int respuesta = 0;

            try
            {
                for (int i = 0; i < analisis.Length; i++)
                {
                    Edificar10.Models.Apu apu = analisis[i];
                    string resp = Post(apu);
                    if (resp == "1")
                    {
                        respuesta++;
                    }
                }

                return respuesta;
            }
            catch (Exception e)
            {

                return respuesta;
            }
        }


    }
}
