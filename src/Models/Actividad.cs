/*
 * Holds one Actividad record as plain settable properties, with no constructor, logic or
 * validation. It points to related records both by integer ids (id_frente, id_capitulo, id_apu,
 * id_obra, id_emp, id_obraO) and by string codes (cod_apu, cod_capitulo, cod_frente). Nothing here
 * keeps an id and its code in step, so whatever fills the object must set both.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Actividad
    {
        public int id_actividad { get; set; }
        public int id_frente { get; set; }
        public int id_capitulo { get; set; }
        public int id_apu { get; set; }
        public int id_obra { get; set; }
        public int id_emp { get; set; }
        public int id_obraO {get; set; }

        public string cod_apu { get; set; }
        public string cod_alterno { get; set; }
        public string nom_actividad { get; set; }
        public string und_actividad { get; set; }
        public string tipana { get; set; }
        public string ordana { get; set; }
        public string estado { get; set; }
        public string itmpag { get; set; }
        public string nom_largo_actividad { get; set; }
        public string codusu { get; set; }
        public string auxiliar { get; set; }
        public string cod_capitulo { get; set; }
        public string cod_frente { get; set; }
        public string descriptor {get; set;} 
        public string grafico {get; set;} 
        /// <summary>
        /// The decimals here default to 0 and none is computed from the others, so an unset preana
        /// reads the same as a real zero.
        /// </summary>
        public decimal canana { get; set; }
        public decimal preana { get; set; }   
        public decimal cosana { get; set; }   
        public decimal aiualt { get; set; }   
        public decimal preequ { get; set; }   
        public decimal premat { get; set; }   
        public decimal premob { get; set; }   
        public decimal pretra { get; set; }   
        public decimal prevar { get; set; }    

        /// <summary>
        /// Every bool in this class defaults to false when not set, so an object built without
        /// these flags has all of them off.
        /// </summary>
        public bool state {get; set;} 
        public bool adirecto {get; set;} 
        public bool conable {get; set;} 
        public bool conable2 {get; set;} 
        public bool autoriza {get; set;} 
        public bool autoriza2 {get; set;} 
        public bool pausa {get; set;} 

        /// <summary>
        /// opcion and valor are plain strings, set and read like any other property.
        /// </summary>
        public string opcion { get; set; }
        public string valor { get; set; }

        public bool sw {get; set;}
  }
}
