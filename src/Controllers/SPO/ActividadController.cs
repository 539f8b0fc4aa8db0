/*
 * Exposes Web API actions for the activities of a project (obra) within a company (emp). Each
 * action builds a SqlParameter array and runs one stored procedure, named from the shared prefix
 * in proc plus a suffix. Reads wrap the DataTable from bd.Select in a 200 response. Writes go
 * through bd.Update or bd.Delete and report back either through an output parameter or a fixed
 * string, and most of them return "0" when they catch an exception. guardarActividades ties
 * several actions together: for each incoming activity it calls AC.Copiar, saves the activity
 * through Post, then calls AC.ActualizarPrecios, and it stops at the first failed save.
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
    public class ActividadController : ApiController
    {
        //Variables de clase controladoras
        public ApuController AC = new ApuController();

        //Base de datos
        public ConexionBD bd = new ConexionBD();

        //Variables globales
        static string error = "";
        /// <summary>
        /// Each call joins this prefix with a suffix, so proc + "consulta" gives
        /// "proc_spo_actividades_consulta". Changing the prefix renames every procedure this
        /// controller calls. The static error string beside it is passed by ref to every database
        /// call and is shared by all instances.
        /// </summary>
        static string proc = "proc_spo_actividades_";

        //========================================================UTILIDADES=========================================//
        // GET
        public HttpResponseMessage Get(string opc, int id_obra, int id_emp)
        {
            // Only the id pair and the option code reach the procedure, and opc is bound as
            // @opcion.
            SqlParameter[] p = new SqlParameter[3];
            p[0] = new SqlParameter("@id_obra", id_obra);
            p[1] = new SqlParameter("@id_emp", id_emp);
            p[2] = new SqlParameter("@opcion", opc);

            // Each row the procedure returns becomes part of the 200 response as-is, with no
            // filtering here.
            DataTable dt = bd.Select(proc + "consulta", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        //Consultar
        [ActionName("Consultas")]
        [AcceptVerbs("GET")]
        public HttpResponseMessage Consultas(string opcion, string auxiliar, int id_obra, int id_emp)
        {
            // This procedure takes the option as @opc, not @opcion as in Get, so each name must
            // match its own procedure.
            SqlParameter[] p = new SqlParameter[4];
            p[0] = new SqlParameter("@opc", opcion);
            p[1] = new SqlParameter("@auxiliar", auxiliar);
            p[2] = new SqlParameter("@id_obra", id_obra);
            p[3] = new SqlParameter("@id_emp", id_emp);

            DataTable dt = bd.Select(proc + "consultas", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        //============================================================POST===========================================//

        // Insertar y actualizar
        public string Post(Actividad actividad)
        {
            try
            {
                // The array size must equal the number of filled slots, because an unfilled null
                // entry would break the call. Slot 30 is reserved for the output value.
                SqlParameter[] p = new SqlParameter[31];
                p[0] = new SqlParameter("@id_actividad", actividad.id_actividad);
                p[1] = new SqlParameter("@id_apu", actividad.id_apu);
                p[2] = new SqlParameter("@id_capitulo", actividad.id_capitulo);
                p[3] = new SqlParameter("@id_frente", actividad.id_frente);
                p[4] = new SqlParameter("@id_obra", actividad.id_obra);
                p[5] = new SqlParameter("@id_emp", actividad.id_emp);
                p[6] = new SqlParameter("@cod_apu", actividad.cod_apu);
                p[7] = new SqlParameter("@cod_alterno", actividad.cod_alterno);
                p[8] = new SqlParameter("@nom_actividad", actividad.nom_actividad);
                p[9] = new SqlParameter("@und_actividad", actividad.und_actividad);
                p[10] = new SqlParameter("@nom_largo_actividad", actividad.nom_largo_actividad);
                p[11] = new SqlParameter("@tipana", actividad.tipana);
                p[12] = new SqlParameter("@ordana", actividad.ordana);
                p[13] = new SqlParameter("@estado", actividad.estado);
                p[14] = new SqlParameter("@auxiliar", actividad.auxiliar);
                p[15] = new SqlParameter("@conable", actividad.conable);
                p[16] = new SqlParameter("@conable2", actividad.conable2);
                p[17] = new SqlParameter("@adirecto", actividad.adirecto);
                p[18] = new SqlParameter("@state", actividad.state);
                p[19] = new SqlParameter("@autoriza", actividad.autoriza);
                p[20] = new SqlParameter("@autoriza2", actividad.autoriza2);
                p[21] = new SqlParameter("@pausa", actividad.pausa);
                p[22] = new SqlParameter("@canana", actividad.canana);
                p[23] = new SqlParameter("@aiualt", actividad.aiualt);
                p[24] = new SqlParameter("@preana", actividad.preana);
                p[25] = new SqlParameter("@cosana", actividad.cosana);
               
                p[26] = new SqlParameter("@codusu", actividad.codusu);
                // Trim is called on cod_capitulo, so a null chapter code throws here and the catch
                // below returns "0".
                p[27] = new SqlParameter("@cod_capitulo", actividad.cod_capitulo.Trim());
                p[28] = new SqlParameter("@cod_frente", actividad.cod_frente);
                p[29] = new SqlParameter("@opcion", actividad.opcion);
                // @retorno is declared as an output-only Int, so it carries the procedure's result
                // back and sends no input.
                p[30] = new SqlParameter("@retorno", SqlDbType.Int);
                p[30].Direction = ParameterDirection.Output;

                //Insercion                                
                bd.Update(proc + "actualizar", p, ref error);

                // Concatenating with "" turns a null or DBNull output into an empty string;
                // otherwise it gives the integer as text, so 15 gives "15".
                string r = "" + p[30].Value;

                return r;
            }
            catch (Exception e)
            {
                // Every exception collapses to "0", and guardarActividades treats "0" as a failed
                // save.
                return "0";
            }
        }

        //Guardar actividades desde fotogrametria
        [ActionName("guardarActividades")]
        [AcceptVerbs("POST")]
        public string guardarActividades(Actividad[] actividades)
        {
            // A null array throws at actividades.Length, which is outside any try. An empty array
            // skips the loop and returns "".
            for (int i = 0; i < actividades.Length; i++)
            {
                var actividad = actividades[i];
                // Copiar receives the incoming id_apu before the next line resets it, so the order
                // of these two lines matters.
                AC.Copiar(actividad.cod_apu, actividad.cod_capitulo, actividad.id_apu + "", actividad.id_obraO.ToString(),
                    actividad.id_obra.ToString(), actividad.id_emp.ToString(), actividad.codusu);
                // After this reset, Post sends @id_apu = 0 and ActualizarPrecios below receives
                // "0" as its id.
                actividad.id_apu = 0;

                // A null or empty alternate code falls back to the APU code, so cod_apu "A-10"
                // with no alternate is saved with cod_alterno "A-10".
                if (actividad.cod_alterno == null || actividad.cod_alterno == "")
                {
                    actividad.cod_alterno = actividad.cod_apu;
                }
                // The loop stops at the first failed save and returns "0". Activities saved
                // earlier in the loop are not undone here, and the current item's Copiar call has
                // already run.
                if (Post(actividad) == "0") return "0";
                AC.ActualizarPrecios(actividad.cod_apu, actividad.id_apu + "", actividad.id_obra.ToString(), actividad.id_emp.ToString());
            }
            // An empty string means every activity was copied, saved and repriced.
            return "";
        }

        //Eliminar
        public string Delete(string id_apu, string id_actividad, string id_obra, string id_emp, string sw)
        {

            // All ids come in as strings and are passed unchanged, and sw goes through as the
            // procedure's switch.
            SqlParameter[] p = new SqlParameter[6];
            p[0] = new SqlParameter("@id_apu", id_apu);
            p[1] = new SqlParameter("@id_actividad", id_actividad);
            p[2] = new SqlParameter("@id_obra", id_obra);
            p[3] = new SqlParameter("@id_emp", id_emp);
            p[4] = new SqlParameter("@sw", sw);
            p[5] = new SqlParameter("@retorno", SqlDbType.Int);
            p[5].Direction = ParameterDirection.Output;

            //Eliminacion                        
            bd.Delete(proc + "eliminar", p, ref error);

            // There is no try here, so a database exception propagates to the caller instead of
            // becoming "0".
            string r = "" + p[5].Value;
            if (r.Trim() != "")
            {
                return r.Trim();
            }
            else
            {
                // An empty output is reported as "1", while any value the procedure returns is
                // passed back trimmed.
                return "1";
            }
        }

        //Eliminar todas las marcadas
        [ActionName("EliminarMarcadas")]
        [AcceptVerbs("DELETE")]
        public string DeleteMarcadas(string id_obra, string id_emp, string codusu)
        {

            SqlParameter[] p = new SqlParameter[4];
            p[0] = new SqlParameter("@id_obra", id_obra);
            p[1] = new SqlParameter("@id_emp", id_emp);
            p[2] = new SqlParameter("@codusu", codusu);
            // A fixed-width Char(500) output comes back padded with spaces, which is why the text
            // is trimmed before it is checked.
            p[3] = new SqlParameter("@msj", SqlDbType.Char, 500);
            p[3].Direction = ParameterDirection.Output;

            //Eliminacion               
            bd.Delete(proc + "eliminarMarcadas", p, ref error);

            // An output that is empty after trimming yields "", and otherwise the trimmed message
            // is returned.
            string r = "" + p[3].Value;
            if (r.Trim() != "")
            {
                return r.Trim();
            }
            else
            {
                return "";
            }
        }

        //Eliminar alternos en blanco y cambiar alternos en blanco por codigo APU
        [ActionName("GenerarAlternos")]
        [AcceptVerbs("DELETE")]
        public string GenerarAlternos(string id_obra, string id_emp)
        {

            // Only the project and company are needed here, and the procedure answers through the
            // padded @msj text.
            SqlParameter[] p = new SqlParameter[3];
            p[0] = new SqlParameter("@id_obra", id_obra);
            p[1] = new SqlParameter("@id_emp", id_emp);            
            p[2] = new SqlParameter("@msj", SqlDbType.Char, 500);
            p[2].Direction = ParameterDirection.Output;

            //Eliminacion               
            bd.Delete(proc + "generarAlternos", p, ref error);

            // As in DeleteMarcadas, trailing padding is removed so that an empty message becomes
            // "".
            string r = "" + p[2].Value;
            if (r.Trim() != "")
            {
                return r.Trim();
            }
            else
            {
                return "";
            }
        }

        //Opciones como marcar act aditivo, etc
        public string Opciones(Actividad actividad)
        {
            // The sw, opcion and valor fields carry the option to apply to the activity, and the
            // controller does not interpret them.
            try
            {

                SqlParameter[] p = new SqlParameter[7];
                p[0] = new SqlParameter("@id_actividad", actividad.id_actividad);
                p[1] = new SqlParameter("@id_obra", actividad.id_obra);
                p[2] = new SqlParameter("@id_emp", actividad.id_emp);
                p[3] = new SqlParameter("@sw", actividad.sw);
                p[4] = new SqlParameter("@opcion", actividad.opcion);
                p[5] = new SqlParameter("@valor", actividad.valor);
                p[6] = new SqlParameter("@codusu", actividad.codusu);

                //Actualizacion
                bd.Update(proc + "opciones", p, ref error);

                // Success is reported as "" and failure as "0", with no value coming back from the
                // procedure.
                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }

        //Consultar onchange
        [ActionName("GetConsultas")]
        [AcceptVerbs("GET")]
        public string GetConsulta_campo(string opcion, string auxiliar, string id_obra, string id_emp)
        {
            // This read runs through bd.Update because its answer is a single Int output, not a
            // table.
            SqlParameter[] p = new SqlParameter[5];
            p[0] = new SqlParameter("@opcion", opcion);
            p[1] = new SqlParameter("@auxiliar", auxiliar);
            p[2] = new SqlParameter("@id_obra", id_obra);
            p[3] = new SqlParameter("@id_emp", id_emp);
            p[4] = new SqlParameter("@retorno", SqlDbType.Int);
            p[4].Direction = ParameterDirection.Output;

            //Consultas              
            bd.Update(proc + "consulta_campo", p, ref error);

            // The output becomes "" when null and the integer as text otherwise.
            string r = "" + p[4].Value;
            return r;
        }

        //Importar obra asociada
        public string importarObraAsociada(string codusu, string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] p = new SqlParameter[4];
                p[0] = new SqlParameter("@codusu", codusu);
                // The id_obra argument is bound to @id_obraD.
                p[1] = new SqlParameter("@id_obraD", id_obra);
                p[2] = new SqlParameter("@id_emp", id_emp);
                // Here @msj is an Int, unlike the Char message used in DeleteMarcadas, so the
                // trimmed text is the number.
                p[3] = new SqlParameter("@msj", SqlDbType.Int);
                p[3].Direction = ParameterDirection.Output;

                bd.Delete(proc + "importarObraAsociada", p, ref error);

                string r = "" + p[3].Value;
                if (r.Trim() != "")
                {
                    return r.Trim();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                // A caught exception returns "0", so a caller cannot tell it apart from an @msj
                // value of 0.
                return "0";
            }
        }

        //Auditoria
        public string Auditoria(string codusu, string id_obra, string id_emp)
        {
            try
            {
                SqlParameter[] p = new SqlParameter[4];
                // The timestamp is the web server's local clock at the moment of the call, not one
                // chosen by the client.
                p[0] = new SqlParameter("@fecha", DateTime.Now);
                p[1] = new SqlParameter("@codusu", codusu);
                p[2] = new SqlParameter("@id_obra", id_obra);
                p[3] = new SqlParameter("@id_emp", id_emp);

                //Actualizacion
                bd.Update(proc + "auditoria", p, ref error);

                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }

        //Ingresar o editar descriptor de la actividad
        public string Descriptor(Actividad actividad)
        {
            try
            {
                // Only the descriptor, the graphic and the keys are sent, so other activity fields
                // are untouched by this call.
                SqlParameter[] p = new SqlParameter[5];
                p[0] = new SqlParameter("@descriptor", actividad.descriptor);
                p[1] = new SqlParameter("@grafico", actividad.grafico);
                p[2] = new SqlParameter("@id_actividad", actividad.id_actividad);
                p[3] = new SqlParameter("@id_obra", actividad.id_obra);
                p[4] = new SqlParameter("@id_emp", actividad.id_emp);


                //Actualizacion
                bd.Update(proc + "descriptor", p, ref error);

                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }

        //Clonar actividad
        public string ClonarActividad(Actividad actividad)
        {
            try
            {
                // The target chapter, front and alternate code come from the passed activity, and
                // id_actividad names the source.
                SqlParameter[] p = new SqlParameter[8];
                p[0] = new SqlParameter("@id_actividad", actividad.id_actividad);
                p[1] = new SqlParameter("@cod_alterno", actividad.cod_alterno);
                p[2] = new SqlParameter("@id_capitulo", actividad.id_capitulo);
                p[3] = new SqlParameter("@id_frente", actividad.id_frente);
                p[4] = new SqlParameter("@id_obra", actividad.id_obra);
                p[5] = new SqlParameter("@id_emp", actividad.id_emp);
                p[6] = new SqlParameter("@codusu", actividad.codusu);
                p[7] = new SqlParameter("@retorno", SqlDbType.Int);
                p[7].Direction = ParameterDirection.Output;

                //Clonado                                
                bd.Update(proc + "clonar", p, ref error);

                // The output becomes "" when null and the integer as text otherwise, and a caught
                // exception gives "0".
                string r = "" + p[7].Value;

                return r;
            }
            catch (Exception e)
            {
                return "0";
            }

        }

        //Escenarios 
        public string Escenarios(string escenario, string id_obra, string id_emp,string codusu)
        {
            try
            {
                // The escenario code is passed through unchanged together with the project,
                // company and user.
                SqlParameter[] p = new SqlParameter[4];
                p[0] = new SqlParameter("@escenario", escenario);
                p[1] = new SqlParameter("@id_obra", id_obra);
                p[2] = new SqlParameter("@id_emp", id_emp);
                p[3] = new SqlParameter("@codusu", codusu);

                //Actualizacion
                bd.Update(proc + "escenarios", p, ref error);

                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }
    }
}
