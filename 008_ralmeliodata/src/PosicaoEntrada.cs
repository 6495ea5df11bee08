/*
 * Reads and writes quantities of purchase-invoice items at stock SKUs, where each row joins an
 * invoice item to a SKU and its position. GetQuery produces the base select over the
 * CPosicaoEntrada view. QueryAll wraps that select in an outer where clause built from whichever
 * fields of a filter entity are set. GetAll and Count run that text, and ConvertData turns the
 * returned column dictionaries into nested entities. BuildSaveCommand goes the other way, adding
 * one fragment for the PurchaseInvoiceSku table to the shared command builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class PosicaoEntrada : Base<entities.PosicaoEntrada>
    {    
        /// <summary>
        /// Reads come from the CPosicaoEntrada view, but saves target the "PurchaseInvoiceSku"
        /// table name passed here to the base class.
        /// </summary>
        public PosicaoEntrada(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("PurchaseInvoiceSku", commandBuilder, syncTaskProvider)
        {

        }

        /// <summary>
        /// Passes only the table name, with no command builder or sync task provider.
        /// </summary>
        public PosicaoEntrada()
            : base("PurchaseInvoiceSku")
        {

        }

        /// <summary>
        /// Rows are limited to entries whose [Item.Entrada.ID] appears among the IDs that
        /// dbo.GetItem returns for the current Credentials. The nolock hint reads without taking
        /// shared locks, so uncommitted rows can be returned.
        /// </summary>
        protected override string GetQuery()
        {
            var query = string.Format(@"
                select a.*
                    from [CPosicaoEntrada] a (nolock)
                        join dbo.GetItem('{0}') ai on a.[Item.Entrada.ID] = ai.ID
                ", Credentials);

            return query;
        }

        /// <summary>
        /// Each dictionary becomes one entity, so an empty input gives an empty list. The view's
        /// dotted column names map onto nested objects. The SKU.Produto.* and SKU.Variante.*
        /// columns fill both Item.Produto/Variante and SKU.Produto/Variante, each as its own
        /// instance.
        /// </summary>
        protected override List<entities.PosicaoEntrada> ConvertData(List<Dictionary<string, object>> data)
        {
            var response = data.Select(item => new entities.PosicaoEntrada()
            {
                ID = item.GetValue("ID").ToGuid(),
                Item = new entities.ItemEntrada()
                {
                    ID = item.GetValue("Item.ID").ToGuid(),
                    Sequencial = item.GetValue("Item.Sequencial").ToInt32(),
                    Entrada = new entities.Entrada()
                    {
                        ID = item.GetValue("Item.Entrada.ID").ToGuid(),
                        Codigo = item.GetValue("Item.Entrada.Codigo").ToString(),
                        Emitente = new entities.Empresa()
                        {
                            ID = item.GetValue("Item.Entrada.Emitente.ID").ToGuid()
                        },
                        Destinatario = new Filial()
                        {
                            Empresa = new entities.Empresa()
                            {
                                ID = item.GetValue("Item.Entrada.Destinatario.Empresa.ID").ToGuid()
                            }
                        }
                    },
                    Produto = new entities.Produto()
                    {
                        ID = item.GetValue("SKU.Produto.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Produto.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Produto.Nome").ToString()
                    },
                    Variante = new entities.Variante()
                    {
                        ID = item.GetValue("SKU.Variante.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Variante.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Variante.Nome").ToString()
                    }
                },
                Quantidade = item.GetValue("Quantidade").ToDouble(),
                SKU = new entities.SKU()
                {
                    ID = item.GetValue("SKU.ID").ToGuid(),
                    Posicao = new entities.Posicao()
                    {
                        ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Posicao.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Posicao.Nome").ToString()
                    },
                    Produto = new entities.Produto()
                    {
                        ID = item.GetValue("SKU.Produto.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Produto.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Produto.Nome").ToString()
                    },
                    Variante = new entities.Variante()
                    {
                        ID = item.GetValue("SKU.Variante.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Variante.cODIGO").ToString(),
                        Nome = item.GetValue("SKU.Variante.Nome").ToString()
                    }
                }

            }).ToList();
            return response;
        }
        

        /// <summary>
        /// Returns SQL text and runs nothing. Each set filter field adds a fragment that starts
        /// with " and ". A null filter, or one with nothing set, returns the base query unchanged.
        /// </summary>
        public string QueryAll(entities.PosicaoEntrada filtro)
        {
            var query = GetQuery();
            var queryFiltro = string.Empty;

            if (filtro != null)
            {
                // Only ID is compared to Guid.Empty; the nested IDs are tested with ToHasValue.
                if (filtro.ID != Guid.Empty)
                    queryFiltro += string.Format(@" and [ID] = '{0}'", filtro.ID);

                if (filtro.Item != null)
                {
                    if (filtro.Item.ID.ToHasValue())
                        queryFiltro += string.Format(@" and [Item.ID] = '{0}'", filtro.Item.ID);

                    if (filtro.Item.Sequencial.HasValue)
                        queryFiltro += string.Format(@" and [Item.Sequencial] = '{0}'", filtro.Item.Sequencial);

                    if (filtro.Item.Entrada != null)
                    {
                        if (filtro.Item.Entrada.ID.ToHasValue())
                            queryFiltro += string.Format(@" and [Item.Entrada.ID] = '{0}'", filtro.Item.Entrada.ID);

                        // Codigo filters append no wildcard of their own, unlike the Nome filters
                        // further down.
                        if (filtro.Item.Entrada.Codigo.ToHasValue())
                            queryFiltro += @" and [Item.Entrada.Codigo] like '" + filtro.Item.Entrada.Codigo.ToSqlString(true) + @"'";

                        // Status is written as its integer enum value.
                        if (filtro.Item.Entrada.Status.HasValue)
                            queryFiltro += string.Format(@" and [Item.Entrada.Status] like '{0}'", (int)filtro.Item.Entrada.Status);

                        // Each deeper level is checked for null before its ID is read, so a
                        // partial object graph in the filter is accepted.
                        if (filtro.Item.Entrada.Emitente != null)
                            if (filtro.Item.Entrada.Emitente.ID.ToHasValue())
                                queryFiltro += string.Format(@" and [Item.Entrada.Emitente.ID] = '{0}'", filtro.Item.Entrada.Emitente.ID);

                        if (filtro.Item.Entrada.Destinatario != null)
                            if (filtro.Item.Entrada.Destinatario.Empresa != null)
                                if (filtro.Item.Entrada.Destinatario.Empresa.ID.ToHasValue())
                                    queryFiltro += string.Format(@" and [Item.Entrada.Destinatario.Empresa.ID] = '{0}'", filtro.Item.Entrada.Destinatario.Empresa.ID);
                    }
                }

                if (filtro.SKU != null)
                {
                    if (filtro.SKU.ID.ToHasValue())
                        queryFiltro += string.Format(@" and [SKU.ID] = '{0}'", filtro.SKU.ID);

                    if (filtro.SKU.Produto != null)
                    {
                        if (filtro.SKU.Produto.ID.ToHasValue())
                            queryFiltro += string.Format(@" and [SKU.Produto.ID] = '{0}'", filtro.SKU.Produto.ID);

                        if (filtro.SKU.Produto.Codigo.ToHasValue())
                            queryFiltro += @" and [SKU.Produto.Codigo] like '" + filtro.SKU.Produto.Codigo.ToSqlString(true) + @"'";

                        // The trailing % makes this a prefix match, so a filter of "Cam" matches
                        // names that begin with "Cam".
                        if (filtro.SKU.Produto.Nome.ToHasValue())
                            queryFiltro += @" and [SKU.Produto.Nome] like '" + filtro.SKU.Produto.Nome.ToSqlString(true) + @"%'";
                    }

                    if (filtro.SKU.Variante != null)
                    {
                        if (filtro.SKU.Variante.ID.ToHasValue())
                            queryFiltro += string.Format(@" and [SKU.Variante.ID] = '{0}'", filtro.SKU.Variante.ID);

                        if (filtro.SKU.Variante.Codigo.ToHasValue())
                            queryFiltro += @" and [SKU.Variante.Codigo] like '" + filtro.SKU.Variante.Codigo.ToSqlString(true) + @"'";

                        if (filtro.SKU.Variante.Nome.ToHasValue())
                            queryFiltro += @" and [SKU.Variante.Nome] like '" + filtro.SKU.Variante.Nome.ToSqlString(true) + @"%'";
                    }

                    if (filtro.SKU.Posicao != null)
                    {
                        if (filtro.SKU.Posicao.ID.ToHasValue())
                            queryFiltro += string.Format(@" and [SKU.Posicao.ID] = '{0}'", filtro.SKU.Posicao.ID);

                        if (filtro.SKU.Posicao.Codigo.ToHasValue())
                            queryFiltro += @" and [SKU.Posicao.Codigo] like '" + filtro.SKU.Posicao.Codigo.ToSqlString(true) + @"'";

                        if (filtro.SKU.Posicao.Nome.ToHasValue())
                            queryFiltro += @" and [SKU.Posicao.Nome] like '" + filtro.SKU.Posicao.Nome.ToSqlString(true) + @"%'";
                    }
                }
            }

            // Substring(5) removes the leading " and " of the first fragment. For example, " and
            // [ID] = 'a' and [SKU.ID] = 'b'" becomes "[ID] = 'a' and [SKU.ID] = 'b'". The base
            // query is wrapped as the derived table sw, so the filters apply to the view's dotted
            // column names.
            if (queryFiltro.ToHasValue())
                query = @"select * from (" + query + @") sw where " + queryFiltro.Substring(5);

            return query;
        }

        /// <summary>
        /// Loads every row that matches the filter, with no sorting or paging.
        /// </summary>
        public virtual List<entities.PosicaoEntrada> GetAll(entities.PosicaoEntrada filtro)
        {
            var query = QueryAll(filtro);
            var response = Command.ExecuteReader(query);
            var usuariosList = ConvertData(response);

            return usuariosList;
        }

        /// <summary>
        /// Builds the same filtered query as the other overload and passes the sort, skip and take
        /// values on to Command.ExecuteReader.
        /// </summary>
        public virtual List<entities.PosicaoEntrada> GetAll(entities.PosicaoEntrada filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            var response = Command.ExecuteReader(query, sortExpression, skip, take);
            var usuariosList = ConvertData(response);

            return usuariosList;
        }

        /// <summary>
        /// Counts over the same filtered text, so the total matches what GetAll would return. SQL
        /// Server requires the alias sc on the derived table.
        /// </summary>
        public virtual int Count(entities.PosicaoEntrada filtro)
        {
            var query = QueryAll(filtro);
            query = "select count(0) from (" + query + ") sc";
            var response = Command.ExecuteScalar(query).ToInt32();

            return response;
        }

        /// <summary>
        /// The base step runs first, and ChangeKind is read only afterwards. It decides the table
        /// fragment's kind and whether CreatedOn is written.
        /// </summary>
        public override void BuildSaveCommand(entities.PosicaoEntrada entity)
        {
            base.BuildSaveCommand(entity);
            // Physical column names differ from the view's: Item.ID is stored as
            // PurchaseInvoiceItemID, SKU.ID as SKUID and Quantidade as Qtty.
            var tableCommand = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            tableCommand.DataQuery.AddColumnItem("ID", entity.ID);

            // Item, SKU and Quantidade are added only when present, so fields left unset are not
            // included in the command.
            if (entity.Item != null && entity.Item.ID.ToHasValue())
                tableCommand.DataQuery.AddColumnItem("PurchaseInvoiceItemID", entity.Item.ID);

            if (entity.SKU != null && entity.SKU.ID.ToHasValue())
                tableCommand.DataQuery.AddColumnItem("SKUID", entity.SKU.ID);

            if (entity.Quantidade.HasValue)
                tableCommand.DataQuery.AddColumnItem("Qtty", entity.Quantidade);

            // CreatedOn is set only on insert, while ModifiedOn is set on every save, both from
            // local time.
            if (ChangeKind == ChangeKind.Insert)
                tableCommand.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);

            tableCommand.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);

            // The fragment targets the row whose ID equals the entity's ID.
            tableCommand.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
