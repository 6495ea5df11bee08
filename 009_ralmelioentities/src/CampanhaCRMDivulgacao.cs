using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CampanhaCRMDivulgacao : Entity
    {
        /// <summary>
        /// IndicaRestrita is nullable, so null is distinct from false.
        /// </summary>
        public bool? IndicaRestrita { get; set; }
        public string Url { get; set; }
    }
}
