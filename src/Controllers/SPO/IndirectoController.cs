/*
 * Manages indirecto entries keyed by codnov and id_emp, the links between entries (novapl), and
 * per-work centro values, all through stored procedures named by the proc prefix plus a suffix.
 * Reads return the procedure's DataTable in a 200 response. Post replies with @retorno as text,
 * Delete with its trimmed output, AgregarDetalle with "1", and the other writes with "" on
 * success. Methods with a try/catch reply "0" on exception, while Delete, DeleteDetalle and
 * DeleteIndirectoCentro let exceptions from bd.Delete propagate.
 */
using Edificar10.Models;
using Edificar10.Models.SPO;
using Edificar10.BD;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;


namespace Edificar10.Controllers.SPO
{
    public class IndirectoController : ApiController
    {
        /// <summary>
        /// Data-access helper; output parameters are read back from the array after Update or
        /// Delete.
        /// </summary>
        public ConexionBD bd = new ConexionBD();

        /// <summary>
        /// Static and shared by all instances; passed by reference to every bd call.
        /// </summary>
        private static string error = "";
        /// <summary>
        /// Procedure name prefix, so "eliminar" gives proc_spo_indirectos_eliminar.
        /// </summary>
        private static string proc = "proc_spo_indirectos_";

        public HttpResponseMessage Get(string id)
        {
           
            // The route id is the company id: it is bound as @id_emp, so one call lists every
            // entry of that company.
            SqlParameter[] paramOut = new SqlParameter[1];
            paramOut[0] = new SqlParameter("@id_emp", id);

            DataTable table = bd.Select(proc + "consulta", paramOut, ref error);

            return Request.CreateResponse(HttpStatusCode.OK, table);            
           
        }

        // GET: api/Indirecto/GetDetalle?codnov=x&id_emp=x
        public HttpResponseMessage GetDetalle(string codnov, string id_emp)
        {
            // The detail rows of one entry come from det_consulta for the codnov and company pair.
            SqlParameter[] paramOut = new SqlParameter[2];
            paramOut[0] = new SqlParameter("@codnov", codnov);
            paramOut[1] = new SqlParameter("@id_emp", id_emp);

            DataTable table = bd.Select(proc + "det_consulta", paramOut, ref error);

            return Request.CreateResponse(HttpStatusCode.OK, table);

        }

        [AcceptVerbs("POST")]
        public string Post(Indirecto indirecto)
        {
            try
            {
                // nuevo_reg is passed to the procedure unchanged alongside the entry's fields. The
                // reply is @retorno as text, "" if unset and "0" on exception.
                SqlParameter[] paramOut = new SqlParameter[9];
                paramOut[0] = new SqlParameter("@codnov", indirecto.codnov);
                paramOut[1] = new SqlParameter("@nomnov", indirecto.nomnov);
                paramOut[2] = new SqlParameter("@tipnov", indirecto.tipnov);
                paramOut[3] = new SqlParameter("@valnov", indirecto.valnov);
                paramOut[4] = new SqlParameter("@forope", indirecto.forope);
                paramOut[5] = new SqlParameter("@codusu", indirecto.codusu);
                paramOut[6] = new SqlParameter("@id_emp", indirecto.id_emp);
                paramOut[7] = new SqlParameter("@nuevo_reg", indirecto.nuevo_reg);
                paramOut[8] = new SqlParameter("@retorno", SqlDbType.Int);
                paramOut[8].Direction = ParameterDirection.Output;
                bd.Update(proc + "actualizar", paramOut, ref error);                

                string respuesta = "" + paramOut[8].Value;

                return respuesta;
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        public string Delete(string codnov, string id_emp)
        {

            SqlParameter[] paramOut = new SqlParameter[3];
            paramOut[0] = new SqlParameter("@codnov", codnov);
            paramOut[1] = new SqlParameter("@id_emp", id_emp);
            paramOut[2] = new SqlParameter("@retorno", SqlDbType.Int);
            paramOut[2].Direction = ParameterDirection.Output;

            bd.Delete(proc + "eliminar", paramOut, ref error);
            // Concatenating with "" turns an unset output into "", which the check below returns
            // as "".
            string respuesta = "" + paramOut[2].Value;

            if (respuesta.Trim() != "")
            {
                return respuesta.Trim();
            }
            else
            {
                return "";
            }
        }

        [AcceptVerbs("POST")]
        [ActionName("AgregarDetalle")]
        public string AgregarDetalle(Indirecto indirecto)
        {
            try
            {
                // Links novapl to the entry codnov. Unlike the other writes, this replies "1" on
                // success, and "0" on exception.
                SqlParameter[] paramOut = new SqlParameter[4];
                paramOut[0] = new SqlParameter("@codnov", indirecto.codnov);
                paramOut[1] = new SqlParameter("@novapl", indirecto.novapl);
                paramOut[2] = new SqlParameter("@codusu", indirecto.codusu);
                paramOut[3] = new SqlParameter("@id_emp", indirecto.id_emp);

                bd.Update(proc + "det_actualizar", paramOut, ref error);

                return "1";
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        public string DeleteDetalle(string codnov, string novapl, string id_emp)
        {

            // Removes one codnov and novapl link. There is no try/catch, and the reply is always
            // "" when bd.Delete does not throw.
            SqlParameter[] paramOut = new SqlParameter[3];
            paramOut[0] = new SqlParameter("@codnov", codnov);
            paramOut[1] = new SqlParameter("@novapl", novapl);
            paramOut[2] = new SqlParameter("@id_emp", id_emp);

            bd.Delete(proc + "det_eliminar", paramOut, ref error);

            return "";
        }

        //Actualiza el porcentaje de un indirecto para todos los centros de costo
        public string Centro_Actualizar(Indirecto indirecto)
        {
            try
            {
               
                // Sends pornov with the user and work to centro_actualizar; the reply is "" on
                // completion and "0" on exception.
                SqlParameter[] paramOut = new SqlParameter[5];
                paramOut[0] = new SqlParameter("@codnov", indirecto.codnov);
                paramOut[1] = new SqlParameter("@pornov", indirecto.pornov);
                paramOut[2] = new SqlParameter("@codusu", indirecto.codusu);
                paramOut[3] = new SqlParameter("@id_obra", indirecto.id_obra);
                paramOut[4] = new SqlParameter("@id_emp", indirecto.id_emp);
               

                bd.Update(proc + "centro_actualizar", paramOut, ref error);

                return "";
            }
            catch (Exception e)
            {

                return "0";
            }
        }

        public string DeleteIndirectoCentro(string codnov, string id_obra, string id_emp)
        {

            // Removes the entry's centro data for one work and company. The reply is always ""
            // when bd.Delete does not throw, since no output parameter is read.
            SqlParameter[] paramOut = new SqlParameter[3];
            paramOut[0] = new SqlParameter("@codnov", codnov);
            paramOut[1] = new SqlParameter("@id_obra", id_obra);
            paramOut[2] = new SqlParameter("@id_emp", id_emp);
            

            bd.Delete(proc + "centro_eliminar", paramOut, ref error);            

            return "";
        }

        //Actualiza el detalle de un centro de costo
        public string Centro_Det_Actualizar(string codnov, string codigo, string nombre, string unidad,
            string cantidad, string disp, string valor, string porcentaje,
            string factor, string codusu, string id_obra, string id_emp)
        {
            try
            {
                // All twelve values, including cantidad, valor, porcentaje and factor, are bound
                // as strings, so numeric text reaches the procedure unconverted. The reply is ""
                // on completion and "0" on exception.
                SqlParameter[] paramOut = new SqlParameter[12];
                paramOut[0] = new SqlParameter("@codnov", codnov);
                paramOut[1] = new SqlParameter("@codigo", codigo);
                paramOut[2] = new SqlParameter("@nombre", nombre);
                paramOut[3] = new SqlParameter("@unidad", unidad);
                paramOut[4] = new SqlParameter("@cantidad", cantidad);
                paramOut[5] = new SqlParameter("@disp", disp);
                paramOut[6] = new SqlParameter("@valor", valor);
                paramOut[7] = new SqlParameter("@porcentaje", porcentaje);
                paramOut[8] = new SqlParameter("@factor", factor);
                paramOut[9] = new SqlParameter("@codusu", codusu);
                paramOut[10] = new SqlParameter("@id_obra", id_obra);
                paramOut[11] = new SqlParameter("@id_emp", id_emp);

                bd.Update(proc + "centro_det_actualizar", paramOut, ref error);

                return "";
            }
            catch (Exception e)
            {

                return "0";
            }
        }
    }
}
