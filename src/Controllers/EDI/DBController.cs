/*
 * Fetches one permission string for a user and module through a stored procedure and returns it as
 * plain text.
 */
using Edificar10.BD;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Edificar10.Controllers.EDI
{
    public class DBController : ApiController
    {
        //Variables globales 
        static string error = "";
        static string proc = "proc_edi_db_";
        public ConexionBD bd = new ConexionBD();

        public string GetPermisos(string codusu, string codmod)
        {
            SqlParameter[] param =
            {
                  
                  new SqlParameter("@codusu",codusu),
                  new SqlParameter("@codmod",codmod),
             };
            DataTable datos = bd.Select(proc + "permisos", param, ref error);
            // Only the first column of the first row is used. When no row matches, five zero
            // characters are returned as the default.
            if (datos.Rows.Count > 0)
            {
                string permiso = datos.Rows[0][0].ToString();
                return permiso;
            }
            else
            {
                return "00000";
            }
        }
    }
}
