using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for payments of a retail sale. Reads come from [CPagamentoVendaVarejo] and saves
    /// go to RetailTicketPayment.
    /// </summary>
    public class PagamentoVendaVarejo : Base<entities.PagamentoVendaVarejo>
    {
        public PagamentoVendaVarejo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("RetailTicketPayment", commandBuilder, syncTaskProvider)
        {
        }

        public PagamentoVendaVarejo()
            : base("RetailTicketPayment")
        {
        }

        protected override string GetQuery()
        {
            // Visibility is checked against the sale's ID, not the payment's ID, so the payments
            // of a visible sale are all visible.
            return
                $@"
                select a.* 
                    from [CPagamentoVendaVarejo] a (nolock)
                        join dbo.GetItem('{Credentials}') ai on a.[VendaVarejo.ID] = ai.ID
                ";
        }

        protected override List<entities.PagamentoVendaVarejo> ConvertData(List<Dictionary<string, object>> data)
        {
            // An unreadable Status falls back to Attended and an unreadable Tipo to Money.
            // TerminoEm stays null when absent.
            var enumerable =
                data.Select(item => new entities.PagamentoVendaVarejo
                {
                    ID = item.GetValue("ID").ToGuid(),
                    VendaVarejo = new entities.VendaVarejo
                    {
                        ID = item.GetValue("VendaVarejo.ID").ToGuid(),
                        Codigo = item.GetValue("VendaVarejo.Codigo").ToString(),
                        Filial = new Filial
                        {
                            CodigoLoja = item.GetValue("VendaVarejo.Filial.CodigoLoja").ToString(),
                            Empresa = new entities.Empresa
                            {
                                ID = item.GetValue("VendaVarejo.Filial.Empresa.ID").ToGuid(),
                                Codigo = item.GetValue("VendaVarejo.Filial.Empresa.Codigo").ToString(),
                                Nome = item.GetValue("VendaVarejo.Filial.Empresa.Nome").ToString(),
                                CNPJ = item.GetValue("VendaVarejo.Filial.Empresa.CNPJ").ToString()

                            }
                        },
                        Emissao = item.GetValue("VendaVarejo.Emissao").ToDateTime(),
                        TerminoEm = item.GetValue("VendaVarejo.TerminoEm").ToDateTimeNullable(),
                        Status = item.GetValue("VendaVarejo.Status").ToEnum(VendaVarejoStatus.Attended)
                    },
                    Vencimento = item.GetValue("Vencimento").ToDateTime(),
                    Parcela = item.GetValue("Parcela").ToString(),
                    Tipo = item.GetValue("Tipo").ToEnum(TipoPagamento.Money),
                    Valor = item.GetValue("Valor").ToDecimal(),
                    Cartao = new CartaoPagamento
                    {
                        BandeiraCartao = new entities.BandeiraCartao
                        {
                            ID = item.GetValue("Cartao.BandeiraCartao.ID").ToGuid(),
                            Codigo = item.GetValue("Cartao.BandeiraCartao.Codigo").ToString(),
                            Nome = item.GetValue("Cartao.BandeiraCartao.Nome").ToString()
                        },
                        Autorizacao = item.GetValue("Cartao.Autorizacao").ToString(),
                        Numero = item.GetValue("Cartao.Numero").ToString(),
                        NumeroParcelas = item.GetValue("Cartao.NumeroParcelas").ToInt32()
                    },
                    Cheque = new ChequePagamento
                    {
                        Banco = item.GetValue("Cheque.Banco").ToString(),
                        Agencia = item.GetValue("Cheque.Agencia").ToString(),
                        ContaCorrente = item.GetValue("Cheque.ContaCorrente").ToString(),
                        Numero = item.GetValue("Cheque.Numero").ToString(),
                        CMC7 = item.GetValue("Cheque.CMC7").ToString()
                    },
                    Titulo = new TituloPagamento
                    {
                        Numero = item.GetValue("Titulo.Numero").ToString()
                    },
                    Confirmado = item.GetValue("Confirmado").ToBoolean(),
                    IndicaFinanceiroGerado = item.GetValue("IndicaFinanceiroGerado").ToBoolean()
                });
            return enumerable.ToList();
        }

        /// <summary>
        /// filtro adds equality and like conditions. filtroDe adds inclusive lower bounds and
        /// filtroAte inclusive upper bounds. All conditions are combined with and. When every
        /// argument is null or unset, the query is returned unfiltered.
        /// </summary>
        public string QueryAll(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte)
        {
            var result = Query;

            var where = string.Empty;

            if (filtro != null)
            {
                // Guid.Empty means the ID is not filtered.
                if (filtro.ID != Guid.Empty)
                    where += $" and [ID] = '{filtro.ID}'";

                if (filtro.Confirmado.HasValue)
                    where += $" and [Confirmado] = '{filtro.Confirmado.Value}'";

                // Enums are compared by their integer value, the same form BuildSaveCommand writes
                // to TypeCode.
                if (filtro.Tipo.HasValue)
                    where += $" and [Tipo] = '{(int)filtro.Tipo.Value}'";


                if (filtro.Vencimento.HasValue)
                    where += " and [Vencimento] = '" + filtro.Vencimento.Value.ToSqlString() + "'";

                // Quotes are doubled and no wildcard is added here, so this matches exactly unless
                // the caller includes % or _.
                if (!string.IsNullOrWhiteSpace(filtro.Parcela))
                    where += $" and [Parcela] like '{filtro.Parcela.Replace("'", "''")}'";

                if (filtro.Valor.HasValue)
                    where += " and [Valor] = '" + filtro.Valor.ToSqlString() + "'";

                if (filtro.IndicaFinanceiroGerado.HasValue)
                    where += $" and [IndicaFinanceiroGerado] = '{filtro.IndicaFinanceiroGerado.Value}'";

                if (filtro.VendaVarejo != null)
                {
                    if (filtro.VendaVarejo.ID != Guid.Empty)
                        where += $" and [VendaVarejo.ID] = '{filtro.VendaVarejo.ID}'";

                    if (!string.IsNullOrWhiteSpace(filtro.VendaVarejo.Codigo))
                        where += " and [VendaVarejo.Codigo] like '" + filtro.VendaVarejo.Codigo.ToSqlWildcard() + "'";

                    if (filtro.VendaVarejo.Filial != null)
                    {
                        if (filtro.VendaVarejo.Filial.Empresa != null)
                        {
                            // ToNullIfEmpty makes Guid.Empty count as "no filter".
                            if (filtro.VendaVarejo.Filial.Empresa.ID.ToNullIfEmpty().HasValue)
                                where += $" and [VendaVarejo.Filial.Empresa.ID] like '{filtro.VendaVarejo.Filial.Empresa.ID}'";

                            if (!string.IsNullOrWhiteSpace(filtro.VendaVarejo.Filial.Empresa.Codigo))
                                where += " and [VendaVarejo.Filial.Empresa.Codigo] like '" + filtro.VendaVarejo.Filial.Empresa.Codigo.ToSqlWildcard() + "'";
                        }
                        if (!string.IsNullOrWhiteSpace(filtro.VendaVarejo.Filial.CodigoLoja))
                            where += " and [VendaVarejo.Filial.CodigoLoja] like '" + filtro.VendaVarejo.Filial.CodigoLoja.ToSqlWildcard() + "'";
                    }

                    if (filtro.VendaVarejo.Vendedor?.Contato != null)
                    {
                        // The seller's Contato ID is matched against the [VendaVarejo.Vendedor.ID]
                        // column.
                        if (filtro.VendaVarejo.Vendedor.Contato.ID != Guid.Empty)
                        {
                            where += $" and [VendaVarejo.Vendedor.ID] = '{filtro.VendaVarejo.Vendedor.Contato.ID}' ";
                        }
                    }

                    if (filtro.VendaVarejo.Terminal != null && !string.IsNullOrWhiteSpace(filtro.VendaVarejo?.Terminal?.Codigo))
                    {
                        where += " and [VendaVarejo.Terminal.Codigo] = '" + filtro.VendaVarejo.Terminal.Codigo.Replace("'", "''") + "' ";
                    }

                    if (filtro.VendaVarejo.Emissao.HasValue)
                        where += " and [VendaVarejo.Emissao] = '" + filtro.VendaVarejo.Emissao.Value.ToSqlString() + "'";

                    if (filtro.VendaVarejo.Status.HasValue)
                        where += $" and [VendaVarejo.Status] = '{(int)filtro.VendaVarejo.Status.Value}'";
                }

                if (filtro.Cartao != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Cartao.Numero))
                        where += " and [Cartao.Numero] like '" + filtro.Cartao.Numero.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Cartao.Autorizacao))
                        where += " and [Cartao.Autorizacao] like '" + filtro.Cartao.Autorizacao.Replace("'", "''") + "'";


                    if (filtro.Cartao.NumeroParcelas.HasValue)
                        where += $" and [Cartao.NumeroParcelas] like '{filtro.Cartao.NumeroParcelas.Value}'";

                    if (filtro.Cartao.BandeiraCartao != null)
                    {
                        if (filtro.Cartao.BandeiraCartao.ID != Guid.Empty)
                            where += $" and [Cartao.BandeiraCartao.ID] = '{filtro.Cartao.BandeiraCartao.ID}'";

                        if (!string.IsNullOrWhiteSpace(filtro.Cartao.BandeiraCartao.Codigo))
                            where += " and [Cartao.BandeiraCartao.Codigo] like '" + filtro.Cartao.BandeiraCartao.Codigo.ToSqlWildcard() + "'";

                        // The trailing % makes the brand name match as a prefix.
                        if (!string.IsNullOrWhiteSpace(filtro.Cartao.BandeiraCartao.Nome))
                            where += " and [Cartao.BandeiraCartao.Nome] like '" + filtro.Cartao.BandeiraCartao.Nome.ToSqlWildcard() + "%'";
                    }
                }

                if (filtro.Cheque != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.Agencia))
                        where += " and [Cheque.Agencia] like '" + filtro.Cheque.Agencia.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.Banco))
                        where += " and [Cheque.Banco] like '" + filtro.Cheque.Banco.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.ContaCorrente))
                        where += " and [Cheque.ContaCorrente] like '" + filtro.Cheque.ContaCorrente.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.Numero))
                        where += " and [Cheque.Numero] like '" + filtro.Cheque.Numero.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Cheque.CMC7))
                        where += " and [Cheque.CMC7] like '" + filtro.Cheque.CMC7.Replace("'", "''") + "'";
                }

                if (filtro.Titulo != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Titulo.Numero))
                        where += " and [Titulo.Numero] like '" + filtro.Titulo.Numero.Replace("'", "''") + "'";
                }
            }

            if (filtroDe != null)
            {
                if (filtroDe.VendaVarejo != null)
                {
                    if (filtroDe.VendaVarejo.Emissao.HasValue)
                        where += " and [VendaVarejo.Emissao] >= '" + filtroDe.VendaVarejo.Emissao.Value.ToSqlString() + "'";

                    if (filtroDe.VendaVarejo.TerminoEm.HasValue)
                        where += " and [VendaVarejo.TerminoEm] >= '" + filtroDe.VendaVarejo.TerminoEm.Value.ToSqlString() + "'";
                }

                if (filtroDe.Vencimento.HasValue)
                    where += " and [Vencimento] >= '" + filtroDe.Vencimento.Value.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.VendaVarejo != null)
                {
                    if (filtroAte.VendaVarejo.Emissao.HasValue)
                        where += " and [VendaVarejo.Emissao] <= '" + filtroAte.VendaVarejo.Emissao.Value.ToSqlString() + "'";

                    if (filtroAte.VendaVarejo.TerminoEm.HasValue)
                        where += " and [VendaVarejo.TerminoEm] <= '" + filtroAte.VendaVarejo.TerminoEm.Value.ToSqlString() + "'";
                }

                if (filtroAte.Vencimento.HasValue)
                    where += " and [Vencimento] <= '" + filtroAte.Vencimento.Value.ToSqlString() + "'";
            }

            // Each fragment starts with " and ", which Substring(5) removes from the first one.
            if (!string.IsNullOrWhiteSpace(where))
                result = "select * from (" + result + ") as sw where " + where.Substring(5);

            return result;
        }

        public virtual List<entities.PagamentoVendaVarejo> GetAll(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(query);

            var items = ConvertData(data);
            return items;
        }

        public virtual List<entities.PagamentoVendaVarejo> GetAll(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte);

            // With no sort expression, rows are ordered by store code, then by Parcela.
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("[VendaVarejo.Filial.CodigoLoja], Parcela"), skip, take);

            var items = ConvertData(data);
            return items;
        }

        public virtual int Count(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte)
        {
            // Counts over the same filtered query, so the count matches GetAll.
            var query = "select count(0) from (" + QueryAll(filtro, filtroDe, filtroAte) + ") sc";

            var count = Command.ExecuteScalar(query).ToInt32();
            return count;
        }

        public override void BuildSaveCommand(entities.PagamentoVendaVarejo entity)
        {
            base.BuildSaveCommand(entity);

            // Preconditions: entity.VendaVarejo must not be null, and entity.Tipo must have a
            // value. Otherwise the lines below throw.
            var item = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            item.DataQuery.AddColumnItem("ID", entity.ID, true);
            item.DataQuery.AddColumnItem("RetailTicketID", entity.VendaVarejo.ID);
            item.DataQuery.AddColumnItem("DueDate", entity.Vencimento);
            item.DataQuery.AddColumnItem("Sequence", entity.Parcela);
            item.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo.Value);
            item.DataQuery.AddColumnItem("Amount", entity.Valor);
            // Without a card or a brand, CardBrandID is null. An empty brand ID is also passed
            // through ToNullIfEmpty.
            item.DataQuery.AddColumnItem("CardBrandID", entity.Cartao?.BandeiraCartao?.ID.ToNullIfEmpty());
            item.DataQuery.AddColumnItem("AuthorizationNumber", entity.Cartao?.Autorizacao);
            // Number takes the first non-blank of: card number, cheque number, title number, empty
            // string. For example, a blank card with cheque "123" stores "123".
            item.DataQuery.AddColumnItem("Number", string.IsNullOrWhiteSpace(entity.Cartao?.Numero) ? string.IsNullOrWhiteSpace(entity.Cheque?.Numero) ? entity.Titulo?.Numero ?? string.Empty : entity.Cheque?.Numero : entity.Cartao?.Numero);
            item.DataQuery.AddColumnItem("Installment", entity.Cartao?.NumeroParcelas);
            item.DataQuery.AddColumnItem("BankCode", entity.Cheque?.Banco);
            item.DataQuery.AddColumnItem("AgencyCode", entity.Cheque?.Agencia);
            item.DataQuery.AddColumnItem("BankAccountCode", entity.Cheque?.ContaCorrente);

            // When IndicaFinanceiroGerado is null the column is not written, so an update keeps
            // the stored flag.
            if (entity.IndicaFinanceiroGerado.HasValue)
                item.DataQuery.AddColumnItem("IndicaFinanceiroGerado", entity.IndicaFinanceiroGerado);

            item.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        public List<Dictionary<string, object>> GroupAll(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte, String[] expressoes, String[] agrupamentos, String[] ordem)
        {
            // Grouping runs over the same filtered query as GetAll, so the groups cover exactly
            // the rows GetAll would return.
            var query = QueryAll(filtro, filtroDe, filtroAte);

            var data = GroupAll(query, expressoes, agrupamentos, ordem);

            return data;
        }
    }
}
