/*
 * Reads and writes purchase order items. Reads start from a view joined to a credential-scoped
 * function. QueryAll then wraps that query with optional exact, lower-bound, upper-bound and
 * status-list filters. GetAll, Count and GroupAll all reuse the same filtered SQL, so a filter
 * added in QueryAll reaches every read. Rows come back as dictionaries keyed by dotted column
 * names, which ConvertData turns into nested entities. Saving adds a fragment for the
 * PurchaseOrderItem table to the shared command builder, then adds one for each child position
 * through a companion data object that uses the same builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for purchase order items. Reads come from the view in GetQuery, while writes
    /// target the "PurchaseOrderItem" table name passed to the base constructor, so the column
    /// names differ between the two directions.
    /// </summary>
    public class ItemPedidoCompra : Base<entities.ItemPedidoCompra>
    {
        /// <summary>
        /// Builds the position data object from the builder and sync provider held by the base.
        /// Position save fragments therefore go into the same CommandBuilder as the item's own
        /// fragment, and both run as one batch.
        /// </summary>
        public ItemPedidoCompra(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("PurchaseOrderItem", commandBuilder, syncTaskProvider)
        {
            // Runs after the base constructor, so this.CommandBuilder and this.SyncTaskProvider
            // already hold whatever the base assigned.
            PosicaoItemPedidoCompra = new PosicaoItemPedidoCompra(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Parameterless form that lets the base supply its own builder and provider. The position
        /// object is then built from those same base values, so items and positions still share one
        /// builder.
        /// </summary>
        public ItemPedidoCompra()
            : base("PurchaseOrderItem")
        {
            PosicaoItemPedidoCompra = new PosicaoItemPedidoCompra(this.CommandBuilder, this.SyncTaskProvider);
        }

        #region Base

        /// <summary>
        /// Only items whose purchase order ID appears in the result of dbo.GetItem for the current
        /// Credentials are returned. The nolock hint reads the view without taking shared locks, so
        /// rows from uncommitted transactions can appear.
        /// </summary>
        protected override string GetQuery()
        {
            // Credentials is formatted directly into the SQL text as a quoted string literal.
            return string.Format(@"
                select a.*
                    from [CItemPedidoCompra] a (nolock)
                        join dbo.GetItem('{0}') b on a.[PedidoCompra.ID] = b.ID
                ", Credentials);
        }

        /// <summary>
        /// Maps each flat row dictionary to a nested entity, one entity per row with input order
        /// kept. Dotted keys such as "PedidoCompra.Fornecedor.Empresa.Nome" name the path in the
        /// object graph. Purchase order, product, variant, quantities and delivery period are
        /// always created as objects even when their columns are empty. An empty input list gives
        /// an empty result list.
        /// </summary>
        protected override List<entities.ItemPedidoCompra> ConvertData(List<Dictionary<string, object>> data)
        {
            // Emissao uses ToDateTime, while the delivery period dates use ToDateTimeNullable, so
            // only the delivery dates can stay null. Cancelado is passed as the default value to
            // ToEnum for the status.
            var result = data.Select(item => new entities.ItemPedidoCompra
            {
                ID = item.GetValue("ID").ToGuid(),
                Sequencia = item.GetValue("Sequencia").ToInt32(0),

                PedidoCompra = new entities.PedidoCompra
                {
                    ID = item.GetValue("PedidoCompra.ID").ToGuid(),
                    Codigo = item.GetValue("PedidoCompra.Codigo").ToString(),
                    Fornecedor = new entities.Fornecedor
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("PedidoCompra.Fornecedor.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("PedidoCompra.Fornecedor.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("PedidoCompra.Fornecedor.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("PedidoCompra.Fornecedor.Empresa.CNPJ").ToString(),
                        }
                    },
                    Filial = new ralmelio.entities.Filial
                    {
                        CodigoLoja = item.GetValue("PedidoCompra.Filial.CodigoLoja").ToString(),
                        Empresa = new entities.Empresa
                        {
                            ID = item.GetValue("PedidoCompra.Filial.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("PedidoCompra.Filial.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("PedidoCompra.Filial.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("PedidoCompra.Filial.Empresa.CNPJ").ToString(),
                        }
                    },
                    Emissao = item.GetValue("PedidoCompra.Emissao").ToDateTime(),
                    Status = item.GetValue("PedidoCompra.Status").ToEnum<entities.PedidoCompraStatus>(entities.PedidoCompraStatus.Cancelado),
                },

                Produto = new entities.Produto
                {
                    ID = item.GetValue("Produto.ID").ToGuid(),
                    Codigo = item.GetValue("Produto.Codigo").ToString(),
                    Nome = item.GetValue("Produto.Nome").ToString(),
                },

                Variante = new entities.Variante
                {
                    ID = item.GetValue("Variante.ID").ToGuid(),
                    Codigo = item.GetValue("Variante.Codigo").ToString(),
                    Nome = item.GetValue("Variante.Nome").ToString(),
                },
                
                Quantidade = new entities.AtacadoQuantidades
                {
                    Entregar = item.GetValue("Quantidade.Entregar").ToDouble(),
                    Entregue = item.GetValue("Quantidade.Entregue").ToDouble(),
                    Cancelada = item.GetValue("Quantidade.Cancelada").ToDouble(),
                    Total = item.GetValue("Quantidade.Total").ToDouble(),
                },

                PrecoUnitario = item.GetValue("PrecoUnitario").ToDecimal(),
                PrecoLiquido = item.GetValue("PrecoLiquido").ToDecimal(),
                DescontoUnitario = item.GetValue("DescontoUnitario").ToDecimal(),
                ValorSubtotal = item.GetValue("ValorSubtotal").ToDecimal(),
                ValorDesconto = item.GetValue("ValorDesconto").ToDecimal(),
                ValorTotal = item.GetValue("ValorTotal").ToDecimal(),

                PeriodoEntrega = new entities.PeriodoEntrega
                {
                    Data = item.GetValue("PeriodoEntrega.Data").ToDateTimeNullable(),
                    Limite = item.GetValue("PeriodoEntrega.Limite").ToDateTimeNullable(),
                },
            }).ToList();

            // The list is already materialised by ToList, so enumerating it again does not repeat
            // the conversion.
            return result;
        }

        #endregion

        #region QueryAll

        /// <summary>
        /// Builds the final SQL without running it. Each non-null filter adds clauses of the form "
        /// and &lt;condition&gt;", so every filter narrows the result. Passing null for all four
        /// filters returns the bare GetQuery text.
        /// </summary>
        public string QueryAll(entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm)
        {
            var query = GetQuery();
            // Accumulates clauses that each begin with " and ". The leading five characters are
            // cut off once at the end.
            var where = String.Empty;

            #region Valor EXATO

            // Exact filter. Null properties and nested objects are skipped, so only the fields
            // that are set constrain the result.
            if (filtro != null)
            {
                // IDs and numbers are compared with '=' against a quoted literal.
                if (filtro.ID.ToHasValue()) where += string.Format(" and [ID] = '{0}'", filtro.ID);
                if (filtro.Sequencia.HasValue) where += string.Format(" and [Sequencia] = '{0}'", filtro.Sequencia.Value);

                if (filtro.PedidoCompra != null)
                {
                    if (filtro.PedidoCompra.ID.ToHasValue()) where += string.Format(" and [PedidoCompra.ID] = '{0}'", filtro.PedidoCompra.ID);
                    // Codigo fields use 'like' with no added wildcard. Plain text therefore
                    // matches exactly unless the caller puts wildcards in the value.
                    if (filtro.PedidoCompra.Codigo.ToHasValue()) where += " and [PedidoCompra.Codigo] like '" + filtro.PedidoCompra.Codigo.ToSqlString() + "'";
                    if (filtro.PedidoCompra.Emissao.HasValue) where += " and [PedidoCompra.Emissao] = '" + filtro.PedidoCompra.Emissao.Value.ToSqlString() + "'";
                    // The enum is written as its integer value, which matches the numeric status
                    // column in the view.
                    if (filtro.PedidoCompra.Status.HasValue) where += string.Format(" and [PedidoCompra.Status] = '{0}'", (int)filtro.PedidoCompra.Status.Value);
                    if (filtro.PedidoCompra.Fornecedor != null)
                    {
                        if (filtro.PedidoCompra.Fornecedor.Empresa != null)
                        {
                            if (filtro.PedidoCompra.Fornecedor.Empresa.ID.ToHasValue()) where += string.Format(" and [PedidoCompra.Fornecedor.Empresa.ID] = '{0}'", filtro.PedidoCompra.Fornecedor.Empresa.ID);
                            if (filtro.PedidoCompra.Fornecedor.Empresa.Codigo.ToHasValue()) where += " and [PedidoCompra.Fornecedor.Empresa.Codigo] like '" + filtro.PedidoCompra.Fornecedor.Empresa.Codigo.ToSqlString() + "'";
                            // Nome fields get a trailing '%', which gives a prefix match. For
                            // example, Nome "Ab" becomes like 'Ab%' and matches "Abc" and "Ab".
                            if (filtro.PedidoCompra.Fornecedor.Empresa.Nome.ToHasValue()) where += " and [PedidoCompra.Fornecedor.Empresa.Nome] like '" + filtro.PedidoCompra.Fornecedor.Empresa.Nome.ToSqlString() + "%'";
                            if (filtro.PedidoCompra.Fornecedor.Empresa.CNPJ.ToHasValue()) where += " and [PedidoCompra.Fornecedor.Empresa.CNPJ] like '" + filtro.PedidoCompra.Fornecedor.Empresa.CNPJ.ToSqlString() + "'";
                        }
                    }
                    if (filtro.PedidoCompra.Filial != null)
                    {
                        if (filtro.PedidoCompra.Filial.CodigoLoja.ToHasValue()) where += " and [PedidoCompra.Filial.CodigoLoja] like '" + filtro.PedidoCompra.Filial.CodigoLoja.ToSqlString() + "'";
                        if (filtro.PedidoCompra.Filial.Empresa != null)
                        {
                            if (filtro.PedidoCompra.Filial.Empresa.ID.ToHasValue()) where += string.Format(" and [PedidoCompra.Filial.Empresa.ID] = '{0}'", filtro.PedidoCompra.Filial.Empresa.ID);
                            if (filtro.PedidoCompra.Filial.Empresa.Codigo.ToHasValue()) where += " and [PedidoCompra.Filial.Empresa.Codigo] like '" + filtro.PedidoCompra.Filial.Empresa.Codigo.ToSqlString() + "'";
                            if (filtro.PedidoCompra.Filial.Empresa.Nome.ToHasValue()) where += " and [PedidoCompra.Filial.Empresa.Nome] like '" + filtro.PedidoCompra.Filial.Empresa.Nome.ToSqlString() + "%'";
                            if (filtro.PedidoCompra.Filial.Empresa.CNPJ.ToHasValue()) where += " and [PedidoCompra.Filial.Empresa.CNPJ] like '" + filtro.PedidoCompra.Filial.Empresa.CNPJ.ToSqlString() + "'";
                        }
                    }
                }

                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID.ToHasValue()) where += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);
                    if (filtro.Produto.Codigo.ToHasValue()) where += " and [Produto.Codigo] like '" + filtro.Produto.Codigo.ToSqlString() + "'";
                    if (filtro.Produto.Nome.ToHasValue()) where += " and [Produto.Nome] like '" + filtro.Produto.Nome.ToSqlString() + "%'";
                    // Product classification filters (Tipo, Colecao, Grupo, Subgrupo, Linha,
                    // Marca) filter on view columns that ConvertData never reads back into the
                    // entity.
                    if (filtro.Produto.Tipo != null)
                    {
                        if (filtro.Produto.Tipo.ID.ToHasValue()) where += string.Format(" and [Produto.Tipo.ID] = '{0}'", filtro.Produto.Tipo.ID);
                        if (filtro.Produto.Tipo.Codigo.ToHasValue()) where += " and [Produto.Tipo.Codigo] like '" + filtro.Produto.Tipo.Codigo.ToSqlString() + "'";
                        if (filtro.Produto.Tipo.Nome.ToHasValue()) where += " and [Produto.Tipo.Nome] like '" + filtro.Produto.Tipo.Nome.ToSqlString() + "%'";
                    }
                    if (filtro.Produto.Colecao != null)
                    {
                        if (filtro.Produto.Colecao.ID.ToHasValue()) where += string.Format(" and [Produto.Colecao.ID] = '{0}'", filtro.Produto.Colecao.ID);
                        if (filtro.Produto.Colecao.Codigo.ToHasValue()) where += " and [Produto.Colecao.Codigo] like '" + filtro.Produto.Colecao.Codigo.ToSqlString() + "'";
                        if (filtro.Produto.Colecao.Nome.ToHasValue()) where += " and [Produto.Colecao.Nome] like '" + filtro.Produto.Colecao.Nome.ToSqlString() + "%'";
                    }
                    if (filtro.Produto.Grupo != null)
                    {
                        if (filtro.Produto.Grupo.ID.ToHasValue()) where += string.Format(" and [Produto.Grupo.ID] = '{0}'", filtro.Produto.Grupo.ID);
                        if (filtro.Produto.Grupo.Codigo.ToHasValue()) where += " and [Produto.Grupo.Codigo] like '" + filtro.Produto.Grupo.Codigo.ToSqlString() + "'";
                        if (filtro.Produto.Grupo.Nome.ToHasValue()) where += " and [Produto.Grupo.Nome] like '" + filtro.Produto.Grupo.Nome.ToSqlString() + "%'";
                    }
                    if (filtro.Produto.Subgrupo != null)
                    {
                        if (filtro.Produto.Subgrupo.ID.ToHasValue()) where += string.Format(" and [Produto.Subgrupo.ID] = '{0}'", filtro.Produto.Subgrupo.ID);
                        if (filtro.Produto.Subgrupo.Codigo.ToHasValue()) where += " and [Produto.Subgrupo.Codigo] like '" + filtro.Produto.Subgrupo.Codigo.ToSqlString() + "'";
                        if (filtro.Produto.Subgrupo.Nome.ToHasValue()) where += " and [Produto.Subgrupo.Nome] like '" + filtro.Produto.Subgrupo.Nome.ToSqlString() + "%'";
                    }
                    if (filtro.Produto.Linha != null)
                    {
                        if (filtro.Produto.Linha.ID.ToHasValue()) where += string.Format(" and [Produto.Linha.ID] = '{0}'", filtro.Produto.Linha.ID);
                        if (filtro.Produto.Linha.Codigo.ToHasValue()) where += " and [Produto.Linha.Codigo] like '" + filtro.Produto.Linha.Codigo.ToSqlString() + "'";
                        if (filtro.Produto.Linha.Nome.ToHasValue()) where += " and [Produto.Linha.Nome] like '" + filtro.Produto.Linha.Nome.ToSqlString() + "%'";
                    }
                    if (filtro.Produto.Marca != null)
                    {
                        if (filtro.Produto.Marca.ID.ToHasValue()) where += string.Format(" and [Produto.Marca.ID] = '{0}'", filtro.Produto.Marca.ID);
                        if (filtro.Produto.Marca.Codigo.ToHasValue()) where += " and [Produto.Marca.Codigo] like '" + filtro.Produto.Marca.Codigo.ToSqlString() + "'";
                        if (filtro.Produto.Marca.Nome.ToHasValue()) where += " and [Produto.Marca.Nome] like '" + filtro.Produto.Marca.Nome.ToSqlString() + "%'";
                    }
                }

                // Variant filters follow the same rules: ID uses equality, Codigo uses like as
                // given, and Nome uses a prefix match.
                if (filtro.Variante != null)
                {
                    if (filtro.Variante.ID.ToHasValue()) where += string.Format(" and [Variante.ID] = '{0}'", filtro.Variante.ID);
                    if (filtro.Variante.Codigo.ToHasValue()) where += " and [Variante.Codigo] like '" + filtro.Variante.Codigo.ToSqlString() + "'";
                    if (filtro.Variante.Nome.ToHasValue()) where += " and [Variante.Nome] like '" + filtro.Variante.Nome.ToSqlString() + "%'";
                }
            }

            #endregion

            #region Valor DE

            // Lower bounds, inclusive through >=. When combined with filtroAte on the same field,
            // this gives a closed range. For example, ValorTotal from 10 to 20 keeps rows where 10
            // <= ValorTotal <= 20.
            if (filtroDe != null)
            {
                // Here the nullable Emissao is passed to ToSqlString directly, while the other
                // bounds pass .Value.
                if (filtroDe.PedidoCompra != null && filtroDe.PedidoCompra.Emissao.HasValue) where += " and [PedidoCompra.Emissao] >= '" + filtroDe.PedidoCompra.Emissao.ToSqlString() + "'";
                // Quantity bounds are checked one by one, so any subset of the four can be set.
                if (filtroDe.Quantidade != null)
                {
                    if (filtroDe.Quantidade.Entregar.HasValue) where += " and [Quantidade.Entregar] >= '" + filtroDe.Quantidade.Entregar.Value.ToSqlString() + "'";
                    if (filtroDe.Quantidade.Entregue.HasValue) where += " and [Quantidade.Entregue] >= '" + filtroDe.Quantidade.Entregue.Value.ToSqlString() + "'";
                    if (filtroDe.Quantidade.Cancelada.HasValue) where += " and [Quantidade.Cancelada] >= '" + filtroDe.Quantidade.Cancelada.Value.ToSqlString() + "'";
                    if (filtroDe.Quantidade.Total.HasValue) where += " and [Quantidade.Total] >= '" + filtroDe.Quantidade.Total.Value.ToSqlString() + "'";
                }
                if (filtroDe.PeriodoEntrega != null)
                {
                    if (filtroDe.PeriodoEntrega.Data.HasValue) where += " and [PeriodoEntrega.Data] >= '" + filtroDe.PeriodoEntrega.Data.Value.ToSqlString() + "'";
                    if (filtroDe.PeriodoEntrega.Limite.HasValue) where += " and [PeriodoEntrega.Limite] >= '" + filtroDe.PeriodoEntrega.Limite.Value.ToSqlString() + "'";
                }
                if (filtroDe.PrecoUnitario.HasValue) where += " and [PrecoUnitario] >= '" + filtroDe.PrecoUnitario.Value.ToSqlString() + "'";
                if (filtroDe.PrecoLiquido.HasValue) where += " and [PrecoLiquido] >= '" + filtroDe.PrecoLiquido.Value.ToSqlString() + "'";
                if (filtroDe.DescontoUnitario.HasValue) where += " and [DescontoUnitario] >= '" + filtroDe.DescontoUnitario.Value.ToSqlString() + "'";
                if (filtroDe.ValorSubtotal.HasValue) where += " and [ValorSubtotal] >= '" + filtroDe.ValorSubtotal.Value.ToSqlString() + "'";
                if (filtroDe.ValorDesconto.HasValue) where += " and [ValorDesconto] >= '" + filtroDe.ValorDesconto.Value.ToSqlString() + "'";
                if (filtroDe.ValorTotal.HasValue) where += " and [ValorTotal] >= '" + filtroDe.ValorTotal.Value.ToSqlString() + "'";
            }

            #endregion

            #region Valor ATÉ

            // Upper bounds, inclusive through <=, with the same fields as filtroDe.
            if (filtroAte != null)
            {
                if (filtroAte.PedidoCompra != null && filtroAte.PedidoCompra.Emissao.HasValue) where += " and [PedidoCompra.Emissao] <= '" + filtroAte.PedidoCompra.Emissao.ToSqlString() + "'";
                if (filtroAte.Quantidade != null)
                {
                    if (filtroAte.Quantidade.Entregar.HasValue) where += " and [Quantidade.Entregar] <= '" + filtroAte.Quantidade.Entregar.Value.ToSqlString() + "'";
                    if (filtroAte.Quantidade.Entregue.HasValue) where += " and [Quantidade.Entregue] <= '" + filtroAte.Quantidade.Entregue.Value.ToSqlString() + "'";
                    if (filtroAte.Quantidade.Cancelada.HasValue) where += " and [Quantidade.Cancelada] <= '" + filtroAte.Quantidade.Cancelada.Value.ToSqlString() + "'";
                    if (filtroAte.Quantidade.Total.HasValue) where += " and [Quantidade.Total] <= '" + filtroAte.Quantidade.Total.Value.ToSqlString() + "'";
                }
                if (filtroAte.PeriodoEntrega != null)
                {
                    if (filtroAte.PeriodoEntrega.Data.HasValue) where += " and [PeriodoEntrega.Data] <= '" + filtroAte.PeriodoEntrega.Data.Value.ToSqlString() + "'";
                    if (filtroAte.PeriodoEntrega.Limite.HasValue) where += " and [PeriodoEntrega.Limite] <= '" + filtroAte.PeriodoEntrega.Limite.Value.ToSqlString() + "'";
                }
                if (filtroAte.PrecoUnitario.HasValue) where += " and [PrecoUnitario] <= '" + filtroAte.PrecoUnitario.Value.ToSqlString() + "'";
                if (filtroAte.PrecoLiquido.HasValue) where += " and [PrecoLiquido] <= '" + filtroAte.PrecoLiquido.Value.ToSqlString() + "'";
                if (filtroAte.DescontoUnitario.HasValue) where += " and [DescontoUnitario] <= '" + filtroAte.DescontoUnitario.Value.ToSqlString() + "'";
                if (filtroAte.ValorSubtotal.HasValue) where += " and [ValorSubtotal] <= '" + filtroAte.ValorSubtotal.Value.ToSqlString() + "'";
                if (filtroAte.ValorDesconto.HasValue) where += " and [ValorDesconto] <= '" + filtroAte.ValorDesconto.Value.ToSqlString() + "'";
                if (filtroAte.ValorTotal.HasValue) where += " and [ValorTotal] <= '" + filtroAte.ValorTotal.Value.ToSqlString() + "'";
            }

            #endregion

            #region Valor EM

            // Status list filter. Only PedidoCompra.Status is read from each element, so every
            // element needs a non-null PedidoCompra and a Status with a value.
            if (filtroEm != null)
            {
                // Joins the integer status values with commas. For example, two elements with
                // statuses 1 and 3 give "1,3", and the clause becomes in (1,3).
                var searchIN = String.Join(",", filtroEm.Select(a => (int)a.PedidoCompra.Status.Value).ToArray());

                where += " and [PedidoCompra.Status] in (" + searchIN + ")";
            }

            #endregion

            // Substring(5) drops the leading " and " (five characters). For example, " and [ID] =
            // 'x' and [Sequencia] = '2'" becomes "[ID] = 'x' and [Sequencia] = '2'". The base
            // query is wrapped as a derived table aliased sw, so the conditions refer to the
            // view's projected column names such as [PedidoCompra.ID].
            if (where.ToHasValue()) query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// Unpaged read. It builds the filtered SQL, executes it, and converts every returned row.
        /// </summary>
        public virtual List<entities.ItemPedidoCompra> GetAll(entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm)
        {
            // Reuses QueryAll, so this list and Count over the same filters describe the same set
            // of rows.
            var query = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(query);
            var result = ConvertData(data);
            return result;
        }

        /// <summary>
        /// Paged read. The sort expression, skip and take are forwarded to the command's
        /// ExecuteReader together with the filtered SQL, and the filters work exactly as in the
        /// unpaged overload.
        /// </summary>
        public virtual List<entities.ItemPedidoCompra> GetAll(entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(query, sortExpression, skip, take);
            var result = ConvertData(data);
            return result;
        }

        /// <summary>
        /// Counts the rows the same filters would return. Sorting and paging are not involved,
        /// which is why this result serves as the total when showing pages from the paged GetAll.
        /// </summary>
        public virtual int Count(entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            // The filtered query becomes a derived table aliased sc, so count(0) counts its rows
            // without changing the inner SQL.
            query = "select count(0) from (" + query + ") sc";
            var result = this.Command.ExecuteScalar(query).ToInt32();
            return result;
        }

        #endregion

        #region BuildSaveCommand

        /// <summary>
        /// Queues the save of one item and all of its positions on the shared CommandBuilder.
        /// Nothing is executed here. entity.PedidoCompra must be non-null because its ID is read
        /// without a null check, while Produto and Variante may be null and then give null IDs.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemPedidoCompra entity)
        {
            // The base call runs first, and this.ChangeKind is read afterwards when the table
            // fragment is added.
            base.BuildSaveCommand(entity);

            // The fragment is keyed by the "PurchaseOrderItem" table and the current change kind.
            // The columns below are the table's names, not the view's dotted names.
            var tableFragment = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            // ID is marked as the primary key and is also used in the where clause below to target
            // the existing row.
            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            tableFragment.DataQuery.AddColumnItem("PurchaseOrderID", entity.PedidoCompra.ID);
            tableFragment.DataQuery.AddColumnItem("ProductID", entity.Produto?.ID);
            tableFragment.DataQuery.AddColumnItem("ProductVariantID", entity.Variante?.ID);
            // TypeCode is always written as 0, whatever the entity holds.
            tableFragment.DataQuery.AddColumnItem("TypeCode", 0);
            tableFragment.DataQuery.AddColumnItem("Sequence", entity.Sequencia);
            // The four quantity columns are written only when Quantidade is set. With a null
            // Quantidade those columns are left out of the fragment entirely.
            if (entity.Quantidade != null)
            {
                tableFragment.DataQuery.AddColumnItem("Qtty", entity.Quantidade.Total);
                tableFragment.DataQuery.AddColumnItem("DeliveredQtty", entity.Quantidade.Entregue);
                tableFragment.DataQuery.AddColumnItem("DeliveringQtty", entity.Quantidade.Entregar);
                tableFragment.DataQuery.AddColumnItem("CancelledQtty", entity.Quantidade.Cancelada);
            }
            // UnitCost is filled from PrecoLiquido. PrecoUnitario, ValorSubtotal and ValorDesconto
            // are not written by this method.
            tableFragment.DataQuery.AddColumnItem("UnitCost", entity.PrecoLiquido);
            tableFragment.DataQuery.AddColumnItem("UnitDiscount", entity.DescontoUnitario);
            tableFragment.DataQuery.AddColumnItem("Amount", entity.ValorTotal);

            // Restricts the statement to the row whose ID equals the entity's ID.
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Positions are added after the item's fragment, so they follow it in the builder. A
            // null Posicoes list is treated as empty, and each position goes through the shared
            // position data object.
            foreach (var item in entity.Posicoes ?? new List<entities.PosicaoItemPedidoCompra>())
                this.PosicaoItemPedidoCompra.BuildSaveCommand(item);
        }

        #endregion

        #region Auto-Generated

        #region GroupAll

        /// <summary>
        /// Aggregation over the same filtered set. The SQL from QueryAll is handed to the base
        /// GroupAll overload along with the expressions, grouping columns, ordering and
        /// having-style conditions, and that overload returns raw row dictionaries.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            var query = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var result = GroupAll(query, expressoes, agrupamentos, ordem, contendo);
            return result;
        }

        #endregion

        /// <summary>
        /// Companion data object for item positions, created in both constructors with this
        /// object's builder and sync provider. Replacing it changes where BuildSaveCommand sends
        /// position fragments.
        /// </summary>
        public PosicaoItemPedidoCompra PosicaoItemPedidoCompra { get; set; }

        #endregion
    }
}
