/*
 * Exposes Web API actions that write through stored procedures prefixed proc_edi_lapsos_. Each
 * action builds a SqlParameter array from its string arguments and calls ConexionBD.Update. Post
 * and Centro read an integer output parameter back and return it as text. Centro_Actualizar and
 * Activo return an empty string on success. Every action catches all exceptions, including the
 * SqlException that Update rethrows, and returns "0" instead.
 */
using Edificar10.BD;
using Microsoft.ApplicationBlocks.Data;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Http;

namespace Edificar10.Controllers.EDI
{
    public class LapsosController : ApiController
    {
        /// <summary>
        /// Shared across all instances and requests. ConexionBD.Update overwrites it with the
        /// SqlException message before rethrowing.
        /// </summary>
        private static string error = "";
        private static string proc = "proc_edi_lapsos_";


        public Edificar10.BD.ConexionBD bd = new Edificar10.BD.ConexionBD();

        public string Post(string codlap, string nomlap, string fecini, string fecfin, string estcie, string codusu, string fecact, string id_emp)
        {
            try
            {

                // The date arguments arrive as strings and are passed on unchanged, so any
                // conversion to a date type is left to the database side.
                SqlParameter[] Parametros = new SqlParameter[9];
                Parametros[0] = new SqlParameter("@codlap", codlap);
                Parametros[1] = new SqlParameter("@nomlap", nomlap);
                Parametros[2] = new SqlParameter("@fecini", fecini);
                Parametros[3] = new SqlParameter("@fecfin", fecfin);
                Parametros[4] = new SqlParameter("@estcie", estcie);
                Parametros[5] = new SqlParameter("@codusu", codusu);
                Parametros[6] = new SqlParameter("@fecact", fecact);
                Parametros[7] = new SqlParameter("@id_emp", id_emp);
                Parametros[8] = new SqlParameter("@retorno", SqlDbType.Int);
                // Output direction lets the procedure return an integer in Parametros[8].Value. A
                // value of 7 comes back as "7", and an unset value as an empty string.
                Parametros[8].Direction = ParameterDirection.Output;
                bd.Update(proc + "actualizar", Parametros, ref error);
                string retorno = Parametros[8].Value + "";
                return retorno;
            }
            catch (Exception ex)
            {
                // A "0" here cannot be told apart from a procedure that itself returned 0 through
                // the output parameter.
                return "0";
            }
        }

        //ACTUALIZA EL ESTADO DE LA OBRA EN CENTROS
        public string Centro(string codlap, string estcie, string codusu, string fecact, string programa, string tipobr, string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] Parametros = new SqlParameter[9];
                Parametros[0] = new SqlParameter("@codlap", codlap);
                Parametros[1] = new SqlParameter("@estcie", estcie);
                Parametros[2] = new SqlParameter("@codusu", codusu);
                Parametros[3] = new SqlParameter("@fecact", fecact);
                Parametros[4] = new SqlParameter("@programa", programa);
                Parametros[5] = new SqlParameter("@tipobr", tipobr);
                Parametros[6] = new SqlParameter("@id_obra", id_obra);
                Parametros[7] = new SqlParameter("@id_emp", id_emp);
                Parametros[8] = new SqlParameter("@retorno", SqlDbType.Int);
                Parametros[8].Direction = ParameterDirection.Output;
                // Calls proc_edi_lapsos_centro_update. The output at slot 8 is turned into text
                // and returned the same way as in Post.
                bd.Update(proc + "centro_update", Parametros, ref error);
                string retorno = Parametros[8].Value + "";
                return retorno;
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        //ACTUALIZA EL PROGRAMA DE PRESUPUESTO Y EL TIPO DE OBRA
        public string Centro_Actualizar(string codusu, string fecact, string programa, string tipobr, string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] Parametros = new SqlParameter[6];
                Parametros[0] = new SqlParameter("@programa", programa);
                Parametros[1] = new SqlParameter("@tipobr", tipobr);
                Parametros[2] = new SqlParameter("@codusu", codusu);
                Parametros[3] = new SqlParameter("@fecact", fecact);
                Parametros[4] = new SqlParameter("@id_obra", id_obra);
                Parametros[5] = new SqlParameter("@id_emp", id_emp);
                // This procedure has no output parameter, so success is signalled only by the
                // empty string and failure by "0".
                bd.Update(proc + "centro_actualizar", Parametros, ref error);
                return "";
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        //CAMBIAR ESTADO ACTIVO DEL CENTRO
        public string Activo(string codlap, string codusu, string activo, string id_emp)
        {
            try
            {
                SqlParameter[] Parametros = new SqlParameter[6];
                Parametros[0] = new SqlParameter("@codlap", codlap);
                Parametros[1] = new SqlParameter("@codusu", codusu);
                Parametros[2] = new SqlParameter("@activo", activo);
                Parametros[3] = new SqlParameter("@id_emp", id_emp);
                // Follows the same result convention as Centro_Actualizar: an empty string when
                // Update returns, "0" on any exception.
                bd.Update(proc + "activo_actualizar", Parametros, ref error);
                return "";
            }
            catch (Exception ex)
            {
                return "0";
            }
        }
    }

}
