/*
 * Reads and writes Look records. Reads start from GetQuery, which selects rows of [CLook] whose ID
 * is returned by dbo.GetItem for the current Credentials. QueryAll wraps that query with optional
 * filters, and the GetAll, Count and GroupAll overloads run the result. ConvertData turns each
 * flat row, whose related fields use dotted keys, into nested entities. Saves and deletes only
 * queue table fragments on the shared CommandBuilder; the product links of a look are queued
 * through the LookProduto helper under the same builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classe = ralmelio.data.Classe.Default;

namespace ralmelio.data
{
    public class Look : BaseObject<entities.Look>
    {

        #region Constructors
        /// <summary>
        /// Helper for the link rows between a look and its products. Its TableName is used for the
        /// link fragments queued in BuildSaveCommand and BuildDeleteCommand, and the product
        /// queries are passed on to it.
        /// </summary>
        LookProduto _lookProduto;

        public Look(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(
                  commandBuilder: commandBuilder,
                  syncTaskProvider: syncTaskProvider,
                  classe: data.Classe.Default.Look)
        {
            // The helper is built from this object's own CommandBuilder and SyncTaskProvider
            // properties, so it must run after the base constructor has set them.
            this._lookProduto = new LookProduto(CommandBuilder, SyncTaskProvider);
        }

        public Look()
            : base(data.Classe.Default.Look)
        {
            this._lookProduto = new LookProduto(CommandBuilder, SyncTaskProvider);
        }
        #endregion

        protected override string GetQuery()
        {
            // Joining on dbo.GetItem keeps only the Look rows whose ID that function returns for
            // the current Credentials.
            string query = string.Format
            (
                @"
                select a.*
                    from [CLook] a 
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ",
                Credentials
            );

            return query;
        }

        protected override List<entities.Look> ConvertData(List<Dictionary<string, object>> data)
        {
            // Related objects come from flattened columns such as "Lookbook.ID" and "Imagem.Url".
            // Each related object is filled only with those columns, not loaded in full.
            var result = data.Select(item => new entities.Look()
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario()
                {
                    ID = item["CriadoPor.ID"].ToGuid()
                }
                ,
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario()
                {
                    ID = item["ModificadoPor.ID"].ToGuid()
                },
                Imagem = new entities.Arquivo()
                {
                    ID = item["Imagem.ID"].ToGuid(),
                    Url = item["Imagem.Url"].ToString()
                },
                Lookbook = new entities.Lookbook()
                {
                    ID = item["Lookbook.ID"].ToGuid(),
                    Codigo = item["Lookbook.Codigo"]?.ToString(),
                    Nome = item["Lookbook.Nome"]?.ToString()
                }
            }).ToList();

            return result;
        }

        public string QueryAll(string chaves, entities.Look filtro)
        {
            // Query is the GetQuery text. When no filter applies, it is returned unchanged.
            string query = Query;

            // Every clause is added with a leading " and ", so the final Substring(5) only has to
            // strip the first one.
            string where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                where += " and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Lookbook.Nome], '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                // An empty Guid means "no ID filter", so a filter object created with new() leaves
                // the ID out.
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += " and [Codigo] = '" + filtro.Codigo.Replace("'", "''") + "'";

                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += " and [Nome] like '" + filtro.Nome.Replace("'", "''") + "%'";

                if (filtro.Ativo.HasValue)
                    where += string.Format(" and [Ativo] = '{0}'", filtro.Ativo.Value);

                if (filtro.Lookbook != null)
                {
                    if (filtro.Lookbook.ID != Guid.Empty)
                        where += string.Format(" and [Lookbook.ID] = '{0}'", filtro.Lookbook.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Lookbook.Codigo))
                        where += " and [Lookbook.Codigo] = '" + filtro.Lookbook.Codigo.Replace("'", "''") + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Lookbook.Nome))
                        where += " and [Lookbook.Nome] like '" + filtro.Lookbook.Nome.Replace("'", "''") + "%'";
                }
            }


            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        public override List<entities.Look> GetAll(string sortExpression, int skip, int take)
        {
            // "ModificadoEm desc" is passed through ToDefault as the fallback sort, so pages come
            // newest-modified first unless the caller sets a sort.
            var result = base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            return result;
        }

        public List<entities.Look> GetAll(string chaves, entities.Look filtro)
        {
            var query = this.QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);
            var entidades = this.ConvertData(data);

            return entidades;
        }

        public List<entities.Look> GetAll(string chaves, entities.Look filtro, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var entidades = this.ConvertData(data);

            return entidades;
        }

        public int Count(string chaves, entities.Look filtro)
        {
            var query = this.QueryAll(chaves, filtro);
            // The filtered query is counted as a derived table, so the count always uses the same
            // filters as GetAll.
            query = "select count(0) from (" + query + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        public virtual List<Dictionary<string, dynamic>> GroupAll(string chaves, entities.Look filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var query = this.QueryAll(chaves, filtro);
            // Calls the base GroupAll overload that takes query text, so the grouping runs over
            // the filtered rows.
            var result = GroupAll(query, expressoes, agrupamentos, ordem);

            return result;
        }

        public override void BuildSaveCommand(entities.Look entity)
        {
            // The base fragments are queued first, and ChangeKind is read afterwards to choose the
            // Look fragment's kind.
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // entity.Lookbook is read without a null check, so a look must carry a lookbook to be
            // saved.
            table.DataQuery.AddColumnItem("LookbookID", entity.Lookbook.ID);
            if (ChangeKind == entities.ChangeKind.Insert)
                table.DataQuery.AddColumnItem("Active", true);
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));

            // Product links are replaced as a whole. One delete of every link for this LookID is
            // queued before the inserts, so the links left are exactly the current non-deleted
            // products. Each one gets a fresh link ID.
            CommandBuilder.AddTableFragment(_lookProduto.TableName, entities.ChangeKind.Delete).DataQuery.AddWhereItem("LookID", entity.ID);
            foreach (var value in entity.Produtos.Where(a => !a.Deleted))
            {
                var Value = value;

                var valTable = CommandBuilder.AddTableFragment(_lookProduto.TableName, entities.ChangeKind.Insert);
                valTable.DataQuery.AddColumnItem("ID", Guid.NewGuid(), true);
                valTable.DataQuery.AddColumnItem("LookID", entity.ID);
                valTable.DataQuery.AddColumnItem("ProductID", Value.ID);
                valTable.DataQuery.AddColumnItem("Active", Value.Ativo);
            }
        }

        public override void BuildDeleteCommand(entities.Look entity)
        {
            // The link rows are queued for deletion before the base delete of the look, so the
            // children come before the parent in the builder.
            CommandBuilder.AddTableFragment(_lookProduto.TableName, entities.ChangeKind.Delete).DataQuery.AddWhereItem("LookID", entity.ID);
            base.BuildDeleteCommand(entity);
        }

        public entities.Produto GetProduto(Guid lookProdutoID)
        {
            // Looks up a link row by its own ID. The result is null when no link is found.
            var value = this._lookProduto.Get(lookProdutoID)?.Produto;

            return value;
        }

        public List<entities.Produto> GetAllProduto(entities.LookProduto filtro)
        {
            var lookProdutos = this._lookProduto.GetAll(filtro);
            // Each LookProduto is projected to its Produto, and the result keeps the order and the
            // paging of the helper's query.
            var produtos = lookProdutos?.Select(a => a.Produto)?.ToList();

            return produtos;
        }

        public List<entities.Produto> GetAllProduto(entities.LookProduto filtro, string sortExpression, int skip, int take)
        {
            var lookProdutos = this._lookProduto.GetAll(filtro, sortExpression, skip, take);
            var produtos = lookProdutos?.Select(a => a.Produto).ToList();

            return produtos;
        }

        public int CountProduto(entities.LookProduto filtro)
        {
            var result = this._lookProduto.Count(filtro);

            return result;
        }

        public List<Dictionary<string, dynamic>> GroupAllProduto(entities.LookProduto filtro, string[] expressoes, string[] argumentos, string[] ordem)
        {
            var result = this._lookProduto.GroupAll(filtro, expressoes, argumentos, ordem);

            return result;
        }
    }
}
