/*
 * Saves a cuadrilla for an obra and empresa by passing its code, name, observation and user, plus
 * the current server time as @fecact, to the procedure named by the "proc_spo_cuadrillas_" prefix
 * plus "actualizar". The caller only gets a status string: empty when the call finishes, "0" when
 * any exception escapes.
 */
using Edificar10.BD;
using Edificar10.Models;
using System;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Http;

namespace Edificar10.Controllers.SPO
{
    public class CuadrillaController : ApiController
    {
        /// <summary>
        /// Static, so every instance of this controller shares it; bd.Update gets it by ref, so
        /// whatever it writes there stays visible to later calls.
        /// </summary>
        private static string error = "";
        private static string proc = "proc_spo_cuadrillas_";
        public ConexionBD bd = new ConexionBD();

        public string Post(string cod_cuadrilla, string nom_cuadrilla, string observacion,
            string codusu, string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] p = new SqlParameter[7];
                p[0] = new SqlParameter("@cod_cuadrilla", cod_cuadrilla);
                p[1] = new SqlParameter("@nom_cuadrilla", nom_cuadrilla);
                p[2] = new SqlParameter("@observacion", observacion);
                p[3] = new SqlParameter("@fecact", DateTime.Now);
                p[4] = new SqlParameter("@codusu", codusu);
                p[5] = new SqlParameter("@id_obra", id_obra);
                p[6] = new SqlParameter("@id_emp", id_emp);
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
