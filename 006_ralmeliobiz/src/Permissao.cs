/*
 * Business operations for the class permissions of a user group, passing queries, saves and
 * deletes through to the Permissao accessor of a group data object. PrepareNew adds a permission
 * to the group's in-memory list without saving it. Save first runs Prepare and then hands the item
 * to the data layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class Permissao : ralmelio.biz.Base
    {
        private ralmelio.data.GrupoUsuario _data;

        public Permissao(ralmelio.data.GrupoUsuario data)
        {
            this._data = data;
        }

        public Permissao() : this(new ralmelio.data.GrupoUsuario())
        {
        }

        #region CRUD generico

        /// <summary>
        /// Returns the data layer's result for the id unchanged.
        /// </summary>
        public ralmelio.entities.Permissao Get(Guid id)
        {
            ralmelio.entities.Permissao ret = this._data.Permissao.Get(id);

            return ret;
        }

        public List<ralmelio.entities.Permissao> GetAll(ralmelio.entities.Permissao filtro)
        {
            List<ralmelio.entities.Permissao> ret = this._data.Permissao.GetAll(filtro);

            return ret;
        }

        public List<ralmelio.entities.Permissao> GetAll(ralmelio.entities.Permissao filtro, string sortExpression, int skip, int take)
        {
            List<ralmelio.entities.Permissao> ret = this._data.Permissao.GetAll(filtro, sortExpression, skip, take);

            return ret;
        }

        public int Count(ralmelio.entities.Permissao filtro)
        {
            int ret = this._data.Permissao.Count(filtro);

            return ret;
        }

        /// <summary>
        /// The group, the permission and its Classe are checked in that order, and each missing one
        /// throws a BusinessException with its own message.
        /// </summary>
        public ralmelio.entities.GrupoUsuario PrepareNew(ralmelio.entities.GrupoUsuario grupoUsuario, ralmelio.entities.Permissao permissao)
        {
            if (grupoUsuario == null) throw new BusinessException("Nenhum grupo de usuário foi informado para preparação da permissão.");
            if (permissao == null) throw new BusinessException("A nova permissão a ser preparada não foi informada.");
            if (permissao.Classe == null) throw new BusinessException("A classe da nova permissão a ser preparada não foi informada.");

            // Matching is done by Classe ID among non-deleted permissions only, so one class has
            // at most one active permission added here. Every existing permission must have a
            // Classe, because the check dereferences it.
            grupoUsuario.Permissoes = grupoUsuario.Permissoes ?? new List<ralmelio.entities.Permissao>();
            //Se não inclui, senão ignora ele por estar já marcado para inclusão.
            if (!grupoUsuario.Permissoes.Any(a => a.Classe.ID == permissao.Classe?.ID && !a.Deleted))
            {
                grupoUsuario.Permissoes = grupoUsuario.Permissoes ?? new List<ralmelio.entities.Permissao>();
                // In the added copy, the Classe Nome is filled from the source Titulo, and only
                // the ID is kept besides it. Each of the six flags defaults to true when Permite
                // is null or that flag is null. For example, a permission passed with Permite =
                // null gets all six rights set to true.
                grupoUsuario.Permissoes.Add(new ralmelio.entities.Permissao()
                {
                    ID = Guid.NewGuid(),
                    GrupoUsuario = new ralmelio.entities.GrupoUsuario()
                    {
                        ID = grupoUsuario.ID,
                        Codigo = grupoUsuario.Codigo,
                        Nome = grupoUsuario.Nome
                    },
                    Classe = new ralmelio.entities.Classe()
                    {
                        ID = permissao.Classe.ID,
                        Nome = permissao.Classe.Titulo
                    },
                    Permite = new ralmelio.entities.Permite()
                    {
                        Listar = permissao.Permite?.Listar ?? true,
                        Abrir = permissao.Permite?.Abrir ?? true,
                        Criar = permissao.Permite?.Criar ?? true,
                        Modificar = permissao.Permite?.Modificar ?? true,
                        Remover = permissao.Permite?.Remover ?? true,
                        AcessoEspecial = permissao.Permite?.AcessoEspecial ?? true
                    }
                });
            }
            return grupoUsuario;
        }

        public ralmelio.entities.Permissao Prepare(ralmelio.entities.Permissao item)
        {
            return item;
        }

        /// <summary>
        /// Prepare currently returns the item as is, but it is called before saving so that any
        /// rule added there applies to every save.
        /// </summary>
        public ralmelio.entities.Permissao Save(ralmelio.entities.Permissao item)
        {
            item = this.Prepare(item);
            item = this._data.Permissao.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            this._data.Permissao.Delete(id);
        }
        #endregion
    }
}
