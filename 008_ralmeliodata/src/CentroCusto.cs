using ralmelio.entities;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for cost centres. Reads are limited to rows the current Credentials can see, and
    /// saves write only the ID and the main service link.
    /// </summary>
    public class CentroCusto : BaseObject<entities.CentroCusto>
    {
        public CentroCusto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.CentroCusto) { }

        public CentroCusto() : base(Classe.Default.CentroCusto) { }

        protected override string GetQuery()
        {
            // The join with dbo.GetItem keeps only cost centres whose ID it returns for the
            // current Credentials, so every query built on this one inherits that restriction.
            return $@"
                select a.*
                    from [CCentroCusto] a
                        join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                ";
        }

        protected override List<entities.CentroCusto> ConvertData(System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> data)
        {
            // The dotted keys such as "Servico.ID" must exist as column names in the query result,
            // or the lookup fails.
            var result = data.Select(item => new entities.CentroCusto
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
                Servico = new entities.Servico
                {
                    ID = item["Servico.ID"].ToGuid(),
                    Codigo = item["Servico.Codigo"].ToString(),
                    Nome = item["Servico.Nome"].ToString()
                }
            }).ToList();

            return result;
        }

        public string QueryAll(string chaves, entities.CentroCusto filtro)
        {
            var result = Query;
            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
            {
                where += $" and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Servico.Nome], '') like '{chaves.ToSqlSearchKey()}')";
            }

            if (filtro != null)
            {
                if (filtro.Ativo != null)
                {
                    where += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);
                }
            }

            // Every condition starts with " and " (5 characters), so Substring(5) turns " and
            // Ativo = 'True'" into "Ativo = 'True'".
            if (!string.IsNullOrWhiteSpace(where))
            {
                // The base query is wrapped in a derived table so filters can use its result
                // column names, such as [Servico.Nome].
                result = string.Format("select * from ({0}) as sw where {1}", result, where.Substring(5));
            }

            return result;
        }

        public List<entities.CentroCusto> GetAll(string chaves, entities.CentroCusto centroCusto)
        {
            string itemQuery = QueryAll(chaves, centroCusto);

            var data = Command.ExecuteReader(itemQuery);
            var result = ConvertData(data);

            return result;
        }

        public List<entities.CentroCusto> GetAll(string chaves, entities.CentroCusto centroCusto, string sortExpression, int skip, int take)
        {
            string itemQuery = QueryAll(chaves, centroCusto);

            // Paged reads are sorted newest change first when the caller gives no sort expression.
            var data = Command.ExecuteReader(itemQuery, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = ConvertData(data);

            return result;
        }

        public int Count(string chaves, entities.CentroCusto centroCusto)
        {
            string query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, centroCusto));

            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        public override void BuildSaveCommand(entities.CentroCusto entity)
        {
            base.BuildSaveCommand(entity);

            var tableGenerator = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            tableGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
            // A null Servico writes a null MainServiceID.
            tableGenerator.DataQuery.AddColumnItem("MainServiceID", entity.Servico?.ID);
            tableGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
