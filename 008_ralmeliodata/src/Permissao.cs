/*
 * Reads permission rows, each tying a user group to a class with six allow flags, and writes them
 * back through a command builder. QueryAll turns an optional filter entity into SQL text wrapped
 * around the query from GetQuery. GetAll runs that text and hands the rows to ConvertData, while
 * Count wraps the same text in a count. Saving goes through the base Save, with BuildSaveCommand
 * adding the columns and the ID condition for one entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public class Permissao
        : Base<entities.Permissao>
    {
        /// <summary>
        /// Passes the name "Permission", the builder and the task provider to the base constructor.
        /// </summary>
        public Permissao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("Permission", commandBuilder, syncTaskProvider)
        {

        }

        /// <summary>
        /// Only the name "Permission" is handed to the base here.
        /// </summary>
        public Permissao()
            : base("Permission")
        {
            // não faz nada
        }

        protected override String GetQuery()
        {
            // Returns every column of CPermissao without conditions; QueryAll and ConvertData rely
            // on its result carrying dotted column names such as GrupoUsuario.Nome and
            // Permite.Listar.
            return @"
                select * 
                    from [CPermissao] a (nolock)
                    ";
        }

        protected override List<entities.Permissao> ConvertData(List<Dictionary<String, Object>> data)
        {
            // Maps each row dictionary to one entity by its dotted keys, always creating the
            // nested group, class and flags objects, even for a row whose related columns are
            // empty.
            var item = data.Select(i => new entities.Permissao
            {
                ID = i.GetValue("ID").ToGuid(),
                
                GrupoUsuario = new entities.GrupoUsuario
                {
                    ID = i.GetValue("GrupoUsuario.ID").ToGuid(),
                    Nome = i.GetValue("GrupoUsuario.Nome").ToString(),
                    Codigo = i.GetValue("GrupoUsuario.Codigo").ToString()
                },

                Classe = new entities.Classe
                {
                    ID = i.GetValue("Classe.ID").ToGuid(),
                    Nome = i.GetValue("Classe.Nome").ToString(),
                    Descricao = i.GetValue("Classe.Descricao").ToString()
                },

                Permite = new entities.Permite
                {
                    Listar = i.GetValue("Permite.Listar").ToBoolean(),
                    Abrir = i.GetValue("Permite.Abrir").ToBoolean(),
                    Criar = i.GetValue("Permite.Criar").ToBoolean(),
                    Modificar = i.GetValue("Permite.Modificar").ToBoolean(),
                    Remover = i.GetValue("Permite.Remover").ToBoolean(),
                    AcessoEspecial = i.GetValue("Permite.AcessoEspecial").ToBoolean()
                }
            });

            // Select is deferred, so the rows are converted here, once, rather than each time the
            // result is enumerated.
            return item.ToList();
        }

        public String QueryAll(entities.Permissao filtro)
        {
            var query = Query;
            // Every condition is appended with a leading " and ", so this string is either empty
            // or starts with those five characters.
            var filter = String.Empty;

            if (filtro != null)
            {
                // A set ID adds an equality test, with the value formatted inside single quotes.
                if (filtro.ID.ToHasValue())
                    filter += String.Format(" and ID = '{0}'", filtro.ID);

                if (filtro.GrupoUsuario != null)
                {
                    if (filtro.GrupoUsuario.ID.ToHasValue())
                        filter += String.Format(" and [GrupoUsuario.ID] = '{0}'", filtro.GrupoUsuario.ID);

                    if (filtro.GrupoUsuario.Codigo.ToHasValue())
                        filter += " and [GrupoUsuario.Codigo] like '" + filtro.GrupoUsuario.Codigo.ToSqlWildcard().Replace("'", "''") + "%'";

                    if (filtro.GrupoUsuario.Nome.ToHasValue())
                        filter += " and [GrupoUsuario.Nome] like '" + filtro.GrupoUsuario.Nome.ToSqlWildcard().Replace("'", "''") + "%'";

                    if (filtro.GrupoUsuario.Email.ToHasValue())
                        filter += " and [GrupoUsuario.Email] like '" + filtro.GrupoUsuario.Email.ToSqlWildcard().Replace("'", "''") + "%'";
                }

                if (filtro.Classe != null)
                {
                    if (filtro.Classe.ID.ToHasValue())
                        filter += String.Format(" and [Classe.ID] = '{0}'", filtro.Classe.ID);

                    if (filtro.Classe.Nome.ToHasValue())
                        filter += " and [Classe.Nome] like '" + filtro.Classe.Nome.ToSqlWildcard().Replace("'", "''") + "%'";

                    if (filtro.Classe.Descricao.ToHasValue())
                        filter += " and [Classe.Descricao] like '" + filtro.Classe.Descricao.ToSqlWildcard().Replace("'", "''") + "%'";
                }

                if (filtro.Permite != null)
                {
                    // A null flag adds no condition; a set one is formatted by String.Format as
                    // True or False, so Listar = true adds " and [Permite.Listar] = 'True'".
                    if (filtro.Permite.Listar.HasValue)
                        filter += String.Format(" and [Permite.Listar] = '{0}'", filtro.Permite.Listar.Value);

                    if (filtro.Permite.Abrir.HasValue)
                        filter += String.Format(" and [Permite.Abrir] = '{0}'", filtro.Permite.Abrir.Value);

                    if (filtro.Permite.Criar.HasValue)
                        filter += String.Format(" and [Permite.Criar] = '{0}'", filtro.Permite.Criar.Value);

                    if (filtro.Permite.Modificar.HasValue)
                        filter += String.Format(" and [Permite.Modificar] = '{0}'", filtro.Permite.Modificar.Value);

                    if (filtro.Permite.Remover.HasValue)
                        filter += String.Format(" and [Permite.Remover] = '{0}'", filtro.Permite.Remover.Value);

                    if (filtro.Permite.AcessoEspecial.HasValue)
                        filter += String.Format(" and [Permite.AcessoEspecial] = '{0}'", filtro.Permite.AcessoEspecial.Value);
                }
            }

            // Substring(5) drops the first " and ", so " and ID = 'x' and [Classe.ID] = 'y'"
            // becomes select * from (query) sw where ID = 'x' and [Classe.ID] = 'y'; with no
            // conditions the plain query is returned.
            if (filter.ToHasValue())
                query = "select * from (" + query + ") sw where " + filter.Substring(5);

            return query;
        }

        /// <summary>
        /// Runs the filtered query through the base Command and converts every returned row.
        /// </summary>
        public virtual List<entities.Permissao> GetAll(entities.Permissao filtro)
        {
            var query = this.QueryAll(filtro);
            var data = this.Command.ExecuteReader(query);
            var result = ConvertData(data);

            return result;
        }

        public virtual List<entities.Permissao> GetAll(entities.Permissao filtro, String sortExpression, Int32 skip, Int32 take)
        {
            var query = QueryAll(filtro);
            // The sort expression, skip and take are passed unchanged to ExecuteReader along with
            // the filtered query.
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = ConvertData(data);

            return result;
        }

        public virtual Int32 Count(entities.Permissao filtro)
        {
            // Counting over QueryAll's text keeps the total in step with the conditions GetAll
            // uses; the scalar is converted with ToInt32.
            var query = "select count(0) from (" + QueryAll(filtro) + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        public override entities.Permissao Save(entities.Permissao item)
        {
            // Adds nothing to the base Save.
            return base.Save(item);
        }

        public override void  BuildSaveCommand(entities.Permissao entity)
        {
 	        // Base setup runs first, then a fragment for TableName is added using the base's
 	        // ChangeKind.
 	        base.BuildSaveCommand(entity);

            var insert = CommandBuilder.AddTableFragment(this.TableName, ChangeKind);

            insert.DataQuery.AddColumnItem("ID", entity.ID, true);
            
            // A null Classe or GrupoUsuario leaves its column out; a present one sends its ID
            // through ToNullIfEmpty first.
            if (entity.Classe != null)
                insert.DataQuery.AddColumnItem("ClassID", entity.Classe.ID.ToNullIfEmpty());

            if (entity.GrupoUsuario != null)
                insert.DataQuery.AddColumnItem("GroupID", entity.GrupoUsuario.ID.ToNullIfEmpty());

            if (entity.Permite != null)
            {
                // Only flags that hold a value are written, so a null flag leaves that column out
                // of the statement.
                if (entity.Permite.Listar.HasValue)
                    insert.DataQuery.AddColumnItem("CanList", entity.Permite.Listar.Value);

                if (entity.Permite.Abrir.HasValue)
                    insert.DataQuery.AddColumnItem("CanOpen", entity.Permite.Abrir.Value);

                if (entity.Permite.Criar.HasValue)
                    insert.DataQuery.AddColumnItem("CanCreate", entity.Permite.Criar.Value);

                if (entity.Permite.Modificar.HasValue)
                    insert.DataQuery.AddColumnItem("CanModify", entity.Permite.Modificar.Value);

                if (entity.Permite.Remover.HasValue)
                    insert.DataQuery.AddColumnItem("CanDelete", entity.Permite.Remover.Value);

                if (entity.Permite.AcessoEspecial.HasValue)
                    insert.DataQuery.AddColumnItem("[Permite.AcessoEspecial]", entity.Permite.AcessoEspecial.Value);
            }

            // Restricts the statement to the row whose ID equals the entity's ID.
            insert.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        public override void Delete(Guid id)
        {
            // Adds nothing to the base Delete.
            base.Delete(id);
        }
    }
}
