/*
 * Handles profiles and users by binding request values to SqlParameter arrays and running stored
 * procedures named from two prefixes, one for profiles and one for users. Reads return the
 * DataTable in a 200 response. Writes go through bd.Update or bd.Delete and report back as
 * strings: either the value of an @retorno output parameter, or "" for a completed call and "0"
 * when an exception was caught. The two import methods loop over arrays, reuse the single-record
 * save action and count the calls that returned exactly "1".
 */
using Edificar10.BD;
using Edificar10.Models.EDI;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;

namespace Edificar10.Controllers.EDI
{
    public class PerfilesController : ApiController
    {
        //Variables globales 
        static string error = "";
        static string proc = "proc_edi_perfiles_";
        /// <summary>
        /// Prefix for the user procedures in the USUARIOS region, kept separate from proc.
        /// </summary>
        static string procU = "proc_edi_usuarios_";
        public ConexionBD bd = new ConexionBD();

        [HttpGet]
        public HttpResponseMessage GetPerfiles(string codperf, string opc)
        {
            SqlParameter[] param =
             {
                
                  new SqlParameter("@codperf",codperf),
                  new SqlParameter("@opcion",opc),
                  
             };
            DataTable datos = bd.Select(proc + "consulta", param, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, datos);
        }

        public HttpResponseMessage GetDetallePerfil(string codperf)
        {
            SqlParameter[] param =
            {
                  new SqlParameter("@codperf",codperf)
             };

            DataTable datos = bd.Select(proc + "det_consulta", param, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, datos);
        }


        public string Post(Perfil perfil)
        {
            try
            {
                SqlParameter[] param =
                {
                  new SqlParameter("@codperf",perfil.codperf),
                  new SqlParameter("@nomperf",perfil.nomperf),
                  new SqlParameter("@codusu",perfil.codusu),
                  new SqlParameter("@nuevo_reg",perfil.nuevo_reg),
                  
                  
                  //siempre
                  new SqlParameter("@retorno",SqlDbType.Int){Direction=ParameterDirection.Output}
                 };
                bd.Update(proc + "actualizar", param, ref error);
                // Index 4 is @retorno, the last element. Adding or removing a parameter above it
                // means changing this index. A null output value concatenates to "" instead of
                // throwing.
                string Resultado = param[4].Value + "";
                return Resultado;
            }
            catch (Exception e) { return "0"; }
        }

        public string Delete(string codperf)
        {
            SqlParameter[] param =
           {
                 new SqlParameter("@codperf",codperf),
                 new SqlParameter("@retorno",SqlDbType.Int){Direction=ParameterDirection.Output}
             };
            bd.Delete(proc + "eliminar", param, ref error);
            string Resultado = param[1].Value + "";
            return Resultado;
        }

        /// <summary>
        /// Sends the five mod flags for one profile and module in a single call. Success is
        /// reported as "" and a caught exception as "0", so callers should not expect the "1" that
        /// Post can return.
        /// </summary>
        public string Det_Actualizar(Perfil perfil)
        {
            try
            {
                SqlParameter[] param =
               {
                  new SqlParameter("@codperf",perfil.codperf),
                  new SqlParameter("@codmod",perfil.codmod),
                  new SqlParameter("@modent",perfil.modent),
                  new SqlParameter("@modnue",perfil.modnue),
                  new SqlParameter("@modedi",perfil.modedi),
                  new SqlParameter("@modeli",perfil.modeli),
                  new SqlParameter("@modimp",perfil.modimp),
                  new SqlParameter("@codusu",perfil.codusu),
             };
                bd.Update(proc + "det_actualizar", param, ref error);
                return "";
            }
            catch (Exception e) {
                return "0";
            }
        }

        /// <summary>
        /// Follows the same convention: "" when bd.Update returns normally, "0" after any caught
        /// exception.
        /// </summary>
        public string AsignarPerfil( string codperf, string auxiliar,string opc,string codusu )
        {
            try
            {

                SqlParameter[] param =
               {

                  new SqlParameter("@codperf",codperf),
                  new SqlParameter("@auxiliar",auxiliar),
                  new SqlParameter("@opcion",opc),
                  new SqlParameter("@codusu",codusu),

             };
                bd.Update(proc + "det_asignar", param, ref error);
                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }

        /// <summary>
        /// Each element goes through Post, whose own try block turns a failing record into "0", so
        /// one bad record does not stop the loop. Only an exact "1" is counted: for results "1",
        /// "0", "1" the count is 2. A null array throws on Length; the catch handles it and returns
        /// 0.
        /// </summary>
        public int Importar(Perfil[] perfiles)
        {
            int filas = 0;
            try
            {
                for (int i = 0; i < perfiles.Length; i++)
                {
                    Perfil perfil = perfiles[i];
                    string respuesta = Post(perfil);
                    if (respuesta == "1")
                    {
                        filas++;
                    }
                }
                return filas;
            }
            catch (Exception e)
            {
                return filas;
            }
        }

        #region USUARIOS
        [HttpGet]
        public HttpResponseMessage GetUsuarios()
        {
    

            // Passes null in place of a parameter array, so the user consulta procedure is called
            // with no arguments.
            DataTable datos = bd.Select(procU + "consulta",null, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, datos);
        }

        [HttpGet]
        public HttpResponseMessage GetCentrosUsuario(string codusr,string id_emp)
        {
            SqlParameter[] param =

           {
                 new SqlParameter("@codusr",codusr),
                 new SqlParameter("@id_emp",id_emp),
             };

            DataTable datos = bd.Select(procU + "centros_consulta", param, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, datos);
        }

        public string ActualizarUsuario(Usuario usuario)
        {
            try
            {
                SqlParameter[] param =
                {
                  new SqlParameter("@codusr",usuario.codusr),
                  new SqlParameter("@nomusu",usuario.nomusu),
                  new SqlParameter("@conusu",usuario.conusu),
                  new SqlParameter("@codperf",usuario.codperf),
                  new SqlParameter("@supusu",usuario.supusu),
                  new SqlParameter("@inactivo",usuario.inactivo),
                  new SqlParameter("@fecexp",usuario.fecexp2),
                  new SqlParameter("@codusu",usuario.codusu),
                  new SqlParameter("@codusr2",usuario.codusr2),
                  new SqlParameter("@clave2",usuario.clave2),
                  new SqlParameter("@email",usuario.email),
                  new SqlParameter("@clave",usuario.clave),
                  new SqlParameter("@servicio",usuario.servicio),
                  new SqlParameter("@ssl",usuario.ssl),
                  new SqlParameter("@nuevo_reg",usuario.nuevo_reg),
                  //siempre
                  new SqlParameter("@retorno",SqlDbType.Int){Direction=ParameterDirection.Output}
                 };
                bd.Update(procU + "actualizar", param, ref error);
                // Index 15 is @retorno, the last of the sixteen entries. Inserting a parameter
                // before it shifts this index.
                string Resultado = param[15].Value + "";
                return Resultado;
            }
            catch (Exception e) { return "0"; }
        }

        /// <summary>
        /// Every argument is a simple type, which Web API binds from the query string by default
        /// even on a POST.
        /// </summary>
        [HttpPost]
        public string AsignarCentros(string codusr, string marca, string opc, string codusu,string id_obra,string id_emp)
        {
            try
            {

                SqlParameter[] param =
               {

                  new SqlParameter("@codusr",codusr),
                  new SqlParameter("@marca",marca),
                  new SqlParameter("@opcion",opc),
                  new SqlParameter("@codusu",codusu),
                  new SqlParameter("@id_obra",id_obra),
                  new SqlParameter("@id_emp",id_emp),
             };

                bd.Update(procU + "centros_actualizar", param, ref error);
                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }


        public string Usuarios_Email(string codusr,string asociado)
        {
            try
            {
                SqlParameter[] param =
                {
                  
                  new SqlParameter("@codusr",codusr),
                  new SqlParameter("@asociado",asociado),
                  
                 };
                bd.Update(procU + "email", param, ref error);
               
                return "";
            }
            catch (Exception e) { return "0"; }
        }

        /// <summary>
        /// Has no output parameter and no try block. It returns "" whenever bd.Delete returns, and
        /// exceptions reach the caller.
        /// </summary>
        public string DeleteUsuario(string codusr)
        {
            SqlParameter[] param =
                {

                 new SqlParameter("@codusr",codusr)
                  };
            bd.Delete(procU + "eliminar", param, ref error);
            return "";
            
        }


        /// <summary>
        /// A null element makes ActualizarUsuario fail inside its own try and return "0", so that
        /// element is skipped without ending the loop.
        /// </summary>
        public int ImportarUsuario(Usuario[] usuarios)
        {
            int filas = 0;
            try
            {
                for (int i = 0; i < usuarios.Length; i++)
                {
                    Usuario usuario = usuarios[i];
                    string respuesta = ActualizarUsuario(usuario);
                    if (respuesta == "1")
                    {
                        filas++;
                    }
                }
                return filas;
            }
            catch (Exception e)
            {
                return filas;
            }
        }

        /// <summary>
        /// Shifts each ASCII byte by five, upward when Ocultar is true and downward otherwise. For
        /// letters and digits, a true call followed by a false call restores the text. Example:
        /// "AB" (65, 66) becomes "FG" (70, 71) and back again.
        /// </summary>
        public string codificar(string unicodeString, Boolean Ocultar) //ENCRIPTA
        {
            int iCrip = 0;
            // Boolean.ToString yields only "True" or "False", so this comparison behaves like
            // testing the bool directly.
            if (Ocultar.ToString() == "True")
            {
                iCrip = 1;
            }
            else
            {
                iCrip = -1;
            }
            // Encoding.ASCII turns any character above 127 into '?' (63) before the shift is
            // applied.
            Encoding ascii = Encoding.ASCII;

            Byte[] encodedBytes = ascii.GetBytes(unicodeString);
            Byte[] encodedBytes2 = new Byte[encodedBytes.Length];

            for (int I = 0; I <= encodedBytes.Length - 1; I++)
            {
                // Each byte is converted to string, parsed as int, shifted and parsed back.
                // Byte.Parse throws OverflowException when the shifted value is below 0, for
                // example byte 3 shifted down to -2. No try block catches this here.
                encodedBytes2[I] = Byte.Parse((int.Parse(encodedBytes[I].ToString()) + 5 * iCrip).ToString());
            }
            // Shifted values above 127 decode as '?', and Trim then removes whitespace at both
            // ends. Example: "A%" with Ocultar false gives 60 and 32, which is "< ", trimmed to
            // "<".
            string unicodeString2 = ascii.GetString(encodedBytes2);

            return unicodeString2.Trim();
        }
        #endregion
    }
}
