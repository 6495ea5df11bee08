/*
 * Business operations for the group memberships of a user, passing queries, saves and deletes
 * through to the Membro accessor of a user data object. The Usuario business class builds one of
 * these on its own data object, so both share the same data object and credentials. PrepareNew
 * only changes the user's in-memory Membros list; persisting it is left to a later save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class MembroUsuario : ralmelio.biz.Base
    {
        private ralmelio.data.Usuario _data;

        public MembroUsuario(ralmelio.data.Usuario data)
        {
            this._data = data;
        }

        public MembroUsuario() : this(new ralmelio.data.Usuario())
        {
        }

        #region CRUD generico

        /// <summary>
        /// Returns the data layer's result as is; a missing id gives whatever the data layer
        /// returns.
        /// </summary>
        public ralmelio.entities.Membro Get(Guid id)
        {
            ralmelio.entities.Membro ret = this._data.Membro.Get(id);

            return ret;
        }

        public List<ralmelio.entities.Membro> GetAll(ralmelio.entities.Membro filtro)
        {
            List<ralmelio.entities.Membro> ret = this._data.Membro.GetAll(filtro);

            return ret;
        }

        public List<ralmelio.entities.Membro> GetAll(ralmelio.entities.Membro filtro, string sortExpression, int skip, int take)
        {
            List<ralmelio.entities.Membro> ret = this._data.Membro.GetAll(filtro, sortExpression, skip, take);

            return ret;
        }

        public int Count(ralmelio.entities.Membro filtro)
        {
            int ret = this._data.Membro.Count(filtro);

            return ret;
        }

        /// <summary>
        /// Both arguments are checked first, so a null never reaches the list logic. Then the
        /// user's Membros list is created if absent. A membership is added only when no non-deleted
        /// entry already points to this group ID. For example, an existing entry for the same group
        /// with Deleted = true is ignored, and a second entry is appended. The new entry carries
        /// new Usuario and GrupoUsuario objects with only ID, Codigo and Nome copied.
        /// </summary>
        public ralmelio.entities.Usuario PrepareNew(ralmelio.entities.Usuario usuario, ralmelio.entities.GrupoUsuario grupoUsuario)
        {
            if (usuario == null) throw new BusinessException("Usuário não foi definido para preparação de um novo membro.");
            if (grupoUsuario == null) throw new BusinessException("Grupo de usuários não foi definido para preparação de um novo membro.");

            usuario.Membros = usuario.Membros ?? new List<ralmelio.entities.Membro>();
            //Se não inclui, senão ignora ele por estar já marcado para inclusão.
            if (!usuario.Membros.Any(a => a.GrupoUsuario.ID == grupoUsuario.ID && !a.Deleted))
            {
                usuario.Membros.Add(new ralmelio.entities.Membro()
                {
                    ID = Guid.NewGuid(),
                    Usuario = new ralmelio.entities.Usuario()
                    {
                        ID = usuario.ID,
                        Codigo = usuario.Codigo,
                        Nome = usuario.Nome
                    },
                    GrupoUsuario = new ralmelio.entities.GrupoUsuario()
                    {
                        ID = grupoUsuario.ID,
                        Codigo = grupoUsuario.Codigo,
                        Nome = grupoUsuario.Nome
                    }
                });
            }

            return usuario;
        }

        /// <summary>
        /// Returns the item unchanged.
        /// </summary>
        public ralmelio.entities.Membro Prepare(ralmelio.entities.Membro item)
        {
            return item;
        }

        public ralmelio.entities.Membro Save(ralmelio.entities.Membro item)
        {
            item = this._data.Membro.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            this._data.Membro.Delete(id);
        }
        #endregion
    }
}
