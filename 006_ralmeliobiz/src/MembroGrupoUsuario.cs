/*
 * Business operations for the membership entries of a user group, passing queries, saves and
 * deletes through to the Membro accessor of a group data object. The data object can be supplied
 * by the caller or is created by the parameterless constructor. PrepareNew works only in memory:
 * it adds a membership for a user to the group's Membros list, and a separate Save call must
 * persist it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class MembroGrupoUsuario : ralmelio.biz.Base
    {
        private ralmelio.data.GrupoUsuario _data;

        public MembroGrupoUsuario(ralmelio.data.GrupoUsuario data)
        {
            this._data = data;
        }

        public MembroGrupoUsuario() : this(new ralmelio.data.GrupoUsuario())
        {
        }

        #region CRUD generico

        /// <summary>
        /// Returns whatever the data layer returns for the id; no members or related entities are
        /// loaded here.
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

        /// <summary>
        /// Sorting and paging are left to the data layer; skip and take are passed through without
        /// checks.
        /// </summary>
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
        /// Adds a membership for the user unless the group already has a non-deleted member with
        /// that user ID. A member for the same user that is marked Deleted does not count, so a new
        /// entry is added alongside it. The new member gets fresh copies of the group and user
        /// holding only ID, Codigo and Nome. Every existing member must have a Usuario, because the
        /// check dereferences it.
        /// </summary>
        public ralmelio.entities.GrupoUsuario PrepareNew(ralmelio.entities.GrupoUsuario grupoUsuario, ralmelio.entities.Usuario usuario)
        {
            grupoUsuario.Membros = grupoUsuario.Membros ?? new List<ralmelio.entities.Membro>();
            //Se não inclui, senão ignora ele por estar já marcado para inclusão.
            if (!grupoUsuario.Membros.Any(a => a.Usuario.ID == usuario.ID && !a.Deleted))
            {
                grupoUsuario.Membros.Add(new ralmelio.entities.Membro()
                {
                    ID = Guid.NewGuid(),
                    GrupoUsuario = new ralmelio.entities.GrupoUsuario()
                    {
                        ID = grupoUsuario.ID,
                        Codigo = grupoUsuario.Codigo,
                        Nome = grupoUsuario.Nome
                    },
                    Usuario = new ralmelio.entities.Usuario()
                    {
                        ID = usuario.ID,
                        Codigo = usuario.Codigo,
                        Nome = usuario.Nome
                    }
                });
            }

            return grupoUsuario;
        }

        /// <summary>
        /// Returns the item unchanged; no defaults are applied.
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
