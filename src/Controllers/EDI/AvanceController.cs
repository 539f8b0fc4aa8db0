/*
 * Exposes two read-only actions that bind request values to stored-procedure parameters and return
 * the resulting DataTable with status 200. Both use the same ConexionBD instance and pass a static
 * error field by ref.
 */
using Edificar10.BD;
using Edificar10.Models.EDI;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Edificar10.Controllers.EDI
{
    public class AvanceController : ApiController
    {
        //Variables globales 
        static string error = "";
        /// <summary>
        /// Suffixes such as "consulta" and "consultas" are appended to this prefix to choose the
        /// stored procedure.
        /// </summary>
        static string proc = "proc_edi_avance_";
        public ConexionBD bd = new ConexionBD();

        public HttpResponseMessage Get(string id)
        {
            SqlParameter[] param =

            {

                  new SqlParameter("@id_emp",id)

             };
            DataTable datos = bd.Select(proc + "consulta", param, ref error);
             
            return Request.CreateResponse(HttpStatusCode.OK, datos);
        }

        /// <summary>
        /// id_obra and id_emp are bound as ints, so a non-numeric query value fails binding before
        /// the procedure is called.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Consultas(string opcion, string auxiliar, int id_obra, int id_emp)
        {
            SqlParameter[] param =
            {
                
                  new SqlParameter("@opc",opcion),
                  new SqlParameter("@auxiliar",auxiliar),
                  
                   new SqlParameter("@id_obra",id_obra),
                   new SqlParameter("@id_emp",id_emp)

             };
            DataTable datos = bd.Select(proc + "consultas", param, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, datos);
        }
    }
}
