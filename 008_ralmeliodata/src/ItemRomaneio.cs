/*
 * Reads, filters, counts and saves stock movement item rows. Reads start from [CItemRomaneio]
 * joined against dbo.GetItem with this instance's Credentials, and QueryAll may wrap that select
 * in a filtered outer select. Command runs the query and ConvertData maps each row dictionary into
 * an entities.ItemRomaneio. Both GetAll overloads and Count go through QueryAll, so a condition
 * added there applies to listing, paging and counting alike. Saving adds a StockIOItem fragment to
 * the shared CommandBuilder, then passes each position to the owned PosicaoRomaneio accessor,
 * which was built over that same CommandBuilder.
 */
namespace ralmelio.data
{
    using System.Collections.Generic;
    using System.Linq;
    using entities;

    public class ItemRomaneio : Base<entities.ItemRomaneio>
    {
        /// <summary>
        /// Both constructors build PosicaoRomaneio from this.CommandBuilder after the base
        /// constructor has run, so position fragments accumulate in the same builder as item
        /// fragments.
        /// </summary>
        public ItemRomaneio(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("StockIOItem", commandBuilder, syncTaskProvider) { this.PosicaoRomaneio = new PosicaoRomaneio(this.CommandBuilder, base.SyncTaskProvider); }
        public ItemRomaneio() : base("StockIOItem") { this.PosicaoRomaneio = new PosicaoRomaneio(this.CommandBuilder, base.SyncTaskProvider); }
        virtual public PosicaoRomaneio PosicaoRomaneio { get; set; }

        /// <summary>
        /// The join compares the view's [Romaneio.ID] column, which is the parent movement's ID and
        /// not the item's own ID, with ai.ID; Credentials is interpolated directly into the
        /// function argument.
        /// </summary>
        protected override string GetQuery()
        {
            return $@"
                select a.* 
                    from [CItemRomaneio] a
                        join dbo.GetItem('{this.Credentials}') ai on a.[Romaneio.ID] = ai.ID
                ";
        }

        /// <summary>
        /// Dotted column names such as "Produto.Codigo" become nested objects holding only ID,
        /// Codigo and Nome, plus NivelAvaliacao for the product, so every other property of those
        /// nested entities keeps its default; Quantidade and NivelAvaliacao stay nullable while
        /// Sequencial goes through ToInt32.
        /// </summary>
        protected override List<entities.ItemRomaneio> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new entities.ItemRomaneio()
            {
                ID = item.GetValue("ID").ToGuid(),
                Romaneio = new entities.Romaneio { ID = item.GetValue("Romaneio.ID").ToGuid(), Codigo = item.GetValue("Romaneio.Codigo").ToString(), Nome = item.GetValue("Romaneio.Nome").ToString() },
                Produto = new entities.Produto { ID = item.GetValue("Produto.ID").ToGuid(), Codigo = item.GetValue("Produto.Codigo").ToString(), Nome = item.GetValue("Produto.Nome").ToString(), NivelAvaliacao = item.GetValue("Produto.NivelAvaliacao").ToInt32Nullable() },
                Variante = new entities.Variante { ID = item.GetValue("Variante.ID").ToGuid(), Codigo = item.GetValue("Variante.Codigo").ToString(), Nome = item.GetValue("Variante.Nome").ToString() },
                Sequencial = item.GetValue("Sequencial").ToInt32(),
                Quantidade = item.GetValue("Quantidade").ToDoubleNullable()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Conditions come from the fields set on filtro; each is appended with a leading " and ",
        /// and only fields that hold a value add a condition.
        /// </summary>
        private string QueryAll(entities.ItemRomaneio filtro, entities.ItemRomaneio filtroDe, entities.ItemRomaneio filtroAte)
        {
            var query = Query;

            var where = string.Empty;

            if (filtro != null)
            {
                if (filtro.Sequencial.HasValue)
                    where += $" and [Sequencial] = '{filtro.Sequencial.Value}'";

                // Each nested level is checked for null before its fields are read, so a filter
                // with Romaneio set but Filial null tests only the movement's own fields.
                if (filtro.Romaneio != null)
                {
                    if (filtro.Romaneio.ID.ToHasValue())
                        where += $" and [Romaneio.ID] = '{filtro.Romaneio.ID}'";
                    // No % is appended to Codigo values, while the Empresa, Produto and Variante
                    // Nome filters add a trailing % for a prefix match; for example Produto.Nome
                    // "Cam" becomes like 'Cam%'.
                    if (filtro.Romaneio.Codigo.ToHasValue())
                        where += " and [Romaneio.Codigo] like '" + filtro.Romaneio.Codigo.ToSqlString(true) + "'";
                    if (filtro.Romaneio.Tipo.HasValue)
                        where += $" and [Romaneio.Tipo] = '{(int)filtro.Romaneio.Tipo}'";
                    if (filtro.Romaneio.Status.HasValue)
                        where += $" and [Romaneio.Status] = '{(int)filtro.Romaneio.Status}'";

                    if (filtro.Romaneio.Filial != null)
                    {
                        if (filtro.Romaneio.Filial.CodigoLoja.ToHasValue())
                            where += " and [Romaneio.Filial.CodigoLoja] like '" + filtro.Romaneio.Filial.CodigoLoja.ToSqlString(true) + "'";

                        if (filtro.Romaneio.Filial.Empresa != null)
                        {
                            if (filtro.Romaneio.Filial.Empresa.ID.ToHasValue())
                                where += $" and [Romaneio.Filial.Empresa.ID] = '{filtro.Romaneio.Filial.Empresa.ID}'";
                            if (filtro.Romaneio.Filial.Empresa.Codigo.ToHasValue())
                                where += " and [Romaneio.Filial.Empresa.Codigo] like '" + filtro.Romaneio.Filial.Empresa.Codigo.ToSqlString(true) + "'";
                            if (filtro.Romaneio.Filial.Empresa.Nome.ToHasValue())
                                where += " and [Romaneio.Filial.Empresa.Nome] like '" + filtro.Romaneio.Filial.Empresa.Nome.ToSqlString(true) + "%'";
                            if (filtro.Romaneio.Filial.Empresa.CNPJ.ToHasValue())
                                where += " and [Romaneio.Filial.Empresa.CNPJ] like '" + filtro.Romaneio.Filial.Empresa.CNPJ.ToSqlString(true) + "'";
                        }
                    }
                }

                if (filtro.Produto != null)
                {
                    if (filtro.Produto.ID.ToHasValue())
                        where += $" and [Produto.ID] = '{filtro.Produto.ID}'";
                    if (filtro.Produto.Codigo.ToHasValue())
                        where += " and [Produto.Codigo] like '" + filtro.Produto.Codigo.ToSqlString(true) + "'";
                    if (filtro.Produto.Nome.ToHasValue())
                        where += " and [Produto.Nome] like '" + filtro.Produto.Nome.ToSqlString(true) + "%'";
                }

                if (filtro.Variante != null)
                {
                    if (filtro.Variante.ID.ToHasValue())
                        where += $" and [Variante.ID] = '{filtro.Variante.ID}'";
                    if (filtro.Variante.Codigo.ToHasValue())
                        where += " and [Variante.Codigo] like '" + filtro.Variante.Codigo.ToSqlString(true) + "'";
                    if (filtro.Variante.Nome.ToHasValue())
                        where += " and [Variante.Nome] like '" + filtro.Variante.Nome.ToSqlString(true) + "%'";
                }
            }

            // Substring(5) strips the first five characters, the leading " and "; for example "
            // and [Sequencial] = '3'" becomes "[Sequencial] = '3'". The base query is wrapped as
            // derived table sw so the outer filter can use the view's column names, such as
            // [Romaneio.ID].
            if (where.ToHasValue())
                query = $"select * from ({query}) as sw where " + where.Substring(5);

            return query;

        }

        public List<entities.ItemRomaneio> GetAll(entities.ItemRomaneio filtro, entities.ItemRomaneio filtroDe, entities.ItemRomaneio filtroAte)
        {
            var query = this.QueryAll(filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(query);
            var result = this.ConvertData(data);

            return result;
        }

        /// <summary>
        /// Same filtered query as the unpaged overload; sortExpression, skip and take are passed on
        /// to Command.ExecuteReader.
        /// </summary>
        public List<entities.ItemRomaneio> GetAll(entities.ItemRomaneio filtro, entities.ItemRomaneio filtroDe, entities.ItemRomaneio filtroAte, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(filtro, filtroDe, filtroAte);

            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = this.ConvertData(data);

            return result;
        }

        /// <summary>
        /// Wraps the same QueryAll text in select count(0) … sc, so the count matches the rows the
        /// unpaged GetAll returns for the same filters.
        /// </summary>
        public int Count(entities.ItemRomaneio filtro, entities.ItemRomaneio filtroDe, entities.ItemRomaneio filtroAte)
        {
            var query = this.QueryAll(filtro, filtroDe, filtroAte);

            var result = Command.ExecuteScalar("select count(0) from (" + query + ") sc").ToInt32();

            return result;
        }

        /// <summary>
        /// The base call runs first, and the fragment then uses TableName and ChangeKind as they
        /// stand after it. Null Romaneio, Produto or Variante give null IDs, a null Sequencial or
        /// Quantidade is written as 0, UnitValue is always 0, and the where item matches on ID.
        /// </summary>
        public override void BuildSaveCommand(entities.ItemRomaneio entity)
        {
            base.BuildSaveCommand(entity);

            var item = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            item.DataQuery.AddColumnItem("ID", entity.ID, true);
            item.DataQuery.AddColumnItem("StockIOID", entity.Romaneio?.ID);
            item.DataQuery.AddColumnItem("ProductID", entity.Produto?.ID);
            item.DataQuery.AddColumnItem("Sequence", entity.Sequencial.GetValueOrDefault());
            item.DataQuery.AddColumnItem("ProductVariantID", entity.Variante?.ID);
            item.DataQuery.AddColumnItem("Qtty", entity.Quantidade.GetValueOrDefault(0).ToSqlString());
            item.DataQuery.AddColumnItem("UnitValue", 0);
            item.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Posicoes list is treated as empty. Each position's Item is set to this entity
            // before its save command is built, so position fragments follow this item's fragment
            // in the builder.
            foreach (var subEntity in entity.Posicoes ?? new List<entities.PosicaoRomaneio>())
            {
                subEntity.Item = entity;
                this.PosicaoRomaneio.BuildSaveCommand(subEntity);
            }
        }
    }
}
