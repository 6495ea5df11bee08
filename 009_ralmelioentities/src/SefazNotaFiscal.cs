using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class SefazNotaFiscal : Entity
    {
        /// <summary>
        /// Cancelamento and Inutilizacao are nested objects and stay null until assigned.
        /// </summary>
        public SefazNotaFiscalCancelamento Cancelamento { get; set; }
        public string Chave { get; set; }
        public DateTime? DataAutorizacao { get; set; }
        public string Email { get; set; }
        public NotaFiscalSefazFinalidade? Finalidade { get; set; }
        public bool? IndicaArmazenadoNaNuvem { get; set; }
        public SefazNotaFiscalInutilizacao Inutilizacao { get; set; }
        public Arquivo PDF { get; set; }
        /// <summary>
        /// The three PossuiXml flags are plain bools. They read false when unset, unlike the
        /// nullable fields around them.
        /// </summary>
        public bool PossuiXmlAutorizacao { get; set; }
        public bool PossuiXmlCancelamento { get; set; }
        public bool PossuiXmlInutilizacao { get; set; }
        public string ProtocoloAutorizacao { get; set; }
        public string QRCode { get; set; }
        public NotaFiscalSefazStatus? Status { get; set; }
        public NotaFiscalSefazTipoEmissao? TipoEmissao { get; set; }
        public string XMLBase64 { get; set; }
    }
}
