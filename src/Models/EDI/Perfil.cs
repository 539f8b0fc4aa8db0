/*
 * Holds one Perfil row: string codes and a name plus six bool flags, including nuevo_reg. All
 * flags default to false.
 */
using System.Web;

namespace Edificar10.Models.EDI
{
  public class Perfil
  {
    public string codperf { get; set; }
    public string nomperf { get; set; }
    public string codmod { get; set; }
    public string codusu { get; set; }
    public bool modent { get; set; }
    public bool modnue { get; set; }
    public bool modedi { get; set; }
    public bool modeli { get; set; }
    public bool modimp { get; set; }
    public bool nuevo_reg { get; set; }
  }
}
