/*
 * Holds one Frente record: ids, codes, and three canfre and three area decimals that all default
 * to 0 and are set independently.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Frente
    {
        public int id_frente { get; set; }
        
        public string cod_frente { get; set; }
        public string nom_frente { get; set; }
        public string codusu { get; set; }
        public string tipppto { get; set; }
        
        public decimal canfre { get; set; }
        public decimal canfre2 { get; set; }
        public decimal canfre3 { get; set; }
        public decimal area { get; set; }
        public decimal area2 { get; set; }
        public decimal area3 { get; set; }

        public int id_obra { get; set; }
        public int id_emp { get; set; }

    }
}
