/*
 * Lists the fases of an empresa and saves a fase for an obra, using stored procedures named from
 * the "proc_spo_fases_" prefix.
 */
using Edificar10.BD;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Edificar10.Controllers.SPO
{
    public class FaseController : ApiController
    {
        private static string error = "";
        private static string proc = "proc_spo_fases_";
        public ConexionBD bd = new ConexionBD();
        public HttpResponseMessage Get(string id_emp)
        {
            SqlParameter[] p = new SqlParameter[1];
            p[0] = new SqlParameter("@id_emp", id_emp);
            DataTable tabla = bd.Select(proc + "consulta", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, tabla);
        }

        public string Post(string cod_fase, string nom_fase, string codusu, string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] p = new SqlParameter[5];
                p[0] = new SqlParameter("@cod_fase", cod_fase);
                p[1] = new SqlParameter("@nom_fase", nom_fase);
                p[2] = new SqlParameter("@codusu", codusu);
                p[3] = new SqlParameter("@id_obra", id_obra);
                p[4] = new SqlParameter("@id_emp", id_emp);
                bd.Update(proc + "actualizar", p, ref error);
                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }
    }
}
