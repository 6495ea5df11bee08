/*
 * Produces retail sales analytics (series by hour, day and month, a summary with a sales target,
 * per-store performance and a caller-defined query) by handing arrays of SQL terms to
 * data.VendaVarejo.GroupAll. Each method builds a new data object carrying this instance's
 * Credentials and keeps no state between calls. The arrays read as select terms, grouping terms
 * and ordinal ordering such as "1" or "3 desc". GetSumario and GetDesempenhoLoja run more than one
 * query, and the first result feeds the later step.
 */
using System.Collections.Generic;
using System.Linq;
using entities = ralmelio.entities;
using data = ralmelio.data;

namespace ralmelio.analytics
{
    public class VendaVarejo : Base
    {
        public List<Dictionary<string, object>> GroupAllPorHora(string chaves, entities.VendaVarejo filtro, entities.VendaVarejo filtroDe,  entities.VendaVarejo filtroAte) 
        {
            var d = new data.VendaVarejo { Credentials = this.Credentials };
            // Groups on TerminoEm itself, so each distinct TerminoEm value yields one summed row,
            // ordered by that first column.
            var s = new string[] { "[TerminoEm]", "ValorPago = sum([ValorPago])" };
            var s1 = new string[] { "[TerminoEm]" };
            var s2 = new string[] { "1" };
            var outs = d.GroupAll(chaves, filtro, filtroDe, filtroAte, s, s1, s2);
            return outs;
        }

        public List<Dictionary<string, object>> GroupAllPorDia(string chaves, entities.VendaVarejo filtro, entities.VendaVarejo filtroDe,  entities.VendaVarejo filtroAte) 
        {
            var d = new data.VendaVarejo { Credentials = this.Credentials };
            // Groups by Emissao but names the output column TerminoEm, matching the column name of
            // the hourly series.
            var s = new string[] { "[TerminoEm] = [Emissao]", "ValorPago = sum([ValorPago])" };
            var s1 = new string[] { "[Emissao]" };
            var s2 = new string[] { "1" };
            var outs = d.GroupAll(chaves, filtro, filtroDe, filtroAte, s, s1, s2);
            return outs;
        }

        public List<Dictionary<string, object>> GroupAllPorMes(string chaves, entities.VendaVarejo filtro, entities.VendaVarejo filtroDe,  entities.VendaVarejo filtroAte) 
        {
            var d = new data.VendaVarejo { Credentials = this.Credentials };
            var s = new string[] { "[Ano] = year([Emissao])", "[Mes] = month([Emissao])", "ValorPago = sum([ValorPago])" };
            var s1 = new string[] { "year([Emissao])", "month([Emissao])" };
            // Orders by year, then by month, so the months of one year stay together.
            var s2 = new string[] { "1", "2" };
            var outs = d.GroupAll(chaves, filtro, filtroDe, filtroAte, s, s1, s2);
            return outs;
        }

        public Dictionary<string, object> GetSumario(string chaves, entities.VendaVarejo filtro, entities.VendaVarejo filtroDe,  entities.VendaVarejo filtroAte) 
        {
            // Divisor for PercentualProjecaoMeta, which is treated as a percentage.
            var qtde_vezes = 100;
            var d = new data.VendaVarejo { Credentials = this.Credentials };
            // nullif turns a zero denominator into null, so an empty set yields null ratios rather
            // than a division error; NumeroVendas is also null rather than 0 when nothing matches.
            var s = new string[] { 
                "ValorPago = sum(ValorPago)",
                "NumeroVendas = nullif(count(0), 0)",
                "PecasPorAtendimento = sum(QuantidadeVenda) / nullif(count(ID), 0)",
                "ValorPorAtendimento = sum(ValorPago) / nullif(count(ID), 0)",
                "PrecoMedio = sum(ValorPago) / nullif(sum(QuantidadeVenda - QuantidadeTroca), 0)",
                "PercentualTroca = sum(QuantidadeTroca) / nullif(sum(QuantidadeVenda), 0) * 100",
                "QuantidadeVenda = sum(QuantidadeVenda)"
            };
            var out_ = d.GroupAll(chaves, filtro, filtroDe, filtroAte, s)?.FirstOrDefault();
            // ValorMeta starts as null and stays null unless every condition below holds.
            out_.Add("ValorMeta", default(decimal?));

            var config = new data.Config().Get();
            // A target needs both period bounds, the projection percentage in config and a
            // non-null ValorPago for the current period.
            if (
                filtroDe?.Emissao != null
                && filtroAte?.Emissao != null
                && config?.Varejo?.PercentualProjecaoMeta != null
                && out_["ValorPago"] != null
            )
            {
                // Moves both bounds back one year; AddYears maps a leap day to the 28th. Only
                // Emissao is set in the shifted bounds, while filtro still applies.
                var filtroDeMetaAnterior = new entities.VendaVarejo { Emissao = filtroDe.Emissao.Value.AddYears(-1) };
                var filtroAteMetaAnterior = new entities.VendaVarejo { Emissao = filtroAte.Emissao.Value.AddYears(-1) };
                var s2 = new string[] { "ValorMeta = sum(ValorPago)" };
                var out_MetaAnterior = d.GroupAll(chaves, filtro, filtroDeMetaAnterior, filtroAteMetaAnterior, s2)?.FirstOrDefault();
                decimal? valorBaseMeta = (decimal?)null;
                if (out_MetaAnterior != null && out_MetaAnterior.ContainsKey("ValorMeta")) 
                {
                    valorBaseMeta = out_MetaAnterior["ValorMeta"].ToDecimal(decimal.Zero);
                }
                // Lifted arithmetic: if no prior-year row was found, valorBaseMeta stays null and
                // so does ValorMeta.
                var valorMeta = (valorBaseMeta * config?.Varejo?.PercentualProjecaoMeta.ToDecimal(decimal.Zero));
                // Example: a prior-year sum of 50000 with PercentualProjecaoMeta 110 gives 50000 *
                // 110 / 100 = 55000.
                out_["ValorMeta"] = valorMeta / qtde_vezes;
            }

            return out_;
        }

        public List<Dictionary<string, object>> GetDesempenhoLoja(string chaves, entities.VendaVarejo filtro, entities.VendaVarejo filtroDe,  entities.VendaVarejo filtroAte) 
        {
            var d = new data.VendaVarejo { Credentials = this.Credentials };
            var s = new string[] { "ValorPago = sum(ValorPago)" };
            // The first query finds the grand total over all stores; it is needed to work out each
            // store's share in the second query.
            var out1 = d.GroupAll(chaves, filtro, filtroDe, filtroAte, s)?.FirstOrDefault();
            var totalVendas = out1["ValorPago"].ToDecimal(decimal.Zero);
            // The total is written into the SQL as a literal; e.g. total 200000 and a store's
            // 50000 give 50000 / 200000 * 100 = 25. nullif makes a zero total produce null.
            s = new string[] { 
                "NomeLoja = [Filial.Empresa.Nome]",
                "CodigoLoja = [Filial.CodigoLoja]",
                $"Representatividade = sum(ValorPago) / nullif({totalVendas.ToSqlString()}, 0) * 100",
                "ValorPago = sum(ValorPago)",
                "NumeroVendas = count(0)",
                "PecasPorAtendimento = sum(QuantidadeVenda) / nullif(count(ID), 0)",
                "ValorPorAtendimento = sum(ValorPago) / nullif(count(ID), 0)",
                "PrecoMedio = sum(ValorPago) / nullif(sum(QuantidadeVenda - QuantidadeTroca), 0)",
                "PercentualTroca = sum(QuantidadeTroca) / nullif(sum(QuantidadeVenda), 0) * 100",
                "QuantidadeVenda = sum(QuantidadeVenda)"
            };
            var s1 = new string[] { "[Filial.Empresa.Nome]", "[Filial.CodigoLoja]" };
            // Orders by the third select term, Representatividade, so stores with the largest
            // share come first.
            var s2 = new string[] { "3 desc" };
            var outs = d.GroupAll(chaves, filtro, filtroDe, filtroAte, s, s1, s2);
            return outs;
        }

        public List<Dictionary<string, object>> GetConsultaDinamica(string chaves, entities.VendaVarejo filtro, entities.VendaVarejo filtroDe,  entities.VendaVarejo filtroAte, entities.ConsultaDinamica consultaDinamica) 
        {
            var d = new data.VendaVarejo { Credentials = this.Credentials };
            // Hands the whole query definition to the data layer, with no SQL terms chosen here.
            var outs = d.GroupAll(chaves, filtro, filtroDe, filtroAte, consultaDinamica);
            return outs;
        }
    }
}
