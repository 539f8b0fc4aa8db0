/*
 * Holds one Indirecto row of settable properties with no logic. valnov is a string while pornov is
 * a decimal defaulting to 0, so the two are set and read separately.
 */
using System.Web;

namespace Edificar10.Models.SPO
{
  public class Indirecto
  {
    public string codnov {get; set;}
    public string nomnov {get; set;}
    public string tipnov {get; set;}
    public string valnov {get; set;}
    public string forope {get; set;}
    public string novapl {get; set;}
    public string codusu {get; set;}

    public int id_emp {get; set;}
    public int id_obra {get; set;}

    public decimal pornov {get; set;}
    
    public bool nuevo_reg {get; set;}
  }
}
