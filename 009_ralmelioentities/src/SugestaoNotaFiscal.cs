using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class SugestaoNotaFiscal : Entity
    {
        public string ChaveAcesso { get; set; }
        public string Codigo { get; set; }
        public string CodigoSerie { get; set; }
        public string InformacaoAdicional { get; set; }
        public string NumeroModeloFiscal { get; set; }
        public PesoNotaFiscal Peso { get; set; }
        public Sefaz Sefaz { get; set; }
        public TipoFrete? TipoFrete { get; set; }
        public Transportadora Transportadora { get; set; }
        /// <summary>
        /// Non-nullable decimal that reads zero when unset, unlike the nullable TipoFrete.
        /// </summary>
        public decimal ValorFrete { get; set; }
        public VolumeNotaFiscal Volume { get; set; }
    }
}
