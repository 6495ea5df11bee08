/*
 * Holds part of the Migrate partial class: a table of transmission status codes that mark a fiscal
 * note for contingency, a helper that flattens XML text, and a fiscal validation routine.
 * ValidateFiscal changes the note it is given. It swaps its operation nature, issuer, recipient
 * and consumer references for the records loaded by ID, so callers see the loaded objects
 * afterwards. Its checks run in order and throw on the first failure, so only one message is
 * reported per call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Xml.Serialization;
using ralmelio.data;
using ralmelio.entities;
using System.Web.Services.Protocols;
using System.Web.UI;

namespace ralmelio.biz.infra.api
{
    using NotaFiscal = ralmelio.entities.NotaFiscal;
    public static partial class Migrate
    {
        #region Motivos da Contingência
        public static Dictionary<int, string> MotivosContingencia
        {
            // A new dictionary is built on every read, so changes a caller makes to it are not
            // kept.
            get
            {
                //Erros de transmissão para decidir quando colocar uma nf em contingência
                return new Dictionary<int, string>
                {
                    {105, "Documento pendente"},
                    {108, "Documento pendente em contingência"},
                    {113, "Documento está com status [Descrição Status]. O evento será enviado automaticamente quando o documento obtiver um status final" }
                };
            }
        }
        #endregion

        #region Métodos Privados

        private static string EnveloparXml(string xml)
        {
            xml = xml.Trim();
            xml = Regex.Replace(xml, @"\r\n?|\n|\t", string.Empty);
            xml = new Regex(@">\s*<").Replace(xml, @"><");
            xml = xml.RemoveDiacritical();
            return xml;
        }

        public static void ValidateFiscal(NotaFiscal item)
        {
            if (!(item.Serie?.Especie?.NumeroModeloFiscal).ToHasValue())
                throw new BusinessException("Não foi possível determinar o número do modelo fiscal da nota. Por favor verifique a série escolhida para a nota e sua espécie de série.");

            if (!(item.NaturezaOperacao?.ID).ToHasValue())
                throw new BusinessException("Não foi possível determinar a natureza de operação da fiscal da nota. Por favor verifique.");

            // Runs only after the ID check above, because the load reads NaturezaOperacao.ID.
            item.NaturezaOperacao = new NaturezaOperacao().Get(item.NaturezaOperacao.ID);

            if (!(item.Emitente?.ID).ToHasValue())
                throw new BusinessException("O emitente da nota fiscal de saída não foi informado.");

            item.Emitente = new Empresa().Get(item.Emitente.ID);

            // The issuer ID may not match a stored company, so the loaded result is checked before
            // its Filial is used.
            if (item.Emitente == null)
                throw new BusinessException("A empresa emitente não pode ser encontrada.");

            if (item.Emitente.Filial == null)
                throw new BusinessException($"As informações específicas de filial da empresa '{item.Emitente.Nome} {item.Emitente.CNPJ}' não puderam ser encontradas.");

            if (item.Emitente.Filial.Migrate == null)
                throw new BusinessException($"As informações específicas da VAN Migrate para a filial '{item.Emitente.Nome} {item.Emitente.CNPJ}' não puderam ser encontradas.");

            if (item.Emitente.Filial?.Migrate?.Ativo != true)
                throw new BusinessException($"A VAN Migrate não está ativa para ser utilizada na filial '{item.Emitente.Nome} {item.Emitente.CNPJ}'.");

            // Filial and Migrate are already known to be non-null here, so this throws exactly
            // when ToHasValue is false for the client key.
            if (!item.Emitente.Filial?.Migrate?.ChaveCliente.ToHasValue() == true)
                throw new BusinessException($"Necessário adicionar a chave do cliente SEFAZ na filial emitente '{item.Emitente.Nome} {item.Emitente.CNPJ}'.");

            if (!item.Emitente.Filial.Migrate?.TipoAmbiente.HasValue == true)
                throw new BusinessException($"Necessário definir o ambiente de emissão na filial emissora '{item.Emitente.Nome} {item.Emitente.CNPJ}'. Ex: Homogação ou Produção.");

            // An issuer CNPJ of fourteen zeros counts as not filled in. This check throws a plain
            // Exception rather than a BusinessException.
            if (item.Emitente.CNPJ?.ToJustNumbers() == "00000000000000")
                throw new Exception($"CNPJ do emitente '{item.Emitente.Nome}' não foi informado. Por favor verifique o cadastro do emitente.");

            // A recipient is optional and is loaded and checked only when it has an ID.
            if ((item.Destinatario?.ID).ToHasValue())
            {
                item.Destinatario = new Empresa().Get(item.Destinatario.ID);
                if (item.Destinatario.CNPJ?.ToJustNumbers() == "00000000000000")
                    throw new Exception($"CNPJ do destinatário não foi informado. Por favor verifique o cadastro do destinatário.");
            }

            // A consumer is also optional, and an all-zero CPF counts as not filled in.
            if ((item.Consumidor?.ID).ToHasValue())
            {
                item.Consumidor = new Contato().Get(item.Consumidor.ID);
                if (item.Consumidor?.CPF?.ToJustNumbers() == "00000000000")
                    throw new Exception($"CPF do consumidor não foi informado. Por favor verifique o cadastro do consumidor.");
            }
        }

        #endregion
    }
}
