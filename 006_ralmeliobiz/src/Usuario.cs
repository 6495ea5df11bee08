using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class Usuario : ralmelio.biz.Base
    {
        private ralmelio.data.Usuario _data;

        /// <summary>
        /// The getter reads only the main data object. The setter also sets the member data object
        /// so that membership queries run under the same credentials.
        /// </summary>
        public override Guid Credentials
        {
            get
            {
                return this._data.Credentials;
            }
            set
            {
                this._data.Credentials = value;
                this._data.Membro.Credentials = value;
            }
        }

        public Usuario(ralmelio.data.Usuario data)
        {
            this._data = data;
            // The membership helper wraps the same data object, so both work with the same data
            // and credentials.
            this.Membro = new MembroUsuario(this._data);
        }

        public Usuario() : this(new ralmelio.data.Usuario())
        {
        }

        #region CRUD generico

        /// <summary>
        /// When the user exists, its Membros list is replaced with every membership whose Usuario
        /// ID matches the user's ID.
        /// </summary>
        public ralmelio.entities.Usuario Get(Guid id)
        {
            ralmelio.entities.Usuario ret = this._data.Get(id);
            if (ret != null)
                ret.Membros = this.Membro.GetAll(new ralmelio.entities.Membro() { Usuario = new ralmelio.entities.Usuario() { ID = ret.ID } });

            return ret;
        }

        public List<ralmelio.entities.Usuario> GetAll(string chave, ralmelio.entities.Usuario filtro)
        {
            List<ralmelio.entities.Usuario> ret = this._data.GetAll(chave, filtro);

            return ret;
        }

        public List<ralmelio.entities.Usuario> GetAll(string chave, ralmelio.entities.Usuario filtro, string sortExpression, int skip, int take)
        {
            List<ralmelio.entities.Usuario> ret = this._data.GetAll(chave, filtro, sortExpression, skip, take);

            return ret;
        }

        public int Count(string chave, ralmelio.entities.Usuario filtro)
        {
            int ret = this._data.Count(chave, filtro);

            return ret;
        }

        /// <summary>
        /// New users start active and unrestricted, with the Operador profile and an empty Codigo,
        /// and must change their password at their next logon.
        /// </summary>
        public ralmelio.entities.Usuario PrepareNew()
        {
            ralmelio.entities.Usuario usuario = new ralmelio.entities.Usuario()
            {
                ID = Guid.NewGuid(),
                Codigo = String.Empty,
                Ativo = true,
                MudancaSenha = new ralmelio.entities.UsuarioMudancaSenha() { ObrigatoriaProximoLogon = true },
                IndicaRestrito = false,
                Perfil = ralmelio.entities.UsuarioPerfil.Operador
            };

            return usuario;
        }

        /// <summary>
        /// Prepare changes the item in place and also returns it. Any membership without an ID gets
        /// a new Guid before the group checks run.
        /// </summary>
        public ralmelio.entities.Usuario Prepare(ralmelio.entities.Usuario item)
        {
            item.Membros = item.Membros ?? new List<ralmelio.entities.Membro>();
            //Inclui se o "novo" Departamento não existir na coleção.
            foreach (ralmelio.entities.Membro membro in item.Membros) { if (membro.ID == Guid.Empty) membro.ID = Guid.NewGuid(); }
            if (item.Departamento != null)
            {
                // Only non-deleted memberships count, so a department whose membership is marked
                // Deleted gets a new entry rather than being restored.
                if (!item.Membros.Any(a => a.GrupoUsuario.ID == item.Departamento.ID && !a.Deleted))
                {
                    item.Membros.Add(new ralmelio.entities.Membro()
                    {
                        ID = Guid.NewGuid(),
                        Usuario = new ralmelio.entities.Usuario()
                        {
                            ID = item.ID,
                            Codigo = item.Codigo,
                            Nome = item.Nome
                        },
                        GrupoUsuario = new ralmelio.entities.GrupoUsuario()
                        {
                            ID = item.Departamento.ID,
                            Codigo = item.Departamento.Codigo,
                            Nome = item.Departamento.Nome
                        }
                    });
                }
            }
            ralmelio.entities.Membro todos = item.Membros.Find(a => a.GrupoUsuario.ID == Security.DefaultCredentials.Todos);
            if (todos == null)
            {
                var grupoUsuario = new ralmelio.biz.GrupoUsuario().Get(Security.DefaultCredentials.Todos);
                if (grupoUsuario != null)
                {
                    item.Membros.Add(new ralmelio.entities.Membro()
                    {
                        ID = Guid.NewGuid(),
                        Usuario = new ralmelio.entities.Usuario()
                        {
                            ID = item.ID,
                            Codigo = item.Codigo,
                            Nome = item.Nome
                        },
                        GrupoUsuario = new ralmelio.entities.GrupoUsuario()
                        {
                            ID = grupoUsuario.ID,
                            Codigo = grupoUsuario.Codigo,
                            Nome = grupoUsuario.Nome
                        }
                    });
                }
            }
            else
            {
                //Ativo novamente o usuario.
                todos.Deleted = false;
            }

            return item;
        }

        /// <summary>
        /// Checks stop at the first failure, so the caller sees one message at a time. The
        /// Departamento check rejects both a null department and one whose ID is Guid.Empty.
        /// </summary>
        public void Validate(ralmelio.entities.Usuario item)
        {
            if (item == null) throw new BusinessException("Nenhum objeto informado para validação.");
            if (!item.Nome.ToHasValue()) throw new BusinessException("O nome da conta deve ser informado.");
            if (!item.Descricao.ToHasValue()) throw new BusinessException("O nome completo deve ser informado.");
            if (!item.Email.ToHasValue()) throw new BusinessException("O e-mail deve ser informado.");
            if (!item.Perfil.HasValue) throw new BusinessException("O perfil do usuário deve ser informado.");
            if (item.Departamento == null || !item.Departamento.ID.ToNullIfEmpty().HasValue) throw new BusinessException("O departamento deve ser informado.");
        }

        /// <summary>
        /// Validate runs first, so a null item is rejected before Prepare dereferences it.
        /// </summary>
        public ralmelio.entities.Usuario Save(ralmelio.entities.Usuario item)
        {
            /////V.alidate
            Validate(item);
            /////P.repare
            item = this.Prepare(item);
            /////S.ave
            item = this._data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            this._data.Delete(id);
        }
        #endregion

        /// <summary>
        /// The previous password is hashed with ToSHA1, and a null is treated as an empty string.
        /// Both sides are lower-cased, so the comparison ignores hex letter case. A mismatch throws
        /// an ApplicationException and leaves the stored hash unchanged.
        /// </summary>
        public void SetSenha(Guid id, string senhaAnterior, string senha)
        {
            //Valida se a senha anterior esta correta.
            if (((senhaAnterior ?? String.Empty).ToSHA1()).ToLower() != (this._data.GetHash(id).ToLower()))
                throw new ApplicationException("A senha anterior não está correta.");

            this.SetSenha(id, senha);
        }

        /// <summary>
        /// Stores the ToSHA1 hash of the new password directly and does not check the previous
        /// password.
        /// </summary>
        public void SetSenha(Guid id, string senha)
        {
            string hash = senha.ToSHA1();
            this._data.SetHash(id, hash);
        }

        public MembroUsuario Membro { get; set; }
    }
}
