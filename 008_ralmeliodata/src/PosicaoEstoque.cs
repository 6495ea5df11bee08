/*
 * Reads and saves stock-position records. Reads start from a fixed select over the CPosicaoEstoque
 * view, whose columns carry dotted alias names such as [Estoque.Filial.Empresa.ID]. Every read
 * first passes through QueryAll, which turns up to four filter arguments into a where clause on
 * that select: a template with equality and like matches, an object of lower bounds, an object of
 * upper bounds, and a list of company IDs. The resulting SQL goes to the inherited Command, to
 * list, page, count or group the rows. ConvertData maps each returned row into a nested entity
 * graph. Saving writes the entity's columns to the "StockSKU" table and matches the row by ID.
 */
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data-access class for PosicaoEstoque entities, built on the generic Base with "StockSKU" as
    /// its table name.
    /// </summary>
    public class PosicaoEstoque : Base<ralmelio.entities.PosicaoEstoque>
    {
        /// <summary>
        /// Passes the table name, command builder and sync task provider to the base class. The
        /// command builder is the one BuildSaveCommand adds table fragments to.
        /// </summary>
        public PosicaoEstoque(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("StockSKU", commandBuilder, syncTaskProvider) { }

        /// <summary>
        /// Passes only the table name, without a command builder or sync task provider.
        /// </summary>
        public PosicaoEstoque() : base("StockSKU") { }



        /// <summary>
        /// The nolock table hint lets this read run without waiting on locks held by other
        /// sessions, so it may see uncommitted rows. The view's dotted column names are the keys
        /// that ConvertData and QueryAll use.
        /// </summary>
        protected override string GetQuery()
        {
            return @"
                select * 
                    from [CPosicaoEstoque] a (nolock)
                ";
        }

        /// <summary>
        /// Maps each row dictionary to one entity, so an empty input gives an empty list.
        /// Estoque.Produto and Estoque.Variante are filled from the same SKU.Produto and
        /// SKU.Variante columns as SKU's own Produto and Variante. They are separate objects
        /// holding equal values. Estoque.Filial gets only its Empresa and CodigoLoja, not an ID.
        /// </summary>
        protected override List<ralmelio.entities.PosicaoEstoque> ConvertData(List<Dictionary<string, object>> data)
        {
            var ret = data.Select(item => new ralmelio.entities.PosicaoEstoque()
            {
                ID = item.GetValue("ID").ToGuid(),
                Estoque = new ralmelio.entities.Estoque()
                {
                    ID = item.GetValue("Estoque.ID").ToGuid(),
                    Filial = new ralmelio.entities.Filial()
                    {
                        Empresa = new ralmelio.entities.Empresa()
                        {
                            ID = item.GetValue("Estoque.Filial.Empresa.ID").ToGuid(),
                            Codigo = item.GetValue("Estoque.Filial.Empresa.Codigo").ToString(),
                            Nome = item.GetValue("Estoque.Filial.Empresa.Nome").ToString(),
                            CNPJ = item.GetValue("Estoque.Filial.Empresa.CNPJ").ToString(),
                        },
                        CodigoLoja = item.GetValue("Estoque.Filial.CodigoLoja").ToString(),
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
                } ,
                SKU = new ralmelio.entities.SKU()
                {
                    ID = item.GetValue("SKU.ID").ToGuid(),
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
                    },
                    Posicao = new ralmelio.entities.Posicao()
                    {
                        ID = item.GetValue("SKU.Posicao.ID").ToGuid(),
                        Codigo = item.GetValue("SKU.Posicao.Codigo").ToString(),
                        Nome = item.GetValue("SKU.Posicao.Nome").ToString()
                    }
                },
                Quantidade = item.GetValue("Quantidade").ToDoubleNullable(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTimeNullable(),
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTimeNullable()
            }).ToList();

            return ret;
        }

        /// <summary>
        /// Each condition is appended with a leading " and ". The filter parts are independent and
        /// all combine with AND. Example: if filtro sets only ID, and filtroDe sets Quantidade 5,
        /// cond becomes " and [ID] = '...' and [Quantidade] &gt;= '5'".
        /// </summary>
        private string QueryAll(ralmelio.entities.PosicaoEstoque filtro, ralmelio.entities.PosicaoEstoque filtroDe, ralmelio.entities.PosicaoEstoque filtroAte, List<ralmelio.entities.PosicaoEstoque> filtroEm)
        {
            // Starts from the unfiltered query text. If no condition is added, this text is
            // returned unchanged.
            var sqlExpression = Query;
            var cond = string.Empty;

            // A null filtro skips all equality and like matches. Within it, a null nested object
            // skips every field below it. A field without a value adds nothing.
            if (filtro != null)
            {
                // Guid values are formatted straight into a quoted literal and compared with
                // equality.
                if (filtro.ID.ToHasValue())
                    cond += string.Format(" and [ID] = '{0}'", filtro.ID);

                if (filtro.Estoque != null)
                {
                    if (filtro.Estoque.ID.ToHasValue())
                        cond += string.Format(" and [Estoque.ID] = '{0}'", filtro.Estoque.ID);

                    if (filtro.Estoque.Filial != null)
                    {
                        // Code fields use like with ToSqlString(true) and no wildcard added here.
                        // Name fields use ToSqlSearchKey instead, and CNPJ below appends % so it
                        // matches by prefix.
                        if (filtro.Estoque.Filial.CodigoLoja.ToHasValue())
                            cond += " and [Estoque.Filial.CodigoLoja] like '" + filtro.Estoque.Filial.CodigoLoja.ToSqlString(true) + "'";

                        if (filtro.Estoque.Filial.Empresa != null)
                        {
                            if (filtro.Estoque.Filial.Empresa.ID.ToHasValue())
                                cond += " and [Estoque.Filial.Empresa.ID] = '" + ((object)filtro.Estoque.Filial.Empresa.ID).ToSqlString() + "'";

                            if (filtro.Estoque.Filial.Empresa.Codigo.ToHasValue())
                                cond += " and [Estoque.Filial.Empresa.Codigo] like '" + filtro.Estoque.Filial.Empresa.Codigo.ToSqlString(true) + "'";

                            if (filtro.Estoque.Filial.Empresa.Nome.ToHasValue())
                                cond += " and [Estoque.Filial.Empresa.Nome] like '" + filtro.Estoque.Filial.Empresa.Nome.ToSqlSearchKey() + "'";

                            if (filtro.Estoque.Filial.Empresa.CNPJ.ToHasValue())
                                cond += " and [Estoque.Filial.Empresa.CNPJ] like '" + filtro.Estoque.Filial.Empresa.CNPJ.ToSqlString(true) + "%'";
                        }
                    }
                }

                // filtro.SKU.ID itself is not filtered here. Only its Produto, Variante and
                // Posicao branches are. The Tipo, Colecao, Grupo, Subgrupo, Linha, Marca and Grade
                // branches filter on view columns that ConvertData never maps, so they narrow the
                // rows without showing up in the results.
                if (filtro.SKU != null)
                {
                    if (filtro.SKU.Produto != null)
                    {
                        if (filtro.SKU.Produto.ID.ToHasValue())
                            cond += string.Format(" and [SKU.Produto.ID] = '{0}'", filtro.SKU.Produto.ID);

                        if (filtro.SKU.Produto.Codigo.ToHasValue())
                            cond += " and [SKU.Produto.Codigo] like '" + filtro.SKU.Produto.Codigo.ToSqlString(true) + "'";

                        if (filtro.SKU.Produto.Nome.ToHasValue())
                            cond += " and [SKU.Produto.Nome] like '" + filtro.SKU.Produto.Nome.ToSqlSearchKey() + "'";

                        if (filtro.SKU.Produto.Tipo != null)
                        {
                            if (filtro.SKU.Produto.Tipo.ID.ToHasValue())
                                cond += string.Format(" and [SKU.Produto.Tipo.ID] = '{0}'", filtro.SKU.Produto.Tipo.ID);

                            if (filtro.SKU.Produto.Tipo.Codigo.ToHasValue())
                                cond += " and [SKU.Produto.Tipo.Codigo] like '" + filtro.SKU.Produto.Tipo.Codigo.ToSqlString(true) + "'";

                            if (filtro.SKU.Produto.Tipo.Nome.ToHasValue())
                                cond += " and [SKU.Produto.Tipo.Nome] like '" + filtro.SKU.Produto.Tipo.Nome.ToSqlSearchKey() + "'";
                        }

                        if (filtro.SKU.Produto.Colecao != null)
                        {
                            if (filtro.SKU.Produto.Colecao.ID.ToHasValue())
                                cond += string.Format(" and [SKU.Produto.Colecao.ID] = '{0}'", filtro.SKU.Produto.Colecao.ID);

                            if (filtro.SKU.Produto.Colecao.Codigo.ToHasValue())
                                cond += " and [SKU.Produto.Colecao.Codigo] like '" + filtro.SKU.Produto.Colecao.Codigo.ToSqlString(true) + "'";

                            if (filtro.SKU.Produto.Colecao.Nome.ToHasValue())
                                cond += " and [SKU.Produto.Colecao.Nome] like '" + filtro.SKU.Produto.Colecao.Nome.ToSqlSearchKey() + "'";
                        }

                        if (filtro.SKU.Produto.Grupo != null)
                        {
                            if (filtro.SKU.Produto.Grupo.ID.ToHasValue())
                                cond += string.Format(" and [SKU.Produto.Grupo.ID] = '{0}'", filtro.SKU.Produto.Grupo.ID);

                            if (filtro.SKU.Produto.Grupo.Codigo.ToHasValue())
                                cond += " and [SKU.Produto.Grupo.Codigo] like '" + filtro.SKU.Produto.Grupo.Codigo.ToSqlString(true) + "'";

                            if (filtro.SKU.Produto.Grupo.Nome.ToHasValue())
                                cond += " and [SKU.Produto.Grupo.Nome] like '" + filtro.SKU.Produto.Grupo.Nome.ToSqlSearchKey() + "'";
                        }

                        if (filtro.SKU.Produto.Subgrupo != null)
                        {
                            if (filtro.SKU.Produto.Subgrupo.ID.ToHasValue())
                                cond += string.Format(" and [SKU.Produto.Subgrupo.ID] = '{0}'", filtro.SKU.Produto.Subgrupo.ID);

                            if (filtro.SKU.Produto.Subgrupo.Codigo.ToHasValue())
                                cond += " and [SKU.Produto.Subgrupo.Codigo] like '" + filtro.SKU.Produto.Subgrupo.Codigo.ToSqlString(true) + "'";

                            if (filtro.SKU.Produto.Subgrupo.Nome.ToHasValue())
                                cond += " and [SKU.Produto.Subgrupo.Nome] like '" + filtro.SKU.Produto.Subgrupo.Nome.ToSqlSearchKey() + "'";
                        }

                        if (filtro.SKU.Produto.Linha != null)
                        {
                            if (filtro.SKU.Produto.Linha.ID.ToHasValue())
                                cond += string.Format(" and [SKU.Produto.Linha.ID] = '{0}'", filtro.SKU.Produto.Linha.ID);

                            if (filtro.SKU.Produto.Linha.Codigo.ToHasValue())
                                cond += " and [SKU.Produto.Linha.Codigo] like '" + filtro.SKU.Produto.Linha.Codigo.ToSqlString(true) + "'";

                            if (filtro.SKU.Produto.Linha.Nome.ToHasValue())
                                cond += " and [SKU.Produto.Linha.Nome] like '" + filtro.SKU.Produto.Linha.Nome.ToSqlSearchKey() + "'";
                        }

                        if (filtro.SKU.Produto.Marca != null)
                        {
                            if (filtro.SKU.Produto.Marca.ID.ToHasValue())
                                cond += string.Format(" and [SKU.Produto.Marca.ID] = '{0}'", filtro.SKU.Produto.Marca.ID);

                            if (filtro.SKU.Produto.Marca.Codigo.ToHasValue())
                                cond += " and [SKU.Produto.Marca.Codigo] like '" + filtro.SKU.Produto.Marca.Codigo.ToSqlString(true) + "'";

                            if (filtro.SKU.Produto.Marca.Nome.ToHasValue())
                                cond += " and [SKU.Produto.Marca.Nome] like '" + filtro.SKU.Produto.Marca.Nome.ToSqlSearchKey() + "'";
                        }

                        if (filtro.SKU.Produto.Grade != null)
                        {
                            if (filtro.SKU.Produto.Grade.ID.ToHasValue())
                                cond += string.Format(" and [SKU.Produto.Grade.ID] = '{0}'", filtro.SKU.Produto.Grade.ID);

                            if (filtro.SKU.Produto.Grade.Codigo.ToHasValue())
                                cond += " and [SKU.Produto.Grade.Codigo] like '" + filtro.SKU.Produto.Grade.Codigo.ToSqlString(true) + "'";

                            if (filtro.SKU.Produto.Grade.Nome.ToHasValue())
                                cond += " and [SKU.Produto.Grade.Nome] like '" + filtro.SKU.Produto.Grade.Nome.ToSqlSearchKey() + "'";
                        }
                    }

                    if (filtro.SKU.Variante != null)
                    {
                        if (filtro.SKU.Variante.ID.ToHasValue())
                            cond += string.Format(" and [SKU.Variante.ID] = '{0}'", filtro.SKU.Variante.ID);

                        if (filtro.SKU.Variante.Codigo.ToHasValue())
                            cond += " and [SKU.Variante.Codigo] like '" + filtro.SKU.Variante.Codigo.ToSqlString(true) + "'";

                        if (filtro.SKU.Variante.Nome.ToHasValue())
                            cond += " and [SKU.Variante.Nome] like '" + filtro.SKU.Variante.Nome.ToSqlSearchKey() + "'";
                    }

                    if (filtro.SKU.Posicao != null)
                    {
                        if (filtro.SKU.Posicao.ID.ToHasValue())
                            cond += string.Format(" and [SKU.Posicao.ID] = '{0}'", filtro.SKU.Posicao.ID);

                        if (filtro.SKU.Posicao.Codigo.ToHasValue())
                            cond += " and [SKU.Posicao.Codigo] like '" + filtro.SKU.Posicao.Codigo.ToSqlString(true) + "'";

                        if (filtro.SKU.Posicao.Nome.ToHasValue())
                            cond += " and [SKU.Posicao.Nome] like '" + filtro.SKU.Posicao.Nome.ToSqlSearchKey() + "'";
                    }
                }
            }

            // Lower bounds are inclusive (>=) and are written as quoted literals from ToSqlString.
            if (filtroDe != null)
            {
                if (filtroDe.Quantidade.HasValue)
                    cond += " and [Quantidade] >= '" + filtroDe.Quantidade.Value.ToSqlString() + "'";

                if (filtroDe.CriadoEm.HasValue)
                    cond += " and [CriadoEm] >= '" + filtroDe.CriadoEm.Value.ToSqlString() + "'";

                if (filtroDe.ModificadoEm.HasValue)
                    cond += " and [ModificadoEm] >= '" + filtroDe.ModificadoEm.Value.ToSqlString() + "'";
            }

            // Upper bounds are inclusive (<=). Used with filtroDe, they form a closed range:
            // Quantidade 10 in filtroDe and 20 in filtroAte keeps rows from 10 through 20.
            if (filtroAte != null)
            {
                if (filtroAte.Quantidade.HasValue)
                    cond += " and [Quantidade] <= '" + filtroAte.Quantidade.Value.ToSqlString() + "'";

                if (filtroAte.CriadoEm.HasValue)
                    cond += " and [CriadoEm] <= '" + filtroAte.CriadoEm.Value.ToSqlString() + "'";

                if (filtroAte.ModificadoEm.HasValue)
                    cond += " and [ModificadoEm] <= '" + filtroAte.ModificadoEm.Value.ToSqlString() + "'";
            }

            // Only the company ID of each entry is used. Entries whose ID has no value are
            // skipped. Every entry must have Estoque, Filial and Empresa set, because that chain
            // is read without null checks.
            if (filtroEm != null)
            {
                var inEmpresa = string.Join(",", filtroEm.
                    Where(a => a.Estoque.Filial.Empresa.ID.ToHasValue()).
                    Select(a => string.Format("'{0}'", a.Estoque.Filial.Empresa.ID)).
                    ToArray());

                // If the list is empty, or no entry has an ID, no IN clause is added and the list
                // does not restrict anything.
                if (inEmpresa.ToHasValue())
                    cond += " and [Estoque.Filial.Empresa.ID] in (" + inEmpresa + ")";
            }

            // Substring(5) removes the first " and " (five characters), leaving a valid where
            // clause. Wrapping the base query as the subquery "sw" lets the where clause refer to
            // the dotted alias names as ordinary columns.
            if (cond.ToHasValue())
                sqlExpression = "select * from (" + sqlExpression + ") as sw where " + cond.Substring(5);

            return sqlExpression;
        }

        /// <summary>
        /// Returns every matching row, with no sort expression and no paging passed to the reader.
        /// </summary>
        public List<ralmelio.entities.PosicaoEstoque> GetAll(ralmelio.entities.PosicaoEstoque filtro, ralmelio.entities.PosicaoEstoque filtroDe, ralmelio.entities.PosicaoEstoque filtroAte, List<ralmelio.entities.PosicaoEstoque> filtroEm)
        {
            var sqlArgs = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = base.Command.ExecuteReader(sqlArgs);
            var ret = ConvertData(data);
            return ret;
        }

        /// <summary>
        /// Paged read: skip and take are passed to ExecuteReader along with the sort. When
        /// sortExpression is empty, ToDefault supplies an order by product, variant, position and
        /// company code. A stable, fully specified order keeps pages from overlapping.
        /// </summary>
        public List<ralmelio.entities.PosicaoEstoque> GetAll(ralmelio.entities.PosicaoEstoque filtro, ralmelio.entities.PosicaoEstoque filtroDe, ralmelio.entities.PosicaoEstoque filtroAte, List<ralmelio.entities.PosicaoEstoque> filtroEm, string sortExpression, int skip, int take)
        {
            var sqlArgs = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = base.Command.ExecuteReader(sqlArgs, sortExpression.ToDefault("[SKU.Produto.Codigo], [SKU.Variante.Codigo], [SKU.Posicao.Codigo], [Estoque.Filial.Empresa.Codigo]"), skip, take);
            var ret = ConvertData(data);
            return ret;
        }

        /// <summary>
        /// Unpaged read with a sort. When no sort is given, the default is position name only.
        /// </summary>
        public List<ralmelio.entities.PosicaoEstoque> GetAll(ralmelio.entities.PosicaoEstoque filtro, ralmelio.entities.PosicaoEstoque filtroDe, ralmelio.entities.PosicaoEstoque filtroAte, List<ralmelio.entities.PosicaoEstoque> filtroEm, string sortExpression)
        {
            var sqlArgs = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = base.Command.ExecuteReader(sqlArgs, sortExpression.ToDefault("[SKU.Posicao.Nome]"));
            var ret = ConvertData(data);
            return ret;
        }

        /// <summary>
        /// Counts over the same filtered SQL by wrapping it as the subquery "sc". This keeps the
        /// count consistent with the GetAll overloads given equal filters. The scalar is converted
        /// with 0 as its fallback.
        /// </summary>
        public int Count(ralmelio.entities.PosicaoEstoque filtro, ralmelio.entities.PosicaoEstoque filtroDe, ralmelio.entities.PosicaoEstoque filtroAte, List<ralmelio.entities.PosicaoEstoque> filtroEm)
        {
            var sqlExpression = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            sqlExpression = string.Format("select count(0) from ({0}) sc", sqlExpression);

            var ret = base.Command.ExecuteScalar(sqlExpression).ToInt32(0);
            return ret;
        }

        /// <summary>
        /// The five-argument call resolves to the overload with a sortExpression string. With a
        /// null sort, the results come back ordered by [SKU.Posicao.Nome].
        /// </summary>
        public List<ralmelio.entities.PosicaoEstoque> GetAll(ralmelio.entities.PosicaoEstoque filtro)
        {
            return GetAll(filtro, null, null, null, null);
        }

        /// <summary>
        /// Applies only the template filter, then uses the paged overload and its four-column
        /// default order.
        /// </summary>
        public List<ralmelio.entities.PosicaoEstoque> GetAll(ralmelio.entities.PosicaoEstoque filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Counts rows matching only the template filter, with no bounds or company list.
        /// </summary>
        public int Count(ralmelio.entities.PosicaoEstoque filtro)
        {
            return Count(filtro, null, null, null);
        }

        /// <summary>
        /// Builds the filtered SQL and hands it, together with the expression, grouping, ordering
        /// and having-style arrays, unchanged to the inherited GroupAll that takes a query string.
        /// Each result row stays a raw dictionary rather than an entity.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(ralmelio.entities.PosicaoEstoque filtro, ralmelio.entities.PosicaoEstoque filtroDe, ralmelio.entities.PosicaoEstoque filtroAte, List<ralmelio.entities.PosicaoEstoque> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            var sqlExpression = QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var ret = GroupAll(sqlExpression, expressoes, agrupamentos, ordem, contendo);
            return ret;
        }

        /// <summary>
        /// The base step runs first, before TableName and ChangeKind are used to add this entity's
        /// table fragment. The written column names differ from the view aliases: Estoque.ID is
        /// stored as StockID, SKU.ID as SKUID and Quantidade as Qtty.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.PosicaoEstoque entity)
        {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // The null-conditional read writes a null StockID when Estoque is missing, and SKUID
            // works the same way, instead of throwing.
            table.DataQuery.AddColumnItem("StockID", entity.Estoque?.ID);
            table.DataQuery.AddColumnItem("SKUID", entity.SKU?.ID);
            table.DataQuery.AddColumnItem("Qtty", entity.Quantidade);
            // Dates are passed as strings from ToSqlString, while Quantidade is passed as its
            // nullable value.
            table.DataQuery.AddColumnItem("CreatedOn", entity.CriadoEm.ToSqlString());
            table.DataQuery.AddColumnItem("ModifiedOn", entity.ModificadoEm.ToSqlString());

            // The where item matches the row by ID, so the save targets the single record with
            // this entity's key.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
