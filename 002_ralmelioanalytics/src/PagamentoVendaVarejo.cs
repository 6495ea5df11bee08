/*
 * Builds a grouped summary of retail sale payments for movement checking. It forces filter
 * conditions, then passes the column, grouping and type lists to the data layer's GroupAll. The
 * caller's filter is defaulted and changed in place, while the two range filters pass through
 * unchanged.
 */
namespace ralmelio.analytics
{
    using System.Collections.Generic;

    public class PagamentoVendaVarejo : Base
    {
        #region Methods

        public List<Dictionary<string, object>> GroupAllConferenciaMovimento(ralmelio.entities.PagamentoVendaVarejo filtro, ralmelio.entities.PagamentoVendaVarejo filtroDe, ralmelio.entities.PagamentoVendaVarejo filtroAte)
        {
            // The data object gets this instance's Credentials before the query runs.
            ralmelio.data.PagamentoVendaVarejo Data = new data.PagamentoVendaVarejo { Credentials = Credentials };

            filtro = filtro ?? new ralmelio.entities.PagamentoVendaVarejo();
            filtro.VendaVarejo = filtro.VendaVarejo ?? new ralmelio.entities.VendaVarejo();
            // These two lines overwrite any caller-set values, so only Confirmada sales with
            // IndicaFinanceiroGerado false are grouped.
            filtro.VendaVarejo.Status = ralmelio.entities.VendaVarejoStatus.Confirmada;
            filtro.IndicaFinanceiroGerado = false;

            // IndicaConferido is a constant bit 0 on every row.
            string[] Fields = new[] { "[CodigoLoja] = [VendaVarejo.Filial.CodigoLoja]", "[FilialID] = [VendaVarejo.Filial.Empresa.ID]", "[NomeLoja] = [VendaVarejo.Filial.Empresa.Nome]", "[Emissao] = [VendaVarejo.Emissao]", "[Tipo]", "[Lancamentos] = count(0)", "[Valor] = sum([Valor])", "[IndicaConferido] = convert(bit, 0)" };
            string[] By = new[] { "[VendaVarejo.Filial.Empresa.ID]", "[VendaVarejo.Filial.Empresa.Codigo]", "[VendaVarejo.Filial.Empresa.Nome]", "[VendaVarejo.Filial.Empresa.CNPJ]", "[VendaVarejo.Filial.CodigoLoja]", "[VendaVarejo.Emissao]", "[Tipo]" };
            string[] Types = new[] { "1", "4", "5" };
            List<Dictionary<string, object>> Result = Data.GroupAll(filtro, filtroDe, filtroAte, Fields, By, Types);

            return Result;
        }

        #endregion
    }
}
