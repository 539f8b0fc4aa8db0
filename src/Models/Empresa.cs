/*
 * Holds one Empresa record as settable properties with no logic: text fields, many bool flags,
 * decimals, ints, and the ids id_emp and id_unica. A new instance has every flag false, every
 * number 0 and every string null until something sets them.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Empresa
    {
       
        public string codcon {get; set;}
        public string nomemp {get; set;} 
        public string nitemp {get; set;} 
        public string diremp {get; set;} 
        public string ciuemp {get; set;} 
        public string telemp {get; set;} 
        public string faxemp {get; set;} 
        public string repemp {get; set;} 

        public bool agrupa {get; set;} 
        public bool agrupa2 {get; set;} 
        public bool agrupa3 {get; set;} 
        public bool grancon {get; set;} 
        public bool regcom {get; set;} 
        public bool abrcon {get; set;} 
        /// <summary>
        /// chk1 to chk19 skips chk14's successor chk15; each remaining chk is a separate bool.
        /// </summary>
        public bool chk1 {get; set;} 
        public bool chk2 {get; set;} 
        public bool chk3 {get; set;} 
        public bool chk4 {get; set;} 
        public bool chk5 {get; set;} 
        public bool chk6 {get; set;} 
        public bool chk7 {get; set;} 
        public bool chk8 {get; set;} 
        public bool chk9 {get; set;} 
        public bool chk10 {get; set;} 
        public bool chk11 {get; set;} 
        public bool chk12 {get; set;} 
        public bool chk13 {get; set;}
        public bool chk14 {get; set;} 
        public bool chk16 {get; set;} 
        public bool chk17 {get; set;} 
        public bool chk18 {get; set;} 
        public bool chk19 {get; set;} 
        public bool intervento {get; set;} 
        public bool conttop {get; set;} 

        /// <summary>
        /// trm is a decimal here, while Recurso.trm is a bool, so the two do not copy directly.
        /// </summary>
        public decimal ivareg {get; set;} 
        public decimal ivasim {get; set;} 
        public decimal ivamat {get; set;} 
        public decimal salmin {get; set;} 
        public decimal trm {get; set;} 
        public decimal rango {get; set;} 
        public decimal rango2 {get; set;} 

        /// <summary>
        /// inicial, final, dias and dias2 are plain ints; nothing checks that inicial is at most
        /// final.
        /// </summary>
        public int inicial {get; set;} 
        public int final {get; set;} 
        public int dias {get; set;} 
        public int dias2 {get; set;} 
        
        /// <summary>
        /// These strings are stored as given, with no format check.
        /// </summary>
        public string cguno {get; set;} 
        public string concg1 {get; set;} 
        public string concg2 {get; set;} 
        public string concg3 {get; set;} 
        public string rutacg {get; set;} 
        public string rutaco {get; set;} 
        public string rutasp {get; set;} 
        public string rutavi {get; set;} 
        public string rutasave {get; set;} 
        public string rutaminuta {get; set;} 
        public string rutafact {get; set;} 
        public string rutaadjunto {get; set;} 
        public string rutaplexos {get; set;} 
        public string rutadatax {get; set;} 
        public string logo {get; set;}
        public string unica {get; set;}
        public string asociada {get; set;}
        public string moneda {get; set;}
        public string zona {get; set;}
        public string ciudad {get; set;}
        public string codemp2 {get; set;}

        /// <summary>
        /// id_unica is an int kept apart from the string unica; nothing links them here.
        /// </summary>
        public int id_emp {get; set;}
        public int id_unica {get; set;}
    }
}
