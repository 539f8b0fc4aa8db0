/*
 * Saves a moneda for an obra and empresa by sending its code, description, type, rate, user and
 * the current server time to the "proc_spo_monedas_actualizar" procedure. It returns "" when the
 * call finishes and "0" on any exception.
 */
using Edificar10.BD;
using Edificar10.Models;
using System;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Http;
namespace Edificar10.Controllers.SPO
{
    public class MonedaController : ApiController
    {
        private static string error = "";
        private static string proc = "proc_spo_monedas_";
        public ConexionBD bd = new ConexionBD();
        public string Post(string codigo, string descripcion,
            string tipo, string tasa, string codusu, string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] p = new SqlParameter[8];
                p[0] = new SqlParameter("@codigo", codigo);
                p[1] = new SqlParameter("@descripcion", descripcion);
                p[2] = new SqlParameter("@tipo", tipo);
                // tasa arrives as a string and is passed as a string parameter, so any conversion
                // to a numeric rate is left to SQL Server's handling of that text.
                p[3] = new SqlParameter("@tasa",tasa);
                p[4] = new SqlParameter("@codusu", codusu);
                p[5] = new SqlParameter("@fecact", DateTime.Now);
                p[6] = new SqlParameter("@id_obra", id_obra);
                p[7] = new SqlParameter("@id_emp", id_emp);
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
