/*
 * Runs three stored procedures for an obra and empresa, "actualizar", "capitulos" and "proyectado"
 * under the "proc_spo_flujos_" prefix, each through bd.Delete and each returning an empty string.
 */
using Edificar10.BD;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Http;
namespace Edificar10.Controllers.SPO
{
    public class FlujosController : ApiController
    {
        private static string error = "";
        private static string proc = "proc_spo_flujos_";
        public ConexionBD bd = new ConexionBD();
        /// <summary>
        /// Nothing is read back from the procedure and no exception is caught, so a failure reaches
        /// the caller as an exception rather than a status string. Capitulos and Proyectado behave
        /// the same way.
        /// </summary>
        public string Actualizar(string id_obra, string id_emp)
        {
            SqlParameter[] p = new SqlParameter[2];
            p[0] = new SqlParameter("@id_obra", id_obra);
            p[1] = new SqlParameter("@id_emp", id_emp);
            bd.Delete(proc + "actualizar", p, ref error);
            return "";
        }
        public string Capitulos(string id_obra, string id_emp)
        {
            SqlParameter[] p = new SqlParameter[2];
            p[0] = new SqlParameter("@id_obra", id_obra);
            p[1] = new SqlParameter("@id_emp", id_emp);
            bd.Delete(proc + "capitulos", p, ref error);
            return "";
        }

        public string Proyectado(string id_obra, string id_emp)
        {
            SqlParameter[] p = new SqlParameter[2];
            p[0] = new SqlParameter("@id_obra", id_obra);
            p[1] = new SqlParameter("@id_emp", id_emp);
            bd.Delete(proc + "proyectado", p, ref error);
            return "";
        }
    }
}
