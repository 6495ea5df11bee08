using ralmelio.entities;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for VarianteBasica rows from CVarianteBasica, each carrying its TipoVariante.
    /// </summary>
    public class VarianteBasica : BaseObject<entities.VarianteBasica>
    {
        public VarianteBasica(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.VarianteBasica)
        {

        }

        public VarianteBasica()
            : base(Classe.Default.VarianteBasica)
        { }

        protected override string GetQuery()
        {
            // Rows are limited to the IDs that dbo.GetItem returns for Credentials.
            return string.Format(@"select a.*
                        from [CVarianteBasica] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<entities.VarianteBasica> ConvertData(List<Dictionary<string, object>> data)
        {
            var retorno = data.Select(item => new entities.VarianteBasica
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

                Tipo = new entities.TipoVariante
                {
                    ID = item["Tipo.ID"].ToGuid(),
                    Codigo = item["Tipo.Codigo"]?.ToString(),
                    Nome = item["Tipo.Nome"]?.ToString()
                }
            }).ToList();

            return retorno;
        }

        public string QueryAll(string chaves, bool? ativo)
        {
            string query = Query;

            // Filtro de caixa de pesquisa
            string where = string.Empty;
            // The search key is matched against Codigo, Nome, Descricao and [Tipo.Nome] joined
            // into one string. The coalesce calls stop a null Descricao or Tipo name from turning
            // the concatenation null and dropping the row.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Tipo.Nome], '') like '{0}')", chaves.ToSqlSearchKey());

            // A bool? with a value formats as 'True' or 'False', which SQL Server converts to bit
            // for the comparison.
            if (ativo.HasValue) where += string.Format(" and Ativo = '{0}'", ativo);

            // Substring(5) drops the leading " and ", e.g. " and Ativo = 'True'" becomes "Ativo =
            // 'True'". The outer select is what lets [Tipo.Nome] be referenced by its view column
            // name.
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        public override List<entities.VarianteBasica> GetAll(string sortExpression, int skip, int take)
        {
            // Without a caller sort, lists are ordered by most recent modification.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.VarianteBasica> GetAll(string chaves, bool? ativo)
        {
            var query = QueryAll(chaves, ativo);
            var data = Command.ExecuteReader(query);

            var retorno = ConvertData(data);
            return retorno;
        }

        public List<entities.VarianteBasica> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, ativo);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var retorno = ConvertData(data);
            return retorno;
        }

        public int Count(string chaves, bool? ativo)
        {
            // Counts over the same filtered query as GetAll, so the total matches the unpaged
            // list.
            var query = "select count(0) from ({0}) sc".Fill(QueryAll(chaves, ativo));
            var retorno = Command.ExecuteScalar(query).ToInt32();
            return retorno;
        }

        public override void BuildSaveCommand(entities.VarianteBasica entity)
        {
            base.BuildSaveCommand(entity);

            // criando comando
            var table = this.CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // Colunas
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // A null Tipo passes a null VariantTypeID.
            table.DataQuery.AddColumnItem("VariantTypeID", entity.Tipo?.ID);

            // Where
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
