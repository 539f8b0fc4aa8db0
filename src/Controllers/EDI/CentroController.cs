/*
 * Exposes Web API actions over stored procedures whose names begin with proc_edi_centros_. Each
 * action packs its request values into a SqlParameter array and passes it to ConexionBD. Get and
 * GetConsultas go through Select and send the resulting DataTable with status 200. Post and Copiar
 * go through Update and read an integer output parameter after the call, while Delete goes through
 * ConexionBD.Delete. All actions share one static error string, which ConexionBD overwrites
 * whenever a SqlException occurs.
 */
using Microsoft.ApplicationBlocks.Data;
using System;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Edificar10.BD;
using Edificar10.Models;
using System.Data;

namespace Edificar10.Controllers.EDI
{
    public class CentroController : ApiController
    {
        /// <summary>
        /// Static, so a single value is shared by every controller instance and every request. Each
        /// failed database call overwrites it.
        /// </summary>
        private static string error = "";
        /// <summary>
        /// This prefix is joined with a per-action suffix; for example, proc + "consulta" gives
        /// proc_edi_centros_consulta.
        /// </summary>
        private static string proc = "proc_edi_centros_";
        /// <summary>
        /// A new ConexionBD is created for each controller instance, and it reads its connection
        /// string at that point.
        /// </summary>
        public Edificar10.BD.ConexionBD bd = new Edificar10.BD.ConexionBD();

        public HttpResponseMessage Get(string id)
        {
            SqlParameter[] Parametros = new SqlParameter[1];
            Parametros[0] = new SqlParameter("@id_emp", id);
            // The incoming id is bound to @id_emp. If Select hits a SqlException it returns null,
            // and that null is still sent with status 200.
            DataTable dt = bd.Select(proc + "consulta", Parametros, ref error);

            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        [AcceptVerbs("GET")]
        [ActionName("GetConsultas")]
        public HttpResponseMessage GetConsultas(string opc, string id_obra, string id_emp, string codusu)
        {
            // Every value is passed as a string, so the SqlParameter(string, object) constructor
            // infers NVarChar for each, leaving any conversion to the procedure.
            SqlParameter[] Parametros = new SqlParameter[4];
            Parametros[0] = new SqlParameter("@opcion", opc);
            Parametros[1] = new SqlParameter("@id_obra", id_obra);
            Parametros[2] = new SqlParameter("@id_emp", id_emp);
            Parametros[3] = new SqlParameter("@codusu", codusu);
            DataTable dt = bd.Select(proc + "consultas", Parametros, ref error);

            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        // ACTUALIZA LOS CENTROS DE COSTO
        public string Post(Centro centro)
        {
            try
            {

                // Slots 0 to 51 carry the Centro fields and slot 52 holds the output. The array
                // size has to grow whenever a parameter is added, or the extra assignment throws
                // IndexOutOfRangeException.
                SqlParameter[] Parametros = new SqlParameter[53];
                Parametros[0] = new SqlParameter("@cod_obra", centro.cod_obra);
                Parametros[1] = new SqlParameter("@grupo", centro.grupo);
                Parametros[2] = new SqlParameter("@nom_obra", centro.nom_obra);
                Parametros[3] = new SqlParameter("@direcc", centro.direcc);
                Parametros[4] = new SqlParameter("@id_propietario", centro.id_propietario);
                Parametros[5] = new SqlParameter("@observa", centro.observa);
                Parametros[6] = new SqlParameter("@ciudad", centro.ciudad);
                Parametros[7] = new SqlParameter("@codcu", centro.codcu);
                Parametros[8] = new SqlParameter("@auxiliar", centro.auxiliar);
                Parametros[9] = new SqlParameter("@bodega", centro.bodega);
                Parametros[10] = new SqlParameter("@codbog", centro.codbog);
                Parametros[11] = new SqlParameter("@fecpro", centro.fecpro);
                Parametros[12] = new SqlParameter("@dias", centro.dias);
                Parametros[13] = new SqlParameter("@porpre", centro.porpre);
                Parametros[14] = new SqlParameter("@concant", centro.concant); // consecutivo de anticipo
                Parametros[15] = new SqlParameter("@concant2", centro.concant2);   // consecutivo de acta parcial
                Parametros[16] = new SqlParameter("@concant3", centro.concant3);   // consecutivo de orden de compra
                Parametros[17] = new SqlParameter("@concant4", centro.concant4);   // consecutivo de otra salida
                Parametros[18] = new SqlParameter("@concant5", centro.concant5);   // consecutivo de orden de compra web
                Parametros[19] = new SqlParameter("@obrasoc", centro.obrasoc);     // indica si es obra social
                Parametros[20] = new SqlParameter("@autoriza", centro.autoriza);   // tercero autoriza anticipos
                Parametros[21] = new SqlParameter("@autoriza2", centro.autoriza2); // tercero autoriza anticipos soc
                Parametros[22] = new SqlParameter("@incdes", centro.incdes);       // incluir descuento de anticipo
                Parametros[23] = new SqlParameter("@inciva", centro.inciva);       // incluir iva
                Parametros[24] = new SqlParameter("@obrcon", centro.obrcon);      // obra contrato
                Parametros[25] = new SqlParameter("@obrurb", centro.obrurb);     // obra urbanismo
                Parametros[26] = new SqlParameter("@vis", centro.vis);
                Parametros[27] = new SqlParameter("@noaiva", centro.noaiva);
                Parametros[28] = new SqlParameter("@noades", centro.noades);
                Parametros[29] = new SqlParameter("@manaiu", centro.manaiu);
                Parametros[30] = new SqlParameter("@opcred", centro.opcred);
                Parametros[31] = new SqlParameter("@estado", centro.estado);
                Parametros[32] = new SqlParameter("@tipobr", centro.tipobr);
                Parametros[33] = new SqlParameter("@cap", centro.cap);
                Parametros[34] = new SqlParameter("@predis", centro.predis);
                Parametros[35] = new SqlParameter("@observa2", centro.observa2);
                Parametros[36] = new SqlParameter("@protocolo", centro.protocolo);
                Parametros[37] = new SqlParameter("@color", centro.color);
                Parametros[38] = new SqlParameter("@acta", centro.acta);
                Parametros[39] = new SqlParameter("@fiducia", centro.fiducia);
                Parametros[40] = new SqlParameter("@chkhistorico", centro.chkhistorico);
                Parametros[41] = new SqlParameter("@chkdevolucion", centro.chkdevolucion);
                Parametros[42] = new SqlParameter("@capbaja", centro.capbaja);
                Parametros[43] = new SqlParameter("@reteiva", centro.reteiva);
                Parametros[44] = new SqlParameter("@temporal", centro.temporal);
                Parametros[45] = new SqlParameter("@comparativo", centro.comparativo);
                Parametros[46] = new SqlParameter("@vcomparativo", centro.vcomparativo);
                Parametros[47] = new SqlParameter("@comparativo2", centro.comparativo2);
                Parametros[48] = new SqlParameter("@codusu", centro.codusu);
                Parametros[49] = new SqlParameter("@id_obra", centro.id_obra);
                Parametros[50] = new SqlParameter("@id_proyecto", centro.id_proyecto);
                Parametros[51] = new SqlParameter("@id_emp", centro.id_emp);
                Parametros[52] = new SqlParameter("@retorno", SqlDbType.Int);  //retorna el nuevo id si es nuevo grabarlo en la tabla centro
                // Marking the parameter Output makes ADO.NET copy the procedure's value back into
                // Parametros[52].Value once the command finishes; that value is read just below.
                Parametros[52].Direction = ParameterDirection.Output;
                bd.Update(proc + "actualizar", Parametros, ref error);
                // Concatenating with an empty string turns the boxed int into text, so 15 becomes
                // "15". If the procedure leaves the output unset, DBNull converts to an empty
                // string.
                string retorno = Parametros[52].Value + "";

                return retorno;
            }
            catch (Exception ex)
            {
                // Any failure, including the SqlException that ConexionBD.Update rethrows, is
                // answered with "0" instead of an error status.
                return "0";
            }
        }

        // ELIMINAR EL CENTRO DE COSTO
        public string Delete(string id_obra, string id_emp)
        {
            SqlParameter[] Parametros = new SqlParameter[2];
            Parametros[0] = new SqlParameter("@id_obra", id_obra);
            Parametros[1] = new SqlParameter("@id_emp", id_emp);
            // There is no try block here, so a SqlException rethrown by ConexionBD.Delete escapes
            // the action and Web API turns it into an error response. On success the action
            // returns an empty string.
            bd.Delete(proc + "eliminar", Parametros, ref error);

            return "";
        }

        // COPIAR OBRA
        [AcceptVerbs("DELETE")]
        [ActionName("Copiar")]
        public string Copiar(string id_obraO, string cod_obraD, string nom_obraD, string id_emp, string id_empD, string codusu)
        {
            // Routed as a DELETE request under the Copiar action name. It passes the source
            // id_obraO together with the destination code, name and company, plus the user code.
            // Like Delete, it has no try block, so a rethrown SqlException propagates to Web API.
            SqlParameter[] Parametros = new SqlParameter[7];
            Parametros[0] = new SqlParameter("@id_obraO", id_obraO);
            Parametros[1] = new SqlParameter("@cod_obraD", cod_obraD);
            Parametros[2] = new SqlParameter("@nom_obraD", nom_obraD);
            Parametros[3] = new SqlParameter("@id_emp", id_emp);
            Parametros[4] = new SqlParameter("@id_empD", id_empD);
            Parametros[5] = new SqlParameter("@codusu", codusu);
            Parametros[6] = new SqlParameter("@retorno", SqlDbType.Int);  //retorna el nuevo id si es nuevo grabarlo en la tabla centro
            Parametros[6].Direction = ParameterDirection.Output;
            bd.Update(proc + "copiar", Parametros, ref error);
            // Uses the same output handling as Post: the integer comes back as text, or as an
            // empty string if the procedure sets no value.
            string retorno = Parametros[6].Value + "";

            return retorno;
        }


    }

}
