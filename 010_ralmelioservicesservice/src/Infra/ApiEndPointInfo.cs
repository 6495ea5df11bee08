using System;
using System.Net.Http;
using ralmelio.entities;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    ///     Fornece as informações
    /// </summary>
    public class ApiEndpointInfo
    {
        public ApiEndpointInfo()
        {
            // Default factory returns an empty anonymous object, so callers never get null.
            EndPointDataFactory = () => new { };
        }

        /// <summary>
        /// Key used by UpdateToken to pick the matching credential.
        /// </summary>
        public string UrlBase { get; set; }

        /// <summary>
        ///     Endereço da origem no qual o provedor deve acessar os dados.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        ///     Configurações da requisição HTTP.
        /// </summary>
        public HttpMethod Method { get; set; }

        public ServicoIntegracaoOrigemDestino SyncParameter { get; set; }

        public string Token { get; set; }

        /// <summary>
        ///     Retorna os dados da origem.
        /// </summary>
        public Func<object> EndPointDataFactory { get; set; }

        /// <summary>
        /// When blank, deletions go to Url like any other change.
        /// </summary>
        public string UrlDelete { get; set; }
    }
}
