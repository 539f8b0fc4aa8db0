/*
 * Holds one Incidencia row: code, name, user code, id_emp and a nuevo_reg flag.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Incidencia
    {
      public string codinc { get; set;}
      public string nominc { get; set;}
      public string codusu { get; set;}
      public int id_emp { get; set;}
      public bool nuevo_reg { get; set; }
    }
}
