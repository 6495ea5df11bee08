using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for ContaContabil rows. It reads from the CContaContabil view and saves the
    /// account together with its Subcontas.
    /// </summary>
    public class ContaContabil : BaseObject<entities.ContaContabil>
    {
        #region Constructors

        public ContaContabil(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.ContaContabil)
        {
            // MovimentacaoConta is built on this instance's CommandBuilder and SyncTaskProvider,
            // so the fragments it adds go into the same builder as this class's fragments.
            this.MovimentacaoConta = new MovimentacaoConta(this.CommandBuilder, this.SyncTaskProvider);
        }

        public ContaContabil()
            : base(ralmelio.data.Classe.Default.ContaContabil)
        {
            this.MovimentacaoConta = new MovimentacaoConta(this.CommandBuilder, this.SyncTaskProvider);
        }

        #endregion Constructors

        protected override string GetQuery()
        {
            // The join with dbo.GetItem on Credentials limits the result to IDs returned for the
            // current credentials. With nolock, rows from uncommitted transactions can show up.
            return string.Format(@"
                select a.*
                    from [CContaContabil] a (nolock)
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<entities.ContaContabil> ConvertData(List<Dictionary<string, object>> data)
        {
            // A missing Grupo or Tipo becomes ContaComum or Credito. BuildSaveCommand writes the
            // same defaults, so an account keeps the same values after a read and a save.
            var result = data.Select(item => new entities.ContaContabil
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo")?.ToString(),
                Nome = item.GetValue("Nome")?.ToString(),
                Descricao = item.GetValue("Descricao")?.ToString(),
                Ativo = item.GetValue("Ativo").ToBoolean(),
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                Banco = new entities.Banco
                {
                    ID = item.GetValue("Banco.ID").ToGuid(),
                    Codigo = item.GetValue("Banco.Codigo").ToString(),
                    Nome = item.GetValue("Banco.Nome").ToString()
                },
                Agencia = new Agencia
                {
                    Codigo = item.GetValue("Agencia.Codigo").ToString(),
                    Nome = item.GetValue("Agencia.Nome").ToString()
                },
                ContaCorrente = item.GetValue("ContaCorrente").ToString(),
                Grupo = item.GetValue("Grupo").ToEnum(ContaContabilGrupo.ContaComum),
                Tipo = item.GetValue("Tipo").ToEnum(ContaContabilTipo.Credito),
                ContaSuperior = new entities.ContaContabil
                {
                    ID = item.GetValue("ContaSuperior.ID").ToGuid(),
                    Codigo = item.GetValue("ContaSuperior.Codigo").ToString(),
                    Nome = item.GetValue("ContaSuperior.Nome").ToString()
                }
            }).ToList();

            return result;
        }

        /// <summary>
        /// Returns SQL only and runs nothing. Each filter piece starts with " and ", and the pieces
        /// are applied on a wrapping select so the dotted aliases such as [Banco.ID] can be
        /// referenced as columns.
        /// </summary>
        public string QueryAll(string chaves, entities.ContaContabil filtro)
        {
            var query = Query;

            string whereClause = string.Empty;

            #region Filtro

            if (!string.IsNullOrWhiteSpace(chaves))
                whereClause += string.Format(" and (Codigo + Nome + coalesce(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            if (filtro != null)
            {
                whereClause += BuildPartialWhereBase(filtro);

                if (filtro.Banco != null)
                {
                    if (filtro.Banco.ID != Guid.Empty)
                        whereClause += string.Format(" and [Banco.ID] = '{0}'", filtro.Banco.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.Banco.Codigo))
                        whereClause += " and [Banco.Codigo] like '" + filtro.Banco.Codigo.ToSqlWildcard() + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Banco.Nome))
                        whereClause += " and [Banco.Nome] like '" + filtro.Banco.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.Agencia != null)
                {
                    if (!string.IsNullOrWhiteSpace(filtro.Agencia.Codigo))
                        whereClause += " and [Agencia.Codigo] like '" + filtro.Agencia.Codigo.ToSqlWildcard() + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.Agencia.Nome))
                        whereClause += " and [Agencia.Nome] like '" + filtro.Agencia.Nome.ToSqlWildcard() + "%'";
                }

                if (filtro.ContaSuperior != null)
                {
                    if (filtro.ContaSuperior.ID != Guid.Empty)
                        whereClause += string.Format(" and [ContaSuperior.ID] = '{0}'", filtro.ContaSuperior.ID);

                    if (!string.IsNullOrWhiteSpace(filtro.ContaSuperior.Codigo))
                        whereClause += " and [ContaSuperior.Codigo] like '" + filtro.ContaSuperior.Codigo.ToSqlWildcard() + "'";

                    if (!string.IsNullOrWhiteSpace(filtro.ContaSuperior.Nome))
                        whereClause += " and [ContaSuperior.Nome] like '" + filtro.ContaSuperior.Nome.ToSqlWildcard() + "%'";
                }

                if (!string.IsNullOrWhiteSpace(filtro.ContaCorrente))
                    whereClause += " and ContaCorrente = '" + filtro.ContaCorrente.Replace("'", "''") + "'";

                if (filtro.Grupo != null)
                    whereClause += string.Format(" and Grupo = '{0}'", (int)filtro.Grupo.Value);

                if (filtro.Tipo != null)
                    whereClause += string.Format(" and Tipo = '{0}'", (int)filtro.Tipo.Value);
            }

            #endregion Filtro

            if (!string.IsNullOrWhiteSpace(whereClause))
                query = "select * from (" + query + ") as sw where " + whereClause.Substring(5);

            return query;
        }

        public virtual List<entities.ContaContabil> GetAll(string chaves, entities.ContaContabil filtro)
        {
            // Ordering by Codigo is applied on an outer select around the filtered query.
            var query = "select * from (" + this.QueryAll(chaves, filtro) + ") so order by Codigo";

            var dados = Command.ExecuteReader(query);

            var result = ConvertData(dados);

            return result;
        }

        public virtual List<entities.ContaContabil> GetAll(string chaves, entities.ContaContabil filtro, string sortExpression, int skip, int take)
        {
            var query = this.QueryAll(chaves, filtro);

            // ModificadoEm desc is given as the fallback sort expression for paging.
            var dados = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var result = ConvertData(dados);

            return result;
        }

        public virtual int Count(string chaves, entities.ContaContabil filtro)
        {
            var qry = "select count(0) from (" + this.QueryAll(chaves, filtro) + ") sc";

            // A null or non-numeric scalar gives 0.
            var result = Command.ExecuteScalar(qry).ToInt32(0);

            return result;
        }

        public override entities.ContaContabil Save(entities.ContaContabil item)
        {
            return base.Save(item);
        }

        public override void BuildSaveCommand(entities.ContaContabil entity)
        {
            base.BuildSaveCommand(entity);

            // The base call builds the shared part first. This fragment then adds the
            // account-specific columns under the same ChangeKind.
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            table.DataQuery.AddColumnItem("BankAccountCode", entity.ContaCorrente);

            // When Agencia is null the agency columns are left out, so the stored values are not
            // written at all. An empty Banco or ContaSuperior ID is written as null.
            if (entity.Agencia != null)
            {
                table.DataQuery.AddColumnItem("BankAgencyCode", entity.Agencia.Codigo);
                table.DataQuery.AddColumnItem("BankAgencyName", entity.Agencia.Nome);
            }

            if (entity.Banco != null)
                table.DataQuery.AddColumnItem("BankID", entity.Banco.ID.ToNullIfEmpty());

            if (entity.ContaSuperior != null)
                table.DataQuery.AddColumnItem("ParentID", entity.ContaSuperior.ID.ToNullIfEmpty());

            table.DataQuery.AddColumnItem("GroupCode", (int)entity.Grupo.GetValueOrDefault(ContaContabilGrupo.ContaComum));

            table.DataQuery.AddColumnItem("TypeCode", (int)entity.Tipo.GetValueOrDefault(ContaContabilTipo.Credito));

            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Each subaccount is stored as an Object row plus an Account row with the same ID, and
            // its own ChangeKind is resolved independently of the parent's.
            foreach (var item in entity.Subcontas)
            {
                var kind = GetChangeKindFor("Object", item);

                if (kind == ChangeKind.Delete)
                {
                    // For a delete the Account fragment is queued before the Object fragment. Adds
                    // and updates use the opposite order.
                    var account = this.CommandBuilder.AddTableFragment("Account", kind);
                    account.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);

                    var obj = this.CommandBuilder.AddTableFragment("Object", kind);
                    obj.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
                else
                {
                    var obj = this.CommandBuilder.AddTableFragment("Object", kind);
                    obj.DataQuery.AddColumnItem("ID", item.ID, true);
                    obj.DataQuery.AddColumnItem("ClassID", Classe.Default.ContaContabil.ID);
                    obj.DataQuery.AddColumnItem("Code", item.Codigo?.TrimEnd());
                    obj.DataQuery.AddColumnItem("Name", item.Nome?.TrimEnd());
                    obj.DataQuery.AddColumnItem("Description", item.Descricao ?? string.Empty);
                    obj.DataQuery.AddColumnItem("PictureID", item.Imagem?.ID.ToNullIfEmpty());
                    obj.DataQuery.AddColumnItem("Rate", item.NivelAvaliacao);
                    obj.DataQuery.AddColumnItem("ModifiedByID", Credentials);
                    obj.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
                    // A null Ativo saves the subaccount as active. Code and Name lose trailing
                    // spaces, and a null Description is stored as an empty string.
                    obj.DataQuery.AddColumnItem("Active", item.Ativo ?? true);
                    obj.DataQuery.AddColumnItem("ExternalKey", item.ChaveExterna);

                    // Creation stamps are written only on Add, so updates keep the original
                    // CreatedByID and CreatedOn.
                    if (kind == ChangeKind.Add)
                    {
                        obj.DataQuery.AddColumnItem("CreatedByID", Credentials);
                        obj.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                    }

                    obj.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);

                    var acc = CommandBuilder.AddTableFragment("Account", kind);
                    acc.DataQuery.AddColumnItem("ID", item.ID, true);
                    // The subaccount is linked to this entity through ParentID.
                    acc.DataQuery.AddColumnItem("ParentID", entity.ID);
                    acc.DataQuery.AddColumnItem("BankAccountCode", item.ContaCorrente);

                    if (item.Agencia != null)
                    {
                        acc.DataQuery.AddColumnItem("BankAgencyCode", item.Agencia.Codigo);
                        acc.DataQuery.AddColumnItem("BankAgencyName", item.Agencia.Nome);
                    }

                    if (item.Banco != null)
                        acc.DataQuery.AddColumnItem("BankID", item.Banco.ID.ToNullIfEmpty());

                    acc.DataQuery.AddColumnItem("GroupCode", (int)item.Grupo.GetValueOrDefault(ContaContabilGrupo.ContaComum));

                    acc.DataQuery.AddColumnItem("TypeCode", (int)item.Tipo.GetValueOrDefault(ContaContabilTipo.Credito));

                    acc.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
            }
        }

        public override void BuildDeleteCommand(entities.ContaContabil entity)
        {
            base.BuildDeleteCommand(entity);
        }

        public MovimentacaoConta MovimentacaoConta { get; set; }
    }
}
