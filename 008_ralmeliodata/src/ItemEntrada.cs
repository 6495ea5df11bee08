/*
 * Reads purchase invoice item rows into entity objects and builds save commands for them and their
 * position children. Every read starts from GetQuery, which restricts rows through dbo.GetItem for
 * the current Credentials. QueryAll adds optional filters, and GetAll and Count run that text
 * through Command before ConvertData maps each row. BuildSaveCommand adds this item's fragment to
 * the shared CommandBuilder before it asks PosicaoEntrada to add one fragment per position, so the
 * children's fragments follow the parent's.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Binds the entity to the "PurchaseInvoiceItem" table name, which BuildSaveCommand reuses as
    /// TableName.
    /// </summary>
    public class ItemEntrada : Base<entities.ItemEntrada>
    {
        /// <summary>
        /// The child PosicaoEntrada gets this object's CommandBuilder and SyncTaskProvider, so
        /// position fragments go into the same builder as the item's.
        /// </summary>
        public ItemEntrada(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("PurchaseInvoiceItem", commandBuilder, syncTaskProvider)
        {
            PosicaoEntrada = new data.PosicaoEntrada(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Nothing is passed for the builder or provider here, so the child shares whatever values
        /// the base constructor leaves in CommandBuilder and SyncTaskProvider.
        /// </summary>
        public ItemEntrada()
            : base("PurchaseInvoiceItem")
        {
            PosicaoEntrada = new data.PosicaoEntrada(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// The join keeps only rows whose [Entrada.ID] appears in dbo.GetItem for the current
        /// Credentials. Columns keep dotted aliases such as [Entrada.ID], which QueryAll filters on
        /// and ConvertData reads.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CItemEntrada] a
                        join dbo.GetItem('{0}') ai on a.[Entrada.ID] = ai.ID
                ", Credentials);
        }

        /// <summary>
        /// Maps each row dictionary to one entity by reading the dotted column names into nested
        /// objects. Entrada, Produto, Variante and ItemPedidoCompra with its PedidoCompra are
        /// created for every row, even when their columns hold no value. Sequencial, Quantidade and
        /// PercentualDesconto fall back to 0, while the price, discount and total columns go
        /// through ToDecimal with no default given.
        /// </summary>
        protected override List<entities.ItemEntrada> ConvertData(List<Dictionary<string, object>> data)
        {
            List<entities.ItemEntrada> result = data.Select(item => new entities.ItemEntrada
            {
                ID = item.GetValue("ID").ToGuid(),
                Entrada = new entities.Entrada
                {
                    ID = item.GetValue("Entrada.ID").ToGuid(),
                    Codigo = item.GetValue("Entrada.Codigo").ToString()
                },
                Sequencial = item.GetValue("Sequencial").ToInt32(0),
                Produto = new entities.Produto
                {
                    ID = item.GetValue("Produto.ID").ToGuid(),
                    Codigo = item.GetValue("Produto.Codigo").ToString(),
                    Nome = item.GetValue("Produto.Nome").ToString()
                },
                Variante = new entities.Variante
                {
                    ID = item.GetValue("Variante.ID").ToGuid(),
                    Codigo = item.GetValue("Variante.Codigo").ToString(),
                    Nome = item.GetValue("Variante.Nome").ToString()
                },
                Quantidade = item.GetValue("Quantidade").ToDouble(0),
                PercentualDesconto = item.GetValue("PercentualDesconto").ToFloat(0),
                PrecoUnitario1 = item.GetValue("PrecoUnitario1").ToDecimal(),
                PrecoUnitario2 = item.GetValue("PrecoUnitario2").ToDecimal(),
                PrecoUnitario3 = item.GetValue("PrecoUnitario3").ToDecimal(),
                PrecoUnitario4 = item.GetValue("PrecoUnitario4").ToDecimal(),
                PrecoLiquido1 = item.GetValue("PrecoLiquido1").ToDecimal(),
                PrecoLiquido2 = item.GetValue("PrecoLiquido2").ToDecimal(),
                PrecoLiquido3 = item.GetValue("PrecoLiquido3").ToDecimal(),
                PrecoLiquido4 = item.GetValue("PrecoLiquido4").ToDecimal(),
                DescontoUnitario1 = item.GetValue("DescontoUnitario1").ToDecimal(),
                DescontoUnitario2 = item.GetValue("DescontoUnitario2").ToDecimal(),
                DescontoUnitario3 = item.GetValue("DescontoUnitario3").ToDecimal(),
                DescontoUnitario4 = item.GetValue("DescontoUnitario4").ToDecimal(),
                ValorTotal = item.GetValue("ValorTotal").ToDecimal(),
                ItemPedidoCompra = new entities.ItemPedidoCompra
                {
                    ID = item.GetValue("ItemPedidoCompra.ID").ToGuid(),
                    PedidoCompra = new entities.PedidoCompra
                    {
                        ID = item.GetValue("ItemPedidoCompra.PedidoCompra.ID").ToGuid(),
                        Codigo = item.GetValue("ItemPedidoCompra.PedidoCompra.Codigo").ToString()
                    }
                }
            }).ToList();
            return result;
        }

        /// <summary>
        /// Returns GetQuery unchanged when filtro is null or sets nothing. Otherwise each set field
        /// appends " and &lt;condition&gt;". Names get a trailing % and so match as prefixes, while
        /// codes and CNPJ values go to like with no wildcard added. IDs, Sequencial and the Status
        /// number are compared with = against quoted text.
        /// </summary>
        public string QueryAll(entities.ItemEntrada filtro)
        {
            string query = GetQuery();

            string filter = string.Empty;
            if (filtro != null)
            {
                if (filtro.ID.ToHasValue()) filter += string.Format(" and [ID] = '{0}'", filtro.ID);
                if (filtro.Sequencial.HasValue) filter += string.Format(" and [Sequencial] = '{0}'", filtro.Sequencial);
                if (filtro.Entrada != null)
                {
                    if (filtro.Entrada.ID.ToHasValue()) filter += string.Format(" and [Entrada.ID] = '{0}'", filtro.Entrada.ID);
                    // Entrada.Status, Emitente and Destinatario are filter-only columns here,
                    // because ConvertData does not read them back into the result.
                    if (filtro.Entrada.Codigo.ToHasValue()) filter += " and [Entrada.Codigo] like '" + filtro.Entrada.Codigo.ToSqlString(true) + "'";
                    if (filtro.Entrada.Status.HasValue) filter += string.Format(" and [Entrada.Status] = '{0}'", (int)filtro.Entrada.Status);
                    if (filtro.Entrada.Emitente != null)
                    {
                        if (filtro.Entrada.Emitente.ID.ToHasValue()) filter += string.Format(" and [Entrada.Emitente.ID] = '{0}'", filtro.Entrada.Emitente.ID);
                        if (filtro.Entrada.Emitente.Codigo.ToHasValue()) filter += " and [Entrada.Emitente.Codigo] like '" + filtro.Entrada.Emitente.Codigo.ToSqlString(true) + "'";
                        if (filtro.Entrada.Emitente.Nome.ToHasValue()) filter += " and [Entrada.Emitente.Nome] like '" + filtro.Entrada.Emitente.Nome.ToSqlString(true) + "%'";
                        if (filtro.Entrada.Emitente.CNPJ.ToHasValue()) filter += " and [Entrada.Emitente.CNPJ] like '" + filtro.Entrada.Emitente.CNPJ.ToSqlString(true) + "'";
                    }
                    if (filtro.Entrada.Destinatario != null)
                    {
                        if (filtro.Entrada.Destinatario.CodigoLoja.ToHasValue()) filter += " and [Entrada.Destinatario.CodigoLoja] like '" + filtro.Entrada.Destinatario.CodigoLoja.ToSqlString(true) + "'";
                        if (filtro.Entrada.Destinatario.Empresa != null)
                        {
                            if (filtro.Entrada.Destinatario.Empresa.ID.ToHasValue()) filter += string.Format(" and [Entrada.Destinatario.Empresa.ID] = '{0}'", filtro.Entrada.Destinatario.Empresa.ID);
                            if (filtro.Entrada.Destinatario.Empresa.Codigo.ToHasValue()) filter += " and [Entrada.Destinatario.Empresa.Codigo] like '" + filtro.Entrada.Destinatario.Empresa.Codigo.ToSqlString(true) + "'";
                            if (filtro.Entrada.Destinatario.Empresa.Nome.ToHasValue()) filter += " and [Entrada.Destinatario.Empresa.Nome] like '" + filtro.Entrada.Destinatario.Empresa.Nome.ToSqlString(true) + "%'";
                            if (filtro.Entrada.Destinatario.Empresa.CNPJ.ToHasValue()) filter += " and [Entrada.Destinatario.Empresa.CNPJ] like '" + filtro.Entrada.Destinatario.Empresa.CNPJ.ToSqlString(true) + "'";
                        }
                    }
                }
                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID.ToHasValue()) filter += string.Format(" and [Produto.ID] = '{0}'", filtro.Produto.ID);
                    if (filtro.Produto.Codigo.ToHasValue()) filter += " and [Produto.Codigo] like '" + filtro.Produto.Codigo.ToSqlString(true) + "'";
                    if (filtro.Produto.Nome.ToHasValue()) filter += " and [Produto.Nome] like '" + filtro.Produto.Nome.ToSqlString(true) + "%'";
                }
                if (filtro.Variante != null)
                {
                    if (filtro.Variante.ID.ToHasValue()) filter += string.Format(" and [Variante.ID] = '{0}'", filtro.Variante.ID);
                    if (filtro.Variante.Codigo.ToHasValue()) filter += " and [Variante.Codigo] like '" + filtro.Variante.Codigo.ToSqlString(true) + "'";
                    if (filtro.Variante.Nome.ToHasValue()) filter += " and [Variante.Nome] like '" + filtro.Variante.Nome.ToSqlString(true) + "%'";
                }
                if (filtro.ItemPedidoCompra != null)
                {
                    if (filtro.ItemPedidoCompra.ID.ToHasValue()) filter += string.Format(" and [ItemPedidoCompra.ID] = '{0}'", filtro.ItemPedidoCompra.ID);
                    if (filtro.ItemPedidoCompra.PedidoCompra != null)
                    {
                        if (filtro.ItemPedidoCompra.PedidoCompra.ID.ToHasValue()) filter += string.Format(" and [ItemPedidoCompra.PedidoCompra.ID] = '{0}'", filtro.ItemPedidoCompra.PedidoCompra.ID);
                        if (filtro.ItemPedidoCompra.PedidoCompra.Codigo.ToHasValue()) filter += " and [ItemPedidoCompra.PedidoCompra.Codigo] like '" + filtro.ItemPedidoCompra.PedidoCompra.Codigo.ToSqlString(true) + "'";
                    }
                }
            }
            // Every fragment starts with the five characters " and ", so Substring(5) drops the
            // first one. For example, " and [ID] = 'x' and [Produto.Nome] like 'Caf%'" becomes
            // "[ID] = 'x' and [Produto.Nome] like 'Caf%'". Wrapping the query as the derived table
            // sw lets the where clause use the dotted aliases.
            if (!string.IsNullOrWhiteSpace(filter))
                query = "select * from (" + query + ") sw where " + filter.Substring(5);

            return query;
        }

        /// <summary>
        /// Runs the filtered query without sorting or paging and maps every returned row.
        /// </summary>
        public virtual List<entities.ItemEntrada> GetAll(entities.ItemEntrada filtro)
        {
            string query = QueryAll(filtro);

            List<Dictionary<string, object>> data = Command.ExecuteReader(query);
            List<entities.ItemEntrada> result = ConvertData(data);
            return result;
        }

        /// <summary>
        /// The same query as the unpaged overload, but sorting and the skip/take window are left to
        /// the Command.ExecuteReader overload that takes them.
        /// </summary>
        public virtual List<entities.ItemEntrada> GetAll(entities.ItemEntrada filtro, string sortExpression, int skip, int take)
        {
            string query = QueryAll(filtro);

            List<Dictionary<string, object>> data = Command.ExecuteReader(query, sortExpression, skip, take);
            List<entities.ItemEntrada> result = ConvertData(data);
            return result;
        }

        /// <summary>
        /// Wraps the filtered query as the derived table sc and counts it, so the count uses the
        /// same filters as GetAll. A missing scalar becomes 0 through ToInt32(0).
        /// </summary>
        public virtual int Count(entities.ItemEntrada filtro)
        {
            string query = QueryAll(filtro);

            query = "select count(0) from (" + query + ") sc";
            int result = Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }

        /// <summary>
        /// The base call runs first, so ChangeKind and whatever the base sets up are in place
        /// before the fragment is added. entity.Entrada must not be null, because its ID is read
        /// without a check.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemEntrada entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator fragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            // The true flag is passed only for ID, and ID is also the single where condition added
            // below.
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment.DataQuery.AddColumnItem("PurchaseInvoiceID", entity.Entrada.ID);
            // Produto, Variante and ItemPedidoCompra are written only when the object is present,
            // with an empty ID turned into null by ToNullIfEmpty. When the object is null, the
            // column is left out of the fragment entirely.
            if (entity.Produto != null) fragment.DataQuery.AddColumnItem("ProductID", entity.Produto.ID.ToNullIfEmpty());
            if (entity.Variante != null) fragment.DataQuery.AddColumnItem("ProductVariantID", entity.Variante.ID.ToNullIfEmpty());
            // Sequence is always written, unlike the nullable values below it.
            fragment.DataQuery.AddColumnItem("Sequence", entity.Sequencial);
            // Each nullable value is added only when it has a value, so unset quantities, rates,
            // prices, discounts or totals put no column into this fragment.
            if (entity.Quantidade.HasValue) fragment.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            if (entity.PercentualDesconto.HasValue) fragment.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto);
            if (entity.PrecoLiquido1.HasValue) fragment.DataQuery.AddColumnItem("NetPrice1", entity.PrecoLiquido1);
            if (entity.PrecoLiquido2.HasValue) fragment.DataQuery.AddColumnItem("NetPrice2", entity.PrecoLiquido2);
            if (entity.PrecoLiquido3.HasValue) fragment.DataQuery.AddColumnItem("NetPrice3", entity.PrecoLiquido3);
            if (entity.PrecoLiquido4.HasValue) fragment.DataQuery.AddColumnItem("NetPrice4", entity.PrecoLiquido4);
            if (entity.PrecoUnitario1.HasValue) fragment.DataQuery.AddColumnItem("UnitPrice1", entity.PrecoUnitario1);
            if (entity.PrecoUnitario2.HasValue) fragment.DataQuery.AddColumnItem("UnitPrice2", entity.PrecoUnitario2);
            if (entity.PrecoUnitario3.HasValue) fragment.DataQuery.AddColumnItem("UnitPrice3", entity.PrecoUnitario3);
            if (entity.PrecoUnitario4.HasValue) fragment.DataQuery.AddColumnItem("UnitPrice4", entity.PrecoUnitario4);
            if (entity.DescontoUnitario1.HasValue) fragment.DataQuery.AddColumnItem("UnitDiscount1", entity.DescontoUnitario1);
            if (entity.DescontoUnitario2.HasValue) fragment.DataQuery.AddColumnItem("UnitDiscount2", entity.DescontoUnitario2);
            if (entity.DescontoUnitario3.HasValue) fragment.DataQuery.AddColumnItem("UnitDiscount3", entity.DescontoUnitario3);
            if (entity.DescontoUnitario4.HasValue) fragment.DataQuery.AddColumnItem("UnitDiscount4", entity.DescontoUnitario4);
            if (entity.ValorTotal.HasValue) fragment.DataQuery.AddColumnItem("Amount", entity.ValorTotal);
            if (entity.ItemPedidoCompra != null) fragment.DataQuery.AddColumnItem("PurchaseOrderItemID", entity.ItemPedidoCompra.ID.ToNullIfEmpty());
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            #region Items

            // A null Posicoes list adds no child fragments, and an empty list does the same.
            if (entity.Posicoes != null)
            {
                foreach (var item in entity.Posicoes)
                {
                    // Each position is pointed back at this entity before its command is built, so
                    // the position's own BuildSaveCommand can reach the parent item. Because this
                    // runs after the parent fragment was added, the child fragments come later in
                    // the CommandBuilder.
                    item.Item = entity;
                    PosicaoEntrada.BuildSaveCommand(item);
                }
            }

            #endregion
        }

        /// <summary>
        /// Public and settable, so replacing it changes which object builds the position fragments
        /// inside BuildSaveCommand.
        /// </summary>
        public PosicaoEntrada PosicaoEntrada { get; set; }
    }
}
