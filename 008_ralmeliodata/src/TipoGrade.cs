using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using static ralmelio.data.Classe;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for grid types: reads rows of CTipoGrade visible through dbo.GetItem and builds
    /// a save fragment keyed by ID.
    /// </summary>
    public class TipoGrade : BaseObject<entities.TipoGrade>
    {

        #region Costructors
        public TipoGrade(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Default.TipoGrade)
        {
        }

        public TipoGrade()
            : base(Default.TipoGrade)
        {
        }

        #endregion

        #region Queries

        protected override string GetQuery()
        {
            // The join with dbo.GetItem keeps only IDs returned for the current Credentials, so
            // every query built on Query is limited to them.
            return string.Format(@"select a.*
                        from [CTipoGrade] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<entities.TipoGrade> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new entities.TipoGrade()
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

        /// <summary>
        /// Both filters are optional; with neither given, the base Query is returned unchanged.
        /// </summary>
        public string QueryAll(string chaves, bool? ativo)
        {
            var result = Query;

            var append = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                append += string.Format(" and (Codigo + Nome + isnull(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            if (ativo.HasValue)
                append += string.Format(" and Ativo = '{0}'", ativo);

            // Substring(5) removes the leading " and " so the first condition follows where
            // directly, e.g. " and Ativo = 'False'" becomes "Ativo = 'False'".
            if (!string.IsNullOrWhiteSpace(append)) result = string.Format("select * from ({0}) as sw where {1}", result, append.Substring(5));

            return result;

        }

        public override List<entities.TipoGrade> GetAll(string sortExpression, int skip, int take)
        {
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.TipoGrade> GetAll(string chaves, bool? ativo)
        {
            var sql = QueryAll(chaves, ativo);

            var data = Command.ExecuteReader(sql);

            var result = ConvertData(data);

            return result;

        }

        public List<entities.TipoGrade> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(chaves, ativo);

            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var result = ConvertData(data);

            return result;

        }

        public int Count(string chaves, bool? ativo)
        {
            // Uses the same filtered query as GetAll, unpaged, so the count matches the full
            // result.
            var sql = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, ativo));

            var data = Command.ExecuteScalar(sql).ToInt32(0);

            return data;

        }

        #endregion

        #region Commands

        public override void BuildSaveCommand(entities.TipoGrade entity)
        {
            #region Validations
            base.BuildSaveCommand(entity);
            #endregion

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            table.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            // ID is both the primary key column and the where condition, so the fragment targets
            // only this record.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }


        #endregion
    }

}
