/*
 * Lists and maintains the incidencias of an empresa through procedures prefixed
 * "proc_spo_incidencias_". Saves and deletes report their outcome through an integer @retorno
 * output, which goes back to the caller as trimmed text.
 */
using Edificar10.BD;
using Edificar10.Controllers.EDI;
using Edificar10.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Web.Http;
namespace Edificar10.Controllers.SPO
{
    public class IncidenciaController : ApiController
    {
        private static string error = "";
        private static string proc = "proc_spo_incidencias_";
        public ConexionBD bd = new ConexionBD();
        public HttpResponseMessage Get(string id)
        {
            SqlParameter[] p = new SqlParameter[1];
            p[0] = new SqlParameter("@id_emp", id);
            DataTable tabla = bd.Select(proc + "consulta", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, tabla);
        }
        public string Post(Incidencia Inc)
        {
            try
            {
                SqlParameter[] p = new SqlParameter[6];
                p[0] = new SqlParameter("@codinc", Inc.codinc);
                p[1] = new SqlParameter("@nominc", Inc.nominc);
                p[2] = new SqlParameter("@codusu", Inc.codusu);
                p[3] = new SqlParameter("@id_emp", Inc.id_emp);
                p[4] = new SqlParameter("@nuevo_reg", Inc.nuevo_reg);
                p[5] = new SqlParameter("@retorno", SqlDbType.Int);
                p[5].Direction = ParameterDirection.Output;
                bd.Update(proc + "actualizar", p, ref error);
                // The check and the final return together amount to returning the trimmed text. An
                // Int output reads as its number (for example, 2 becomes "2"), or as "" when no
                // value was set. A caught exception gives "0".
                string result = p[5].Value+"";
                if (result.Trim() != "")
                {
                    return result.Trim();
                }
                return "";
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }
        public string Delete(string codinc,string id_emp)
        {
            SqlParameter[] p = new SqlParameter[3];
            p[0] = new SqlParameter("@codinc", codinc);
            p[1] = new SqlParameter("@id_emp", id_emp);
            p[2] = new SqlParameter("@retorno", SqlDbType.Int);
            p[2].Direction = ParameterDirection.Output;
            bd.Delete(proc + "eliminar", p, ref error);
            string retorno = p[2].Value + "";
            if (retorno.Trim() != "")
            {
                return retorno.Trim();
            }
            return "";
        }
    }
}
