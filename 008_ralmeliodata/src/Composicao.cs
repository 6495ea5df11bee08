using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    public class Composicao : BaseObject<ralmelio.entities.Composicao>
    {
        public Composicao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.Composicao) { }

        public Composicao()
            : base(ralmelio.data.Classe.Default.Composicao) { }

        /// <summary>
        /// Only rows whose ID is returned by dbo.GetItem for the current Credentials are visible.
        /// That value is embedded in the SQL text as a literal.
        /// </summary>
        protected override string GetQuery()
        {
            var query = $@"
                select a.*
                    from [CComposicao] a 
                        join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                ";

            return query;
        }

        /// <summary>
        /// The creator and modifier users carry only their ID. The result rows must contain the
        /// dotted column names "CriadoPor.ID" and "ModificadoPor.ID".
        /// </summary>
        protected override List<ralmelio.entities.Composicao> ConvertData(List<Dictionary<string, object>> data)
        {
            var convert = data.Select(item => new ralmelio.entities.Composicao()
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
            });

            return convert.ToList();
        }

        public string QueryAll(string chaves, bool? ativo)
        {
            string fonte = Query;
            string where = string.Empty;

            // coalesce stops a null Descricao from making the whole concatenation null, which
            // would drop the row from every key search.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome + coalesce(Descricao, '') like '{0}')", chaves.ToSqlSearchKey().Replace("'", "''"));

            // A nullable bool formats as 'True' or 'False'.
            if (ativo.HasValue)
                where += string.Format(" and Ativo = '{0}'", ativo);

            // Every condition starts with " and " (5 characters), so Substring(5) removes only the
            // first one. For example, " and Ativo = 'True'" becomes "Ativo = 'True'". Wrapping the
            // query as a subquery lets the filters use its column names.
            if (!string.IsNullOrWhiteSpace(where))
                fonte = string.Format("select * from ({0}) as sw where {1}", fonte, where.Substring(5));

            return fonte;
        }

        public List<ralmelio.entities.Composicao> GetAll(string chaves, bool? ativo)
        {
            string query = QueryAll(chaves, ativo);

            List<Dictionary<string, object>> queryResult = Command.ExecuteReader(query);

            List<ralmelio.entities.Composicao> convert = ConvertData(queryResult);

            return convert;
        }

        public List<ralmelio.entities.Composicao> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
        {
            string query = QueryAll(chaves, ativo);

            // Without a sort expression, the most recently modified rows come first.
            List<Dictionary<string, object>> queryResult = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            List<ralmelio.entities.Composicao> convert = ConvertData(queryResult);

            return convert;
        }

        public int Count(string chaves, bool? ativo)
        {
            // Count wraps the same filtered query, so it agrees with GetAll for the same
            // arguments.
            string query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, ativo));

            int result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        public override void BuildSaveCommand(ralmelio.entities.Composicao entity)
        {
            base.BuildSaveCommand(entity);

            // base.BuildSaveCommand runs before this fragment is added. Only ID is written, and
            // the where item on ID targets the same row for updates and deletes.
            TableCommandFragmentGenerator sql = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            sql.DataQuery.AddColumnItem("ID", entity.ID, true);

            sql.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
