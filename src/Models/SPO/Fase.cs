/*
 * Holds one Fase row: code, name, user code, id_obra, id_emp and a nuevo_reg flag defaulting to
 * false.
 */
using System.Web;

namespace Edificar10.Models.SPO {
  public class Fase {
    public string cod_fase {get; set;}
    public string nom_fase {get; set;}
    public string codusu { get; set; }
    public int id_obra { get; set; }
    public int id_emp { get; set; }
    public bool nuevo_reg { get; set; }
  }
}
