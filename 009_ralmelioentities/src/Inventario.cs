using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Inventario : Base
    {
        public DateTime? AjustadoEm { get; set; }
        public Guid Credentials { get; set; }
        public string Departamento { get; set; }
        public DateTime? Emissao { get; set; }
        public Filial Filial { get; set; }
        /// <summary>
        /// These three flags are nullable, so an unset state is distinct from false.
        /// </summary>
        public bool? IndicaAjustado { get; set; }
        public bool? IndicaEncerrado { get; set; }
        public bool? IndicaTodosProdutos { get; set; }
        public List<ItemInventario> Itens { get; set; }
        public string Local { get; set; }
        public double? Quantidade { get; set; }
        public string Responsavel { get; set; }
        /// <summary>
        /// Entry and exit adjustments use separate Romaneio references; either or both may be null.
        /// </summary>
        public Romaneio RomaneioAjusteEntrada { get; set; }
        public Romaneio RomaneioAjusteSaida { get; set; }
    }
}
