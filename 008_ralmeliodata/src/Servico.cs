using System;
using System.Collections.Generic;
using System.Linq;
using static ralmelio.data.Classe;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for services, built on BaseObject with Default.Servico.
    /// </summary>
    public class Servico : BaseObject<entities.Servico>
    {
        #region Propriedades
        public Servico(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Default.Servico)
        {

        }

        public Servico() : base(Default.Servico)
        {

        }
        #endregion

        #region Métodos
        /// <summary>
        /// The join limits rows to the IDs that dbo.GetItem returns for the current Credentials.
        /// Every query and count built from here inherits that limit.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"select a.*
                        from [CServico] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<entities.Servico> ConvertData(List<Dictionary<string, object>> data)
        {
            var query = data.Select(item => new entities.Servico
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() }
            });

            return query.ToList();
        }

        private static string EscapeSql(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// The search keys and the filter fields are joined with and. A null or blank value adds no
        /// condition.
        /// </summary>
        public string QueryAll(string chaves, entities.Servico filtro)
        {
            var query = Query;
            var where = string.Empty;

            // isnull stops a null Descricao from making the whole concatenation null, which would
            // drop the row from the search.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += " and (Codigo + Nome + isnull(Descricao, '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                if (filtro.ID != Guid.Empty)
                    where += string.Format(" and ID = '{0}'", filtro.ID);

                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += " and Codigo = '" + EscapeSql(filtro.Codigo) + "'";

                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += " and Nome like '" + EscapeSql(filtro.Nome) + "%'";

                if (!string.IsNullOrWhiteSpace(filtro.Descricao))
                    where += " and Descricao like '" + EscapeSql(filtro.Descricao) + "%'";

                if (!string.IsNullOrWhiteSpace(filtro.ChaveExterna))
                    where += " and ChaveExterna = '" + EscapeSql(filtro.ChaveExterna) + "'";

                // A bool formats as True or False, and SQL Server converts these strings to bit 1
                // or 0.
                if (filtro.Ativo.HasValue)
                    where += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);
            }

            if (!string.IsNullOrWhiteSpace(where))
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        /// <summary>
        /// ModificadoEm desc is the same default sort, newest change first, used by the filtered
        /// GetAll below.
        /// </summary>
        public override List<entities.Servico> GetAll(string sortExpression, int skip, int take)
        {
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.Servico> GetAll(string chaves, entities.Servico filtro)
        {
            var query = QueryAll(chaves, filtro);

            var data = Command.ExecuteReader(query);
            var servicos = ConvertData(data);

            return servicos;
        }

        public List<entities.Servico> GetAll(string chaves, entities.Servico filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var servicos = ConvertData(data);

            return servicos;
        }

        public int Count(string chaves, entities.Servico filtro)
        {
            var query = QueryAll(chaves, filtro);
            query = "select count(0) from (" + query + ") sc";

            var cont = Command.ExecuteScalar(query).ToInt32();

            return cont;
        }

        /// <summary>
        /// Only ID is written and matched. The change kind comes from ChangeKind instead of being
        /// fixed to Update.
        /// </summary>
        public override void BuildSaveCommand(entities.Servico entity)
        {
            base.BuildSaveCommand(entity);

            var tableFragment = CommandBuilder
                .AddTableFragment(TableName, ChangeKind);

            tableFragment.DataQuery
                .AddColumnItem("ID", entity.ID, isPrimaryKey: true)
                .AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
        #endregion
    }
}
