/*
 * Holds one Apu record as settable properties with no behaviour. It carries two codes (cod_apu,
 * cod_apu2) and chapter data three ways (id_capitulo, cod_capitulo, nom_capitulo), each set on its
 * own.
 */
using System.Web;

namespace Edificar10.Models
{
    public class Apu
    {
        public int id_apu { get; set; }
        public string cod_apu { get; set; }
        public string cod_apu2 { get; set; }
        public string nom_apu { get; set; }
        public string nom_largo_apu { get; set; }
        public string und_apu { get; set; }
        public string tipo { get; set; }

        public string agrupador { get; set; }
        public string cod_capitulo { get; set; }
        public string nom_capitulo { get; set; }
        public string descriptor { get; set; }

        public string archivo { get; set; }
        /// <summary>
        /// cantidad, preana and valor start at 0; nothing here multiplies or checks them.
        /// </summary>
        public decimal cantidad { get; set; }
        public decimal preana { get; set; }
        public decimal valor { get; set; }
        public bool marana { get; set; }
        public bool adirecto { get; set; }
        public bool inactiva { get; set; }
        public string codusu { get; set; }

        public int id_capitulo { get; set; }
        public int id_obra { get; set; }
        public int id_emp { get; set; }

        public int id_obraO {get; set; }
  }
}
