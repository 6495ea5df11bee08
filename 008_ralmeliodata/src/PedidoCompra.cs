/*
 * Reads, filters, counts, groups and saves purchase orders, and applies delivered quantities to
 * them. Reads start from GetQuery, which keeps only the rows of CPedidoCompra whose IDs
 * dbo.GetItem returns for the current Credentials. QueryAll wraps that in a filtered outer select,
 * and GetAll, Count and GroupAll run the result and either map the rows through ConvertData or
 * aggregate them. BuildSaveCommand adds a table fragment to the CommandBuilder and then passes
 * each item to the ItemPedidoCompra helper, which is built on the same builder and sync provider.
 * Calculate instead runs its updates straight away through Command: first per position, then per
 * item, then for the order totals.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Status = ralmelio.entities.PedidoCompraStatus;

namespace ralmelio.data
{
    public class PedidoCompra : BaseObject<entities.PedidoCompra>
    {
        public PedidoCompra(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.PedidoCompra)
        {
            // The item helper gets the same builder and sync provider, so the item fragments that
            // BuildSaveCommand adds go into the same command build as the order's own fragment.
            ItemPedidoCompra = new ItemPedidoCompra(commandBuilder, syncTaskProvider);
        }

        /// <summary>
        /// Used by BuildSaveCommand to save each entry of entity.Itens.
        /// </summary>
        public ItemPedidoCompra ItemPedidoCompra { get; set; }

        public PedidoCompra()
            : base(Classe.Default.PedidoCompra)
        {
            // Here the helper reuses the CommandBuilder and SyncTaskProvider that the base holds
            // after its own constructor has run.
            ItemPedidoCompra = new ItemPedidoCompra(CommandBuilder, SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            // The nolock hint reads without waiting on row locks. The join to dbo.GetItem, called
            // with the Credentials text, limits the rows to the IDs that function returns.
            return string.Format(@"
                select a.*
                    from [CPedidoCompra] a (nolock)
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ", Credentials);
        }

        protected override List<entities.PedidoCompra> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each row is a flat dictionary whose dotted keys, such as "Fornecedor.Empresa.ID",
            // are rebuilt into nested objects. Numeric fields get an explicit fallback of 0, and
            // Status becomes a nullable enum. Emissao is filled from the CriadoEm column.
            // PercentualDesconto is read as a float and widened to double. Frete, NumeroItens,
            // PeriodoEntrega and Transportadora are always left null here.
            var list = data
                .Select(item => new entities.PedidoCompra()
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Codigo = item.GetValue("Codigo").ToString(),
                    Nome = item.GetValue("Nome").ToString(),
                    Descricao = item.GetValue("Descricao").ToString(),
                    Ativo = item.GetValue("Ativo").ToBoolean(),
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                    ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                    ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                    Classe = new entities.Classe { ID = item.GetValue("Classe.ID").ToGuid() },
                    ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                    NaturezaOperacao = new entities.NaturezaOperacao
                    {
                        ID = item.GetValue("NaturezaOperacao.ID").ToGuid(),
                        Codigo = item.GetValue("NaturezaOperacao.Codigo").ToString(),
                        Nome = item.GetValue("NaturezaOperacao.Nome").ToString(),
                    },
                    Fornecedor = new Fornecedor
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("Fornecedor.Empresa.ID").ToGuid(),
                            Nome = item.GetValue("Fornecedor.Empresa.Nome").ToString(),
                            Codigo = item.GetValue("Fornecedor.Empresa.Codigo").ToString(),
                            CNPJ = item.GetValue("Fornecedor.Empresa.CNPJ").ToString(),
                        },
                    },
                    Filial = new Filial
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Filial.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Filial.Empresa.CNPJ").ToString(),
                        },
                        CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
                    },
                    CondicaoPagamento = new entities.CondicaoPagamento
                    {
                        ID = item.GetValue("CondicaoPagamento.ID").ToGuid(),
                        Nome = item.GetValue("CondicaoPagamento.Nome").ToString(),
                        Codigo = item.GetValue("CondicaoPagamento.Codigo").ToString(),
                    },
                    Emissao = item.GetValue("CriadoEm").ToDateTime(),
                    Status = item.GetValue("Status").ToEnumNullable<PedidoCompraStatus>(),
                    Quantidade = new AtacadoQuantidades
                    {
                        Entregar = item.GetValue("Quantidade.Entregar").ToDouble(0),
                        Entregue = item.GetValue("Quantidade.Entregue").ToDouble(0),
                        Cancelada = item.GetValue("Quantidade.Cancelada").ToDouble(0),
                        Total = item.GetValue("Quantidade.Total").ToDouble(0),
                    },
                    Valor = new AtacadoValores
                    {
                        Total = item.GetValue("Valor.Total").ToDecimal(0M),
                        Entregue = item.GetValue("Valor.Entregue").ToDecimal(0M),
                        Entregar = item.GetValue("Valor.Entregar").ToDecimal(0M),
                        Cancelado = item.GetValue("Valor.Cancelado").ToDecimal(0M),
                        Acrescimo = item.GetValue("Valor.Acrescimo").ToDecimal(0M),
                        Desconto = item.GetValue("Valor.Desconto").ToDecimal(0M),
                        Subtotal = item.GetValue("Valor.Subtotal").ToDecimal(0M),
                    },
                    TabelaPreco = new entities.TabelaPreco
                    {
                        ID = item.GetValue("TabelaPreco.ID").ToGuid(),
                        Codigo = item.GetValue("TabelaPreco.Codigo").ToString(),
                        Nome = item.GetValue("TabelaPreco.Nome").ToString(),
                    },
                    IndicaDevolucao = item.GetValue("IndicaDevolucao").ToBoolean(),
                    Responsavel = item.GetValue("Responsavel").ToString(),
                    Notas = item.GetValue("Notas").ToString(),
                    PercentualDesconto = (double)item.GetValue("PercentualDesconto").ToFloat(0f),
                    Frete = null,
                    NumeroItens = null,
                    PeriodoEntrega = null,
                    Transportadora = null,
                }).ToList();
            return list;
        }

        public string QueryAll(string chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm)
        {
            var query = GetQuery();
            // The filter starts from the base clauses built from the common Base fields. filtroEm
            // is cast element by element to entities.Base, and a null filtroEm stays null. Each
            // clause added below begins with " and ", so the string is a run of "and" terms until
            // it is trimmed at the end.
            var where = BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm != null ? filtroEm.Select(a => (entities.Base)a).ToList() : null);

            // Codigo, Nome and the coalesced Descricao are joined into one string and matched
            // against the search key. Without the coalesce, a null Descricao would make the whole
            // joined string null and the row would never match.
            if (chaves.ToHasValue())
                where += @" and (Codigo + Nome + coalesce(Descricao, '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                // For each nested filter, ID is matched exactly and Codigo with like and no added
                // wildcard. Nome gets a trailing % so it matches by prefix. For example, Nome
                // "Com" becomes like 'Com%'.
                if (filtro.NaturezaOperacao != null)
                {
                    if (filtro.NaturezaOperacao.ID.ToHasValue())
                        where += string.Format(" and [NaturezaOperacao.ID] = '{0}'", filtro.NaturezaOperacao.ID);
                    if (filtro.NaturezaOperacao.Codigo.ToHasValue())
                        where += " and [NaturezaOperacao.Codigo] like '" + filtro.NaturezaOperacao.Codigo.ToSqlString(true) + "'";
                    if (filtro.NaturezaOperacao.Nome.ToHasValue())
                        where += " and [NaturezaOperacao.Nome] like '" + filtro.NaturezaOperacao.Nome.ToSqlString(true) + "%'";
                }
                if (filtro.CondicaoPagamento != null)
                {
                    if (filtro.CondicaoPagamento.ID.ToHasValue())
                        where += string.Format(" and [CondicaoPagamento.ID] = '{0}'", filtro.CondicaoPagamento.ID);
                    if (filtro.CondicaoPagamento.Codigo.ToHasValue())
                        where += " and [CondicaoPagamento.Codigo] like '" + filtro.CondicaoPagamento.Codigo.ToSqlString(true) + "'";
                    if (filtro.CondicaoPagamento.Nome.ToHasValue())
                      where += " and [CondicaoPagamento.Nome] like '" + filtro.CondicaoPagamento.Nome.ToSqlString(true) + "%'";
                }
                // The Frete enum is compared by its integer value, so Frete 2 adds " and [Frete] =
                // '2'".
                if (filtro.Frete.HasValue)
                    where += string.Format(" and [Frete] = '{0}'", (int)filtro.Frete.Value);
                // These supplier conditions filter on the [Empresa.*] columns of the inner select.
                if (filtro.Fornecedor != null)
                {
                    if (filtro.Fornecedor.Empresa != null)
                    {
                        if (filtro.Fornecedor.Empresa.ID.ToHasValue())
                            where += string.Format(" and [Empresa.ID] = '{0}'", filtro.Fornecedor.Empresa.ID);
                        if (filtro.Fornecedor.Empresa.Codigo.ToHasValue())
                            where += " and [Empresa.Codigo] like '" + filtro.Fornecedor.Empresa.Codigo.ToSqlString(true) + "'";
                        if (filtro.Fornecedor.Empresa.Nome.ToHasValue())
                            where += " and [Empresa.Nome] like '" + filtro.Fornecedor.Empresa.Nome.ToSqlString(true) + "%'";
                    }
                }
                if (filtro.Filial != null)
                {
                    if (filtro.Filial.CodigoLoja.ToHasValue())
                        where += " and [Filial.CodigoLoja] like '" + filtro.Filial.CodigoLoja.ToSqlString(true) + "'";
                    if (filtro.Filial.Empresa != null)
                    {
                        if (filtro.Filial.Empresa.ID.ToHasValue())
                            where += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);
                        if (filtro.Filial.Empresa.Codigo.ToHasValue())
                            where += " and [Filial.Empresa.Codigo] like '" + filtro.Filial.Empresa.Codigo.ToSqlString(true) + "'";
                        if (filtro.Filial.Empresa.Nome.ToHasValue())
                            where += " and [Filial.Empresa.Nome] like '" + filtro.Filial.Empresa.Nome.ToSqlString(true) + "%'";
                    }
                }
            }
            // filtroDe gives inclusive lower bounds and filtroAte gives inclusive upper bounds.
            // Setting both Emissao values therefore selects a closed date range.
            if (filtroDe != null)
            {
                
                if (filtroDe.Emissao.HasValue)
                    where += " and [Emissao] >= '" + filtroDe.Emissao.ToSqlString() + "'";
                if (filtroDe.PercentualDesconto.HasValue)
                    where += " and [PercentualDesconto] >= '" + filtroDe.PercentualDesconto.Value.ToSqlString() + "'";
            }
            if (filtroAte != null)
            {
                
                if (filtroAte.Emissao.HasValue)
                    where += " and [Emissao] <= '" + filtroAte.Emissao.ToSqlString() + "'";
                if (filtroAte.PercentualDesconto.HasValue)
                    where += " and [PercentualDesconto] <= '" + filtroAte.PercentualDesconto.Value.ToSqlString() + "'";
            }

            if (filtroEm != null)
            {
            
                // Each element of filtroEm adds its Status as an integer to an in list. Two
                // entries with statuses 1 and 3 produce " and [Status] in (1,3)".
                var Status = string.Join(",", filtroEm.Select(a => (int)a.Status).ToArray());
                where += " and [Status] in (" + Status + ")";
            }

            if (where.ToHasValue())
                query = "select * from (" + query + ") as sw where " + where.Substring(5);
            return query;
        }

        public List<entities.PedidoCompra> GetAll(string chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Command.ExecuteReader returns the rows as dictionaries keyed by column name, which
            // is the shape ConvertData expects.
            var data = Command.ExecuteReader(query);
            var list = ConvertData(data);
            return list;
        }

        public List<entities.PedidoCompra> GetAll(string chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Sorting and paging are passed to ExecuteReader together with the filtered query, so
            // only the requested page is mapped.
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var list = ConvertData(data);
            return list;
        }

        public int Count(string chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // The filtered query becomes a derived table and its rows are counted. If the scalar
            // cannot be converted, 0 is passed as the fallback.
            query = "select count(0) from (" + query + ") sc";
            var total = Command.ExecuteScalar(query).ToInt32(0);
            return total;
        }

        public List<Dictionary<string, object>> GroupAll(string chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            var query = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // This delegates to the GroupAll overload that takes raw SQL. The filtered query
            // becomes the source for the given expressions, groupings, ordering and having-style
            // conditions.
            var list = GroupAll(query, expressoes, agrupamentos, ordem, contendo);
            return list;
        }

        public override void BuildSaveCommand(entities.PedidoCompra entity)
        {
            // The base fragment is built first, then this adds a fragment for TableName with the
            // current ChangeKind. The entity's fields are mapped onto the English column names of
            // that table.
            base.BuildSaveCommand(entity);

            var fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // TypeCode and StatusMovimentacao both receive the Status as an integer, or 0 when
            // Status is null.
            fragment.DataQuery.AddColumnItem("TypeCode", !entity.Status.HasValue ? 0 : (int)entity.Status);
            fragment.DataQuery.AddColumnItem("BusinessUnitDestinationID", entity.Filial?.Empresa.ID);
            fragment.DataQuery.AddColumnItem("BusinessPartnerOriginID", entity.Fornecedor?.Empresa.ID);
            // Date is set to the current day on every save, not to the entity's Emissao.
            fragment.DataQuery.AddColumnItem("Date", DateTime.Today);
            fragment.DataQuery.AddColumnItem("StatusMovimentacao", !entity.Status.HasValue ? 0 : (int)entity.Status);

            // NaturezaOperacao, TabelaPreco and CondicaoPagamento are only written when their
            // object is present. A missing object leaves its column out of the fragment instead of
            // setting it.
            if (entity.NaturezaOperacao != null)
            {
                fragment.DataQuery.AddColumnItem("TaxOperationID", entity.NaturezaOperacao.ID.ToNullIfEmpty());
            }
            if (entity.TabelaPreco != null)
            {
                fragment.DataQuery.AddColumnItem("PriceTableID", entity.TabelaPreco.ID.ToNullIfEmpty());
            }
            if (entity.CondicaoPagamento != null)
            {
                fragment.DataQuery.AddColumnItem("PaymentTermID", entity.CondicaoPagamento.ID.ToNullIfEmpty());
            }
            // Null quantities and amounts are written as 0 through GetValueOrDefault.
            // Quantidade.Cancelada has no column here, so it is not saved.
            if (entity.Quantidade != null)
            {
                fragment.DataQuery.AddColumnItem("DeliveringQtty", entity.Quantidade.Entregar.GetValueOrDefault());
                fragment.DataQuery.AddColumnItem("DeliveredQtty", entity.Quantidade.Entregue.GetValueOrDefault());
                fragment.DataQuery.AddColumnItem("TotalQtty", entity.Quantidade.Total.GetValueOrDefault());
            }
            if (entity.Valor != null)
            {
                fragment.DataQuery.AddColumnItem("DeliveringAmount", entity.Valor.Entregar.GetValueOrDefault());
                fragment.DataQuery.AddColumnItem("DeliveredAmount", entity.Valor.Entregue.GetValueOrDefault());
                fragment.DataQuery.AddColumnItem("CancelledAmount", entity.Valor.Cancelado.GetValueOrDefault());
                fragment.DataQuery.AddColumnItem("Subtotal", entity.Valor.Subtotal.GetValueOrDefault());
                fragment.DataQuery.AddColumnItem("TotalCharges", entity.Valor.Acrescimo.GetValueOrDefault());
                fragment.DataQuery.AddColumnItem("TotalDiscount", entity.Valor.Desconto.GetValueOrDefault());
                fragment.DataQuery.AddColumnItem("Total", entity.Valor.Total.GetValueOrDefault());
            }
            fragment.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("IndicaDevolucao", entity.IndicaDevolucao.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("NOTES", entity.Notas);

            // The ID condition identifies the single order row this fragment writes.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Itens list is treated as empty. Each item is added through the shared item
            // helper after the order fragment, so the order fragment comes first in the builder.
            foreach (var item in entity.Itens ?? new List<entities.ItemPedidoCompra>())
                ItemPedidoCompra.BuildSaveCommand(item);
        }

        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal; for
            // example, ab'c becomes ab''c. Null stays null, and string.Format renders it as an
            // empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Applies the quantity being delivered for one order item at three levels: each SKU
        /// position, the item row, and the order totals. Rows are located by the codes of the
        /// order, product, variant and grid position rather than by IDs. Nothing is added to
        /// CommandBuilder, and the in-memory entities are not changed.
        /// </summary>
        public void Calculate(entities.ItemPedidoCompra item)
        {
            // For each position, the matching purchaseordersku row gains Entregar in DeliveredQtty
            // and loses the same amount from DeliveringQtty. Each position runs as its own
            // statement before the item update.
            foreach (var item2 in item.Posicoes)
            {
                string commandText2 = string.Format(@"Update a set 
                        DeliveredQtty = a.DeliveredQtty + '{0}',
                        DeliveringQtty = a.DeliveringQtty - '{1}'
                        from
                        purchaseordersku a join
                        purchaseorderitem b on a.purchaseorderitemid = b.id
                        join PurchaseOrder c on c.id = b.PurchaseOrderID
                        join Object c1 on c1.ID = c.id
                        join Product d on d.ID = b.ProductID
                        join Object d1 on d1.ID = d.id
                        join ProductVariant e on e.ID = b.ProductVariantID
                        join sku f on f.id = a.skuid
                        join gridofproductitem g on f.gridofproductitemID = g.id
                        where c1.code = '{2}' and d1.code = '{3}'
                            and e.code = '{4}'  and g.code = '{5}'",
                           item2.Quantidade.Entregar?.ToString(CultureInfo.InvariantCulture), item2.Quantidade.Entregar?.ToString(CultureInfo.InvariantCulture), EscapeSql(item.PedidoCompra.Codigo), EscapeSql(item.Produto.Codigo), EscapeSql(item.Variante.Codigo), EscapeSql(item2.SKU.Posicao.Codigo));
                Command.ExecuteNonQuery(commandText2);
            }

            // This batch does three things in order. It updates the item row, then sums every item
            // of the order into variables, then writes those sums to the PurchaseOrder header.
            // Because the sums run after the item update in the same batch, the header totals
            // include the quantity just delivered. The header amounts are rebuilt from the
            // unitcost column times the quantities, not from PrecoUnitario.
            string commandText = string.Format(@"Update a set 
                        DeliveredQtty = a.DeliveredQtty + '{0}',
                        DeliveredAmount = a.DeliveredAmount + {1},
                        deliveringqtty = a.deliveringqtty  - '{2}'
                        from purchaseorderitem a 
                        join PurchaseOrder b on b.id = a.PurchaseOrderID
                        join Object b1 on b1.ID = b.id
                        join Product d on d.ID = a.ProductID
                        join Object d1 on d1.ID = d.id
                        join ProductVariant e on e.ID = a.ProductVariantID
                        where b1.code = '{3}' and d1.code = '{4}' 
                            and e.code = '{5}' 

                        declare @DeliveredQtty float, @DeliveredAmount money,
                        @DeliveringQtty float, @DeliveringAmount money
                            select @DeliveredQtty = sum(a.DeliveredQtty), @DeliveredAmount = sum(isnull(a.unitcost,0) * a.DeliveredQtty) , 
                             @DeliveringQtty = sum(a.DeliveringQtty), @DeliveringAmount = sum(isnull(a.unitcost,0) * a.DeliveringQtty) 
                            from  PurchaseOrderItem a
						       join PurchaseOrder b on b.id = a.PurchaseOrderID
								join Object b1 on b1.ID = b.id
								where b1.code = '{6}'
                        update b set 
									DeliveredQtty = @DeliveredQtty,
									DeliveredAmount = @DeliveredAmount,
									deliveringqtty = @DeliveringQtty,
									deliveringamount = @DeliveringAmount
                        from  PurchaseOrder b 
								join Object b1 on b1.ID = b.id
								where b1.code = '{7}'
                        ",

               item.Quantidade.Entregar?.ToString(CultureInfo.InvariantCulture), (item.PrecoUnitario *
                    (decimal)item.Quantidade.Entregar.GetValueOrDefault()).ToString().Replace(",", "."),
                    item.Quantidade.Entregar?.ToString(CultureInfo.InvariantCulture), EscapeSql(item.PedidoCompra.Codigo), EscapeSql(item.Produto.Codigo), EscapeSql(item.Variante.Codigo), EscapeSql(item.PedidoCompra.Codigo), EscapeSql(item.PedidoCompra.Codigo));

            // The whole batch runs in one ExecuteNonQuery call, after all the per-position updates
            // have run.
            Command.ExecuteNonQuery(commandText);
        }
    }
}
