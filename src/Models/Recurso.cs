/*
 * Holds one Recurso record as settable properties with no logic. It points to related rows by
 * integer ids (id_grupo, id_linea, id_prov, id_obra, id_emp) and also holds string codes such as
 * cod_linea and codpro, which nothing here keeps in step with those ids.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Recurso
    {
      public int id_recurso {get; set;}
      public int id_grupo {get; set;}
      public int id_linea {get; set;}
      public int id_prov {get; set;}
      public int id_obra { get; set;}
      public int id_emp { get; set;}
      public string tipo { get; set;}
      public string cod_recurso { get; set;}
      public string nom_recurso {get; set;}
      public string und_recurso {get; set;}
      public string cod_linea {get; set;}
      public string codref {get; set;}
      public string moneda {get; set;}
      public string codusu {get; set;}
      public string tipppto {get; set;}
      public string cod_fase {get; set;}
      public string codobr {get; set;}
      public string codpro {get; set;}
      /// <summary>
      /// These decimals default to 0, and none, such as preuni or prebas, is computed from the
      /// others here.
      /// </summary>
      public decimal preuni {get; set;}
      public decimal prebas {get; set;}
      public decimal pordes {get; set;}
      public decimal poriva {get; set;}
      public decimal kprest {get; set;}
      public decimal preunialt {get; set;}
      public decimal factor {get; set;}
      public decimal peso {get; set;}
      /// <summary>
      /// stock is an int, so it holds whole numbers only, unlike the decimal fields above.
      /// </summary>
      public int stock {get; set;}
      public bool ivarec {get; set;}
      public bool activo {get; set;}
      public bool conable {get; set;}
      public bool desconta {get; set;}
      public bool ivaex {get; set;}
      public bool marrec {get; set;}
      /// <summary>
      /// trm is a bool here, unlike the decimal Empresa.trm.
      /// </summary>
      public bool trm {get; set;}
      public bool temporal {get; set;}
      public bool act_controlable {get; set;}
      public bool act_deducible {get; set;}
    }
}
