/*
 * Maps cash-entry types between a database table and entity objects. GetQuery supplies the base
 * select, restricted to the rows returned by dbo.GetItem for the current Credentials. QueryAll
 * wraps that select in an outer filter built from search keys and filter fields. The GetAll and
 * Count overloads all run the output of QueryAll and then ConvertData, so a page and its total
 * count apply the same filter. BuildSaveCommand adds an update fragment keyed by ID to the shared
 * command builder.
 */
using ralmelio.entities;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class TipoLancamentoCaixa : BaseObject<entities.TipoLancamentoCaixa>
    {
        public TipoLancamentoCaixa(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.TipoLancamentoCaixa)
        {

        }

        public TipoLancamentoCaixa()
            : base(Classe.Default.TipoLancamentoCaixa)
        { }

        protected override string GetQuery()
        {
            // The inner join keeps only the IDs that dbo.GetItem returns for Credentials, so every
            // query built on Query inherits this restriction.
            return string.Format(@"select a.*
                        from [CTIPOLANCAMENTOCAIXA] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<entities.TipoLancamentoCaixa> ConvertData(List<Dictionary<string, object>> data)
        {
            // Audit users are built with only their ID set; no other user fields are loaded.
            var retorno = data.Select(item => new entities.TipoLancamentoCaixa
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() },

                ChaveExterna = item["ChaveExterna"].ToString(),
                TipoMovimentacao = item["TipoMovimentacao"].ToEnum(default(IndicadorTipoMovimentacao))
            }).ToList();

            return retorno;
        }

        public string QueryAll(string chaves, entities.TipoLancamentoCaixa filtro)
        {
            string query = Query;

            // Filtro de caixa de pesquisa
            string where = string.Empty;
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome + coalesce([Descricao], '') like '{0}')", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                // Codigo is a prefix match; doubling single quotes keeps the value inside the SQL
                // literal.
                if (!string.IsNullOrWhiteSpace(filtro.Codigo)) where += string.Format(" and [Codigo] like '{0}%'", filtro.Codigo.Replace("'", "''"));
                if (!string.IsNullOrWhiteSpace(filtro.Nome)) where += string.Format(" and [Nome] like '{0}'", filtro.Nome.ToSqlSearchKey());
                if (!string.IsNullOrWhiteSpace(filtro.Descricao)) where += string.Format(" and [Descricao] like '{0}'", filtro.Descricao.ToSqlSearchKey());
                // The bool is formatted as its text, so the condition reads, for example, [Ativo]
                // = 'True'.
                if (filtro.Ativo.HasValue) where += string.Format(" and [Ativo] = '{0}'", filtro.Ativo.Value);
                // The enum is compared by its integer value.
                if (filtro.TipoMovimentacao.HasValue) where += string.Format(" and [TipoMovimentacao] = '{0}'", (int)filtro.TipoMovimentacao.Value);
            }

            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        public override List<entities.TipoLancamentoCaixa> GetAll(string sortExpression, int skip, int take)
        {
            // "ModificadoEm desc" is passed as the fallback order when no sort expression is
            // given.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.TipoLancamentoCaixa> GetAll(string chaves, entities.TipoLancamentoCaixa filtro)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);
            
            var retorno = ConvertData(data);
            return retorno;
        }

        public List<entities.TipoLancamentoCaixa> GetAll(string chaves, entities.TipoLancamentoCaixa filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var retorno = ConvertData(data);
            return retorno;
        }

        public int Count(string chaves, entities.TipoLancamentoCaixa filtro)
        {
            // Wraps the same filtered query that GetAll uses, so the count matches the filtered
            // rows.
            var query = "select count(0) from ({0}) sc".Fill(QueryAll(chaves, filtro));
            var retorno = Command.ExecuteScalar(query).ToInt32();
            return retorno;
        }
        
        public override void BuildSaveCommand(entities.TipoLancamentoCaixa entity)
        {
            // The base setup runs first. The fragment below uses TableName and ChangeKind from the
            // base class.
            base.BuildSaveCommand(entity);

            // criando comando
            var table = this.CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // Colunas
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // TipoMovimentacao must have a value here, because .Value throws on an empty nullable.
            table.DataQuery.AddColumnItem("TypeCode", (int)entity.TipoMovimentacao.Value);

            // Where
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
