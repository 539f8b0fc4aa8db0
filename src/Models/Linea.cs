/*
 * Holds one Linea row; its cod_grupo string shares its name with Grupo.cod_grupo, and nothing here
 * checks a match.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Linea
    {
      public int id_linea {get; set;}
      public string cod_grupo {get; set;}
      public string cod_linea {get; set;}
      public string nom_linea {get; set;}
      public string codusu { get; set; }
      public int id_emp { get; set; }
      public bool nuevo_reg { get; set; }
    }
}
