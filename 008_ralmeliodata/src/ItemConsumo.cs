using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for consumption items. Reads go through the CItemConsumo view, limited to the
    /// IDs that dbo.GetItem returns for the current credentials. Writes go through the command
    /// builder.
    /// </summary>
    public class ItemConsumo : BaseObject<ralmelio.entities.ItemConsumo>
    {
        /// <summary>
        /// Builds on a shared command builder and sync task provider, so this save can be part of a
        /// larger command.
        /// </summary>
        public ItemConsumo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.ItemConsumo)
        {
        }

        public ItemConsumo()
            : base(ralmelio.data.Classe.Default.ItemConsumo)
        {
        }

        /// <summary>
        /// The credentials are put into the SQL text, so each credential set gives a different
        /// query string.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"select a.*
                        from [CItemConsumo] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", this.Credentials);
        }

        /// <summary>
        /// The creator and the modifier are filled with their ID only; their other user fields stay
        /// unset.
        /// </summary>
        protected override List<ralmelio.entities.ItemConsumo> ConvertData(List<Dictionary<string, object>> data)
        {
            var entities = data.Select(item => new ralmelio.entities.ItemConsumo
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new ralmelio.entities.Usuario() { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new ralmelio.entities.Usuario() { ID = item["ModificadoPor.ID"].ToGuid() }
            }).ToList();
            return entities;
        }

        /// <summary>
        /// Builds the filter SQL. Each condition is added as " and ..." and the first prefix is
        /// removed at the end. With no key and no filter values, the base query is returned
        /// unchanged.
        /// </summary>
        public string QueryAll(string chaves, ralmelio.entities.ItemConsumo filtro)
        {
            var query = this.Query;

            var where = string.Empty;

            // The search key is matched against Codigo, Nome and Descricao joined into one string,
            // so a match can run across field boundaries.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += @" and (Codigo + Nome + Descricao like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                // Guid.Empty and blank strings mean "no filter" for that field, so an empty filter
                // object matches every visible row.
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and ID = '{0}'", filtro.ID);
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += " and Codigo = '" + filtro.Codigo.Replace("'", "''") + "'";
                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += " and Nome like '" + filtro.Nome.Replace("'", "''") + "%'";
                if (!string.IsNullOrWhiteSpace(filtro.Descricao))
                    where += " and Descricao like '" + filtro.Descricao.Replace("'", "''") + "%'";
                if (!string.IsNullOrWhiteSpace(filtro.ChaveExterna))
                    where += " and ChaveExterna = '" + filtro.ChaveExterna.Replace("'", "''") + "'";
                if (filtro.Ativo.HasValue)
                    where += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);
                // Nested filter objects are checked for null before use. A null Unidade or Fisco,
                // or a null Fisco part, adds no condition.
                if (filtro.Unidade != null)
                {
                    if (filtro.Unidade.ID != Guid.Empty)
                        where += string.Format(" and [Unidade.ID] = '{0}'", filtro.Unidade.ID);
                    if (!string.IsNullOrWhiteSpace(filtro.Unidade.Codigo))
                        where += " and [Unidade.Codigo] = '" + filtro.Unidade.Codigo.Replace("'", "''") + "'";
                    if (!string.IsNullOrWhiteSpace(filtro.Unidade.Nome))
                        where += " and [Unidade.Nome] like '" + filtro.Unidade.Nome.Replace("'", "''") + "%'";
                }
                if (filtro.Fisco != null)
                {
                    if (filtro.Fisco.NCM != null)
                    {
                        if (filtro.Fisco.NCM.ID != Guid.Empty)
                            where += string.Format(" and [Fisco.NCM.ID] = '{0}'", filtro.Fisco.NCM.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.NCM.Codigo))
                            where += " and [Fisco.NCM.Codigo] = '" + filtro.Fisco.NCM.Codigo.Replace("'", "''") + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.NCM.Nome))
                            where += " and [Fisco.NCM.Nome] like '" + filtro.Fisco.NCM.Nome.Replace("'", "''") + "%'";
                    }
                    if (filtro.Fisco.OrigemTributo != null)
                    {
                        if (filtro.Fisco.OrigemTributo.ID != Guid.Empty)
                            where += string.Format(" and [Fisco.OrigemTributo.ID] = '{0}'", filtro.Fisco.OrigemTributo.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.OrigemTributo.Codigo))
                            where += " and [Fisco.OrigemTributo.Codigo] = '" + filtro.Fisco.OrigemTributo.Codigo.Replace("'", "''") + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.OrigemTributo.Nome))
                            where += " and [Fisco.OrigemTributo.Nome] like '" + filtro.Fisco.OrigemTributo.Nome.Replace("'", "''") + "%'";
                    }
                    if (filtro.Fisco.SituacaoTributaria != null)
                    {
                        if (filtro.Fisco.SituacaoTributaria.ID != Guid.Empty)
                            where += string.Format(" and [Fisco.SituacaoTributaria.ID] = '{0}'", filtro.Fisco.SituacaoTributaria.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SituacaoTributaria.Codigo))
                            where += " and [Fisco.SituacaoTributaria.Codigo] = '" + filtro.Fisco.SituacaoTributaria.Codigo.Replace("'", "''") + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SituacaoTributaria.Nome))
                            where += " and [Fisco.SituacaoTributaria.Nome] like '" + filtro.Fisco.SituacaoTributaria.Nome.Replace("'", "''") + "%'";
                    }
                    if (filtro.Fisco.SubstituicaoTributaria != null)
                    {
                        if (filtro.Fisco.SubstituicaoTributaria.ID != Guid.Empty)
                            where += string.Format(" and [Fisco.SubstituicaoTributaria.ID] = '{0}'", filtro.Fisco.SubstituicaoTributaria.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SubstituicaoTributaria.Codigo))
                            where += " and [Fisco.SubstituicaoTributaria.Codigo] = '" + filtro.Fisco.SubstituicaoTributaria.Codigo.Replace("'", "''") + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SubstituicaoTributaria.Nome))
                            where += " and [Fisco.SubstituicaoTributaria.Nome] like '" + filtro.Fisco.SubstituicaoTributaria.Nome.Replace("'", "''") + "%'";
                    }
                    if (filtro.Fisco.GrupoFiscalProduto != null)
                    {
                        if (filtro.Fisco.GrupoFiscalProduto.ID != Guid.Empty)
                            where += string.Format(" and [Fisco.GrupoFiscalProduto.ID] = '{0}'", filtro.Fisco.GrupoFiscalProduto.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoFiscalProduto.Codigo))
                            where += " and [Fisco.GrupoFiscalProduto.Codigo] = '" + filtro.Fisco.GrupoFiscalProduto.Codigo.Replace("'", "''") + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoFiscalProduto.Nome))
                            where += " and [Fisco.GrupoFiscalProduto.Nome] like '" + filtro.Fisco.GrupoFiscalProduto.Nome.Replace("'", "''") + "%'";
                    }
                    if (filtro.Fisco.GrupoComposicaoImposto != null)
                    {
                        if (filtro.Fisco.GrupoComposicaoImposto.ID != Guid.Empty)
                            where += string.Format(" and [Fisco.GrupoComposicaoImposto.ID] = '{0}'", filtro.Fisco.GrupoComposicaoImposto.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoComposicaoImposto.Codigo))
                            where += " and [Fisco.GrupoComposicaoImposto.Codigo] = '" + filtro.Fisco.GrupoComposicaoImposto.Codigo.Replace("'", "''") + "'";
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoComposicaoImposto.Nome))
                            where += " and [Fisco.GrupoComposicaoImposto.Nome] like '" + filtro.Fisco.GrupoComposicaoImposto.Nome.Replace("'", "''") + "%'";
                    }
                }
            }
            // The base query is wrapped in a subquery so the conditions can use the view's dotted
            // column names. Substring(5) drops the leading " and " (5 characters). For example "
            // and ID = 'x'" becomes "ID = 'x'".
            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + @") as sw where " + where.Substring(5);
            return query;
        }

        public override List<ralmelio.entities.ItemConsumo> GetAll(string sortExpression, int skip, int take)
        {
            // "ModificadoEm desc" is passed through ToDefault as the sort for this paged overload.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        /// <summary>
        /// No paging: this returns every row that matches the key and the filter.
        /// </summary>
        public List<ralmelio.entities.ItemConsumo> GetAll(string chaves, ralmelio.entities.ItemConsumo filtro)
        {
            var query = this.QueryAll(chaves, filtro);
            var data = this.Command.ExecuteReader(query);
            var entities = this.ConvertData(data);

            return entities;
        }

        public List<ralmelio.entities.ItemConsumo> GetAll(string chaves, ralmelio.entities.ItemConsumo filtro, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(chaves, filtro);
            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var entities = this.ConvertData(data);

            return entities;
        }

        /// <summary>
        /// Wraps the same filtered query in count(0), so the count follows the same rules as the
        /// filter.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.ItemConsumo filtro)
        {
            var query = this.QueryAll(chaves, filtro);
            query = @"select count(0) from (" + query + ") sc";
            var count = this.Command.ExecuteScalar(query).ToInt32();
            return count;
        }

        /// <summary>
        /// Saving dereferences entity.Fisco without a null check, so Fisco must be set. The Fisco
        /// parts and Unidade may be null; those columns then receive null.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.ItemConsumo entity)
        {
            base.BuildSaveCommand(entity);

            var tableCommand = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            tableCommand.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableCommand.DataQuery.AddColumnItem("UnitID", entity.Unidade?.ID);
            tableCommand.DataQuery.AddColumnItem("UnitPrice", entity.PrecoUnitario);
            // The fiscal references are stored by Codigo, except the two groups, which are stored
            // by ID.
            tableCommand.DataQuery.AddColumnItem("TaxClassificationCode", entity.Fisco.NCM?.Codigo);
            tableCommand.DataQuery.AddColumnItem("TaxOriginCode", entity.Fisco.OrigemTributo?.Codigo);
            tableCommand.DataQuery.AddColumnItem("TaxSituationCode", entity.Fisco.SituacaoTributaria?.Codigo);
            tableCommand.DataQuery.AddColumnItem("TaxSubstitutionCode", entity.Fisco.SubstituicaoTributaria?.Codigo);
            // The group IDs go through ToNullIfEmpty. The code columns are written as they are.
            tableCommand.DataQuery.AddColumnItem("TaxGroupOfProductID", entity.Fisco.GrupoFiscalProduto?.ID.ToNullIfEmpty());
            tableCommand.DataQuery.AddColumnItem("TaxCompositionGroupID", entity.Fisco.GrupoComposicaoImposto?.ID.ToNullIfEmpty());
            // The row is located by ID. The same ID is also given as the first column item.
            tableCommand.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

        }
    }
}
