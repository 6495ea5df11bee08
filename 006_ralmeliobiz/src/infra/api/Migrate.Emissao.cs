using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ralmelio.entities;

namespace ralmelio.biz.infra.api
{
    using NotaFiscal = ralmelio.entities.NotaFiscal;
    public static partial class Migrate
    {
        #region Configurações

        /// <summary>
        /// appSettings value under the key, or the default written in code when the key is absent:
        /// invoicy.UriProducao / invoicy.UriHomolog (service addresses), invoicy.UriXsd (the folder or
        /// base address the schema files are read from), invoicy.PastaXml (where the sent and
        /// returned XML are written).
        /// </summary>
        private static string Configuracao(string chave, string padrao)
        {
            return ConfigurationManager.AppSettings[chave] ?? padrao;
        }

        /// <summary>
        /// The schema address: with invoicy.UriXsd set, its file name under that folder or base
        /// address; otherwise the address written in code.
        /// </summary>
        private static string UriXsd(string uri)
        {
            var pasta = ConfigurationManager.AppSettings["invoicy.UriXsd"];
            return pasta.ToHasValue() ? pasta.TrimEnd('/') + "/" + uri.Substring(uri.LastIndexOf('/') + 1) : uri;
        }

        public static string PastaXml
        {
            get { return Configuracao("invoicy.PastaXml", "/temp"); }
        }

        #endregion

        /// <summary>
        /// XML de emissão da NF-e/NFC-e no leiaute InvoiCy (validado contra UriXsdEmissao): ide,
        /// emitente, destinatário, itens com seus impostos, totais, transporte, pagamentos e
        /// informações complementares.
        /// </summary>
        public static string GerarXmlEmissao(NotaFiscal item)
        {
            ValidateFiscal(item);

            var modelo = (item.NumeroModeloFiscal ?? item.Serie.Especie.NumeroModeloFiscal).Trim();
            var notaSerie = item.Serie.Codigo?.Trim().ToJustNumbers().TrimStart('0');
            var enderecoEmitente = item.Emitente.EnderecoCobranca;
            var emissao = item.Emissao ?? DateTime.Now;
            var fuso = TimeZone.CurrentTimeZone.GetUtcOffset(emissao);
            var itens = item.Itens ?? new System.Collections.Generic.List<entities.ItemNotaFiscal>();

            var ide = new XElement("ide",
                new XElement("cNF", (Math.Abs(item.ID.GetHashCode()) % 100000000).ToString("00000000")),
                new XElement("cUF", enderecoEmitente?.Estado?.CodigoIBGE),
                new XElement("natOp", item.NaturezaOperacao.Nome),
                new XElement("mod", modelo),
                new XElement("serie", notaSerie.ToHasValue() ? notaSerie : "0"),
                new XElement("nNF", item.Codigo?.Trim().ToJustNumbers().TrimStart('0')),
                new XElement("dhEmi", emissao.ToString("yyyy-MM-ddTHH:mm:ss")),
                new XElement("fusoHorario", (fuso < TimeSpan.Zero ? "-" : "+") + fuso.ToString(@"hh\:mm")),
                new XElement("tpNF", (int)(item.TipoMovimentacao ?? IndicadorTipoMovimentacao.Saída)),
                new XElement("idDest", enderecoEmitente?.Estado?.Sigla != null && item.Destinatario?.EnderecoCobranca?.Estado?.Sigla.ToHasValue() == true
                    && item.Destinatario.EnderecoCobranca.Estado.Sigla != enderecoEmitente.Estado.Sigla ? 2 : 1),
                new XElement("cMunFg", enderecoEmitente?.Cidade?.CodigoIBGE),
                new XElement("tpImp", modelo == "65" ? 4 : 1),
                new XElement("tpEmis", (int?)item.Sefaz?.TipoEmissao ?? 1),
                new XElement("tpAmb", (int)item.Emitente.Filial.Migrate.TipoAmbiente.Value),
                new XElement("finNFe", (int?)item.Sefaz?.Finalidade ?? 1),
                new XElement("indFinal", item.IndicaConsumidor == true || modelo == "65" ? 1 : 0),
                new XElement("indPres", 1));

            var emit = new XElement("emit",
                new XElement("CNPJ_emit", item.Emitente.CNPJ?.ToJustNumbers()),
                new XElement("xNome", item.Emitente.RazaoSocial.ToDefault(item.Emitente.Nome)),
                new XElement("xFant", item.Emitente.Nome),
                Endereco("enderEmit", enderecoEmitente),
                new XElement("IE", (item.Emitente.InscricaoEstadual?.ToJustNumbers()).ToDefault("ISENTO")),
                new XElement("CRT", (int?)item.Emitente.Fisco?.CRT ?? 3));

            XElement dest = null;
            if ((item.Destinatario?.ID).ToHasValue())
                dest = new XElement("dest",
                    new XElement(item.Destinatario.CNPJ?.ToJustNumbers().Length == 11 ? "CPF_dest" : "CNPJ_dest", item.Destinatario.CNPJ?.ToJustNumbers()),
                    new XElement("xNome", item.Destinatario.RazaoSocial.ToDefault(item.Destinatario.Nome)),
                    Endereco("enderDest", item.Destinatario.EnderecoCobranca),
                    new XElement("indIEDest", item.Destinatario.InscricaoEstadual.ToHasValue() ? 1 : 9),
                    item.Destinatario.InscricaoEstadual.ToHasValue() ? new XElement("IE", item.Destinatario.InscricaoEstadual.ToJustNumbers()) : null);
            else if ((item.Consumidor?.CPF ?? item.CPF).ToHasValue())
                dest = new XElement("dest",
                    new XElement("CPF_dest", (item.Consumidor?.CPF ?? item.CPF).ToJustNumbers()),
                    item.Consumidor?.Nome.ToHasValue() == true ? new XElement("xNome", item.Consumidor.Nome) : null,
                    new XElement("indIEDest", 9));

            decimal totalICMS = 0, totalBCICMS = 0, totalIPI = 0, totalPIS = 0, totalCOFINS = 0, totalDesconto = 0;
            var det = new XElement("det");
            var sequencia = 0;
            foreach (var i in itens.OrderBy(a => a.Sequencia ?? 0))
            {
                sequencia++;
                var quantidade = (decimal)(i.Quantidade ?? 0);
                var valorBruto = Math.Round((i.PrecoUnitario ?? 0) * quantidade, 2);
                var desconto = Math.Max(0, valorBruto - (i.ValorTotal ?? valorBruto));
                totalDesconto += desconto;

                var imposto = new XElement("imposto");
                foreach (var t in i.Impostos ?? new System.Collections.Generic.List<entities.ImpostoItemNotaFiscal>())
                {
                    // Tax codes as the NF-e import reads them: 1 ICMS, 2 IPI, 5 PIS, 6 COFINS.
                    var nome = new[] { null, "ICMS", "IPI", null, null, "PIS", "COFINS" }.ElementAtOrDefault((t.Imposto?.Codigo).ToInt32(0));
                    if (nome == null) continue;
                    var valor = t.Valor ?? 0;
                    if (nome == "ICMS") { totalICMS += valor; totalBCICMS += t.BaseCalculo ?? 0; }
                    else if (nome == "IPI") totalIPI += valor;
                    else if (nome == "PIS") totalPIS += valor;
                    else totalCOFINS += valor;
                    imposto.Add(new XElement(nome,
                        new XElement("CST", (t.SituacaoTributaria?.Codigo).ToDefault(nome == "ICMS" ? "00" : "99")),
                        new XElement("vBC", Valor(t.BaseCalculo ?? 0)),
                        new XElement("p" + nome, Valor((decimal)(t.Aliquota ?? 0))),
                        new XElement("v" + nome, Valor(valor))));
                }

                det.Add(new XElement("detItem",
                    new XElement("nItem", sequencia),
                    new XElement("prod",
                        new XElement("cProd", i.Codigo),
                        new XElement("cEAN", i.GTIN.ToDefault("SEM GTIN")),
                        new XElement("xProd", (i.Nome + " " + i.Variante?.Nome + " " + i.Posicao?.Nome).Trim()),
                        new XElement("NCM", (i.Fisco?.NCM?.Codigo?.ToJustNumbers()).ToDefault("00000000")),
                        new XElement("CFOP", i.CFOP?.ToJustNumbers()),
                        new XElement("uCom", (i.Unidade?.CodigoSEFAZ).ToDefault(i.Unidade?.Codigo).ToDefault("UN")),
                        new XElement("qCom", quantidade.ToString("0.0000", CultureInfo.InvariantCulture)),
                        new XElement("vUnCom", (i.PrecoUnitario ?? 0).ToString("0.0000000000", CultureInfo.InvariantCulture)),
                        new XElement("vProd", Valor(valorBruto)),
                        desconto > 0 ? new XElement("vDesc", Valor(desconto)) : null),
                    imposto));
            }

            var totalProdutos = itens.Sum(a => Math.Round((a.PrecoUnitario ?? 0) * (decimal)(a.Quantidade ?? 0), 2));
            var descontoNota = (item.ValorDesconto ?? 0) > totalDesconto ? item.ValorDesconto.Value : totalDesconto;
            var total = new XElement("total",
                new XElement("ICMStot",
                    new XElement("vBC_ttlnfe", Valor(totalBCICMS)),
                    new XElement("vICMS_ttlnfe", Valor(totalICMS)),
                    new XElement("vProd_ttlnfe", Valor(totalProdutos)),
                    new XElement("vFrete_ttlnfe", Valor(item.ValorFrete)),
                    new XElement("vSeg_ttlnfe", Valor(item.ValorSeguro)),
                    new XElement("vDesc_ttlnfe", Valor(descontoNota)),
                    new XElement("vIPI_ttlnfe", Valor(totalIPI)),
                    new XElement("vPIS_ttlnfe", Valor(totalPIS)),
                    new XElement("vCOFINS_ttlnfe", Valor(totalCOFINS)),
                    new XElement("vOutro", Valor(item.ValorEncargo)),
                    new XElement("vNF", Valor(item.ValorTotal ?? totalProdutos - descontoNota + item.ValorFrete + item.ValorSeguro + item.ValorEncargo))));

            var transp = new XElement("transp",
                new XElement("modFrete", item.TipoFrete == TipoFrete.CIFFOB ? 0 : 9),
                item.Transportadora?.Empresa?.CNPJ.ToHasValue() == true
                    ? new XElement("transporta", new XElement("CNPJ_transp", item.Transportadora.Empresa.CNPJ.ToJustNumbers()), new XElement("xNome_transp", item.Transportadora.Empresa.Nome))
                    : null,
                item.Volume?.Quantidade > 0
                    ? new XElement("vol", new XElement("qVol", item.Volume.Quantidade), new XElement("esp", item.Volume.Tipo), new XElement("marca", item.Volume.Marca),
                        new XElement("pesoL", (item.Peso?.Liquido ?? 0).ToString("0.000", CultureInfo.InvariantCulture)), new XElement("pesoB", (item.Peso?.Bruto ?? 0).ToString("0.000", CultureInfo.InvariantCulture)))
                    : null);

            var pag = new XElement("pag");
            foreach (var p in (item.Pagamentos ?? new System.Collections.Generic.List<PagamentoNotaFiscal>()).Where(a => (a.Valor ?? 0) > 0))
                pag.Add(new XElement("pagItem",
                    new XElement("tPag", FormaPagamento(p.Tipo)),
                    new XElement("vPag", Valor(p.Valor.Value)),
                    p.Cartao?.BandeiraCartao?.Codigo.ToHasValue() == true || p.Cartao?.Autorizacao.ToHasValue() == true
                        ? new XElement("card", new XElement("tBand", p.Cartao.BandeiraCartao?.Codigo), new XElement("cAut", p.Cartao.Autorizacao))
                        : null));
            if (!pag.HasElements)
                pag.Add(new XElement("pagItem", new XElement("tPag", item.TipoMovimentacao == IndicadorTipoMovimentacao.Entrada || modelo == "55" ? "90" : "01"),
                    new XElement("vPag", Valor(item.TipoMovimentacao == IndicadorTipoMovimentacao.Entrada || modelo == "55" ? 0 : item.ValorTotal ?? 0))));

            var envio = new XElement("Envio",
                new XElement("ModeloDocumento", modelo == "65" ? "NFCe" : "NFe"),
                new XElement("Versao", "4.00"),
                ide, emit, dest, det, total, transp, pag,
                (item.InformacaoComplementar ?? item.Emitente.Filial.Migrate.InfoAdicional).ToHasValue()
                    ? new XElement("infAdic", new XElement("infCpl", (item.InformacaoComplementar + " " + item.Emitente.Filial.Migrate.InfoAdicional).Trim()))
                    : null);

            var xml = EnveloparXml(envio.ToString());

            return xml;
        }

        private static XElement Endereco(string nome, entities.Endereco endereco)
        {
            if (!(endereco?.Linha1).ToHasValue()) return null;

            return new XElement(nome,
                new XElement("xLgr", endereco.Linha1),
                new XElement("nro", endereco.Linha2.ToDefault("S/N")),
                endereco.Linha3.ToHasValue() ? new XElement("xCpl", endereco.Linha3) : null,
                new XElement("xBairro", endereco.Bairro),
                new XElement("cMun", endereco.Cidade?.CodigoIBGE),
                new XElement("xMun", endereco.Cidade?.Nome),
                new XElement("UF", endereco.Estado?.Sigla),
                new XElement("CEP", endereco.Cep?.ToJustNumbers()));
        }

        private static string Valor(decimal valor)
        {
            return Math.Round(valor, 2).ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>tPag of the NF-e: 01 money, 02 cheque, 03 credit card, 04 debit card, 05 store credit, 15 bank slip, 99 others.</summary>
        private static string FormaPagamento(TipoPagamento? tipo)
        {
            switch (tipo)
            {
                case TipoPagamento.Dinheiro: return "01";
                case TipoPagamento.ChequeaVista: return "02";
                case TipoPagamento.CartaoDeCredito: return "03";
                case TipoPagamento.CartaoDeDebito: return "04";
                case TipoPagamento.CartaoLoja:
                case TipoPagamento.CartaoPrivate: return "05";
                case TipoPagamento.BoletoBancario: return "15";
                default: return "99";
            }
        }
    }
}
