using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class MidiaProduto : Entity
    {
        public Arquivo Arquivo { get; set; }
        public bool? Ativa { get; set; }
        /// <summary>
        /// Channel visibility flags live in a separate object, which may be null.
        /// </summary>
        public MidiaProdutoExibir Exibir { get; set; }
        public string HtmlEmbutido { get; set; }
        public bool? IndicaPrincipal { get; set; }
        public Produto Produto { get; set; }
        public int? Sequencia { get; set; }
        public MidiaProdutoTipo? Tipo { get; set; }
        public string Titulo { get; set; }
        /// <summary>
        /// Media may be given by Url, HtmlEmbutido or Arquivo; nothing here requires exactly one.
        /// </summary>
        public string Url { get; set; }
        public Variante Variante { get; set; }
    }
}
