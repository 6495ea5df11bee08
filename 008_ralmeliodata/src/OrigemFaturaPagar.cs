namespace ralmelio.data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ralmelio;
    using ralmelio.entities;

    /// <summary>
    /// Contém todos os métodos para manipular a entidade OrigemFaturaPagar.
    /// </summary>
    public class OrigemFaturaPagar : Base<entities.OrigemFaturaPagar>
    {
        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="OrigemFaturaPagar"/>.
        /// </summary>
        public OrigemFaturaPagar(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("APInvoiceOrigin", commandBuilder, syncTaskProvider)
        {
        }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="OrigemFaturaPagar"/> com uma <see cref="SQLCommandBuilder"/> nulo.
        /// </summary>
        public OrigemFaturaPagar()
            : base("APInvoiceOrigin")
        {
        }

        /// <summary>
        /// Obtém a query de select.
        /// </summary>
        /// <returns>Query de select</returns>
        protected override string GetQuery()
        {
            // nolock reads without taking shared locks, so results may include uncommitted
            // changes.
            return @"
                select * 
                    from [COrigemFaturaPagar] a (nolock)
                    ";
        }

        /// <summary>
        /// Converte os dados do dictionary para list.
        /// </summary>
        /// <param name="data">Lista de <see cref="KeyValuePair"/>.</param>
        /// <returns>
        /// Lista de objetos a partir dos dados do dictionary.
        /// </returns>
        protected override List<entities.OrigemFaturaPagar> ConvertData(List<Dictionary<string, object>> data)
        {
            List<entities.OrigemFaturaPagar> result = (from item in data
                                    select new entities.OrigemFaturaPagar
                                    {
                                        // Column names here must match the aliases of the
                                        // COrigemFaturaPagar view; the dotted names fill the
                                        // nested FaturaPagar and ObjetoGenerico objects.
                                        ID = item.GetValue("ID").ToGuid(),
                                        Fatura = new entities.FaturaPagar
                                        {
                                            ID = item.GetValue("Fatura.ID").ToGuid(),
                                            Codigo = item.GetValue("Fatura.Codigo").ToString(),
                                            Nome = item.GetValue("Fatura.Nome").ToString(),
                                        },
                                        Origem = new entities.ObjetoGenerico
                                        {
                                            ID = item.GetValue("Origem.ID").ToGuid(),
                                            Codigo = item.GetValue("Origem.Codigo").ToString(),
                                            Nome = item.GetValue("Origem.Nome").ToString()
                                        },
                                    }).ToList();

            return result;
        }

        /// <summary>
        /// Monta a query de consulta com parâmetros.
        /// </summary>
        /// <param name="filtro">Filtro de pesquisa.</param>
        /// <returns>String da query.</returns>
        public string QueryAll(entities.OrigemFaturaPagar filtro)
        {
            string result = this.Query;

            string filter = String.Empty;

            // A null filter, empty Guids and blank or whitespace strings add no condition, so each
            // unset field matches everything.
            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                {
                    filter += String.Format(" and ID = '{0}'", filtro.ID);
                }

                if (filtro.Fatura != null)
                {
                    if (filtro.Fatura.ID != Guid.Empty)
                    {
                        filter += String.Format(" and [Fatura.ID] = '{0}'", filtro.Fatura.ID);
                    }

                    if (!String.IsNullOrWhiteSpace(filtro.Fatura.Codigo))
                        filter += " and [Fatura.Codigo] like '" + filtro.Fatura.Codigo.Replace("'", "''").ToSqlWildcard() + "'";

                    if (!String.IsNullOrWhiteSpace(filtro.Fatura.Nome))
                        filter += " and [Fatura.Nome] like '" + filtro.Fatura.Nome.Replace("'", "''").ToSqlWildcard() + "'";
                }

                if (filtro.Origem != null)
                {
                    if (filtro.Origem.ID != Guid.Empty)
                    {
                        filter += String.Format(" and [Origem.ID] = '{0}'", filtro.Origem.ID);
                    }

                    if (!String.IsNullOrWhiteSpace(filtro.Origem.Codigo))
                        filter += " and [Origem.Codigo] like '" + filtro.Origem.Codigo.Replace("'", "''").ToSqlWildcard() + "'";

                    if (!String.IsNullOrWhiteSpace(filtro.Origem.Nome))
                        filter += " and [Origem.Nome] like '" + filtro.Origem.Nome.Replace("'", "''").ToSqlWildcard() + "'";
                }
            }

            // Every clause is appended with a leading " and " (five characters), so Substring(5)
            // strips the first one to leave a valid where clause. With no filter set, the base
            // query is returned unwrapped and all rows come back.
            if (!String.IsNullOrWhiteSpace(filter))
                result = "select * from (" + result + ") sw where " + filter.Substring(5);

            return result;
        }

        /// <summary>
        /// Busca de todos os registros da entidade.
        /// </summary>
        /// <param name="filtro">Filtro de pesquisa.</param>
        /// <returns>Lista de todos os registros.</returns>
        public virtual List<entities.OrigemFaturaPagar> GetAll(entities.OrigemFaturaPagar filtro)
        {
            string query = this.QueryAll(filtro);

            List<Dictionary<string, object>> lista = this.Command.ExecuteReader(query);
            List<entities.OrigemFaturaPagar> result = this.ConvertData(lista);

            return result;
        }

        /// <summary>
        /// Busca de todos os registros da entidade com paginação.
        /// </summary>
        /// <param name="filtro">Filtro de pesquisa.</param>
        /// <param name="sortExpression">Espressão para ordenação.</param>
        /// <param name="take">Número de registros para retorno.</param>
        /// <param name="skip">Número de registros a ignorar.</param>
        /// <returns>Lista de todos os registros.</returns>
        public virtual List<entities.OrigemFaturaPagar> GetAll(entities.OrigemFaturaPagar filtro, string sortExpression, int skip, int take)
        {
            string query = this.QueryAll(filtro);

            // Sorting and paging are applied by the command over the filtered query. skip is the
            // number of rows passed over and take is the page size, e.g. skip 20 and take 10
            // returns rows 21 to 30.
            List<Dictionary<string, object>> lista = this.Command.ExecuteReader(query, sortExpression, skip, take);
            List<entities.OrigemFaturaPagar> result = this.ConvertData(lista);

            return result;
        }

        /// <summary>
        /// Busca a quantidade de registros da entidade.
        /// </summary>
        /// <param name="filtro">Filtro de pesquisa.</param>
        /// <returns>Quantidade total de registros.</returns>
        public virtual int Count(entities.OrigemFaturaPagar filtro)
        {
            // Counting wraps the same filtered query, so the count always agrees with the rows
            // GetAll returns for the same filter.
            string queryCount = "select count(0) from (" + this.QueryAll(filtro) + ") sc";
            int result = this.Command.ExecuteScalar(queryCount).ToInt32();

            return result;
        }

        /// <summary>
        /// Build a save command
        /// </summary>
        /// <param name="entity">The entity.</param>
        public override void BuildSaveCommand(entities.OrigemFaturaPagar entity)
        {
            // The base class prepares the command first, before this entity's table fragment is
            // added.
            base.BuildSaveCommand(entity);

            // The fragment targets APInvoiceOrigin, the table passed to the base constructor, and
            // not the view read by GetQuery. entity.ChangeKind decides whether it becomes an
            // insert or an update.
            var table = this.CommandBuilder.AddTableFragment(this.TableName, entity.ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            // APInvoiceID and ObjectID are written only when a non-empty ID is present. On an
            // update, a missing invoice or source therefore leaves the stored column unchanged
            // rather than clearing it.
            if (entity.Fatura != null && entity.Fatura.ID.ToNullIfEmpty().HasValue)
                table.DataQuery.AddColumnItem("APInvoiceID", entity.Fatura.ID);

            if (entity.Origem != null && entity.Origem.ID.ToNullIfEmpty().HasValue)
                table.DataQuery.AddColumnItem("ObjectID", entity.Origem.ID);

            // The row is matched by ID, which is also written as a key column above.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
