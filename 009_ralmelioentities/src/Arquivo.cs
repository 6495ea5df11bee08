using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Arquivo : Base
    {
        /// <summary>
        /// The content and thumbnail travel inline as Base64 strings, next to a Url.
        /// </summary>
        public string Base64 { get; set; }
        public DateTime? DataModificacao { get; set; }
        public int? Tamanho { get; set; }
        public string ThumbBase64 { get; set; }
        public string TipoConteudo { get; set; }
        public string Url { get; set; }
    }
}
