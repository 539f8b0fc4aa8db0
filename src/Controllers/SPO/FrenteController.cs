/*
 * Exposes the frentes of an obra and company over ASP.NET Web API. Each action maps its arguments,
 * or the fields of a posted Frente, onto a SqlParameter array and passes it to the ConexionBD
 * instance in bd, with a procedure name built from proc. Get returns the selected DataTable with
 * status 200. Post, Delete and Clonar read an integer @retorno output back after the call and
 * return it as text. Every action passes the same static error string by ref.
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
    public class FrenteController : ApiController
    {
        public ConexionBD bd = new ConexionBD();

        /// <summary>
        /// Static and therefore shared by all requests of this controller; each call to bd receives
        /// it by ref.
        /// </summary>
        static string error = "";
        /// <summary>
        /// Combined with select, actualizar, eliminar or clonar to name the procedure that each
        /// action runs.
        /// </summary>
        static string proc = "proc_spo_frentes_";

        public HttpResponseMessage Get(string id_obra, string id_emp)
        {
            SqlParameter[] parametros = new SqlParameter[2];
            parametros[0] = new SqlParameter("@id_obra", id_obra);
            parametros[1] = new SqlParameter("@id_emp", id_emp);

            DataTable dt = bd.Select(proc + "select", parametros, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        /// <summary>
        /// The ActionName lets routes that choose by action name reach this method, in addition to
        /// the verb match its name gives.
        /// </summary>
        [ActionName("Post")]
        public string Post(Frente frente)
        {
            try
            {
                // Slots 0 to 11 carry the Frente fields, including three canfre values and three
                // area values. Slot 12 is the output the procedure fills.
                SqlParameter[] parametros = new SqlParameter[13];
                parametros[0] = new SqlParameter("@cod_frente", frente.cod_frente);
                parametros[1] = new SqlParameter("@nom_frente", frente.nom_frente);
                parametros[2] = new SqlParameter("@canfre", frente.canfre);
                parametros[3] = new SqlParameter("@canfre2", frente.canfre2);
                parametros[4] = new SqlParameter("@canfre3", frente.canfre3);
                parametros[5] = new SqlParameter("@area", frente.area);
                parametros[6] = new SqlParameter("@area2", frente.area2);
                parametros[7] = new SqlParameter("@area3", frente.area3);
                parametros[8] = new SqlParameter("@codusu", frente.codusu);
                parametros[9] = new SqlParameter("@id_frente", frente.id_frente);
                parametros[10] = new SqlParameter("@id_obra", frente.id_obra);
                parametros[11] = new SqlParameter("@id_emp", frente.id_emp);
                parametros[12] = new SqlParameter("@retorno", SqlDbType.Int);
                parametros[12].Direction = ParameterDirection.Output;

                bd.Update(proc + "actualizar", parametros, ref error);

                // An unset or DBNull @retorno becomes "" through the concatenation.
                string retorno = "" + parametros[12].Value;
                return retorno;
            }
            catch (Exception ex)
            {
                // Any exception, including one caused by a null frente argument, is reported as
                // "0".
                return "0";
            }
        }
        public string Delete(string id_frente, string id_obra, string id_emp, string codusu, string opcion)
        {
            SqlParameter[] parametros = new SqlParameter[6];
            parametros[0] = new SqlParameter("@id_frente", id_frente);
            parametros[1] = new SqlParameter("@id_obra", id_obra);
            parametros[2] = new SqlParameter("@id_emp", id_emp);
            parametros[3] = new SqlParameter("@codusu", codusu);
            parametros[4] = new SqlParameter("@opcion", opcion);
            // Unlike Post, this action has no try, so a failing call throws to Web API.
            parametros[5] = new SqlParameter("@retorno", SqlDbType.Int);
            parametros[5].Direction = ParameterDirection.Output;

            bd.Delete(proc + "eliminar", parametros, ref error);
            string retorno = "" + parametros[5].Value;
            // Returns the trimmed text of the output, or "" when the output is null or blank; e.g.
            // an output of 1 returns "1".
            if (retorno.Trim() != "") return retorno.Trim();
            return "";
        }

        [HttpPost, HttpGet, ActionName("Clonar")]
        public string Clonar(Frente frente)
        {
            SqlParameter[] parametros = new SqlParameter[13];
            parametros[0] = new SqlParameter("@cod_frenteD", frente.cod_frente);
            parametros[1] = new SqlParameter("@nom_frenteD", frente.nom_frente);
            parametros[2] = new SqlParameter("@codusu", frente.codusu);
            parametros[3] = new SqlParameter("@id_frente", frente.id_frente);
            parametros[4] = new SqlParameter("@id_obra", frente.id_obra);
            parametros[5] = new SqlParameter("@id_emp", frente.id_emp);
            parametros[6] = new SqlParameter("@retorno", SqlDbType.Int);
            parametros[6].Direction = ParameterDirection.Output;

            bd.Update(proc + "clonar", parametros, ref error);

            // Returns @retorno as text, or "" when it is unset; no try wraps this call.
            string retorno = "" + parametros[6].Value;
            return retorno;
        }
    }
}
