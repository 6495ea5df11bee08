namespace ralmelio.data
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using ralmelio.entities;

    /// <summary>
    /// Data access for user groups. The Membro and Permissao accessors share this instance's
    /// command builder, so group, member and permission changes go into one batch.
    /// </summary>
    public class GrupoUsuario : BaseObject<ralmelio.entities.GrupoUsuario>
    {
        public GrupoUsuario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.GrupoUsuario)
        {
            // Built on this instance's CommandBuilder and SyncTaskProvider so that member and
            // permission fragments join the group's own command.
            Membro = new Membro(this.CommandBuilder, this.SyncTaskProvider);
            Permissao = new Permissao(this.CommandBuilder, this.SyncTaskProvider);
        }

        public GrupoUsuario()
            : base(ralmelio.data.Classe.Default.GrupoUsuario)
        {
            Membro = new Membro(this.CommandBuilder, this.SyncTaskProvider);
            Permissao = new Permissao(this.CommandBuilder, this.SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            // Only rows whose ID is returned by dbo.GetItem for the current Credentials are read.
            // Every query built on Query inherits this restriction.
            return string.Format(
                @"
                select a.*
                    from [CGrupoUsuario] a 
                        join dbo.GetItem('{0}') b on a.ID = b.ID
                ", Credentials);
        }

        protected override List<ralmelio.entities.GrupoUsuario> ConvertData(List<Dictionary<string, object>> data)
        {
            // The dictionary indexer throws if a column is missing, so the source must expose
            // every name below, dotted names included. The nested objects are always created, even
            // when their columns are null.
            var ret = data.Select(item => new ralmelio.entities.GrupoUsuario
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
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
                Imagem = new ralmelio.entities.Arquivo
                {
                    ID = item["Imagem.ID"].ToGuid(),
                    Url = item["Imagem.Url"]?.ToString(),
                },
                Lider = new ralmelio.entities.Usuario
                {
                    ID = item["Lider.ID"].ToGuid(),
                    Codigo = item["Lider.Codigo"]?.ToString(),
                    Nome = item["Lider.Nome"]?.ToString(),
                },
                CentroCusto = new ralmelio.entities.CentroCusto
                {
                    ID = item["CentroCusto.ID"].ToGuid(),
                    Codigo = item["CentroCusto.Codigo"]?.ToString(),
                    Nome = item["CentroCusto.Nome"]?.ToString(),
                },
                Email = item["Email"]?.ToString(),
            });
            return ret.ToList();
        }

        public string QueryAll(string chaves, ralmelio.entities.GrupoUsuario filtro)
        {
            var ret = Query;
            var filter = string.Empty;
            // Every clause starts with the 5-character " and ", which QueryAll strips from the
            // first clause. Email is coalesced because a null in the concatenation would make the
            // whole like-expression null and drop the row.
            if (!string.IsNullOrWhiteSpace(chaves)) filter += string.Format(" and (Codigo + Nome + Descricao + coalesce(Email, '') like '{0}')", chaves.ToSqlSearchKey().Replace("'", "''"));
            if (filtro != null)
            {
                if (filtro.Ativo != null) filter += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);
            }
            // Wrapping in a subquery lets the filter use the query's output columns. For example,
            // " and Ativo = 'True'" becomes "where Ativo = 'True'".
            if (!string.IsNullOrWhiteSpace(filter)) ret = string.Format("select * from ({0}) as sw where {1}", ret, filter.Substring(5));
            return ret;
        }

        public override List<ralmelio.entities.GrupoUsuario> GetAll(string sortExpression, int skip, int take)
        {
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<ralmelio.entities.GrupoUsuario> GetAll(string chaves, ralmelio.entities.GrupoUsuario filtro)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);
            var ret = ConvertData(data);
            return ret;
        }

        public List<ralmelio.entities.GrupoUsuario> GetAll(string chaves, ralmelio.entities.GrupoUsuario filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var ret = ConvertData(data);
            return ret;
        }

        public int Count(string chaves, ralmelio.entities.GrupoUsuario filtro)
        {
            // Counts the same filtered query, so the total matches GetAll for the same chaves and
            // filtro.
            var query = string.Format("select count(0) from ({0}) sc", QueryAll(chaves, filtro));
            var ret = Command.ExecuteScalar(query).ToInt32(0);
            return ret;
        }

        public override ralmelio.entities.GrupoUsuario Save(ralmelio.entities.GrupoUsuario item)
        {
            var ret = base.Save(item);
            return ret;
        }

        public override void BuildSaveCommand(ralmelio.entities.GrupoUsuario entity)
        {
            base.BuildSaveCommand(entity);
            var fragment_GrupoUsuario = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            fragment_GrupoUsuario.DataQuery.AddColumnItem("ID", entity.ID, true);
            fragment_GrupoUsuario.DataQuery.AddColumnItem("Email", entity.Email);
            // A null Lider or CentroCusto leaves its column out of the fragment. A present one
            // with an empty ID is sent through ToNullIfEmpty.
            if (entity.Lider != null) fragment_GrupoUsuario.DataQuery.AddColumnItem("LeaderID", entity.Lider?.ID.ToNullIfEmpty());
            if (entity.CentroCusto != null) fragment_GrupoUsuario.DataQuery.AddColumnItem("CostCenterID", entity.CentroCusto?.ID.ToNullIfEmpty());
            fragment_GrupoUsuario.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            // Children are added after the group's fragment, so they follow it in the batch. A
            // null list adds nothing.
            foreach (var membro in entity.Membros ?? new List<ralmelio.entities.Membro>()) Membro.BuildSaveCommand(membro);
            foreach (var permissao in entity.Permissoes ?? new List<ralmelio.entities.Permissao>()) Permissao.BuildSaveCommand(permissao);
        }

        public override void BuildDeleteCommand(ralmelio.entities.GrupoUsuario entity)
        {
            // The group's Permission rows are queued before base.BuildDeleteCommand adds the
            // group's own delete, so they are removed first.
            CommandBuilder.AddConstantFragment(string.Format(
            @"delete from [Permission] where [GroupID] = '{0}'", entity.ID));
            base.BuildDeleteCommand(entity);
        }

        public void UpdateDesempenhoPermissao()
        {
            var query = "exec dbo.[UpdatePerformanceCanList]";
            Command.ExecuteNonQuery(query);
        }

        public Membro Membro { get; set; }
        public Permissao Permissao { get; set; }
    }
}
