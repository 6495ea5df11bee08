using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Sefaz : Entity
    {
        /// <summary>
        /// CNPJContabil and CPFContabil are separate strings; either may be null.
        /// </summary>
        public string CNPJContabil { get; set; }
        public string CPFContabil { get; set; }
        public string ChaveToken { get; set; }
        public string DadosCartaoUF { get; set; }
        /// <summary>
        /// Nullable, so an unset emission mode stays null rather than becoming the enum's zero
        /// value.
        /// </summary>
        public TipoEmissaoSefaz? TipoEmissao { get; set; }
        public string TokenID { get; set; }
    }
}
