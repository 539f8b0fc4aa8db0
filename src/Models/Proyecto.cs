/*
 * Holds one Proyecto row of settable properties; logo is a plain string with no format check.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Proyecto
    {
      public int id_proyecto {get; set;}
      public string cod_proyecto {get; set;}
      public string nom_proyecto {get; set;}
      public string logo {get; set;}
      public string tipo { get; set; }
      public string codusu { get; set; }
      public int id_emp { get; set; }
    }
}
