using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
     /// <summary>
     /// Data access for banks. Reads go through the GetQuery text and writes through the shared
     /// SQLCommandBuilder, and each bank's portfolios are handled by the CarteiraCobranca member.
     /// </summary>
     public class Banco : BaseObject<ralmelio.entities.Banco>
    {
        public Banco(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
          : base(commandBuilder, syncTaskProvider, Classe.Default.Banco)
        {
            // The portfolio helper gets this instance's CommandBuilder and SyncTaskProvider, so
            // its fragments land in the same builder as the bank's own.
            CarteiraCobranca = new CarteiraCobranca(CommandBuilder, SyncTaskProvider);
        }

        public Banco()
            : base(Classe.Default.Banco)
        {
            CarteiraCobranca = new CarteiraCobranca(CommandBuilder, SyncTaskProvider);
        }

        #region Public Methods

        /// <summary>
        /// The join with dbo.GetItem keeps only the rows whose ID that function returns for the
        /// current Credentials.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"
                select a.*
                    from [CBanco] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<ralmelio.entities.Banco> ConvertData(List<Dictionary<string, object>> data)
        {
            var result = data.Select(item => new ralmelio.entities.Banco
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"] != null ? item["Codigo"].ToString() : null,
                Nome = item["Nome"] != null ? item["Nome"].ToString() : null,
                Descricao = item["Descricao"] != null ? item["Descricao"].ToString() : null,
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new ralmelio.entities.Usuario
                {
                    ID = item["CriadoPor.ID"].ToGuid()
                },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new ralmelio.entities.Usuario
                {
                    ID = item["ModificadoPor.ID"].ToGuid()
                },
                ChaveExterna = item["ChaveExterna"].ToString(),
                Tipo = item["Tipo"].ToEnum<ralmelio.entities.BancoTipo>()
            }).ToList();

            return result;
        }

        public string QueryAll(string chaves, ralmelio.entities.Banco filtro)
        {
            var query = Query;
            string where = string.Empty;

            // Matches the search key against Codigo, Nome and Descricao joined into one string.
            // Descricao is coalesced because in SQL a null operand makes the whole concatenation
            // null, and the row could then never match.
            if (chaves.ToHasValue())
                where += string.Format(" and (Codigo + Nome + coalesce(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                where += base.BuildPartialWhereBase(filtro);

                if (filtro.Tipo != null)
                    where += string.Format(" and Tipo = {0}", (int)filtro.Tipo.Value);
            }

            // Every fragment starts with " and " (5 characters), and Substring(5) strips the first
            // one. For example, " and Tipo = 2" becomes "Tipo = 2". New fragments must keep that
            // exact prefix. The filter wraps the query as sw so it can refer to the query's output
            // columns.
            if (where.ToHasValue())
                query = "select * from (" + query + ") as sw where " + where.Substring(5);

            return query;
        }
        public virtual List<ralmelio.entities.Banco> GetAll(string chaves, ralmelio.entities.Banco filtro)
        {
            var sql = QueryAll(chaves, filtro);

            List<Dictionary<string, object>> data = Command.ExecuteReader(sql);

            List<ralmelio.entities.Banco> model = ConvertData(data);

            return model;
        }
        /// <summary>
        /// When sortExpression is empty, ToDefault supplies "ModificadoEm desc" as the sort order
        /// for paging.
        /// </summary>
        public virtual List<ralmelio.entities.Banco> GetAll(string chaves, ralmelio.entities.Banco filtro, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(chaves, filtro);

            List<Dictionary<string, object>> data = Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            List<ralmelio.entities.Banco> model = ConvertData(data);

            return model;
        }
        /// <summary>
        /// Counts the same filtered query that GetAll runs, so totals match the paged results.
        /// </summary>
        public virtual int Count(string chaves, ralmelio.entities.Banco filtro)
        {
            string query = "select count(0) from (" + QueryAll(chaves, filtro) + ") sc";

            int result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }
        #endregion

        public override ralmelio.entities.Banco Save(ralmelio.entities.Banco item)
        {
            return base.Save(item);
        }
        public override void BuildSaveCommand(ralmelio.entities.Banco entity)
        {
            base.BuildSaveCommand(entity);

            var tableItemCommand = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            tableItemCommand.DataQuery.AddColumnItem("ID", entity.ID, true);
            // TypeCode is written only on insert, so a later change to Tipo is not saved by this
            // command.
            if (entity.Tipo != null && ChangeKind == ralmelio.entities.ChangeKind.Insert) tableItemCommand.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo);
            tableItemCommand.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null Carteiras is treated as empty. Portfolio fragments are added after the bank's
            // own fragment.
            foreach (var syncItem in entity.Carteiras ?? new List<ralmelio.entities.CarteiraCobranca>())
                this.CarteiraCobranca.BuildSaveCommand(syncItem);
        }
        public override void BuildDeleteCommand(ralmelio.entities.Banco entity)
        {
            // The portfolio rows that refer to this bank are queued before the base delete of the
            // bank itself.
            CommandBuilder.AddConstantFragment(string.Format("delete [BankPortfolio] where [BankID] = '{0}'", entity.ID));
            base.BuildDeleteCommand(entity);
        }

        public CarteiraCobranca CarteiraCobranca { get; set; }
    }
}
