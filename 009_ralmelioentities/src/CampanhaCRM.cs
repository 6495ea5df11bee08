using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CampanhaCRM : Base
    {
        public CampanhaCRMDivulgacao Divulgacao { get; set; }
        public DateTime? InicioEm { get; set; }
        public CampanhaCRMNotificacaoPush NotificacaoPush { get; set; }
        public string PoliticaCampanha { get; set; }
        public string Subtitulo { get; set; }
        public DateTime? TerminoEm { get; set; }
        /// <summary>
        /// The five level values are non-nullable doubles, so an unset level reads as 0, unlike the
        /// nullable dates.
        /// </summary>
        public double ValorNivel1 { get; set; }
        public double ValorNivel2 { get; set; }
        public double ValorNivel3 { get; set; }
        public double ValorNivel4 { get; set; }
        public double ValorNivel5 { get; set; }
    }
}
