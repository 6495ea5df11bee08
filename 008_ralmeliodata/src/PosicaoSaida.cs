using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for SaleInvoiceSKU rows, each linking a sale invoice item to an SKU with a
    /// quantity.
    /// </summary>
    public class PosicaoSaida : Base<ralmelio.entities.PosicaoSaida>
    {
        public PosicaoSaida(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("SaleInvoiceSKU", commandBuilder, syncTaskProvider)
        {
        }

        public PosicaoSaida()
            : base("SaleInvoiceSKU")
        {
        }

        protected override string GetQuery()
        {
            // With (nolock), reads can include rows from transactions that have not committed yet.
            // Rows are limited to invoices whose ID is returned by dbo.GetItem for the current
            // credentials.
            return string.Format(@"
                select a.*
                    from [CPosicaoSaida] a (nolock)
                        join dbo.GetItem('{0}') ai on a.[Item.Saida.ID] = ai.ID
                ", this.Credentials);
        }

        protected override List<ralmelio.entities.PosicaoSaida> ConvertData(List<Dictionary<string, object>> data)
        {
            // Item.Produto and SKU.Produto are separate objects built from the same SKU.Produto
            // columns, and the same holds for Variante. Changing one does not change the other.
            var entities = data.Select(item => new ralmelio.entities.PosicaoSaida
            {
                ID = item.GetValue("ID").ToGuid(),
                Item = new ralmelio.entities.ItemSaida()
                {
                    ID = item.GetValue("Item.ID").ToGuid(),
                    Sequencial = item.GetValue("Item.Sequencial").ToInt32(),
                    Saida = new ralmelio.entities.Saida()
                    {
                        ID = item.GetValue("Item.Saida.ID").ToGuid(),
                        Codigo = item.GetValue("Item.Saida.Codigo").ToString(),
                        Emitente = new ralmelio.entities.Filial() { Empresa = new ralmelio.entities.Empresa() { ID = item.GetValue("Item.Saida.Emitente.Empresa.ID").ToGuid() } },
                        Destinatario = new ralmelio.entities.Empresa() { ID = item.GetValue("Item.Saida.Destinatario.ID").ToGuid() }
                    },
                    Produto = new ralmelio.entities.Produto()
                    {
                        ID = item.GetValue("SKU.Produto.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Produto.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Produto.Nome").ToString()
                    },
                    Variante = new ralmelio.entities.Variante()
                    {
                        ID = item.GetValue("SKU.Variante.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Variante.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Variante.Nome").ToString()
                    }
                },
                Quantidade = item.GetValue("Quantidade").ToDouble(),
                SKU = new ralmelio.entities.SKU()
                {
                    ID = item.GetValue("SKU.ID").ToGuid(),
                    Posicao = new ralmelio.entities.Posicao()
                    {
                        ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Posicao.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Posicao.Nome").ToString()
                    },
                    Produto = new ralmelio.entities.Produto()
                    {
                        ID = item.GetValue("SKU.Produto.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Produto.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Produto.Nome").ToString()
                    },
                    Variante = new ralmelio.entities.Variante()
                    {
                        ID = item.GetValue("SKU.Variante.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Variante.cODIGO").ToString(),
                        Nome = item.GetValue("SKU.Variante.Nome").ToString()
                    }
                }
            }).ToList();
            return entities;
        }

        /// <summary>
        /// Same filter scheme as in other data classes: " and " conditions, joined after the first
        /// prefix is removed.
        /// </summary>
        public string QueryAll(ralmelio.entities.PosicaoSaida filtro)
        {
            var query = this.GetQuery();
            var where = string.Empty;
            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);
                if (filtro.Item != null)
                {
                    if (filtro.Item.ID.ToHasValue())
                        where += string.Format(" and [Item.ID] = '{0}'", filtro.Item.ID);
                    if (filtro.Item.Sequencial.HasValue)
                        where += string.Format(" and [Item.Sequencial] = '{0}'", filtro.Item.Sequencial);
                    if (filtro.Item.Saida != null)
                    {
                        if (filtro.Item.Saida.ID.ToHasValue())
                            where += string.Format(" and [Item.Saida.ID] = '{0}'", filtro.Item.Saida.ID);
                        // Codigo filters use like with no added %, so only wildcards already in
                        // the value widen the match. Nome filters append % for a prefix match.
                        if (filtro.Item.Saida.Codigo.ToHasValue())
                            where += " and [Item.Saida.Codigo] like '" + filtro.Item.Saida.Codigo.ToSqlString(true) + "'";
                        if (filtro.Item.Saida.Status.HasValue)
                            where += string.Format(" and [Item.Saida.Status] like '{0}'", (int)filtro.Item.Saida.Status);
                        // Emitente and Empresa are each checked for null before the company ID is
                        // read.
                        if (filtro.Item.Saida.Emitente != null)
                            if (filtro.Item.Saida.Emitente.Empresa != null)
                                if (filtro.Item.Saida.Emitente.Empresa.ID.ToHasValue())
                                    where += string.Format(" and [Item.Saida.Emitente.Empresa.ID] = '{0}'", filtro.Item.Saida.Emitente.Empresa.ID);
                        if (filtro.Item.Saida.Destinatario != null)
                            if (filtro.Item.Saida.Destinatario.ID.ToHasValue())
                                where += string.Format(" and [Item.Saida.Destinatario.ID] = '{0}'", filtro.Item.Saida.Destinatario.ID);
                    }
                }
                if (filtro.SKU != null)
                {
                    if (filtro.SKU.ID.ToHasValue())
                        where += string.Format(" and [SKU.ID] = '{0}'", filtro.SKU.ID);
                    if (filtro.SKU.Produto != null)
                    {
                        if (filtro.SKU.Produto.ID.ToHasValue())
                            where += string.Format(" and [SKU.Produto.ID] = '{0}'", filtro.SKU.Produto.ID);
                        if (filtro.SKU.Produto.Codigo.ToHasValue())
                            where += " and [SKU.Produto.Codigo] like '" + filtro.SKU.Produto.Codigo.ToSqlString(true) + "'";
                        if (filtro.SKU.Produto.Nome.ToHasValue())
                            where += " and [SKU.Produto.Nome] like '" + filtro.SKU.Produto.Nome.ToSqlString(true) + "%'";
                    }
                    if (filtro.SKU.Variante != null)
                    {
                        if (filtro.SKU.Variante.ID.ToHasValue())
                            where += string.Format(" and [SKU.Variante.ID] = '{0}'", filtro.SKU.Variante.ID);
                        if (filtro.SKU.Variante.Codigo.ToHasValue())
                            where += " and [SKU.Variante.Codigo] like '" + filtro.SKU.Variante.Codigo.ToSqlString(true) + "'";
                        if (filtro.SKU.Variante.Nome.ToHasValue())
                            where += " and [SKU.Variante.Nome] like '" + filtro.SKU.Variante.Nome.ToSqlString(true) + "%'";
                    }

                    if (filtro.SKU.Posicao != null)
                    {

                        if (filtro.SKU.Posicao.ID.ToHasValue())
                            where += string.Format(" and [SKU.Posicao.ID] = '{0}'", filtro.SKU.Posicao.ID);
                        if (filtro.SKU.Posicao.Codigo.ToHasValue())
                            where += " and [SKU.Posicao.Codigo] like '" + filtro.SKU.Posicao.Codigo.ToSqlString(true) + "'";
                        if (filtro.SKU.Posicao.Nome.ToHasValue())
                            where += " and [SKU.Posicao.Nome] like '" + filtro.SKU.Posicao.Nome.ToSqlString(true) + "%'";
                    }
                }
            }
            // Substring(5) removes the first " and ". The wrapped subquery lets the dotted column
            // aliases be referenced.
            if (where.ToHasValue())
                query = "select * from (" + query + ") sw where " + where.Substring(5);
            return query;
        }

        /// <summary>
        /// No paging: this returns every row that matches the filter.
        /// </summary>
        public virtual List<ralmelio.entities.PosicaoSaida> GetAll(ralmelio.entities.PosicaoSaida filtro)
        {
            var query = this.QueryAll(filtro);
            var data = this.Command.ExecuteReader(query);
            var entities = this.ConvertData(data);

            return entities;
        }

        /// <summary>
        /// The sort expression is passed on as given; no default is applied here.
        /// </summary>
        public virtual List<ralmelio.entities.PosicaoSaida> GetAll(ralmelio.entities.PosicaoSaida filtro, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(filtro);
            var data = this.Command.ExecuteReader(query, sortExpression, skip, take);
            var entities = this.ConvertData(data);

            return entities;
        }

        /// <summary>
        /// Counts rows from the same filtered query, so the count matches GetAll for an equal
        /// filter.
        /// </summary>
        public virtual int Count(ralmelio.entities.PosicaoSaida filtro)
        {
            var query = this.QueryAll(filtro);
            query = @"select count(0) from (" + query + ") sc";
            var count = this.Command.ExecuteScalar(query).ToInt32();
            return count;
        }

        public override void BuildSaveCommand(ralmelio.entities.PosicaoSaida entity)
        {
            base.BuildSaveCommand(entity);

            var tableCommand = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            tableCommand.DataQuery.AddColumnItem("ID", entity.ID);
            // The item, SKU and quantity are added only when present, so an absent value adds no
            // column to the command.
            if (entity.Item != null && entity.Item.ID.ToHasValue())
                tableCommand.DataQuery.AddColumnItem("SaleInvoiceItemID", entity.Item.ID);
            if (entity.SKU != null && entity.SKU.ID.ToHasValue())
                tableCommand.DataQuery.AddColumnItem("SKUID", entity.SKU?.ID);
            if (entity.Quantidade.HasValue)
                tableCommand.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            // CreatedOn is set only on insertion. ModifiedOn is set on every save, using local
            // server time from DateTime.Now.
            if (this.ChangeKind == ChangeKind.Insertion)
                tableCommand.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            tableCommand.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
            tableCommand.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

        }
    }
}
