using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Rota : Entity
    {
        public string Codigo { get; set; }
        public string Controlador { get; set; }
        public Guid Credentials { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Url and UrlTemplate are separate strings, and nothing here ties one to the other.
        /// </summary>
        public string UrlTemplate { get; set; }
    }
}
