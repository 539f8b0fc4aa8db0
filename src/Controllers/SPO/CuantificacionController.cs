/*
 * Reads and recalculates quantification data for one obra of one empresa. Each action runs a
 * stored procedure whose name is the "proc_spo_cuantificacion_" prefix plus a suffix. Recalcular
 * chains the steps: it first runs one of the two price procedures, chosen by opc, and runs the
 * "det" procedure only if that step did not return "0". The price methods turn exceptions into the
 * string "0", which is how Recalcular detects a failure and answers with HTTP 500 instead of going
 * on.
 */
using Edificar10.BD;
using Edificar10.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Web.Http;
namespace Edificar10.Controllers.SPO
{
    public class CuantificacionController : ApiController
    {
        private static string error = "";
        private static string proc = "proc_spo_cuantificacion_";
        public ConexionBD bd = new ConexionBD();
        /// <summary>
        /// Returns the rows of the "consulta" procedure for the obra and empresa, serialized as the
        /// body of a 200 response.
        /// </summary>
        public HttpResponseMessage Get(string id_obra, string id_emp)
        {
            SqlParameter[] p = new SqlParameter[2];
            p[0] = new SqlParameter("@id_obra", id_obra);
            p[1] = new SqlParameter("@id_emp", id_emp);
            DataTable tabla = bd.Select(proc + "consulta", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, tabla);
        }

        [AcceptVerbs("GET")]
        [ActionName("Recalcular")]
        public void Recalcular(string id_obra, string id_emp, int opc)
        {
            // Only opc equal to 1 takes the "precios" path; every other value, including 0 and
            // negatives, runs "precios2". For example, opc=1 runs precios and opc=3 runs precios2.
            if (opc == 1)
            {
                if (Cuantificacion_Precios(id_obra, id_emp) == "0") throw new HttpResponseException(HttpStatusCode.InternalServerError);
            }
            else
            {
                if (Cuantificacion_Precios2(id_obra, id_emp) == "0") throw new HttpResponseException(HttpStatusCode.InternalServerError);
            }
            // Reached only after the chosen price procedure has returned without "0", so "det"
            // runs on recalculated prices. An exception here is rethrown unchanged to Web API.
            try
            {
                SqlParameter[] p = new SqlParameter[2];
                p[0] = new SqlParameter("@id_obra", id_obra);
                p[1] = new SqlParameter("@id_emp", id_emp);
                bd.Update(proc + "det", p, ref error);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [AcceptVerbs("POST")]
        [ActionName("Cuantificacion_Precios")]
        public string Cuantificacion_Precios(string id_obra, string id_emp)
        {
            // Also exposed as its own POST action. An empty string means success and "0" means an
            // exception was caught, which is the value Recalcular tests.
            try
            {
                SqlParameter[] p = new SqlParameter[2];
                p[0] = new SqlParameter("@id_obra", id_obra);
                p[1] = new SqlParameter("@id_emp", id_emp);
                bd.Update(proc + "precios", p, ref error);
                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }
        [AcceptVerbs("POST")]
        [ActionName("Cuantificacion_Precios2")]
        public string Cuantificacion_Precios2(string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] p = new SqlParameter[2];
                p[0] = new SqlParameter("@id_obra", id_obra);
                p[1] = new SqlParameter("@id_emp", id_emp);
                bd.Update(proc + "precios2", p, ref error);
                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }

        [AcceptVerbs("GET")]
        [ActionName("GetAnalisis")]
        public HttpResponseMessage GetAnalisis(string item, string id_obra, string id_emp)
        {
            SqlParameter[] p = new SqlParameter[3];
            p[0] = new SqlParameter("@item", item);
            p[1] = new SqlParameter("@id_obra", id_obra);
            p[2] = new SqlParameter("@id_emp", id_emp);
            DataTable tabla = bd.Select(proc + "analisis", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, tabla);
        }
    }
}
