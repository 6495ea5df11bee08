/*
 * Maps barcode rows to entities that carry a nested SKU with its product, variant and position,
 * and builds the SQL used to list, page, count and save them. GetQuery supplies the base select
 * and QueryAll wraps it with optional filters. The GetAll, Get and Count methods pass that text to
 * the static Command helpers, and ConvertData turns each returned row dictionary into an entity.
 * Saving goes through BuildSaveCommand, which adds one table fragment to the shared command
 * builder after the base class has run its own step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using CodigoBarraEntity = ralmelio.entities.CodigoBarra;
using SKUEntity = ralmelio.entities.SKU;

namespace ralmelio.data
{
    public class CodigoBarra : Base<CodigoBarraEntity>
    {
        /// <summary>
        /// Passes "barcode" together with the builder and sync provider to the base; the
        /// parameterless constructor below passes only the name.
        /// </summary>
        public CodigoBarra(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("barcode", commandBuilder, syncTaskProvider)
        {
        }

        public CodigoBarra() : base("barcode")
        {
        }

        protected override string GetQuery()
        {
            // The view's columns carry dotted aliases such as SKU.Produto.ID. ConvertData and the
            // filters in QueryAll refer to them by exactly those names, which the row dictionaries
            // compare without regard to case.
            var query = @"select a.*
                    from [CCodigoBarra] a
                ";

            return query;
        }

        protected override List<CodigoBarraEntity> ConvertData(List<Dictionary<string, object>> data)
        {
            // Every key listed here must exist in each row, because a missing column makes the
            // dictionary indexer throw KeyNotFoundException. Database nulls arrive as DBNull, so
            // ?.ToString() gives an empty string for them rather than null.
            var list = data.Select(item =>
                new CodigoBarraEntity()
                {
                    ID = item["ID"].ToGuid(),
                    Codigo = item["Codigo"]?.ToString(),
                    Ativo = item["Ativo"].ToBoolean(),
                    SKU = new SKUEntity
                    {
                        ID = item["SKU.ID"].ToGuid(),
                        Produto = new ralmelio.entities.Produto()
                        {
                            ID = item["SKU.Produto.ID"].ToGuid(),
                            Codigo = item["SKU.Produto.Codigo"]?.ToString(),
                            Nome = item["SKU.Produto.Nome"]?.ToString(),
                        },
                        Variante = new ralmelio.entities.Variante()
                        {
                            ID = item["SKU.Variante.ID"].ToGuid(),
                            Codigo = item["SKU.Variante.Codigo"]?.ToString(),
                            Nome = item["SKU.Variante.Nome"]?.ToString(),
                        },
                        Posicao = new ralmelio.entities.Posicao()
                        {
                            ID = item["SKU.Posicao.ID"].ToGuid(),
                            Codigo = item["SKU.Posicao.Codigo"]?.ToString(),
                            Nome = item["SKU.Posicao.Nome"]?.ToString(),
                        }
                    },
                    Tipo = item["Tipo"].ToEnumNullable<CodigoBarraTipo>()
                }
            ).ToList();

            return list;
        }

        /// <summary>
        /// Each filter appends a clause that starts with " and ", and the final Substring(5) drops
        /// that first five-character prefix. For example, setting only Codigo = "A'1" yields " and
        /// [Codigo] = 'A''1'", which becomes select * from (query) as sub where [Codigo] = 'A''1'.
        /// With a null filter, or no fields set, the base query comes back unwrapped.
        /// </summary>
        public string QueryAll(CodigoBarraEntity filtro)
        {
            var sql = this.Query;
            var where = string.Empty;

            if (filtro != null)
            {
                if (filtro.SKU != null)
                {
                    // ID filters apply only when ToNullIfEmpty returns a value, and the Guid is
                    // formatted straight into the quoted literal.
                    if (filtro.SKU.ID.ToNullIfEmpty().HasValue)
                        where += string.Format(" and [SKU.ID] = '{0}'", filtro.SKU.ID);

                    if (filtro.SKU.Produto != null)
                    {
                        if (filtro.SKU.Produto.ID.ToNullIfEmpty().HasValue)
                            where += string.Format(" and [SKU.Produto.ID] = '{0}'", filtro.SKU.Produto.ID);

                        // The like pattern gets no added wildcards, so callers supply %
                        // themselves; single quotes are doubled to keep the literal intact.
                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Produto.Codigo))
                            where += string.Format(" and [SKU.Produto.Codigo] like '{0}'", filtro.SKU.Produto.Codigo.Replace("'", "''"));

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Produto.Nome))
                            where += string.Format(" and [SKU.Produto.Nome] like '{0}'", filtro.SKU.Produto.Nome.Replace("'", "''"));
                    }

                    if (filtro.SKU.Variante != null)
                    {
                        if (filtro.SKU.Variante.ID.ToNullIfEmpty().HasValue)
                            where += string.Format(" and [SKU.Variante.ID] = '{0}'", filtro.SKU.Variante.ID);

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Variante.Codigo))
                            where += string.Format(" and [SKU.Variante.Codigo] like '{0}'", filtro.SKU.Variante.Codigo.Replace("'", "''"));

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Variante.Nome))
                            where += string.Format(" and [SKU.Variante.Nome] like '{0}'", filtro.SKU.Variante.Nome.Replace("'", "''"));
                    }

                    if (filtro.SKU.Posicao != null)
                    {
                        if (filtro.SKU.Posicao.ID.ToNullIfEmpty().HasValue)
                            where += string.Format(" and [SKU.Posicao.ID] = '{0}'", filtro.SKU.Posicao.ID);

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Posicao.Codigo))
                            where += string.Format(" and [SKU.Posicao.Codigo] like '{0}'", filtro.SKU.Posicao.Codigo.Replace("'", "''"));

                        if (!string.IsNullOrWhiteSpace(filtro.SKU.Posicao.Nome))
                            where += string.Format(" and [SKU.Posicao.Nome] like '{0}'", filtro.SKU.Posicao.Nome.Replace("'", "''"));
                    }
                }

                // This check uses IsNullOrEmpty, so unlike the fields above, a code made only of
                // whitespace still produces an exact-match clause.
                if (!string.IsNullOrEmpty(filtro.Codigo))
                {
                    where += string.Format(" and [Codigo] = '{0}'", filtro.Codigo.Replace("'", "''"));
                }
            }

            // Wrapping the query in a subquery lets the where clause refer to the dotted aliases.
            if (!string.IsNullOrWhiteSpace(where))
                sql = "select * from (" + sql + ") as sub where " + where.Substring(5);

            return sql;
        }

        public CodigoBarraEntity Get(string codigoBarra)
        {
            // Matches the code exactly, with quotes doubled; a null code formats as an empty
            // literal. FirstOrDefault returns null when no row matches.
            var query = string.Format("select * from ({0}) as sub where sub.Codigo = '{1}'", Query, codigoBarra?.Replace("'", "''"));
            var data = Command.ExecuteReader(query);
            var result = ConvertData(data).FirstOrDefault();

            return result;
        }

        public override List<CodigoBarraEntity> GetAll(string sortExpression, int skip, int take)
        {
            // Orders by Codigo when ToDefault replaces an empty sort expression.
            var list = base.GetAll(sortExpression.ToDefault("Codigo"), skip, take);

            return list;
        }

        public List<CodigoBarraEntity> GetAll(CodigoBarraEntity filtro)
        {
            // Returns every matching row with no paging, ordered by product code, then variant
            // code, then position code.
            var query = "select * from (" + QueryAll(filtro) + ") so order by [SKU.Produto.Codigo], [SKU.Variante.Codigo], [SKU.Posicao.Codigo]";
            var data = Command.ExecuteReader(query);
            var list = ConvertData(data);

            return list;
        }

        public List<CodigoBarraEntity> GetAll(CodigoBarraEntity filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            // The default sort list uses bracketed dotted names, which the sort-expression pattern
            // in Command accepts. Any expression it rejects is replaced there by getdate().
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("[SKU.Produto.Codigo], [SKU.Variante.Codigo], [SKU.Posicao.Codigo]"), skip, take);
            var list = ConvertData(data);

            return list;
        }

        public int Count(CodigoBarraEntity filtro)
        {
            var query = QueryAll(filtro);
            // Counts over the same filtered text used for listing, so for equal filters the count
            // agrees with GetAll.
            var count = Command.ExecuteScalar(string.Format("select count(0) from ({0}) sc", query)).ToInt32();

            return count;
        }

        public override void BuildSaveCommand(CodigoBarraEntity entity)
        {
            // The base step runs before this table's fragment is added to the shared command
            // builder.
            base.BuildSaveCommand(entity);

            var fragment = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The written column names are English and differ from the aliases used on the read
            // side.
            fragment.DataQuery.AddColumnItem("Code", entity.Codigo);
            fragment.DataQuery.AddColumnItem("Active", entity.Ativo);
            // Tipo is cast to int?, so an unset type is written as null.
            fragment.DataQuery.AddColumnItem("TypeCode", (int?)entity.Tipo);
            // entity.SKU must not be null here, or this line throws NullReferenceException.
            fragment.DataQuery.AddColumnItem("SKUID", entity.SKU.ID);

            // Limits the change to the row whose ID equals the entity's ID.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
