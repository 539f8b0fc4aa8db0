/*
 * Holds one Centro record as a flat set of settable properties with no logic. It is tied to other
 * records by four integer ids (id_obra, id_propietario, id_proyecto, id_emp) and otherwise holds
 * strings, bool flags, decimals and ints. Since all are value types or strings with defaults, a
 * new Centro has every flag false, every number 0 and every string null.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Centro
    {
       
        public string cod_obra {get; set;} 
        public string grupo {get; set;} 
        public string nom_obra {get; set;} 
        public string direcc {get; set;} 
        public string nompr1 {get; set;} 
        public string observa {get; set;} 
        public string ciudad {get; set;} 
        public string codcu {get; set;} 
        public string auxiliar {get; set;} 
        public string bodega {get; set;} 
        public string codbog {get; set;} 
        public string obrasoc {get; set;} 
        public string manaiu {get; set;} 
        public string cap {get; set;} 
        public string observa2 {get; set;} 
        public string capbaja {get; set;} 

        /// <summary>
        /// Each of these bools is independent; nothing here stops, for example, comparativo and
        /// comparativo2 from both being true.
        /// </summary>
        public bool concant {get; set;} 
        public bool concant2 {get; set;} 
        public bool concant3 {get; set;} 
        public bool concant4 {get; set;} 
        public bool concant5 {get; set;} 
        public bool autoriza {get; set;} 
        public bool autoriza2 {get; set;} 
        public bool incdes {get; set;} 
        public bool inciva {get; set;} 
        public bool obrcon {get; set;} 
        public bool obrurb {get; set;} 
        public bool vis {get; set;} 
        public bool noaiva {get; set;} 
        public bool noades {get; set;} 
        public bool predis {get; set;} 
        public bool protocolo {get; set;} 
        public bool acta {get; set;} 
        public bool fiducia {get; set;} 
        public bool chkhistorico {get; set;} 
        public bool chkdevolucion {get; set;} 
        public bool reteiva {get; set;} 
        public bool temporal {get; set;} 
        public bool comparativo {get; set;} 
        public bool comparativo2 {get; set;} 
        
        /// <summary>
        /// dias is a decimal here, while Empresa.dias is an int, so copying between them needs a
        /// conversion.
        /// </summary>
        public decimal dias {get; set;} 
        public decimal porpre {get; set;} 
        public decimal vcomparativo {get; set;} 
        
        /// <summary>
        /// These ints are plain numbers; no enum or range check limits what estado, tipobr or color
        /// may hold.
        /// </summary>
        public int opcred {get; set;} 
        public int estado {get; set;} 
        public int tipobr {get; set;} 
        public int color {get; set;} 
        
        public string codusu {get; set;} 
        
        /// <summary>
        /// fecpro is a string, not a DateTime, so no date format is checked here.
        /// </summary>
        public string fecpro {get; set;} 

        public int id_obra {get; set;}
        public int id_propietario {get; set;}
        public int id_proyecto {get; set;}

        public int id_emp {get; set;}
    }
}
