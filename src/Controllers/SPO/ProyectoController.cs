/*
 * Lists, saves and deletes the proyectos of an empresa using procedures prefixed
 * "proc_edi_proyectos_". The save returns the procedure's integer @retorno as text, or "0" when an
 * exception is caught. The delete instead returns a three-character @cod_obra output, trimmed.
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
    public class ProyectoController : ApiController
    {
        private static string error = "";
        private static string proc = "proc_edi_proyectos_";
        public ConexionBD bd = new ConexionBD();
        public HttpResponseMessage Get(string id_emp)
        {
            SqlParameter[] p = new SqlParameter[1];
            p[0] = new SqlParameter("@id_emp", id_emp);
            DataTable tabla = bd.Select(proc + "consulta", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, tabla);
        }
        public string Post(Proyecto proyecto)
        {
            try
            {
                SqlParameter[] p = new SqlParameter[9];
                p[0] = new SqlParameter("@cod_proyecto", proyecto.cod_proyecto);
                p[1] = new SqlParameter("@nom_proyecto", proyecto.nom_proyecto);
                p[2] = new SqlParameter("@logo", proyecto.logo);
                p[3] = new SqlParameter("@tipo", proyecto.tipo);
                p[4] = new SqlParameter("@codusu", proyecto.codusu);
                p[5] = new SqlParameter("@fecact", DateTime.Now);
                p[6] = new SqlParameter("@id_proyecto", proyecto.id_proyecto);
                p[7] = new SqlParameter("@id_emp", proyecto.id_emp);
                p[8] = new SqlParameter("@retorno", SqlDbType.Int);
                p[8].Direction = ParameterDirection.Output;
                bd.Update(proc + "actualizar", p, ref error);
                // An unset output becomes ""; otherwise the number comes back as text, for example
                // 42 becomes "42".
                string result = p[8].Value + "";
                return result;
            }
            catch (Exception e)
            {
                return "0";
            }
        }

        public string Delete(string id_proyecto, string id_emp)
        {
            SqlParameter[] p = new SqlParameter[3];
            p[0] = new SqlParameter("@id_proyecto", id_proyecto);
            p[1] = new SqlParameter("@id_emp", id_emp);
            // Declared Char with size 3, so the value comes back at most three characters long and
            // space-padded, and the final Trim removes the padding (for example, "12 " is returned
            // as "12"). A DBNull output yields "".
            p[2] = new SqlParameter("@cod_obra", SqlDbType.Char, 3);
            p[2].Direction = ParameterDirection.Output;
            bd.Delete(proc + "eliminar", p, ref error);
            string res = p[2].Value + "";
            return res.Trim();
        }
    }
}
