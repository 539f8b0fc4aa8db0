/*
 * Manages groups through stored procedures that share one prefix. Get returns a DataTable for a
 * company, Post saves a group and returns its @retorno output, and Delete returns a code taken
 * from a character output parameter. Importar replays Post over an array, and Get2 answers with a
 * fixed string.
 */
using Edificar10.BD;
using Edificar10.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Edificar10.Controllers.SPO
{
    public class GrupoController : ApiController
    {
        //Variables globales 
        static string error = "";
        static string proc = "proc_spo_grupos_";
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

        //metodo sin base de datos
        public string Get2()
        {
            return "{ nombre: 'Bridevik Project Cloud', version: '10.1'}";
        }

        public string Post(Grupo grupo)
        {
            try
            {
                SqlParameter[] param =
                {
                
                  new SqlParameter("@cod_grupo",grupo.cod_grupo),
                  new SqlParameter("@nom_grupo",grupo.nom_grupo),
                  new SqlParameter("@tipo",grupo.tipo),
                  new SqlParameter("@codusu",grupo.codusu),
                  new SqlParameter("@id_emp",grupo.id_emp),
                  new SqlParameter("@nuevo_reg",grupo.nuevo_reg),
                  //siempre
                  new SqlParameter("@retorno",SqlDbType.Int){Direction=ParameterDirection.Output}
                 };
                bd.Update(proc + "actualizar", param, ref error);
                // Index 6 is @retorno, after the six input values. A null output value reads as
                // "".
                string Resultado = param[6].Value + "";
                return Resultado;
            }
            catch (Exception e) { return "0"; }
        }
        public string Delete(string cod_grupo, string id_emp)
        {
            // @cod_linea is a five-character output, so a shorter code comes back padded with
            // spaces. The Trim below strips them, and a null or blank value ends up as "".
            SqlParameter[] param =
                {

                 new SqlParameter("@cod_grupo",cod_grupo),
                 new SqlParameter("@id_emp",id_emp),
                 new SqlParameter("@cod_linea",SqlDbType.Char,5){Direction=ParameterDirection.Output}
                  };
            bd.Delete(proc + "delete", param, ref error);
            string Resultado = param[2].Value + "";
            if (Resultado.Trim() != "")
            {
                return Resultado.Trim();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Counts only results of exactly "1" from Post. A null array throws on Length, and the
        /// catch returns 0.
        /// </summary>
        public int Importar(Grupo[] grupos)
        {
            int filas = 0;
            try
            {
                for (int i = 0; i < grupos.Length; i++)
                {
                    Grupo grupo = grupos[i];
                    string respuesta = Post(grupo);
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

      
    }
}
