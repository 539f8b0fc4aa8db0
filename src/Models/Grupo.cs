/*
 * Holds one Grupo row of settable properties; nuevo_reg is a bool that defaults to false.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Grupo
    {
      public int id_grupo {get; set;}
      public string cod_grupo {get; set;}
      public string nom_grupo {get; set;}
      public string tipo { get; set; }
      public string codusu { get; set; }
      public int id_emp { get; set; }
      public bool nuevo_reg { get; set; }
    }
}
