/*
 * Holds one Usuario row as settable properties with no behaviour. The expiry is kept twice, as
 * DateTime fecexp (DateTime.MinValue if unset) and string fecexp2, and nothing keeps the two in
 * step.
 */
using System;
using System.Web;

namespace Edificar10.Models.EDI
{
  public class Usuario
  {
    public string codusr { get; set; }
    public string conusu { get; set; }
    public string nomusu { get; set; }
    public string codperf { get; set; }
    public string codusu { get; set; }
    public string email { get; set; }
    public string clave { get; set; }
    public string servicio { get; set; }
    public string codusr2 { get; set; }
    public string clave2 { get; set; }
    public string fecexp2 { get; set; }

    public DateTime fecexp { get; set; }
    public bool supusu { get; set; }
    public bool inactivo { get; set; }
    public bool ssl { get; set; }
    public bool nuevo_reg { get; set; }
  }
}
