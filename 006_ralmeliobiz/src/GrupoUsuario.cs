/*
 * Business rules for user groups over one data.GrupoUsuario, held for the object's life and shared
 * with the Membro and Permissao helpers built from it. Setting Credentials writes to that data
 * object and to its Membro. Get assembles a group with its members and permissions. Save
 * validates, adds the leader as a member if needed, persists, then calls
 * UpdateDesempenhoPermissao.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class GrupoUsuario : Base
    {
        /// <summary>
        /// Set only in the constructor and handed to both helpers there.
        /// </summary>
        private data.GrupoUsuario _data;

        /// <summary>
        /// There is no separate field: the getter reads the data object. The setter also copies the
        /// value to _data.Membro, which is the data object's own member, not this class's Membro
        /// property.
        /// </summary>
        public override Guid Credentials
        {
            get
            {
                return _data.Credentials;
            }
            set
            {
                _data.Credentials = value;
                _data.Membro.Credentials = value;
            }
        }

        public MembroGrupoUsuario Membro { get; set; }

        public Permissao Permissao { get; set; }

        /// <summary>
        /// Takes the data object from the caller; the parameterless constructor creates a new one.
        /// </summary>
        public GrupoUsuario(data.GrupoUsuario data)
        {
            _data = data;
            Membro = new MembroGrupoUsuario(_data);
            Permissao = new Permissao(_data);
        }
        public GrupoUsuario() : this(new data.GrupoUsuario()) { }

        /// <summary>
        /// Members and permissions are fetched through the helpers using a filter entity that holds
        /// only the group ID. An unknown id returns null.
        /// </summary>
        public new entities.GrupoUsuario Get(Guid id)
        {
            var item = _data.Get(id);

            if (item != null)
            {
                item.Membros = Membro.GetAll(new entities.Membro { GrupoUsuario = new entities.GrupoUsuario { ID = item.ID } });
                item.Permissoes = Permissao.GetAll(new entities.Permissao { GrupoUsuario = new entities.GrupoUsuario { ID = item.ID } });
            }

            return item;
        }

        public List<entities.GrupoUsuario> GetAll(string chave, entities.GrupoUsuario filtro)
        {
            var items = _data.GetAll(chave, filtro);

            return items;
        }

        public List<entities.GrupoUsuario> GetAll(string chave, entities.GrupoUsuario filtro, string sortExpression, int skip, int take)
        {
            var items = _data.GetAll(chave, filtro, sortExpression, skip, take);

            return items;
        }

        public int Count(string chave, entities.GrupoUsuario filtro)
        {
            var count = _data.Count(chave, filtro);

            return count;
        }

        /// <summary>
        /// The ID is created up front so Prepare can link an automatically added leader member to
        /// it before the first save. Membros is left null, and Prepare fills it in.
        /// </summary>
        public entities.GrupoUsuario PrepareNew()
        {
            var item = new entities.GrupoUsuario()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Ativo = true,
                IndicaRestrito = false,
                Permissoes = new List<entities.Permissao>()
            };

            return item;
        }

        public entities.GrupoUsuario Prepare(entities.GrupoUsuario item)
        {
            item.Descricao = item.Descricao ?? string.Empty;

            item.Membros = item.Membros ?? new List<entities.Membro>();
            // Members without an ID get a fresh Guid before saving.
            foreach (var membro in item.Membros)
            {
                if (membro.ID == Guid.Empty) membro.ID = Guid.NewGuid();
            }

            // Adds the leader as a member unless a non-deleted member already points to the same
            // user. A deleted one does not count, so a removed leader gets a new member entry.
            // Every member must have a Usuario, since it is dereferenced here.
            if (item.Lider != null && !item.Membros.Any(a => a.Usuario.ID == item.Lider.ID && !a.Deleted))
            {
                item.Membros.Add(new entities.Membro()
                {
                    ID = Guid.NewGuid(),
                    GrupoUsuario = new entities.GrupoUsuario
                    {
                        ID = item.ID,
                        Codigo = item.Codigo,
                        Nome = item.Nome
                    },
                    Usuario = new entities.Usuario
                    {
                        ID = item.Lider.ID,
                        Codigo = item.Lider.Codigo,
                        Nome = item.Lider.Nome
                    }
                });
            };

            return item;
        }

        public void Validate(entities.GrupoUsuario item)
        {
            if (item == null)
                throw new BusinessException("Nenhum objeto informado para validação.");

            if (!item.Nome.ToHasValue())
                throw new BusinessException("O nome da grupo deve ser informado.");

            if (item.Lider == null || !item.Lider.ID.ToNullIfEmpty().HasValue)
                throw new BusinessException("O líder do departamento deve ser informado.");
        }

        public new entities.GrupoUsuario Save(entities.GrupoUsuario item)
        {
            Validate(item);
            item = Prepare(item);
            item = _data.Save(item);
            // Runs after every save that gets past validation and the data layer.
            UpdateDesempenhoPermissao();
            return item;
        }

        public new void Delete(Guid id)
        {
            _data.Delete(id);
        }

        public void UpdateDesempenhoPermissao()
        {
            _data.UpdateDesempenhoPermissao();
        }
    }
}
