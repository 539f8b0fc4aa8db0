/*
 * Holds one Tercero record as settable properties with no logic. It mixes text fields, bool flags,
 * decimals and ids (id_obra, id_prov, id_emp), each set independently. Dates come in two forms:
 * fecter as a string and fecact as a DateTime.
 */
using System;
using System.Web;

namespace Edificar10.Models.EDI
{
  public class Tercero
  {
    public string codpro { get; set; }
    public string nompro { get; set; }
    public string nitpro { get; set; }
    public string dirpro { get; set; }
    public string ciudad { get; set; }
    public string telefo { get; set; }
    public string faxpro { get; set; }
    public string email { get; set; }
    public string contacto { get; set; }
    public string nom_rep { get; set; }
    public string web { get; set; }
    public string reg_mtl { get; set; }
    public string plaind { get; set; }
    public string observa { get; set; }
    public string depto { get; set; }
    public string reteica { get; set; }
    public string coddep { get; set; }
    public string codciu { get; set; }
    public string activi { get; set; }
    public string dv { get; set; }
    public string codica { get; set; }
    public string tipoid { get; set; }
    public string tipper { get; set; }
    public string nombre1 { get; set; }
    public string nombre2 { get; set; }
    public string apellido1 { get; set; }
    public string apellido2 { get; set; }
    public string codpais { get; set; }
    public string ciiu { get; set; }
    public string clase { get; set; }
    public string celular { get; set; }
    public string especializa { get; set; }
    public string ctaCREE { get; set; }
    public string adjunto { get; set; }
    public string nomid { get; set; }
    public string nomdep { get; set; }

    /// <summary>
    /// tipper2 and ciudad1 are separate from tipper and ciudad; nothing copies values between them.
    /// </summary>
    public string tipper2 { get; set; }
    public string ciudad1 { get; set; }

    /// <summary>
    /// These bools default to false; cliente, proveedor and contratista are independent, so one
    /// Tercero can have several set.
    /// </summary>
    public bool autret { get; set; }
    public bool regsim { get; set; }
    public bool inactivo { get; set; }
    public bool grancon { get; set; }
    public bool autret1 { get; set; }
    public bool ica { get; set; }
    public bool act_ind { get; set; }
    public bool act_com { get; set; }
    public bool act_ser { get; set; }
    public bool regcom { get; set; }
    public bool cliente { get; set; }
    public bool proveedor { get; set; }
    public bool contratista { get; set; }
    public bool provisional { get; set; }

    /// <summary>
    /// The decimals default to 0, and none is derived from the others here.
    /// </summary>
    public decimal tarifa { get; set; }
    public decimal porfte { get; set; }
    public decimal porica { get; set; }
    public decimal retencion { get; set; }
    public decimal porCREE { get; set; }


    public decimal tarifadif { get; set; }
    public decimal tasa { get; set; }

    /// <summary>
    /// fecter is a free string, while fecact is a non-nullable DateTime that reads as
    /// DateTime.MinValue when never set.
    /// </summary>
    public string fecter { get; set; }
    public DateTime fecact { get; set; }
    public string codusu { get; set; }
    public int id_obra { get; set; }
    public int id_prov { get; set; }
    public int id_emp { get; set; }
  }
}
