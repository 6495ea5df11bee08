using static ralmelio.data.Classe;
using ralmelio.entities;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Monetary indices read through CIndiceMonetario and saved together with their IndexRate rows.
    /// </summary>
    public class IndiceMonetario : BaseObject<ralmelio.entities.IndiceMonetario>
    {
        public IndiceMonetario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Default.IndiceMonetario)
        {
            // Passes this instance's CommandBuilder and SyncTaskProvider, so value commands are
            // built with the same builder as the index.
            ValorIndiceMonetario = new ValorIndiceMonetario(CommandBuilder, SyncTaskProvider);
        }
        public IndiceMonetario()
            : base(Default.IndiceMonetario)
        {
            ValorIndiceMonetario = new ValorIndiceMonetario(CommandBuilder, SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            // The join limits rows to IDs that dbo.GetItem returns for the current Credentials.
            // nolock reads without shared locks and can return uncommitted rows.
            return string.Format(@"
                select a.*
                    from [CIndiceMonetario] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<ralmelio.entities.IndiceMonetario> ConvertData(List<Dictionary<string, object>> data)
        {
            var indices = data.Select(item => new ralmelio.entities.IndiceMonetario()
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
            }).ToList();

            return indices;
        }

        public string QueryAll(string chaves, ralmelio.entities.IndiceMonetario filtro)
        {
            var query = Query;
            var where = string.Empty;

            if (chaves.ToHasValue())
                where += string.Format(" and (Codigo + Nome + coalesce(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                where += BuildPartialWhereBase(filtro);
            }

            // BuildPartialWhereBase must also return clauses that begin with " and ", because the
            // first five characters are cut here.
            if (where.ToHasValue())
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }

        public virtual List<ralmelio.entities.IndiceMonetario> GetAll(string chaves, ralmelio.entities.IndiceMonetario filtro)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);
            var indices = ConvertData(data);
            return indices;
        }

        public virtual List<ralmelio.entities.IndiceMonetario> GetAll(string chaves, ralmelio.entities.IndiceMonetario filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var indices = ConvertData(data);
            return indices;
        }

        public virtual int Count(string chaves, ralmelio.entities.IndiceMonetario filtro)
        {
            var query = "select count(0) from (" + QueryAll(chaves, filtro) + ") sc";
            var cont = Command.ExecuteScalar(query).ToInt32(0);
            return cont;
        }

        /// <summary>
        /// Order is base work first, then the index row keyed by ID, then one IndexRate fragment
        /// per value.
        /// </summary>
        public override void BuildSaveCommand(entities.IndiceMonetario entity)
        {
            base.BuildSaveCommand(entity);

            var tableGenerator = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            tableGenerator.DataQuery.AddColumnItem($"ID", entity.ID, isPrimaryKey: true);
            tableGenerator.DataQuery.AddWhereItem(new PairColumnValue($"ID", entity.ID));

            // Valores must not be null, because foreach throws on it. An empty list writes only
            // the index row.
            foreach (ralmelio.entities.ValorIndiceMonetario indicador in entity.Valores)
            {

                // Each value gets its own change kind, decided per row rather than taken from the
                // parent.
                var changeKind = GetChangeKindFor("IndexRate", indicador);
                var valueTableGenerator = CommandBuilder.AddTableFragment("IndexRate", changeKind);
                valueTableGenerator.DataQuery.AddColumnItem($"ID", indicador.ID, isPrimaryKey: true);
                valueTableGenerator.DataQuery.AddColumnItem("IndexID", entity.ID);
                valueTableGenerator.DataQuery.AddColumnItem("Date", indicador.Data);
                valueTableGenerator.DataQuery.AddColumnItem("Value", indicador.Valor);

                valueTableGenerator.DataQuery.AddWhereItem(new PairColumnValue($"ID", indicador.ID));
            }
        }

        public override void BuildDeleteCommand(ralmelio.entities.IndiceMonetario entity)
        {
            // Rates are queued before the base delete, so the child rows are removed ahead of the
            // index row that IndexID points to.
            CommandBuilder.AddConstantFragment(string.Format("delete [IndexRate] where [IndexID] = '{0}'", entity.ID));

            base.BuildDeleteCommand(entity);
        }

        public ValorIndiceMonetario ValorIndiceMonetario { get; set; }
    }
}
