using System;

namespace ralmelio.biz.infra.api
{
    public static partial class Migrate
    {
        /// <summary>
        /// XML de emissão da NF-e/NFC-e no leiaute InvoiCy (validado contra UriXsdEmissao).
        /// Pending: written by the NF-e issue; until then emission stops here.
        /// </summary>
        public static string GerarXmlEmissao(ralmelio.entities.NotaFiscal item)
        {
            throw new NotImplementedException("A geração do XML de emissão da nota fiscal ainda não está disponível.");
        }
    }
}
