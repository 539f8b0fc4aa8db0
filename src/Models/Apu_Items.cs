/*
 * Holds one Apu_items row as settable properties with no behaviour. It names its parent Apu by
 * both id_apu and cod_apu. fecact is a string, so its format is whatever the filler supplies.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Apu_items
    {
        public int id_apu_item { get; set; }
        public int id_apu { get; set; }
        public int id_item {get; set;}

        public string cod_apu { get; set; }
        public string tipcom { get; set; }
        public string codcom { get; set; }
        public string tippor { get; set; }
        public string codusu { get; set; }
        public string fecact { get; set; }
        
        /// <summary>
        /// All seven decimals start at 0, and none is derived from the others here.
        /// </summary>
        public decimal cancom { get; set; }
        public decimal rendim { get; set; }
        public decimal distra { get; set; }
        public decimal porapl { get; set; }
        public decimal prebas { get; set; }
        public decimal preuni { get; set; }
        public decimal coscom { get; set; }

        public int id_obra { get; set; }
        public int id_emp { get; set; }

        public int id_obraO {get; set; }
  }
}
