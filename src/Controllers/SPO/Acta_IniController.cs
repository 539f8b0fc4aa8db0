/*
 * Saves one acta de iniciación row by passing sixteen query-string values, all as text, to the
 * stored procedure named by the proc prefix plus "actualizar". The action returns an empty string
 * once the database call finishes and "0" if any exception is thrown, so a caller can tell whether
 * the call completed but gets nothing back from the procedure.
 */
using Edificar10.Models;
using Edificar10.BD;
using System;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web;
using System.Web.Http;


namespace Edificar10.Controllers.SPO
{
    public class Acta_IniController : ApiController
    {
        /// <summary>
        /// Data-access helper used for the single procedure call; each controller instance creates
        /// its own.
        /// </summary>
        public ConexionBD bd = new ConexionBD();        

        private static string error = "";
        /// <summary>
        /// Procedure names are this prefix plus a suffix, so the call below runs
        /// proc_spo_actas_iniciacion_actualizar.
        /// </summary>
        private static string proc = "proc_spo_actas_iniciacion_";                

        public string Post(string codigo, string descripcion, string fecini, string fecfin, string chkfecini, string chkfecfin, string duracion, string responsable, string avance,
            string completado, string observacion, string sci, string scc, string sic, string id_obra, string id_emp)
        {
            try
            {
               

                // Every argument is bound as a string value, so dates, flags and numbers reach the
                // procedure as text.
                SqlParameter[] paramOut = new SqlParameter[16];

                paramOut[0] = new SqlParameter("@codigo", codigo);
                paramOut[1] = new SqlParameter("@descripcion", descripcion);
                paramOut[2] = new SqlParameter("@fecini", fecini);
                paramOut[3] = new SqlParameter("@fecfin", fecfin);
                paramOut[4] = new SqlParameter("@chkfecini", chkfecini);
                paramOut[5] = new SqlParameter("@chkfecfin", chkfecfin);
                paramOut[6] = new SqlParameter("@duracion", duracion);
                paramOut[7] = new SqlParameter("@responsable", responsable);
                paramOut[8] = new SqlParameter("@avance", avance);
                paramOut[9] = new SqlParameter("@completado", completado);
                paramOut[10] = new SqlParameter("@observacion", observacion);
                paramOut[11] = new SqlParameter("@sci", sci);
                paramOut[12] = new SqlParameter("@scc", scc);
                paramOut[13] = new SqlParameter("@sic", sic);
                paramOut[14] = new SqlParameter("@id_obra", id_obra);
                paramOut[15] = new SqlParameter("@id_emp", id_emp);                

                bd.Update(proc + "actualizar", paramOut, ref error);
                
                return "";
            }
            catch (Exception e)
            {

                return "0";
            }
        }
    }
}
