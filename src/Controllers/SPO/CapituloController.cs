/*
 * Exposes the capitulos of an obra and company over ASP.NET Web API. Each action copies its
 * arguments, or the fields of a posted Capitulo, into a SqlParameter array and passes it to the
 * ConexionBD instance in bd, with a procedure name built from the prefix in proc. Get returns the
 * selected DataTable with status 200. Post, Delete and ClonarCapitulo read an integer @retorno
 * output back and return it as text, while Prefijo and CopiarCapitulosBD return an empty string
 * once their call finishes. Importar sends each element through Post, so single and batch writes
 * share one path.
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
    public class CapituloController : ApiController
    {
        /// <summary>
        /// Created with each controller instance, and every action sends its procedure call through
        /// it.
        /// </summary>
        public ConexionBD bd = new ConexionBD();

        /// <summary>
        /// Static, so one string is shared by all instances and requests of this controller, and
        /// each action passes it to bd by ref.
        /// </summary>
        static string error = "";
        /// <summary>
        /// Joined to a suffix per action, e.g. proc + "select" gives proc_spo_capitulos_select.
        /// </summary>
        static string proc = "proc_spo_capitulos_";

        public HttpResponseMessage Get(string id_obra, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[2];
            parametros[0] = new SqlParameter("@id_obra", id_obra);
            parametros[1] = new SqlParameter("@id_emp", id_emp);

            // The DataTable goes back unchanged with status 200, and the error string does not
            // affect the response.
            DataTable dt = bd.Select(proc + "select", parametros, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        public string Post(Capitulo capitulo)
        {
            try
            {
                SqlParameter[] parametros = new SqlParameter[8];
                parametros[0] = new SqlParameter("@cod_capitulo", capitulo.cod_capitulo);
                parametros[1] = new SqlParameter("@nom_capitulo", capitulo.nom_capitulo);
                parametros[2] = new SqlParameter("@tipo", capitulo.tipo);
                parametros[3] = new SqlParameter("@codusu", capitulo.codusu);
                parametros[4] = new SqlParameter("@id_capitulo", capitulo.id_capitulo);
                parametros[5] = new SqlParameter("@id_obra", capitulo.id_obra);
                parametros[6] = new SqlParameter("@id_emp", capitulo.id_emp);
                // Declared as an Int output with no input value, so only the procedure sets it,
                // and it is read once bd.Update returns.
                parametros[7] = new SqlParameter("@retorno", SqlDbType.Int);
                parametros[7].Direction = ParameterDirection.Output;

                bd.Update(proc + "actualizar", parametros, ref error);

                // Concatenating with "" turns a null or DBNull output into an empty string instead
                // of throwing, so an unset @retorno yields "" rather than "0".
                string retorno = "" + parametros[7].Value;
                return retorno;
            }
            catch (Exception ex)
            {
                // An exception while building the parameters or during the call becomes "0", a
                // result that Importar does not count; ex is not inspected.
                return "0";
            }
        }
        public string Delete(string id_capitulo, string opcion, string id_obra, string id_emp)
        {
            SqlParameter[] parameters = new SqlParameter[5];
            parameters[0] = new SqlParameter("@id_capitulo", id_capitulo);
            parameters[1] = new SqlParameter("@id_obra", id_obra);
            parameters[2] = new SqlParameter("@id_emp", id_emp);
            parameters[3] = new SqlParameter("@opcion", opcion);
            // No try wraps this action, so an exception from bd.Delete reaches Web API instead of
            // becoming "0".
            parameters[4] = new SqlParameter("@retorno", SqlDbType.Int);
            parameters[4].Direction = ParameterDirection.Output;

            bd.Delete(proc + "eliminar", parameters, ref error);
            string retorno = "" + parameters[4].Value;
            return retorno;
        }

        /// <summary>
        /// Accepts GET and POST under the action name Prefijo and answers "" whatever the procedure
        /// does.
        /// </summary>
        [HttpPost, HttpGet, ActionName("Prefijo")]
        public string Prefijo(string opcion, string id_obra, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[3];
            parametros[0] = new SqlParameter("@opcion", opcion);
            parametros[1] = new SqlParameter("@id_obra", id_obra);
            parametros[2] = new SqlParameter("@id_emp", id_emp);

            bd.Update(proc + "prefijo", parametros, ref error);
            return "";
        }

        /// <summary>
        /// Accepts GET and POST under CopiarCapitulosBD and sends only the obra and company to the
        /// copiarBD procedure.
        /// </summary>
        [HttpPost, HttpGet, ActionName("CopiarCapitulosBD")]
        public string CopiarCapitulosBD(string id_obra, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[2];
            parametros[0] = new SqlParameter("@id_obra", id_obra);
            parametros[1] = new SqlParameter("@id_emp", id_emp);

            bd.Update(proc + "copiarBD", parametros, ref error);
            return "";
        }

        [HttpPost, HttpGet, ActionName("ClonarCapitulo")]
        public string ClonarCapitulo(Capitulo capitulo)
        {
            SqlParameter[] parametros = new SqlParameter[8];            
            parametros[0] = new SqlParameter("@id_capitulo", capitulo.id_capitulo);
            parametros[1] = new SqlParameter("@cod_capituloD", capitulo.cod_capituloD);
            parametros[2] = new SqlParameter("@nom_capituloD", capitulo.nom_capituloD);
            parametros[3] = new SqlParameter("@id_frenteO", capitulo.id_frenteO);
            parametros[4] = new SqlParameter("@id_frenteD", capitulo.id_frenteD);
            parametros[5] = new SqlParameter("@id_obra", capitulo.id_obra);
            parametros[6] = new SqlParameter("@id_emp", capitulo.id_emp);
            parametros[7] = new SqlParameter("@retorno", SqlDbType.Int);
            parametros[7].Direction = ParameterDirection.Output;            

            bd.Update(proc + "clonar", parametros, ref error);
            
            string retorno = "" + parametros[7].Value;
            return retorno;
        }

        /// <summary>
        /// Posts each capitulo in array order and returns how many answered exactly "1"; e.g.
        /// results "1", "0" and "" give 1. Post catches its own exceptions, so a null element only
        /// adds a "0". The catch here is reached when capitulos itself is null, and then 0 is
        /// returned.
        /// </summary>
        public int Importar(Capitulo[] capitulos)
        {
            int i = 0;
            try
            {
                for (int k = 0; k < capitulos.Length; k++)
                {
                    Capitulo capitulo = capitulos[k];
                    string rta = Post(capitulo);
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
