using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ralmelio.biz
{
    /// <summary>
    /// Endereços de empresas e contatos, com a consulta do CEP no serviço de endereços.
    /// </summary>
    public class Endereco : ralmelio.biz.Base
    {
        /// <summary>
        /// Endereço do serviço de consulta de CEP (leiaute ViaCEP); {0} recebe o CEP só com números.
        /// </summary>
        public static string UrlConsultaCep = ConfigurationManager.AppSettings["cepServiceUrl"] ?? "https://viacep.com.br/ws/{0}/json/";

        public ralmelio.entities.Endereco Save(ralmelio.entities.Endereco item)
        {
            var data = new ralmelio.data.Endereco() { Credentials = this.Credentials };
            return data.Save(item);
        }

        public void Delete(Guid id)
        {
            new ralmelio.data.Endereco() { Credentials = this.Credentials }.Delete(id);
        }

        /// <summary>
        /// Retorna o endereço (logradouro, bairro, cidade, estado e país) do CEP informado.
        /// </summary>
        public static ralmelio.entities.Endereco GetOnline(string cep)
        {
            using (var client = new WebClient() { Encoding = Encoding.UTF8 })
            {
                var json = JObject.Parse(client.DownloadString(string.Format(UrlConsultaCep, cep.ToJustNumbers())));

                if (json["erro"] != null)
                    throw new BusinessException($"O CEP '{cep}' não foi encontrado.");

                var ibge = (string)json["ibge"];

                return new ralmelio.entities.Endereco
                {
                    Cep = (string)json["cep"],
                    Linha1 = (string)json["logradouro"],
                    Bairro = (string)json["bairro"],
                    Cidade = new ralmelio.entities.Cidade { Nome = (string)json["localidade"], CodigoIBGE = ibge },
                    Estado = new ralmelio.entities.Estado { Sigla = (string)json["uf"], CodigoIBGE = ibge?.Length >= 2 ? ibge.Substring(0, 2) : null },
                    Pais = "BR"
                };
            }
        }
    }
}
