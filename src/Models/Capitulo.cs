/*
 * Holds one Capitulo record as settable properties. Besides cod_capitulo and nom_capitulo it has a
 * second pair ending in D and two frente ids ending in O and D, all set independently.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Capitulo
    {
        public int id_capitulo { get; set; }
        public string cod_capitulo { get; set; }
        public string nom_capitulo { get; set; }
        public string tipo { get; set; }
        public string codusu { get; set; }
        public string tipppto { get; set; }
        public int id_obra { get; set; }
        public int id_emp { get; set; } 
        public string cod_capituloD { get; set; }
        public string nom_capituloD { get; set; }

        public int id_frenteO { get; set; }
        public int id_frenteD { get; set; }

  }
}
