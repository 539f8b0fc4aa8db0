/*
 * Lists, saves, deletes and copies empresa records through stored procedures prefixed
 * "proc_edi_empresas_", returning each procedure's integer @retorno output as text. Saving a new
 * empresa (id_emp 0) also creates its first centro, code "000" named "BASE DE DATOS", through the
 * CentroController held in CC. That centro uses the id returned by the save, so the save must
 * finish first. Errors while saving become "0"; Delete and ActualizarEmpresa have no catch.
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
    public class EmpresaController : ApiController
    {
        private static string error = "";
        private static string proc = "proc_edi_empresas_";
        /// <summary>
        /// Built with each EmpresaController and used only to post the default centro of a new
        /// empresa, called directly as a method rather than through HTTP.
        /// </summary>
        public CentroController CC = new CentroController();
        public ConexionBD bd = new ConexionBD();
        public HttpResponseMessage Get()
        {
            // No parameters are sent, so the result is not narrowed to any empresa; every row the
            // procedure returns goes back with status 200.
            DataTable tabla = bd.Select(proc + "select",null, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, tabla);
        }
        public string Post(Empresa empresa)
        {
            try
            {
                // An id_unica of 0 falls back to the empresa's own id_emp. For example, id_emp 7
                // with id_unica 0 sends @id_unica 7. For a new empresa both are 0, so @id_unica is
                // 0 too.
                if (empresa.id_unica == 0)
                {
                    empresa.id_unica = empresa.id_emp;
                }
                // The array length must match the slots filled below: 68 inputs at indexes 0–67
                // plus the output at 68. Adding a field means growing the size and moving
                // @retorno's index, which the read after the call also uses.
                SqlParameter[] p = new SqlParameter[69];
                p[0] = new SqlParameter("@codcon", empresa.codcon);
                p[1] = new SqlParameter("@nomemp", empresa.nomemp);
                p[2] = new SqlParameter("@nitemp", empresa.nitemp);
                p[3] = new SqlParameter("@diremp", empresa.diremp);
                p[4] = new SqlParameter("@ciuemp", empresa.ciuemp);
                p[5] = new SqlParameter("@telemp", empresa.telemp);
                p[6] = new SqlParameter("@faxemp", empresa.faxemp);
                p[7] = new SqlParameter("@repemp", empresa.repemp);
                p[8] = new SqlParameter("@agrupa", empresa.agrupa);
                p[9] = new SqlParameter("@agrupa2", empresa.agrupa2);
                p[10] = new SqlParameter("@agrupa3", empresa.agrupa3);
                p[11] = new SqlParameter("@grancon", empresa.grancon);
                p[12] = new SqlParameter("@regcom", empresa.regcom);
                p[13] = new SqlParameter("@abrcon", empresa.abrcon);
                p[14] = new SqlParameter("@chk1", empresa.chk1);
                p[15] = new SqlParameter("@chk2", empresa.chk2);
                p[16] = new SqlParameter("@chk3", empresa.chk3);
                p[17] = new SqlParameter("@chk4", empresa.chk4);
                p[18] = new SqlParameter("@chk5", empresa.chk5);
                p[19] = new SqlParameter("@chk6", empresa.chk6);
                p[20] = new SqlParameter("@chk7", empresa.chk7);
                p[21] = new SqlParameter("@chk8", empresa.chk8);
                p[22] = new SqlParameter("@chk9", empresa.chk9);
                p[23] = new SqlParameter("@chk10", empresa.chk10);
                p[24] = new SqlParameter("@chk11", empresa.chk11);
                p[25] = new SqlParameter("@chk12", empresa.chk12);
                p[26] = new SqlParameter("@chk13", empresa.chk13);
                p[27] = new SqlParameter("@chk14", empresa.chk14);
                p[28] = new SqlParameter("@chk16", empresa.chk16);
                p[29] = new SqlParameter("@chk17", empresa.chk17);
                p[30] = new SqlParameter("@chk18", empresa.chk18);
                p[31] = new SqlParameter("@intervento", empresa.intervento);
                p[32] = new SqlParameter("@conttop", empresa.conttop);
                p[33] = new SqlParameter("@ivareg", empresa.ivareg);
                p[34] = new SqlParameter("@ivasim", empresa.ivasim);
                p[35] = new SqlParameter("@ivamat", empresa.ivamat);
                p[36] = new SqlParameter("@salmin", empresa.salmin);
                p[37] = new SqlParameter("@rango", empresa.rango);
                p[38] = new SqlParameter("@rango2", empresa.rango2);
                p[39] = new SqlParameter("@inicial", empresa.inicial);
                p[40] = new SqlParameter("@final", empresa.final);
                p[41] = new SqlParameter("@dias", empresa.dias);
                p[42] = new SqlParameter("@dias2", empresa.dias2);
                p[43] = new SqlParameter("@cguno", empresa.cguno);
                p[44] = new SqlParameter("@concg1", empresa.concg1);
                p[45] = new SqlParameter("@concg2", empresa.concg2);
                p[46] = new SqlParameter("@concg3", empresa.concg3);
                p[47] = new SqlParameter("@rutacg", empresa.rutacg);
                p[48] = new SqlParameter("@rutaco", empresa.rutaco);
                p[49] = new SqlParameter("@rutasp", empresa.rutasp);
                p[50] = new SqlParameter("@rutavi", empresa.rutavi);
                p[51] = new SqlParameter("@rutasave", empresa.rutasave);
                p[52] = new SqlParameter("@rutaminuta", empresa.rutaminuta);
                p[53] = new SqlParameter("@rutafact", empresa.rutafact);
                p[54] = new SqlParameter("@rutaadjunto", empresa.rutaadjunto);
                p[55] = new SqlParameter("@rutaplexos", empresa.rutaplexos);
                p[56] = new SqlParameter("@rutadatax", empresa.rutadatax);
                p[57] = new SqlParameter("@logo", empresa.logo);
                p[58] = new SqlParameter("@unica", empresa.unica);
                p[59] = new SqlParameter("@asociada", empresa.asociada);
                p[60] = new SqlParameter("@moneda", empresa.moneda);
                p[61] = new SqlParameter("@trm", empresa.trm);
                p[62] = new SqlParameter("@codemp2", empresa.codemp2);
                p[63] = new SqlParameter("@zona", empresa.zona);
                p[64] = new SqlParameter("@ciudad", empresa.ciudad);
                p[65] = new SqlParameter("@chk19", empresa.chk19);
                p[66] = new SqlParameter("@id_emp", empresa.id_emp);
                p[67] = new SqlParameter("@id_unica", empresa.id_unica);
                p[68] = new SqlParameter("@retorno", SqlDbType.Int);
                p[68].Direction = ParameterDirection.Output;
                bd.Update(proc + "actualizar", p, ref error);
                // Concatenating with "" turns the output into text, and a null or DBNull value
                // becomes "". For a new empresa, int.Parse would reject "", and the catch would
                // then return "0".
                string res = p[68].Value+"";
                // Decided by the id sent in, not by the result, so only requests with id_emp 0
                // create the centro. For example, a result of "15" gives the centro id_emp 15 and
                // fecpro the current server time as text.
                if (empresa.id_emp == 0)
                {
                    Centro c = new Centro();
                    c.cod_obra = "000";
                    c.nom_obra = "BASE DE DATOS";
                    c.id_emp =int.Parse(res);
                    c.fecpro = DateTime.Now.ToString();
                    // The centro post's own result is ignored. If it throws, the caller gets "0"
                    // even though bd.Update has already run.
                    this.CC.Post(c);
                }
                return res;
            }
            catch (Exception e)
            {
                return "0";
            }
        }
        public string Delete(string id_emp)
        {
            SqlParameter[] p = new SqlParameter[2];
            p[0] = new SqlParameter("@id_emp", id_emp);
            p[1] = new SqlParameter("@retorno", SqlDbType.Int);
            p[1].Direction = ParameterDirection.Output;
            bd.Delete(proc + "delete", p, ref error);
            string res = p[1].Value+"";
            return res;
        }

        [AcceptVerbs("DELETE")]
        [ActionName("ActualizarEmpresa")]
        public string ActualizarEmpresa(string id_emp, string codusu)
        {
            SqlParameter[] p = new SqlParameter[3];
            p[0] = new SqlParameter("@id_empD", id_emp);
            p[1] = new SqlParameter("@codusu", codusu);
            p[2] = new SqlParameter("@retorno", SqlDbType.Int);
            p[2].Direction = ParameterDirection.Output;
            bd.Delete(proc + "copiar", p, ref error);
            string res = p[2].Value + "";
            return res;
        }
    }
}
