/*
 * Manages the component items of an APU for a project and company, running stored procedures named
 * from the proc prefix through bd. Post is the main path: for each item it turns the numeric
 * fields into decimals with convertirDecimal, normalises the percentage fields and computes the
 * item cost coscom from the component type tipcom. It then saves the item, calling AC.Copiar first
 * when the type is "A". Herramienta saves percentage settings and then has a new
 * CuantificacionController recompute prices for the whole project. Reads return DataTables in 200
 * responses, and other writes return the output @retorno as text or nothing.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Web.Http;
using System.Data.SqlClient;
using System.Net;
using Edificar10.BD;
using Edificar10.Models;

namespace Edificar10.Controllers.SPO
{
    public class Apu_ItemsController : ApiController
    {
        //Variables de clase controladoras
        public ApuController AC = new ApuController();
        public RecursoController RC = new RecursoController();

        //Base de datos
        public ConexionBD bd = new ConexionBD();

        //Variables globales
        static string error = "";
        /// <summary>
        /// Each call joins this prefix with a suffix, so proc + "actualizar" gives
        /// "proc_spo_apu_items_actualizar".
        /// </summary>
        static string proc = "proc_spo_apu_items_";

        //========================================================UTILIDADES=========================================//
        // GET
        [ActionName("Get")]
        public HttpResponseMessage Get(int id_apu, int id_actividad, string opc, int id_obra, int id_emp)
        {
            // Both the APU id and the activity id are sent together with the option code.
            SqlParameter[] p = new SqlParameter[5];
            p[0] = new SqlParameter("@id_apu", id_apu);
            p[1] = new SqlParameter("@id_actividad", id_actividad);
            p[2] = new SqlParameter("@id_obra", id_obra);
            p[3] = new SqlParameter("@id_emp", id_emp);
            p[4] = new SqlParameter("@opcion", opc);

            DataTable dt = bd.Select(proc + "consulta", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        // Select
        [ActionName("GetBD")]
        public HttpResponseMessage GetBD(int id_apu, int id_obra, int id_emp, int opcion)
        {
            // Unlike Get, the option here is an int.
            SqlParameter[] p = new SqlParameter[4];
            p[0] = new SqlParameter("@id_apu", id_apu);
            p[1] = new SqlParameter("@id_obra", id_obra);
            p[2] = new SqlParameter("@id_emp", id_emp);
            p[3] = new SqlParameter("@opcion", opcion);

            DataTable dt = bd.Select(proc + "selectBD", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }


        //Consultar
        [ActionName("GetConsultas")]
        public HttpResponseMessage GetConsultas(string opcion, string id_obra, string id_emp)
        {
            // The ids arrive as strings and are sent without conversion.
            SqlParameter[] p = new SqlParameter[3];
            p[0] = new SqlParameter("@opcion", opcion);
            p[1] = new SqlParameter("@id_obra", id_obra);
            p[2] = new SqlParameter("@id_emp", id_emp);
            

            DataTable dt = bd.Select(proc + "consultas", p, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        //============================================================POST===========================================//

        // Insertar y actualizar
        public void Post(Apu_items[] Apu_items)
        {
            try
            {
                // Items are saved one at a time, so when one fails the items before it are already
                // stored. An empty array does nothing.
                for (int i = 0; i < Apu_items.Length; i++)
                {
                    var item = Apu_items[i];
                    // pti holds the computed cost that is stored as @coscom, and it starts at 0
                    // for each item.
                    decimal pti = 0;

                    // Prefixing with "" turns a null field into "", which decimal.Parse rejects,
                    // so convertirDecimal yields 0. Any text that does not parse also yields 0.
                    decimal cancom = convertirDecimal("" + item.cancom);
                    decimal prebas = convertirDecimal("" + item.prebas);
                    decimal preuni = convertirDecimal("" + item.preuni);
                    decimal rendim = convertirDecimal("" + item.rendim);
                    decimal distra = convertirDecimal("" + item.distra);
                    decimal porapl = convertirDecimal("" + item.porapl);

                    // A positive percentage with no tippor is kept only for type "H", which gets
                    // tippor "M". For every other type the percentage is zeroed, so porapl 10 on
                    // an "E" item is saved as 0.
                    if (porapl > 0)
                    {
                        if (item.tippor == "" || item.tippor == null)
                        {
                            if (item.tipcom == "H")
                            {
                                item.tippor = "M";
                            }
                            else
                            {
                                porapl = 0;
                            }
                        }
                    }

                    // The tipcom code picks the cost formula, and any code not listed falls to the
                    // default, quantity times base price.
                    switch (item.tipcom)
                    {
                        case "A":
                            // With rendim above 0 the quantity is divided by it: prebas 1000,
                            // cancom 2 and rendim 4 give 1000 × 0.5 = 500. With rendim 0 the cost
                            // is 1000 × 2 = 2000, which also avoids a division by zero.
                            if (rendim > 0)
                            {
                                pti = prebas * (cancom / rendim);
                            }
                            else
                            {
                                pti = prebas * cancom;
                            }
                            // Only type "A" calls AC.Copiar, with the component code, an empty
                            // chapter and "0" as the id, and it does so before the item is saved.
                            AC.Copiar(item.codcom, "", "0", item.id_obraO + "", item.id_obra + "", item.id_emp + "", item.codusu);
                            break;
                        // Uses the same rendim rule as type "A", without the copy step.
                        case "E":
                            if (rendim > 0)
                            {
                                pti = prebas * (cancom / rendim);
                            }
                            else
                            {
                                pti = prebas * cancom;
                            }
                            break;
                        // Uses the same rendim rule as types "A" and "E".
                        case "O":
                            if (rendim > 0)
                            {
                                pti = prebas * (cancom / rendim);
                            }
                            else
                            {
                                pti = prebas * cancom;
                            }
                            break;
                        case "T":
                            // Distance multiplies the cost: cancom 2, prebas 1000 and distra 3
                            // give 6000.
                            pti = cancom * prebas * distra;
                            break;
                        case "H":                            
                            // Because pti is zeroed first, the next line always gives 0, so an "H"
                            // item is stored with coscom, prebas and preuni at 0 while its porapl
                            // is kept.
                            prebas = preuni = pti = 0;                            
                            pti = (pti * porapl) / 100;
                            break;
                        default:
                            pti = cancom * prebas;
                            break;
                    }

                    
                    

                    // Nineteen slots are filled, with the last one an Int output.
                    SqlParameter[] p = new SqlParameter[19];
                    p[0] = new SqlParameter("@id_apu_item", item.id_apu_item);
                    p[1] = new SqlParameter("@id_apu", item.id_apu);
                    p[2] = new SqlParameter("@id_obra", item.id_obra);
                    p[3] = new SqlParameter("@id_emp", item.id_emp);
                    p[4] = new SqlParameter("@tipcom", item.tipcom);
                    p[5] = new SqlParameter("@codcom", item.codcom);
                    p[6] = new SqlParameter("@cod_apu", item.cod_apu);
                    p[7] = new SqlParameter("@tippor", item.tippor);
                    // The porapl sent here may already have been zeroed by the percentage rule
                    // above.
                    p[8] = new SqlParameter("@porapl", porapl);
                    p[9] = new SqlParameter("@cancom", cancom);
                    p[10] = new SqlParameter("@rendim", rendim);
                    p[11] = new SqlParameter("@prebas", prebas);
                    p[12] = new SqlParameter("@preuni", preuni);
                    // The computed pti is stored as the item cost in place of any cost sent by the
                    // client.
                    p[13] = new SqlParameter("@coscom", pti);
                    p[14] = new SqlParameter("@distra", distra);
                    
                    p[15] = new SqlParameter("@codusu", item.codusu);
                    // The update time comes from the web server's local clock.
                    p[16] = new SqlParameter("@fecact", DateTime.Now);
                    p[17] = new SqlParameter("@id_obraO", item.id_obraO);
                    p[18] = new SqlParameter("@retorno", SqlDbType.Int);
                    p[18].Direction = ParameterDirection.Output;

                    //Actualizacion                                
                    bd.Update(proc + "actualizar", p, ref error);
                }
                return;
            }
            catch (Exception e)
            {
                // The bare throw rethrows with the original stack, so the caller sees the error
                // and later items are not processed.
                throw;
            }
        }

        //Eliminar
        public string Delete(string id_apu, string id_obra,string id_emp)
        {

            // @id_apu_item is sent as an empty string, so only the APU, project and company
            // identify what the procedure removes.
            SqlParameter[] p = new SqlParameter[5];
            p[0] = new SqlParameter("@id_apu_item", "");
            p[1] = new SqlParameter("@id_apu", id_apu);
            p[2] = new SqlParameter("@id_obra", id_obra);
            p[3] = new SqlParameter("@id_emp", id_emp);
            p[4] = new SqlParameter("@retorno", SqlDbType.Int);
            p[4].Direction = ParameterDirection.Output;

            //Eliminacion                        
            bd.Delete(proc + "eliminar", p, ref error);

            // The output becomes "" when null and the integer as text otherwise.
            string r = "" + p[4].Value;
            return r;

        }

        //Actualizar SOLO de cuantificacion herramienta
        public string Herramienta(Apu_items itemH)
        {

            SqlParameter[] p = new SqlParameter[7];            
            // tippor and porapl go straight to the procedure with no convertirDecimal step and no
            // percentage rule.
            p[0] = new SqlParameter("@tippor", itemH.tippor);
            p[1] = new SqlParameter("@porapl", itemH.porapl);
            p[2] = new SqlParameter("@id_apu", itemH.id_apu);
            p[3] = new SqlParameter("@cod_apu", itemH.cod_apu);
            p[4] = new SqlParameter("@codusu", itemH.codusu);
            p[5] = new SqlParameter("@id_obra", itemH.id_obra);
            p[6] = new SqlParameter("@id_emp", itemH.id_emp);
            
            //Actualizacion                                
            bd.Delete(proc + "herramienta", p, ref error);

            // After the percentage update, prices are recomputed for the whole project, not only
            // for this APU.
            CuantificacionController c = new CuantificacionController();
            c.Cuantificacion_Precios(itemH.id_obra.ToString(), itemH.id_emp.ToString());

            // It always returns "", and exceptions from either step propagate.
            return "";

        }

        //Actualizar Precios del item por cambio en la tabla maestra
        public void Actualizar_Precios(string id_apu_item, string precio, string id_emp)
        {

            // The price travels as the caller's string, and the procedure returns nothing.
            SqlParameter[] p = new SqlParameter[3];
            p[0] = new SqlParameter("@id_apu_item", id_apu_item);
            p[1] = new SqlParameter("@id_emp", id_emp);
            p[2] = new SqlParameter("@precio", precio);

            //Actualizacion                                
            bd.Delete(proc + "actualizarPrecios", p, ref error);
        }


        //Cambiar item por otro
        public string Cambiar_Recurso(Apu_items item, string codcomD)
        {
            // codcom names the current resource and codcomD the one to use instead, within the
            // given APU, project and company.
            SqlParameter[] p = new SqlParameter[8];
            p[0] = new SqlParameter("@tipcom", item.tipcom);
            p[1] = new SqlParameter("@codcom", item.codcom);
            p[2] = new SqlParameter("@codcomD", codcomD);            
            p[3] = new SqlParameter("@cod_apu", item.cod_apu);            
            p[4] = new SqlParameter("@codusu", item.codusu);
            p[5] = new SqlParameter("@id_obra", item.id_obra);
            p[6] = new SqlParameter("@id_emp", item.id_emp);
            p[7] = new SqlParameter("@retorno", SqlDbType.Int);
            p[7].Direction = ParameterDirection.Output;

            //Actualizacion                                
            bd.Update(proc + "cambiarRecurso", p, ref error);

            // The output becomes "" when null and the integer as text otherwise.
            string r = "" + p[7].Value;
            return r;
        }


        //===================================================Utilidades=====================================================//

        //Conversiones
        public double convertirDouble(String var)
        {
            // Blank or whitespace input is skipped and stays 0. A null input throws at Trim, and
            // the empty catch turns that into 0 as well.
            double retorno = 0;
            try
            {
                if (var.Trim().Length > 0)
                {
                    // double.Parse follows the server's current culture, and any failure leaves 0.
                    retorno = double.Parse(var);
                }
            }
            catch
            {
            }
            return retorno;
        }
        public decimal convertirDecimal(String var)
        {
            // There is no blank check, so "" and null both fail to parse and return 0, as does
            // text like "abc".
            decimal retorno = 0;

            try
            {
                retorno = decimal.Parse(var);
            }
            catch
            {
            }
            return retorno;
        }
    }
}
