/*
 * Binds request values for Tercero records and their related detail rows to SqlParameter arrays
 * and runs stored procedures that share one prefix and differ by suffix. Queries return the
 * DataTable in a 200 response, while writes go through bd.Update or bd.Delete and answer with a
 * string. Post returns the @retorno output of the save procedure. The region methods return "" on
 * success and "0" after a caught exception, and Delete has no try block. GetConsecutivo reads the
 * same consultas procedure as GetConsultas to derive the next six-digit code, and Importar replays
 * Post over an array.
 */
using Edificar10.BD;
using Edificar10.Models.EDI;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Edificar10.Controllers.EDI
{
    public class TerceroController : ApiController
    {

        //Variables globales 
        static string error = "";
        /// <summary>
        /// Every procedure called here begins with this prefix. The region methods append suffixes
        /// such as ciiu_actualizar or grupos_actualizar.
        /// </summary>
        static string proc = "proc_edi_prov_";
        public ConexionBD bd = new ConexionBD();

        #region PROVEEDOR
        public HttpResponseMessage Get(string id_emp)
        {

            SqlParameter[] param =

            {
                 
                  new SqlParameter("@id_emp",id_emp)

             };
            DataTable datos = bd.Select(proc + "consulta", param, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, datos);
        }

        [HttpGet]
        public HttpResponseMessage GetConsultas(string opcion, string id_emp)
        {
            SqlParameter[] param =

            {

                 new SqlParameter("@opcion",opcion),
                 new SqlParameter("@id_emp",id_emp) 

             };
            DataTable datos = bd.Select(proc + "consultas", param, ref error);
            return Request.CreateResponse(HttpStatusCode.OK, datos);
        }
        

        public string Post(Tercero Prov)
        {
            try
            {
                // A null fecter is filled in on the object itself with the server's current date
                // in its culture's short-date format. The passed instance keeps that value, and
                // this includes array elements during Importar.
                if (Prov.fecter == null)
                {
                    Prov.fecter = DateTime.Now.ToShortDateString();
                }
                // Forty-three parameters in a fixed order. @fecact always takes DateTime.Now at
                // call time rather than a value from Prov.
                SqlParameter[] param =
                {
                  new SqlParameter("@codpro",Prov.codpro),
                  new SqlParameter("@nompro",Prov.nompro),
                  new SqlParameter("@nom_rep",Prov.nom_rep),
                  new SqlParameter("@nitpro",Prov.nitpro),
                  new SqlParameter("@dv",Prov.dv),
                  new SqlParameter("@fecter",Prov.fecter),
                  new SqlParameter("@tipoid",Prov.tipoid),
                  new SqlParameter("@tipper",Prov.tipper),
                  new SqlParameter("@codpais",Prov.codpais),
                  new SqlParameter("@coddep",Prov.coddep),
                    new SqlParameter("@codciu",Prov.codciu),
                  new SqlParameter("@dirpro",Prov.dirpro),
                  new SqlParameter("@telefo",Prov.telefo),
                  new SqlParameter("@contacto",Prov.contacto),
                  new SqlParameter("@email",Prov.email),
                  new SqlParameter("@web",Prov.web),
                  new SqlParameter("@plaind",Prov.plaind),
                  new SqlParameter("@reg_mtl",Prov.reg_mtl),
                  new SqlParameter("@ciiu",Prov.ciiu),
                  new SqlParameter("@clase",Prov.clase),
                  new SqlParameter("@observa",Prov.observa),
                  
                    new SqlParameter("@especializa",Prov.especializa),
                    new SqlParameter("@cliente",Prov.cliente),
                    new SqlParameter("@inactivo",Prov.inactivo),
                    new SqlParameter("@proveedor",Prov.proveedor),
                    new SqlParameter("@contratista",Prov.contratista),
                    new SqlParameter("@provisional",Prov.provisional),
                    new SqlParameter("@grancon",Prov.grancon),
                    new SqlParameter("@regcom",Prov.regcom),
                    new SqlParameter("@regsim",Prov.regsim),
                    new SqlParameter("@autret",Prov.autret),
                    new SqlParameter("@autret1",Prov.autret1),
                    new SqlParameter("@act_ind",Prov.act_ind),
                    new SqlParameter("@act_com",Prov.act_com),
                    new SqlParameter("@act_ser",Prov.act_ser),
                    new SqlParameter("@ica",Prov.ica),
                    new SqlParameter("@tarifa",Prov.tarifa),
                    new SqlParameter("@tasa",Prov.tasa),
                    new SqlParameter("@codusu",Prov.codusu),
                    new SqlParameter("@fecact",DateTime.Now),
                    new SqlParameter("@id_prov",Prov.id_prov),
                    new SqlParameter("@id_emp",Prov.id_emp),
                  
                  //siempre
                  new SqlParameter("@retorno",SqlDbType.Int){Direction=ParameterDirection.Output}
                 };
                bd.Update(proc + "actualizar", param, ref error);
                // Index 42 is @retorno, the 43rd and last parameter. Adding a field anywhere above
                // it requires updating this index, or another parameter's value is returned.
                string Resultado = param[42].Value + "";
                return Resultado;
            }
            catch (Exception e) { return "0"; }
        }

        /// <summary>
        /// Deletes by id_prov and id_emp together. It returns "" whenever bd.Delete returns, and an
        /// exception leaves the action because there is no try block.
        /// </summary>
        public string Delete(string id_prov, string id_emp)
        {
            SqlParameter[] param =
            {
                 new SqlParameter("@id_prov",id_prov),
                 new SqlParameter("@id_emp",id_emp)

            };
            bd.Delete(proc + "eliminar", param, ref error);
            return "";
        }


        /// <summary>
        /// Calls the consultas procedure with the given opcion and reads column codpro from the
        /// first row. The result is that value plus one, left-padded with zeros to six digits.
        /// </summary>
        public string GetConsecutivo(string opcion, string id_emp)
        {
            SqlParameter[] param =
            {

                 new SqlParameter("@opcion",opcion),
                 new SqlParameter("@id_emp",id_emp)

             };
            DataTable datos = bd.Select(proc + "consultas", param, ref error);

            string consecutivo = "";

            if (datos.Rows.Count > 0)
            {
                consecutivo = datos.Rows[0]["codpro"].ToString();
                // An empty codpro, like an empty result set, starts the sequence at 000001.
                if (consecutivo == "")
                {
                    consecutivo = "000001";
                }
                else
                {
                    // Example: "000041" parses to 41 and becomes "000042". PadLeft never
                    // truncates, so "999999" yields "1000000". A non-numeric codpro makes
                    // int.Parse throw out of the action.
                    consecutivo = (int.Parse(consecutivo) + 1).ToString().PadLeft(6,'0');
                }

            }
            else
            {
                consecutivo = "000001";
            }

            return consecutivo;

        }

        public int Importar(Tercero[] terceros)
        {
            int filas = 0;
            try
            {
                for (int i = 0; i < terceros.Length; i++)
                {
                    Tercero prov = terceros[i];
                    string respuesta = Post(prov);
                    if (respuesta != "0")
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

        #endregion

        #region CIIU
        /// <summary>
        /// fecact is passed through as the caller's string, unlike Post, which stamps DateTime.Now.
        /// "" means the call completed and "0" means an exception was caught.
        /// </summary>
        public string Ciiu(string codciiu, string nomciiu, string codusu,string fecact, string id_emp)
        {
            try
            {

                SqlParameter[] param =

               {


                  new SqlParameter("@codciiu",codciiu),
                  new SqlParameter("@nomciiu",nomciiu),
                  new SqlParameter("@codusu",codusu),
                  new SqlParameter("@fecact",fecact),
                  new SqlParameter("@id_emp",id_emp),

             };


                bd.Update(proc + "ciiu_actualizar", param, ref error);



                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }
        #endregion

        #region CLASE
        /// <summary>
        /// Has the same shape and return convention as Ciiu, with clase values sent to
        /// clases_actualizar.
        /// </summary>
        public string Clases(string codclase, string nomclase, string codusu, string fecact, string id_emp)
        {
            try
            {

                SqlParameter[] param =

               {


                  new SqlParameter("@codclase",codclase),
                  new SqlParameter("@nomclase",nomclase),
                  new SqlParameter("@codusu",codusu),
                  new SqlParameter("@fecact",fecact),
                  new SqlParameter("@id_emp",id_emp),

             };

                bd.Update(proc + "clases_actualizar", param, ref error);



                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }
        #endregion

        #region DESCUENTOS
        /// <summary>
        /// Every value, including nro_dias and porcent, arrives and is sent as a string. Any
        /// conversion to numeric types is left to the procedure call on the server.
        /// </summary>
        public string Dsctos(string codigo,string nro_dias, string porcent,string predetermi,string id_prov,string id_emp)
        {
            try
            {

                SqlParameter[] param =

               {

                 new SqlParameter("@codigo",codigo),
                  new SqlParameter("@nro_dias",nro_dias),
                  new SqlParameter("@porcent",porcent),
                  new SqlParameter("@predetermi",predetermi),
                  new SqlParameter("@id_prov",id_prov),
                  new SqlParameter("@id_emp",id_emp),
                  

             };
                bd.Update(proc + "dsctos_actualizar", param, ref error);

                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }
        #endregion

        #region PAGOS
        /// <summary>
        /// Takes exactly the same arguments as Dsctos and differs only in the procedure suffix,
        /// pagos_actualizar.
        /// </summary>
        public string Pagos(string codigo, string nro_dias, string porcent, string predetermi, string id_prov, string id_emp)
        {
            try
            {

                SqlParameter[] param =

               {

                 new SqlParameter("@codigo",codigo),
                  new SqlParameter("@nro_dias",nro_dias),
                  new SqlParameter("@porcent",porcent),
                  new SqlParameter("@predetermi",predetermi),
                  new SqlParameter("@id_prov",id_prov),
                  new SqlParameter("@id_emp",id_emp),
             };

                bd.Update(proc + "pagos_actualizar", param, ref error);
                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }
        #endregion

        #region GRUPOS
        /// <summary>
        /// Sends one codgru for the given id_prov and id_emp to grupos_actualizar. It returns "" or
        /// "0" like the other region methods.
        /// </summary>
        public string Grupos(string codgru, string codusu, string id_prov, string id_emp)
        {
            try
            {

                SqlParameter[] param =

               {

                  new SqlParameter("@codgru",codgru),
                  new SqlParameter("@codusu",codusu),
                  new SqlParameter("@id_prov",id_prov),
                  new SqlParameter("@id_emp",id_emp),

             };
                bd.Update(proc + "grupos_actualizar", param, ref error);
                return "";
            }
            catch (Exception e)
            {
                return "0";
            }
        }
        #endregion
    }

}
