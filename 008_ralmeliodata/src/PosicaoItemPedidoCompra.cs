/*
 * Reads, filters, counts, groups and saves purchase-order item rows for a SKU, each carrying
 * delivery quantities. Every read starts from GetQuery, which selects all columns of the
 * CPosicaoItemPedidoCompra view joined to dbo.GetItem called with the Credentials string. QueryAll
 * wraps that query in an outer select whose where clause comes from up to four filter arguments,
 * and GetAll, Count and GroupAll all run that same text. Rows come back as dictionaries keyed by
 * dotted column names, and ConvertData turns them into nested entity graphs. BuildSaveCommand
 * calls the base version first, then adds one fragment for the PurchaseOrderSKU table to the
 * shared CommandBuilder, driven by the current ChangeKind.
 */
namespace ralmelio.data
{
    using ralmelio.entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Data access for the entity of the same name. The table name given to the base constructors
    /// is where saves go, while reads come from the view named in GetQuery.
    /// </summary>
    public class PosicaoItemPedidoCompra : Base<entities.PosicaoItemPedidoCompra>
    {
        /// <summary>
        /// Passes the table name, command builder and sync task provider straight to the base
        /// class. This class sets no state of its own.
        /// </summary>
        public PosicaoItemPedidoCompra(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("PurchaseOrderSKU", commandBuilder, syncTaskProvider) { }

        public PosicaoItemPedidoCompra() : base("PurchaseOrderSKU") { }

        protected override string GetQuery()
        {
            // The Credentials value becomes the argument of dbo.GetItem, so only rows whose
            // purchase order ID is among that function's IDs are returned. The nolock hint reads
            // without taking shared locks, so results can include uncommitted changes.
            return string.Format(@"
                select a.*
                    from [CPosicaoItemPedidoCompra] a (nolock)
                        join dbo.GetItem('{0}') b on a.[Item.PedidoCompra.ID] = b.ID
                ", this.Credentials);
        }

        /// <summary>
        /// Builds exactly one entity per row. Every nested object is created even when its columns
        /// are null, so callers can reach Item.PedidoCompra.Filial.Empresa without null checks.
        /// Sequencia and the four quantities fall back to 0, and IDs go through ToGuid. Only the
        /// properties listed here are filled: Produto's Tipo, Colecao, Grupo, Subgrupo, Linha and
        /// Marca stay unset even though QueryAll can filter on them.
        /// </summary>
        protected override List<entities.PosicaoItemPedidoCompra> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each lookup key is a view column name as written. Filters in QueryAll use the same
            // dotted names as bracketed columns, so renaming a view column means changing both
            // places.
            var ret = data.Select(item => new entities.PosicaoItemPedidoCompra
           {
               ID = item.GetValue("ID").ToGuid(),
               Item = new entities.ItemPedidoCompra
               {
                   ID = item.GetValue("Item.ID").ToGuid(),
                   Sequencia = item.GetValue("Item.Sequencia").ToInt32(0),
                   PedidoCompra = new entities.PedidoCompra
                   {
                       ID = item.GetValue("Item.PedidoCompra.ID").ToGuid(),
                       Codigo = item.GetValue("Item.PedidoCompra.Codigo").ToString(),
                       Emissao = item.GetValue("Item.PedidoCompra.Emissao").ToDateTimeNullable(),
                       Status = item.GetValue("Item.PedidoCompra.Status").ToEnumNullable<PedidoCompraStatus>(),
                       Fornecedor = new entities.Fornecedor
                       {
                           Empresa = new entities.Empresa
                           {
                               ID = item.GetValue("Item.PedidoCompra.Fornecedor.Empresa.ID").ToGuid(),
                               Codigo = item.GetValue("Item.PedidoCompra.Fornecedor.Empresa.Codigo").ToString(),
                               Nome = item.GetValue("Item.PedidoCompra.Fornecedor.Empresa.Nome").ToString(),
                               CNPJ = item.GetValue("Item.PedidoCompra.Fornecedor.Empresa.CNPJ").ToString()
                           }
                       },
                       Filial = new entities.Filial
                       {
                           Empresa = new entities.Empresa
                           {
                               ID = item.GetValue("Item.PedidoCompra.Filial.Empresa.ID").ToGuid(),
                               Codigo = item.GetValue("Item.PedidoCompra.Filial.Empresa.Codigo").ToString(),
                               Nome = item.GetValue("Item.PedidoCompra.Filial.Empresa.Nome").ToString(),
                               CNPJ = item.GetValue("Item.PedidoCompra.Filial.Empresa.CNPJ").ToString()
                           },
                           CodigoLoja = item.GetValue("Item.PedidoCompra.Filial.CodigoLoja").ToString()
                       }
                   }
               },
               SKU = new entities.SKU
               {
                   ID = item.GetValue("SKU.ID").ToGuid(),
                   Produto = new entities.Produto
                   {
                       ID = item.GetValue("SKU.Produto.ID").ToGuid(),
                       Codigo = item.GetValue("SKU.Produto.Codigo").ToString(),
                       Nome = item.GetValue("SKU.Produto.Nome").ToString()
                   },
                   Variante = new entities.Variante
                   {
                       ID = item.GetValue("SKU.Variante.ID").ToGuid(),
                       Codigo = item.GetValue("SKU.Variante.cODIGO").ToString(),
                       Nome = item.GetValue("SKU.Variante.Nome").ToString()
                   },
                   Posicao = new entities.Posicao
                   {
                       ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
                       Codigo = item.GetValue("SKU.Posicao.Codigo").ToString(),
                       Nome = item.GetValue("SKU.Posicao.Nome").ToString()
                   },
               },
               Quantidade = new entities.AtacadoQuantidades
               {
                   Entregar = item.GetValue("Quantidade.Entregar").ToDouble(0),
                   Entregue = item.GetValue("Quantidade.Entregue").ToDouble(0),
                   Cancelada = item.GetValue("Quantidade.Cancelada").ToDouble(0),
                   Total = item.GetValue("Quantidade.Total").ToDouble(0),
               }
           }).ToList();

            return ret;
        }

        /// <summary>
        /// filtro adds equality and like tests, filtroDe adds inclusive lower bounds, filtroAte
        /// adds inclusive upper bounds, and filtroEm adds a status IN list. Each test is appended
        /// as " and …" and the leading connector is cut off at the end. If no test is added, the
        /// plain GetQuery text is returned without a wrapper.
        /// </summary>
        public string QueryAll(entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm)
        {
            var query = this.GetQuery();

            // Collects every predicate, each prefixed with " and ", so tests can be added in any
            // order and any of them may come first.
            var where = string.Empty;

            if (filtro != null)
            {
                // The top-level ID is checked against Guid.Empty, while nested IDs go through
                // ToHasValue.
                if (filtro.ID != Guid.Empty) where += $" and [ID] = '{filtro.ID}'";

                if (filtro.Item != null)
                {
                    if (filtro.Item.ID.ToHasValue()) where += $" and [Item.ID] = '{filtro.Item.ID}'";
                    // Sequencia is nullable on the filter, so a set value of 0 still adds a test.
                    if (filtro.Item.Sequencia != null) where += $" and [Item.Sequencia] = '{filtro.Item.Sequencia.Value}'";

                    if (filtro.Item.PedidoCompra != null)
                    {
                        if (filtro.Item.PedidoCompra.ID.ToHasValue()) where += $" and [Item.PedidoCompra.ID] = '{filtro.Item.PedidoCompra.ID}'";
                        // Codigo-style fields use like with no added wildcard, so they match the
                        // whole value unless the caller supplies wildcards.
                        if (filtro.Item.PedidoCompra.Codigo.ToHasValue()) where += $" and [Item.PedidoCompra.Codigo] like '{filtro.Item.PedidoCompra.Codigo.ToSqlString(true)}'";
                        // Emissao as an exact equality; a date range is expressed through filtroDe
                        // and filtroAte instead.
                        if (filtro.Item.PedidoCompra.Emissao.HasValue) where += $" and [Item.PedidoCompra.Emissao] = '{filtro.Item.PedidoCompra.Emissao.Value.ToSqlString()}'";
                        // The enum is cast to int, so the column is compared with the status's
                        // numeric value.
                        if (filtro.Item.PedidoCompra.Status.HasValue) where += $" and [Item.PedidoCompra.Status] = '{(int)filtro.Item.PedidoCompra.Status.Value}'";

                        // Each level is null-checked before use, so leaving a level of the filter
                        // unset just skips its predicates.
                        if (filtro.Item.PedidoCompra.Fornecedor != null)
                        {
                            if (filtro.Item.PedidoCompra.Fornecedor.Empresa != null)
                            {
                                if (filtro.Item.PedidoCompra.Fornecedor.Empresa.ID.ToHasValue()) where += $" and [Item.PedidoCompra.Fornecedor.Empresa.ID] = '{filtro.Item.PedidoCompra.Fornecedor.Empresa.ID}'";
                                if (filtro.Item.PedidoCompra.Fornecedor.Empresa.Codigo.ToHasValue()) where += $" and [Item.PedidoCompra.Fornecedor.Empresa.Codigo] like '{filtro.Item.PedidoCompra.Fornecedor.Empresa.Codigo.ToSqlString(true)}'";
                                // Nome fields get a trailing %, making them prefix matches. For
                                // example, Nome "ACME" produces like 'ACME%', which also matches
                                // "ACME LTDA".
                                if (filtro.Item.PedidoCompra.Fornecedor.Empresa.Nome.ToHasValue()) where += $" and [Item.PedidoCompra.Fornecedor.Empresa.Nome] like '{filtro.Item.PedidoCompra.Fornecedor.Empresa.Nome.ToSqlString(true)}%'";
                                if (filtro.Item.PedidoCompra.Fornecedor.Empresa.CNPJ.ToHasValue()) where += $" and [Item.PedidoCompra.Fornecedor.Empresa.CNPJ] like '{filtro.Item.PedidoCompra.Fornecedor.Empresa.CNPJ.ToSqlString(true)}'";
                            }
                        }

                        // CodigoLoja is tested on its own, before and independently of the
                        // Filial's Empresa fields.
                        if (filtro.Item.PedidoCompra.Filial != null)
                        {
                            if (filtro.Item.PedidoCompra.Filial.CodigoLoja.ToHasValue()) where += $" and [Item.PedidoCompra.Filial.CodigoLoja] like '{filtro.Item.PedidoCompra.Filial.CodigoLoja.ToSqlString(true)}'";
                            if (filtro.Item.PedidoCompra.Filial.Empresa != null)
                            {
                                if (filtro.Item.PedidoCompra.Filial.Empresa.ID.ToHasValue()) where += $" and [Item.PedidoCompra.Filial.Empresa.ID] = '{filtro.Item.PedidoCompra.Filial.Empresa.ID}'";
                                if (filtro.Item.PedidoCompra.Filial.Empresa.Codigo.ToHasValue()) where += $" and [Item.PedidoCompra.Filial.Empresa.Codigo] like '{filtro.Item.PedidoCompra.Filial.Empresa.Codigo.ToSqlString(true)}'";
                                if (filtro.Item.PedidoCompra.Filial.Empresa.Nome.ToHasValue()) where += $" and [Item.PedidoCompra.Filial.Empresa.Nome] like '{filtro.Item.PedidoCompra.Filial.Empresa.Nome.ToSqlString(true)}%'";
                                if (filtro.Item.PedidoCompra.Filial.Empresa.CNPJ.ToHasValue()) where += $" and [Item.PedidoCompra.Filial.Empresa.CNPJ] like '{filtro.Item.PedidoCompra.Filial.Empresa.CNPJ.ToSqlString(true)}'";
                            }
                        }
                    }
                }

                // SKU filters cover the product, its classification objects, the variant and the
                // position.
                if (filtro.SKU != null)
                {
                    if (filtro.SKU.ID.ToHasValue()) where += $" and [SKU.ID] = '{filtro.SKU.ID}'";

                    if (filtro.SKU.Produto != null)
                    {
                        if (filtro.SKU.Produto.ID.ToHasValue()) where += $" and [SKU.Produto.ID] = '{filtro.SKU.Produto.ID}'";
                        if (filtro.SKU.Produto.Codigo.ToHasValue()) where += $" and [SKU.Produto.Codigo] like '{filtro.SKU.Produto.Codigo.ToSqlString(true)}'";
                        if (filtro.SKU.Produto.Nome.ToHasValue()) where += $" and [SKU.Produto.Nome] like '{filtro.SKU.Produto.Nome.ToSqlString(true)}%'";

                        // Tipo, Colecao, Grupo, Subgrupo, Linha and Marca filter view columns that
                        // ConvertData never reads back into the entity.
                        if (filtro.SKU.Produto.Tipo != null)
                        {
                            if (filtro.SKU.Produto.Tipo.ID.ToHasValue()) where += $" and [SKU.Produto.Tipo.ID] = '{filtro.SKU.Produto.Tipo.ID}'";
                            if (filtro.SKU.Produto.Tipo.Codigo.ToHasValue()) where += $" and [SKU.Produto.Tipo.Codigo] like '{filtro.SKU.Produto.Tipo.Codigo.ToSqlString(true)}'";
                            if (filtro.SKU.Produto.Tipo.Nome.ToHasValue()) where += $" and [SKU.Produto.Tipo.Nome] like '{filtro.SKU.Produto.Tipo.Nome.ToSqlString(true)}%'";
                        }

                        if (filtro.SKU.Produto.Colecao != null)
                        {
                            if (filtro.SKU.Produto.Colecao.ID.ToHasValue()) where += $" and [SKU.Produto.Colecao.ID] = '{filtro.SKU.Produto.Colecao.ID}'";
                            if (filtro.SKU.Produto.Colecao.Codigo.ToHasValue()) where += $" and [SKU.Produto.Colecao.Codigo] like '{filtro.SKU.Produto.Colecao.Codigo.ToSqlString(true)}'";
                            if (filtro.SKU.Produto.Colecao.Nome.ToHasValue()) where += $" and [SKU.Produto.Colecao.Nome] like '{filtro.SKU.Produto.Colecao.Nome.ToSqlString(true)}%'";
                        }

                        if (filtro.SKU.Produto.Grupo != null)
                        {
                            if (filtro.SKU.Produto.Grupo.ID.ToHasValue()) where += $" and [SKU.Produto.Grupo.ID] = '{filtro.SKU.Produto.Grupo.ID}'";
                            if (filtro.SKU.Produto.Grupo.Codigo.ToHasValue()) where += $" and [SKU.Produto.Grupo.Codigo] like '{filtro.SKU.Produto.Grupo.Codigo.ToSqlString(true)}'";
                            if (filtro.SKU.Produto.Grupo.Nome.ToHasValue()) where += $" and [SKU.Produto.Grupo.Nome] like '{filtro.SKU.Produto.Grupo.Nome.ToSqlString(true)}%'";
                        }

                        if (filtro.SKU.Produto.Subgrupo != null)
                        {
                            if (filtro.SKU.Produto.Subgrupo.ID.ToHasValue()) where += $" and [SKU.Produto.Subgrupo.ID] = '{filtro.SKU.Produto.Subgrupo.ID}'";
                            if (filtro.SKU.Produto.Subgrupo.Codigo.ToHasValue()) where += $" and [SKU.Produto.Subgrupo.Codigo] like '{filtro.SKU.Produto.Subgrupo.Codigo.ToSqlString(true)}'";
                            if (filtro.SKU.Produto.Subgrupo.Nome.ToHasValue()) where += $" and [SKU.Produto.Subgrupo.Nome] like '{filtro.SKU.Produto.Subgrupo.Nome.ToSqlString(true)}%'";
                        }

                        if (filtro.SKU.Produto.Linha != null)
                        {
                            if (filtro.SKU.Produto.Linha.ID.ToHasValue()) where += $" and [SKU.Produto.Linha.ID] = '{filtro.SKU.Produto.Linha.ID}'";
                            if (filtro.SKU.Produto.Linha.Codigo.ToHasValue()) where += $" and [SKU.Produto.Linha.Codigo] like '{filtro.SKU.Produto.Linha.Codigo.ToSqlString(true)}'";
                            if (filtro.SKU.Produto.Linha.Nome.ToHasValue()) where += $" and [SKU.Produto.Linha.Nome] like '{filtro.SKU.Produto.Linha.Nome.ToSqlString(true)}%'";
                        }

                        if (filtro.SKU.Produto.Marca != null)
                        {
                            if (filtro.SKU.Produto.Marca.ID.ToHasValue()) where += $" and [SKU.Produto.Marca.ID] = '{filtro.SKU.Produto.Marca.ID}'";
                            if (filtro.SKU.Produto.Marca.Codigo.ToHasValue()) where += $" and [SKU.Produto.Marca.Codigo] like '{filtro.SKU.Produto.Marca.Codigo.ToSqlString(true)}'";
                            if (filtro.SKU.Produto.Marca.Nome.ToHasValue()) where += $" and [SKU.Produto.Marca.Nome] like '{filtro.SKU.Produto.Marca.Nome.ToSqlString(true)}%'";
                        }
                    }

                    if (filtro.SKU.Variante != null)
                    {
                        if (filtro.SKU.Variante.ID.ToHasValue()) where += $" and [SKU.Variante.ID] = '{filtro.SKU.Variante.ID}'";
                        if (filtro.SKU.Variante.Codigo.ToHasValue()) where += $" and [SKU.Variante.Codigo] like '{filtro.SKU.Variante.Codigo.ToSqlString(true)}'";
                        if (filtro.SKU.Variante.Nome.ToHasValue()) where += $" and [SKU.Variante.Nome] like '{filtro.SKU.Variante.Nome.ToSqlString(true)}%'";
                    }

                    if (filtro.SKU.Posicao != null)
                    {
                        if (filtro.SKU.Posicao.ID.ToHasValue()) where += $" and [SKU.Posicao.ID] = '{filtro.SKU.Posicao.ID}'";
                        if (filtro.SKU.Posicao.Codigo.ToHasValue()) where += $" and [SKU.Posicao.Codigo] like '{filtro.SKU.Posicao.Codigo.ToSqlString(true)}'";
                        if (filtro.SKU.Posicao.Nome.ToHasValue()) where += $" and [SKU.Posicao.Nome] like '{filtro.SKU.Posicao.Nome.ToSqlString(true)}%'";
                    }
                }
            }

            // filtroDe only gives lower bounds. Its quantity fields are nullable and tested
            // against null, unlike the 0 defaults ConvertData produces. filtro's own Quantidade is
            // never read.
            if (filtroDe != null)
            {
                if (filtroDe.Quantidade != null)
                {
                    // The bounds are inclusive. With filtroDe Entregar = 5 and filtroAte Entregar
                    // = 10, rows with 5 through 10 to deliver pass.
                    if (filtroDe.Quantidade.Entregar != null) where += $" and [Quantidade.Entregar] >= '{filtroDe.Quantidade.Entregar.Value.ToSqlString()}'";
                    if (filtroDe.Quantidade.Entregue != null) where += $" and [Quantidade.Entregue] >= '{filtroDe.Quantidade.Entregue.Value.ToSqlString()}'";
                    if (filtroDe.Quantidade.Cancelada != null) where += $" and [Quantidade.Cancelada] >= '{filtroDe.Quantidade.Cancelada.Value.ToSqlString()}'";
                    if (filtroDe.Quantidade.Total != null) where += $" and [Quantidade.Total] >= '{filtroDe.Quantidade.Total.Value.ToSqlString()}'";
                }

                if (filtroDe.Item != null)
                {
                    if (filtroDe.Item.PedidoCompra != null)
                    {
                        // Emission date lower bound, paired with the upper bound set through
                        // filtroAte.
                        if (filtroDe.Item.PedidoCompra.Emissao != null) where += $" and [Item.PedidoCompra.Emissao] >= '{filtroDe.Item.PedidoCompra.Emissao.Value.ToSqlString()}'";
                    }
                }
            }

            // Mirror of the filtroDe block, using <= for the same quantity columns and emission
            // date.
            if (filtroAte != null)
            {
                if (filtroAte.Quantidade != null)
                {
                    if (filtroAte.Quantidade.Entregar != null) where += $" and [Quantidade.Entregar] <= '{filtroAte.Quantidade.Entregar.Value.ToSqlString()}'";
                    if (filtroAte.Quantidade.Entregue != null) where += $" and [Quantidade.Entregue] <= '{filtroAte.Quantidade.Entregue.Value.ToSqlString()}'";
                    if (filtroAte.Quantidade.Cancelada != null) where += $" and [Quantidade.Cancelada] <= '{filtroAte.Quantidade.Cancelada.Value.ToSqlString()}'";
                    if (filtroAte.Quantidade.Total != null) where += $" and [Quantidade.Total] <= '{filtroAte.Quantidade.Total.Value.ToSqlString()}'";
                }

                if (filtroAte.Item != null)
                {
                    if (filtroAte.Item.PedidoCompra != null)
                    {
                        if (filtroAte.Item.PedidoCompra.Emissao != null) where += $" and [Item.PedidoCompra.Emissao] <= '{filtroAte.Item.PedidoCompra.Emissao.Value.ToSqlString()}'";
                    }
                }
            }

            // Only each element's Item.PedidoCompra.Status is used, so every element must have
            // Item, PedidoCompra and Status set, because .Value is read directly. An empty list
            // adds nothing.
            if (filtroEm != null && filtroEm.Count > 0)
            {
                // The numeric values are joined with commas. For example, statuses whose int
                // values are 1 and 3 produce "in (1,3)".
                var status = string.Join(",", filtroEm.Select(a => (int)a.Item.PedidoCompra.Status.Value).ToArray());
                where += $" and [Item.PedidoCompra.Status] in ({status})";
            }

            // Substring(5) drops the five characters of the first " and ". Wrapping the query as
            // derived table sw lets the outer where refer to the view's bracketed dotted column
            // names.
            if (!string.IsNullOrWhiteSpace(where)) query = $"select * from ({query}) sw where {where.Substring(5)}";

            return query;
        }

        /// <summary>
        /// Unpaged read: runs the filtered text through Command.ExecuteReader and maps the
        /// resulting dictionaries with ConvertData.
        /// </summary>
        public virtual List<entities.PosicaoItemPedidoCompra> GetAll(entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm)
        {
            var command = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var reader = this.Command.ExecuteReader(command);
            var ret = this.ConvertData(reader);
            return ret;
        }

        /// <summary>
        /// Paged read. sortExpression, skip and take go to Command.ExecuteReader along with the
        /// filtered text, so ordering and paging happen there and not in QueryAll.
        /// </summary>
        public virtual List<entities.PosicaoItemPedidoCompra> GetAll(entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm, string sortExpression, int skip, int take)
        {
            var command = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var reader = this.Command.ExecuteReader(command, sortExpression, skip, take);
            var ret = this.ConvertData(reader);
            return ret;
        }

        /// <summary>
        /// Uses the same QueryAll text as GetAll, so the count agrees with the unpaged result for
        /// the same filters.
        /// </summary>
        public virtual int Count(entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm)
        {
            var command = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            // The filtered query is wrapped as derived table sc so count(0) runs over whatever
            // QueryAll returned, wrapped or not.
            command = $"select count(0) from ({command}) sc";
            // ToInt32(0) turns a null scalar into 0.
            var reader = this.Command.ExecuteScalar(command).ToInt32(0);
            return reader;
        }

        /// <summary>
        /// base.BuildSaveCommand runs first, before this fragment is added. The fragment then maps
        /// entity fields to the table's columns and matches the row by ID. entity.Item is
        /// dereferenced directly, so it must be set. SKU may be null, in which case SKUID gets
        /// null.
        /// </summary>
        public override void BuildSaveCommand(entities.PosicaoItemPedidoCompra entity)
        {
            base.BuildSaveCommand(entity);

            var fragment = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            fragment.DataQuery.AddColumnItem($"ID", entity.ID);
            fragment.DataQuery.AddColumnItem($"PurchaseOrderItemID", entity.Item.ID);
            fragment.DataQuery.AddColumnItem($"SKUID", entity.SKU?.ID);

            // Quantity columns are only added when Quantidade is set, so a save without it leaves
            // those four columns out of the fragment.
            if (entity.Quantidade != null)
            {
                fragment.DataQuery.AddColumnItem($"DeliveringQtty", entity.Quantidade.Entregar);
                fragment.DataQuery.AddColumnItem($"DeliveredQtty", entity.Quantidade.Entregue);
                fragment.DataQuery.AddColumnItem($"CancelledQtty", entity.Quantidade.Cancelada);
                fragment.DataQuery.AddColumnItem($"Qtty", entity.Quantidade.Total);
            }

            // CreatedOn is written only on insert, while ModifiedOn is stamped on every save. Both
            // use local time from DateTime.Now.
            if (this.ChangeKind == ChangeKind.Insert) fragment.DataQuery.AddColumnItem($"CreatedOn", DateTime.Now);
            fragment.DataQuery.AddColumnItem($"ModifiedOn", DateTime.Now);
            // The row is matched by ID, the same value written to the ID column above.
            fragment.DataQuery.AddWhereItem(new PairColumnValue($"ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Applies the same filters as GetAll, then hands the query text and the four arrays
        /// unchanged to the base GroupAll overload that takes a query string. The grouped rows come
        /// back as raw dictionaries, without going through ConvertData.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(entities.PosicaoItemPedidoCompra filtro, entities.PosicaoItemPedidoCompra filtroDe, entities.PosicaoItemPedidoCompra filtroAte, List<entities.PosicaoItemPedidoCompra> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            var command = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var reader = this.GroupAll(command, expressoes, agrupamentos, ordem, contendo);
            return reader;
        }

    }
}
