using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for users from the CUsuario view. Saving a user also queues the saves of its
    /// Membros through the Membro helper.
    /// </summary>
    public class Usuario : BaseObject<entities.Usuario>
    {
        public Usuario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.Usuario)
        {
            // Membro shares this instance's CommandBuilder, so member fragments land in the same
            // command as the user fragment.
            Membro = new Membro(CommandBuilder, SyncTaskProvider);
        }

        public Usuario()
            : base(Classe.Default.Usuario)
        {
            // The parameterless constructor wires Membro the same way, so it is set on every newly
            // built instance.
            Membro = new Membro(CommandBuilder, SyncTaskProvider);
        }

        protected override string GetQuery()
        {
            return string.Format(@"select a.*
                        from [CUsuario] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        protected override List<entities.Usuario> ConvertData(List<Dictionary<string, object>> data)
        {
            // Imagem, Departamento, MudancaSenha and its Token are always created, even when their
            // columns hold no data. Missing columns throw KeyNotFoundException from the indexer.
            var retorno = data.Select(item => new entities.Usuario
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

                Imagem = new entities.Arquivo
                {
                    ID = item["Imagem.ID"].ToGuid(),
                    Url = item["Imagem.Url"].ToString(),
                },
                Departamento = new entities.GrupoUsuario
                {
                    ID = item["Departamento.ID"].ToGuid(),
                    Codigo = item["Departamento.Codigo"].ToString(),
                    Nome = item["Departamento.Nome"].ToString()
                },

                Email = item["Email"].ToString(),
                Perfil = item["Perfil"].ToEnum(UsuarioPerfil.Publico),
                MudancaSenha = new UsuarioMudancaSenha
                {
                    ObrigatoriaProximoLogon = item["MudancaSenha.ObrigatoriaProximoLogon"].ToBooleanNullable(),
                    Token = new UsuarioToken
                    {
                        Codigo = item["MudancaSenha.Token.Codigo"].ToString(),
                        Expiracao = item["MudancaSenha.Token.Expiracao"].ToDateTimeNullable()
                    }
                }
            }).ToList();

            return retorno;
        }

        public string QueryAll(string chaves, entities.Usuario filtro)
        {
            var query = Query;

            // Filtro de caixa de pesquisa
            var where = BuildPartialWhereBase(filtro);
            where += BuildChavesWhereBase(new[]
            {
                "codigo",
                "coalesce(Descricao, '')",

                "coalesce(Email, '')",

                // GrupoUsuario
                "coalesce([Departamento.Nome], '')",
            }, chaves, null, true, "sw");

            // The "sw" alias here matches the alias passed to BuildChavesWhereBase above, so its
            // expressions resolve against this outer select.
            if (!string.IsNullOrWhiteSpace(where))
                query = string.Format("select * from ({0}) as sw where {1}", query, where.Substring(5));

            return query;
        }

        public override List<entities.Usuario> GetAll(string sortExpression, int skip, int take)
        {
            // Without a caller sort, lists are ordered by most recent modification.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.Usuario> GetAll(string chaves, entities.Usuario filtro)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);

            var retorno = ConvertData(data);
            return retorno;
        }

        public List<entities.Usuario> GetAll(string chaves, entities.Usuario filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var retorno = ConvertData(data);
            return retorno;
        }

        public int Count(string chaves, entities.Usuario filtro)
        {
            // Uses the same filtered query as GetAll, so the count matches the unpaged list.
            var query = "select count(0) from ({0}) sc".Fill(QueryAll(chaves, filtro));
            var retorno = Command.ExecuteScalar(query).ToInt32();
            return retorno;
        }

        /// <summary>
        /// Retorna um usuario e sua classe de acordo com o login passado
        /// </summary>
        /// <param name="login"></param>
        /// <returns></returns>
        public entities.Usuario GetLogin(string login)
        {
            // The single parameter @p0 is compared to both Nome and Email, so either one
            // identifies the user. A null login is sent as an empty string. Rows are still limited
            // by the Credentials join inside Query. If several rows match, the first returned
            // wins, and no match yields null.
            var query = string.Format("select * from ({0}) as sub where sub.Nome = @p0 or sub.Email = @p0", Query);
            var data = Command.ExecuteReader(query, login ?? string.Empty);

            var usuario = ConvertData(data).FirstOrDefault();
            return usuario;
        }

        /// <summary>
        /// Recupera o Hash do usuario
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetHash(Guid id)
        {
            // Reads Password from [User] rather than the view, with the Guid in its default
            // hyphenated form inside quotes. No row, or a null Password, yields an empty string
            // rather than null.
            var txtCmd = string.Format("select Password from [User] where ID = '{0}'", id);

            var userHash = Command.ExecuteScalar(txtCmd);
            return userHash?.ToString() ?? string.Empty;
        }

        public override void BuildSaveCommand(entities.Usuario entity)
        {
            base.BuildSaveCommand(entity);

            // criando comando
            var table = this.CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // Colunas
            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            table.DataQuery.AddColumnItem("Email", entity.Email);
            // Perfil must be set before saving, because .Value on an empty nullable throws
            // InvalidOperationException.
            table.DataQuery.AddColumnItem("TypeCode", (int)entity.Perfil.Value);
            // Departamento, MudancaSenha and Token are written only when present. A null object
            // leaves its columns out of the command.
            if (entity.Departamento != null)
                table.DataQuery.AddColumnItem("DepartmentID", entity.Departamento.ID.ToNullIfEmpty());
            if (entity.MudancaSenha != null)
            {
                table.DataQuery.AddColumnItem("ChangePasswordNextLogon", entity.MudancaSenha.ObrigatoriaProximoLogon);
                if (entity.MudancaSenha.Token != null)
                {
                    table.DataQuery.AddColumnItem("Token", entity.MudancaSenha.Token.Codigo);
                    // TokenExpiry is sent as a SQL-formatted string, and only when Expiracao has a
                    // value.
                    if (entity.MudancaSenha.Token.Expiracao.HasValue)
                        table.DataQuery.AddColumnItem("TokenExpiry", entity.MudancaSenha.Token.Expiracao.Value.ToSqlString());
                }
            }
            // The password hash is written only when the user is added; later saves leave Password
            // out, and SetHash changes it. A null Senha is hashed as the empty string. A null
            // Membros list is treated as empty.
            if (ChangeKind == ChangeKind.Added)
                table.DataQuery.AddColumnItem("Password", (entity.Senha ?? string.Empty).ToSHA1());

            // Where
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Membros
            foreach (var member in entity.Membros ?? new List<entities.Membro>())
                Membro.BuildSaveCommand(member);
        }

        public void SetHash(Guid id, string hash)
        {
            // Stores hash exactly as given, so callers pass the already hashed value that GetHash
            // later reads back.
            var txtCmd = "update [User] set Password = @p0 where ID = @p1";
            Command.ExecuteNonQuery(txtCmd, hash, id);
        }

        public Membro Membro { get; set; }
    }

    /// <summary>
    /// Links a user to a GrupoUsuario. Rows come from CMembro, and saves target the "Member" table.
    /// </summary>
    public class Membro : Base<entities.Membro>
    {
        public Membro(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("Member", commandBuilder, syncTaskProvider)
        { }

        public Membro()
            : base("Member")
        { }

        protected override string GetQuery()
        {
            // This query has no Credentials join, unlike the other queries in this file. The
            // (nolock) hint reads without shared locks and can return uncommitted rows.
            return @"
                select * 
                    from [CMembro] a (nolock)
                    ";
        }

        protected override List<entities.Membro> ConvertData(List<Dictionary<string, object>> data)
        {
            var retorno = data.Select(item => new entities.Membro
            {
                ID = item.GetValue("ID").ToGuid(),
                Usuario = new entities.Usuario
                {
                    ID = item.GetValue("Usuario.ID").ToGuid(),
                    Codigo = item.GetValue("Usuario.Codigo").ToString(),
                    Nome = item.GetValue("Usuario.Nome").ToString(),
                    Email = item.GetValue("Usuario.Email").ToString(),
                },
                GrupoUsuario = new entities.GrupoUsuario
                {
                    ID = item.GetValue("GrupoUsuario.ID").ToGuid(),
                    Codigo = item.GetValue("GrupoUsuario.Codigo").ToString(),
                    Nome = item.GetValue("GrupoUsuario.Nome").ToString(),
                    Email = item.GetValue("GrupoUsuario.Email").ToString()
                }
            }).ToList();

            return retorno;
        }

        /// <summary>
        /// Usuario and GrupoUsuario text filters are prefix matches, with "%" appended after
        /// ToSqlWildcard; ID filters are exact. Each fragment starts with " and ", so Substring(5)
        /// below drops only the first connector.
        /// </summary>
        public string QueryAll(entities.Membro filtro)
        {
            var query = Query;

            var where = string.Empty;

            // Filtros
            if (filtro != null)
            {
                // Membro
                if (filtro.ID.ToHasValue()) where += " and ID = '{0}'".Fill(filtro.ID);

                // Usuario
                if (filtro.Usuario != null)
                {
                    if (filtro.Usuario.ID.ToHasValue()) where += " and [Usuario.ID] = '{0}'".Fill(filtro.Usuario.ID);
                    if (filtro.Usuario.Codigo.ToHasValue())
                        where += " and [Usuario.Codigo] like '" + filtro.Usuario.Codigo.ToSqlWildcard() + "%'";
                    if (filtro.Usuario.Nome.ToHasValue())
                        where += " and [Usuario.Nome] like '" + filtro.Usuario.Nome.ToSqlWildcard() + "%'";
                    if (filtro.Usuario.Email.ToHasValue())
                        where += " and [Usuario.Email] like '" + filtro.Usuario.Email.ToSqlWildcard() + "%'";
                }

                // GrupoUsuario
                if (filtro.GrupoUsuario != null)
                {
                    if (filtro.GrupoUsuario.ID.ToHasValue()) where += " and [GrupoUsuario.ID] = '{0}'".Fill(filtro.GrupoUsuario.ID);

                    if (filtro.GrupoUsuario.Codigo.ToHasValue())
                        where += " and [GrupoUsuario.Codigo] like '" + filtro.GrupoUsuario.Codigo.ToSqlWildcard() + "%'";
                    if (filtro.GrupoUsuario.Nome.ToHasValue())
                        where += " and [GrupoUsuario.Nome] like '" + filtro.GrupoUsuario.Nome.ToSqlWildcard() + "%'";
                    if (filtro.GrupoUsuario.Email.ToHasValue())
                        where += " and [GrupoUsuario.Email] like '" + filtro.GrupoUsuario.Email.ToSqlWildcard() + "%'";
                }
            }

            if (where.ToHasValue())
                query = "select * from (" + query + ") sw where " + where.Substring(5);

            return query;
        }

        public virtual List<entities.Membro> GetAll(entities.Membro filtro)
        {
            var query = QueryAll(filtro);
            var data = Command.ExecuteReader(query);

            var retorno = ConvertData(data);
            return retorno;
        }

        public virtual List<entities.Membro> GetAll(entities.Membro filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(filtro);
            // sortExpression is passed through unchanged, with no default ordering.
            var data = Command.ExecuteReader(query, sortExpression, skip, take);

            var retorno = ConvertData(data);
            return retorno;
        }

        public virtual int Count(entities.Membro filtro)
        {
            var query = "select count(0) from (" + QueryAll(filtro) + ") sc";
            var retorno = Command.ExecuteScalar(query).ToInt32();
            return retorno;
        }

        public override void BuildSaveCommand(entities.Membro entity)
        {
            base.BuildSaveCommand(entity);

            // criando comando
            var table = this.CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // Colunas
            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Related IDs are written only when the related object is present.
            if (entity.Usuario != null) table.DataQuery.AddColumnItem("UserID", entity.Usuario.ID.ToNullIfEmpty());
            if (entity.GrupoUsuario != null) table.DataQuery.AddColumnItem("GroupID", entity.GrupoUsuario.ID.ToNullIfEmpty());

            // Where
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
