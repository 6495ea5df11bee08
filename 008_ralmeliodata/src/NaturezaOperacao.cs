using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class NaturezaOperacao : BaseObject<ralmelio.entities.NaturezaOperacao>
    {
        public NaturezaOperacao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.NaturezaOperacao) { }

        public NaturezaOperacao()
            : base(ralmelio.data.Classe.Default.NaturezaOperacao) { }

        /// <summary>
        /// Visibility is limited by dbo.GetItem for the current Credentials, as in the other entity
        /// queries.
        /// </summary>
        protected override string GetQuery()
        {
            var query = $@"
                select a.*
                    from [CNaturezaOperacao] a 
                        join dbo.GetItem('{Credentials}') b on a.ID = b.ID
                ";

            return query;
        }

        /// <summary>
        /// Missing or unconvertible values for Mercado and TipoMovimentacao fall back to Interno
        /// and the enum default respectively. IndicaDentroEstado stays nullable.
        /// </summary>
        protected override List<ralmelio.entities.NaturezaOperacao> ConvertData(List<Dictionary<string, object>> data)
        {
            var convert = data.Select(item => new ralmelio.entities.NaturezaOperacao
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo")?.ToString(),
                Nome = item.GetValue("Nome")?.ToString(),
                Descricao = item.GetValue("Descricao")?.ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                GrupoFiscalOperacao = new ralmelio.entities.GrupoFiscalOperacao
                {
                    ID = item.GetValue("GrupoFiscalOperacao.ID").ToGuid(),
                    Codigo = item.GetValue("GrupoFiscalOperacao.Codigo")?.ToString(),
                    Nome = item.GetValue("GrupoFiscalOperacao.Nome")?.ToString(),
                    TipoMovimentacao = item.GetValue("GrupoFiscalOperacao.TipoMovimentacao").ToEnum<ralmelio.entities.IndicadorTipoMovimentacao>(default(ralmelio.entities.IndicadorTipoMovimentacao)),
                    IndicadorOperacao = item.GetValue("GrupoFiscalOperacao.IndicadorOperacao").ToEnum<ralmelio.entities.IndicadorOperacao>()
                },
                Mercado = item.GetValue("Mercado").ToEnum<ralmelio.entities.Mercado>(ralmelio.entities.Mercado.Interno),
                Loja = new ralmelio.entities.NaturezaOperacaoLoja
                {
                    Codigo = item.GetValue("Loja.CodigoAutoReferencia").ToString(),
                    IndicaDentroEstado = item.GetValue("Loja.IndicaDentroEstado").ToBooleanNullable()
                }
            });

            return convert.ToList();
        }

        public string QueryAll(string chaves, ralmelio.entities.NaturezaOperacao filtro)
        {
            string fonte = Query;
            string where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome + Descricao like '{0}')", chaves.ToSqlSearchKey().Replace("'", "''"));

            // A null filtro leaves only the key search, or no filter at all.
            if (filtro != null)
            {
                if (filtro.Ativo.HasValue)
                    where += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);

                if (filtro.GrupoFiscalOperacao != null && filtro.GrupoFiscalOperacao.TipoMovimentacao.HasValue)
                    where += string.Format(" and [GrupoFiscalOperacao.TipoMovimentacao] = '{0}'", (int)filtro.GrupoFiscalOperacao.TipoMovimentacao.Value);

                if (filtro.Mercado.HasValue)
                    where += string.Format(" and [Mercado] = '{0}'", (int)filtro.Mercado.Value);
            }

            // Substring(5) strips the leading " and " of the first condition only.
            if (!string.IsNullOrWhiteSpace(where))
                fonte = string.Format("select * from ({0}) as sw where {1}", fonte, where.Substring(5));

            return fonte;
        }

        public override List<ralmelio.entities.NaturezaOperacao> GetAll(string sortExpression, int skip, int take)
        {
            // Without a sort expression, rows are ordered by Codigo. The filtered overloads use
            // the same default.
            return base.GetAll(sortExpression.ToDefault("Codigo"), skip, take);
        }

        public List<ralmelio.entities.NaturezaOperacao> GetAll(string chaves, ralmelio.entities.NaturezaOperacao filtro)
        {
            string query = QueryAll(chaves, filtro);

            List<Dictionary<string, object>> queryResult = Command.ExecuteReader(query);

            List<ralmelio.entities.NaturezaOperacao> convert = ConvertData(queryResult);

            return convert;
        }

        public List<ralmelio.entities.NaturezaOperacao> GetAll(string chaves, ralmelio.entities.NaturezaOperacao filtro, string sortExpression, int skip, int take)
        {
            string query = QueryAll(chaves, filtro);

            List<Dictionary<string, object>> queryResult = Command.ExecuteReader(query, sortExpression.ToDefault("Codigo"), skip, take);

            List<ralmelio.entities.NaturezaOperacao> convert = ConvertData(queryResult);

            return convert;
        }

        public int Count(string chaves, ralmelio.entities.NaturezaOperacao filtro)
        {
            // Counts over the same filtered query as GetAll, so paging totals match.
            string query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, filtro));

            int result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        public override void BuildSaveCommand(ralmelio.entities.NaturezaOperacao entity)
        {
            base.BuildSaveCommand(entity);

            TableCommandFragmentGenerator sql = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            sql.DataQuery.AddColumnItem("ID", entity.ID, true);
            // A missing GrupoFiscalOperacao or Loja writes null into the related column instead of
            // throwing.
            sql.DataQuery.AddColumnItem("TaxOperationTypeID", entity.GrupoFiscalOperacao?.ID);
            // An absent Mercado is stored as 1.
            sql.DataQuery.AddColumnItem("MarketCode", !entity.Mercado.HasValue ? 1 : (int)entity.Mercado.Value);
            sql.DataQuery.AddColumnItem("SelfReferenceCode", entity.Loja?.Codigo);
            // A missing Loja or an unset flag is written as false, so a null read back cannot
            // round-trip.
            sql.DataQuery.AddColumnItem("InState", (entity.Loja?.IndicaDentroEstado).GetValueOrDefault());

            sql.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
