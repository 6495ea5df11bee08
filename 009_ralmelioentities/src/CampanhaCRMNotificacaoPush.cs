using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CampanhaCRMNotificacaoPush : Entity
    {
        public DateTime? Em { get; set; }
        /// <summary>
        /// This flag is nullable, so null is a third state besides true and false.
        /// </summary>
        public bool? IndicaConsumidoresNotificados { get; set; }
        public string Template { get; set; }
    }
}
