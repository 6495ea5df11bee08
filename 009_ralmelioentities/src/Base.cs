using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    /// <summary>
    /// The columns every object of the [Object] table carries (read by data.BaseObject).
    /// </summary>
    public partial class Base : Entity
    {
        public string Codigo { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public string ChaveExterna { get; set; }
        public bool? Ativo { get; set; }
        public DateTime? CriadoEm { get; set; }
        /// <summary>
        /// data.Arquivo fills only the ID of CriadoPor and ModificadoPor. The other Usuario fields
        /// stay unset.
        /// </summary>
        public Usuario CriadoPor { get; set; }
        public DateTime? ModificadoEm { get; set; }
        public Usuario ModificadoPor { get; set; }
        public Classe Classe { get; set; }
        public Acompanhamento UltimoAcompanhamento { get; set; }
        public ModeloProcesso ModeloProcesso { get; set; }
        /// <summary>
        /// Imagem points to a file object, whose stored content data.Arquivo loads separately
        /// through GetContentBase64.
        /// </summary>
        public Arquivo Imagem { get; set; }
        public int? NivelAvaliacao { get; set; }
        public bool? IndicaRestrito { get; set; }
        public List<Acompanhamento> Acompanhamentos { get; set; }
        public List<Comentario> Comentarios { get; set; }
        public List<Compartilhamento> Compartilhamentos { get; set; }
        public List<Anexo> Anexos { get; set; }
        public List<Tag> Tags { get; set; }
    }
}
