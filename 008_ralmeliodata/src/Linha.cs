using ralmelio.entities;
using System.Collections.Generic;
using System.Linq;
using Classe = ralmelio.data.Classe.Default;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for lines. Every read starts from the query built by GetQuery, so all filters
    /// below narrow that result.
    /// </summary>
    public class Linha : BaseObject<entities.Linha>
    {
        public Linha(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(
                  commandBuilder: commandBuilder,
                  syncTaskProvider: syncTaskProvider,
                  classe: data.Classe.Default.Linha)
        {
        }

        public Linha()
            : base(data.Classe.Default.Linha)
        {
        }

        protected override string GetQuery()
        {
            // Returns only rows whose ID comes back from dbo.GetItem for the current Credentials.
            // Credentials is written inside the quoted literal.
            string query = string.Format
            (
                @"
                select a.*
                    from [CLinha] a 
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ",
                Credentials
            );

            return query;
        }

        protected override List<entities.Linha> ConvertData(List<Dictionary<string, object>> data)
        {
            // Each row must have every key read here, including dotted ones such as
            // "CriadoPor.ID". A missing key makes the Dictionary indexer throw
            // KeyNotFoundException.
            var result = data.Select(item => new entities.Linha()
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario()
                {
                    ID = item["CriadoPor.ID"].ToGuid(),
                }
                ,
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario()
                {
                    ID = item["ModificadoPor.ID"].ToGuid(),
                }
            }).ToList();

            return result;
        }

        public string QueryAll(string chaves, bool? ativo)
        {
            string query = Query;

            string where = string.Empty;

            // isnull turns each null column into '' before joining. Under SQL Server's default
            // null concatenation, one null column would otherwise make the whole string null, and
            // that row could never match.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(" and (isnull(Codigo, '') + isnull(Nome, '') + isnull(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            // ativo.Value formats as 'True' or 'False', which SQL Server converts to bit.
            if (ativo.HasValue)
                where += string.Format(" and Ativo = '{0}'", ativo.Value);

            // Every clause starts with " and " (5 characters), so Substring(5) drops the first
            // one: " and Ativo = 'True'" becomes "Ativo = 'True'". The base query is wrapped as sw
            // so the where runs on its output columns.
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        public override List<entities.Linha> GetAll(string sortExpression, int skip, int take)
        {
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.Linha> GetAll(string chaves, bool? ativo)
        {
            var query = this.QueryAll(chaves, ativo);
            var data = Command.ExecuteReader(query);
            var entidades = this.ConvertData(data);

            return entidades;
        }

        public List<entities.Linha> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(chaves, ativo);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var entidades = this.ConvertData(data);

            return entidades;
        }

        public int Count(string chaves, bool? ativo)
        {
            // SQL Server requires an alias on the derived table, hence sc.
            var query = string.Format("select count(0) from ({0}) sc", this.QueryAll(chaves, ativo));
            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        #region Save
        public override void BuildSaveCommand(entities.Linha entity)
        {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
        }
        #endregion
    }
}
