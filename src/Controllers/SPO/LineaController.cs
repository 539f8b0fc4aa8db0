/*
 * Exposes the lineas of a grupo for a company over ASP.NET Web API. Each action sends its
 * arguments as a SqlParameter array, with a procedure name prefixed by proc, to the ConexionBD
 * instance in bd. Get returns the DataTable with status 200. Post returns the integer @retorno
 * output as text, and Delete returns a code that the procedure writes back. Importar runs batches
 * through Post and counts the rows that answer "1".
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
    public class LineaController : ApiController
    {
        public ConexionBD bd = new ConexionBD();

        static string error = "";
        /// <summary>
        /// Prefix joined with consulta, actualizar or eliminar to form each procedure name.
        /// </summary>
        static string proc = "proc_spo_lineas_";

        public HttpResponseMessage Get(string opc, string cod_grupo, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[3];
            parametros[0] = new SqlParameter("@opcion", opc);
            parametros[1] = new SqlParameter("@cod_grupo", cod_grupo);
            parametros[2] = new SqlParameter("@id_emp", id_emp);

            DataTable dt = bd.Select(proc + "consulta", parametros, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        public string Post(Linea linea)
        {
            try
            {
                SqlParameter[] parametros = new SqlParameter[7];
                parametros[0] = new SqlParameter("@cod_linea", linea.cod_linea);
                parametros[1] = new SqlParameter("@nom_linea", linea.nom_linea);
                parametros[2] = new SqlParameter("@cod_grupo", linea.cod_grupo);
                parametros[3] = new SqlParameter("@codusu", linea.codusu);
                parametros[4] = new SqlParameter("@id_emp", linea.id_emp);
                // nuevo_reg is passed through unchanged, and no id_obra is sent.
                parametros[5] = new SqlParameter("@nuevo_reg", linea.nuevo_reg);
                parametros[6] = new SqlParameter("@retorno", SqlDbType.Int);
                parametros[6].Direction = ParameterDirection.Output;

                bd.Update(proc + "actualizar", parametros, ref error);

                // A null or DBNull output becomes "" here rather than "0".
                string retorno = "" + parametros[6].Value;
                return retorno;
            }
            catch (Exception ex)
            {
                // Any exception becomes "0", which Importar does not count.
                return "0";
            }
        }
        public string Delete(string cod_linea, string id_emp)
        {
            SqlParameter[] parameters = new SqlParameter[3];
            parameters[0] = new SqlParameter("@cod_linea", cod_linea);
            parameters[1] = new SqlParameter("@id_emp", id_emp);
            // A Char output of length 7. A char value comes back padded with spaces, which is why
            // the result is trimmed below.
            parameters[2] = new SqlParameter("@cod_recurso", SqlDbType.Char, 7);
            parameters[2].Direction = ParameterDirection.Output;

            bd.Delete(proc + "eliminar", parameters, ref error);
            string retorno = "" + parameters[2].Value;
            // Returns the trimmed code, or "" when the procedure set nothing; no try wraps this
            // action.
            if (retorno.Trim() != "") return retorno.Trim();
            return "";
        }
        /// <summary>
        /// Counts Post results equal to "1"; e.g. four lineas answering "1", "1", "0" and "1"
        /// return 3. A null array is caught and returns 0.
        /// </summary>
        public int Importar(Linea[] lineas)
        {
            int i = 0;
            try
            {
                for (int k = 0; k < lineas.Length; k++)
                {
                    Linea linea = lineas[k];
                    string rta = Post(linea);
                    if (rta == "1") i++;
                }
                return i;
            }
            catch (Exception ex)
            {
                return i;
            }
        }
    }
}
