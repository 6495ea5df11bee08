namespace ralmelio.data
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using ralmelio.entities;

    /// <summary>
    /// Data access for units of measure, including the SEFAZ code list.
    /// </summary>
    public class Unidade : BaseObject<ralmelio.entities.Unidade>
    {
        public Unidade(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.Unidade) { }

        public Unidade()
            : base(ralmelio.data.Classe.Default.Unidade) { }

        protected override string GetQuery()
        {
            // Rows are limited to the IDs that dbo.GetItem returns for the current Credentials.
            return string.Format(
            @"select a.*
                        from [CUnidade] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<ralmelio.entities.Unidade> ConvertData(List<Dictionary<string, object>> data)
        {
            // The indexer throws when a column is absent from the row, so the view must return
            // every name read here.
            var ret = data.Select(item => new ralmelio.entities.Unidade
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                CodigoSEFAZ = item["CodigoSEFAZ"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new ralmelio.entities.Usuario
                {
                    ID = item["CriadoPor.ID"].ToGuid(),
                },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new ralmelio.entities.Usuario
                {
                    ID = item["ModificadoPor.ID"].ToGuid(),
                },
            });
            return ret.ToList();
        }

        public string QueryAll(string chaves, bool? ativo)
        {
            var ret = Query;
            var filter = string.Empty;
            // Descricao is wrapped in isnull because a null would make the concatenation null and
            // exclude the row from the like match. Quotes are doubled to keep the key inside the
            // literal.
            if (!string.IsNullOrWhiteSpace(chaves)) filter += string.Format(" and (Codigo + Nome + isnull(Descricao, '') like '{0}')", chaves.ToSqlSearchKey().Replace("'", "''"));
            // A bool formats as "True" or "False", giving for example " and Ativo = 'True'".
            if (ativo.HasValue) filter += string.Format(" and Ativo = '{0}'", ativo);
            // Substring(5) drops the leading " and " of the first clause.
            if (!string.IsNullOrWhiteSpace(filter)) ret = string.Format("select * from ({0}) as sw where {1}", ret, filter.Substring(5));
            return ret;
        }

        public override List<ralmelio.entities.Unidade> GetAll(string sortExpression, int skip, int take)
        {
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<ralmelio.entities.Unidade> GetAll(string chaves, bool? ativo)
        {
            var query = QueryAll(chaves, ativo);
            var data = Command.ExecuteReader(query);
            var ret = ConvertData(data);
            return ret;
        }

        public List<ralmelio.entities.Unidade> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, ativo);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var ret = ConvertData(data);
            return ret;
        }

        public int Count(string chaves, bool? ativo)
        {
            var query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, ativo));
            var ret = Command.ExecuteScalar(query).ToInt32(0);
            return ret;
        }

        public List<ralmelio.entities.Unidade> getAllUnidadeSEFAZ()
        {
            // Only Codigo is read. All other fields of the returned units keep their defaults.
            var query = string.Format("select Codigo from CUnidadeSEFAZ");
            var data = Command.ExecuteReader(query);
            var ret = data.Select(item => new ralmelio.entities.Unidade
            {
                Codigo = item["Codigo"]?.ToString(),                    
            }).ToList();
            return ret;
        }

        public override void BuildSaveCommand(ralmelio.entities.Unidade entity)
        {
            base.BuildSaveCommand(entity);
            var fragment_Unidade = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            // Besides whatever the base adds, this fragment carries only ID and CodigoSEFAZ, keyed
            // on ID.
            fragment_Unidade.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment_Unidade.DataQuery.AddColumnItem("CodigoSEFAZ", entity.CodigoSEFAZ, false);
            fragment_Unidade.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
