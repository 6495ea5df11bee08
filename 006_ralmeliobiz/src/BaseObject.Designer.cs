using ralmelio.data;

using ralmelio.entities;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class BaseObject : Base
    {
        /// <summary>
        /// Objeto que fornece acesso aos dados de validações, consultas e entidades.
        /// </summary>
        private ralmelio.data.BaseObject<ralmelio.entities.Base> _data;

        /// <summary>
        /// Cria uma nova instância do objeto.
        /// </summary>
        public BaseObject(ralmelio.data.BaseObject<ralmelio.entities.Base> data)
        {
            _data = data;

            this.Acompanhamento = new BaseAcompanhamento(_data);
            this.Comentario = new BaseComentario(_data);
            this.Compartilhamento = new BaseCompartilhamento(_data);
            this.Anexo = new BaseAnexo(_data);
            this.Tag = new BaseTag(_data);
        }
        
        /// <summary>
        /// Cria uma nova instância do objeto.
        /// </summary>
        public BaseObject() : this(new ralmelio.data.BaseObject<ralmelio.entities.Base>(ralmelio.data.Classe.Default.ObjetoGenerico)) { }

        /// <summary>
        /// Busca todos os(as) Bases baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da Base. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da Base que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da Base que se aplicam.</param>
        /// <param name="filtroEm">Pesquisa em (array) para possíveis campos da Base que se aplicam.</param>
        /// <returns>Lista com todos(as) os(as) Bases encontrados com os parâmetros informados. Caso não encontre nenhuma Base retorna uma lista vazia.</returns>
        public List<ralmelio.entities.Base> GetAll(string chaves = null, ralmelio.entities.Base filtro = null, ralmelio.entities.Base filtroDe = null, ralmelio.entities.Base filtroAte = null, List<ralmelio.entities.Base> filtroEm = null)
        {
            List<ralmelio.entities.Base> itens = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return itens;
        }

        /// <summary>
        /// Busca todos(as) Bases baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da Base. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da Base que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da Base que se aplicam.</param>
        /// <param name="filtroEm">Pesquisa em (array) para possíveis campos da Base que se aplicam.</param>
        /// <param name="sortExpression">A expressão de ordenação que definirá a ordem dos elementos na lista.</param>
        /// <param name="skip">Quantidade de Bases que serão "pulados" buscando a partir da primeira posição da lista.</param>
        /// <param name="take">Quantidade de Bases que serão retornados a partir do "skip".</param>
        /// <returns>Lista com todos(as) os(as) Bases encontrados com os parâmetros informados. Caso não encontre nenhuma Base retorna uma lista vazia.</returns>
        public List<ralmelio.entities.Base> GetAll(string chaves = null, ralmelio.entities.Base filtro = null, ralmelio.entities.Base filtroDe = null, ralmelio.entities.Base filtroAte = null, List<ralmelio.entities.Base> filtroEm = null, string sortExpression = null, int skip = 0, int take = 20)
        {
            List<ralmelio.entities.Base> itens = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return itens;
        }

        /// <summary>
        /// Busca o número de Bases encontrados baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da Base. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da Base que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da Base que se aplicam.</param>
        /// <param name="filtroEm">Pesquisa em (array) para possíveis campos da Base que se aplicam.</param>
        /// <returns>Número de Bases encontrados com os parâmetros informados.</returns>
        public int Count(string chaves = null, ralmelio.entities.Base filtro = null, ralmelio.entities.Base filtroDe = null, ralmelio.entities.Base filtroAte = null, List<ralmelio.entities.Base> filtroEm = null)
        {
            int count = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        public ralmelio.entities.Base GetFlags(ralmelio.entities.Base objetoBase)
        {
            if (objetoBase != null)
            {
                var referencia = new ralmelio.entities.ObjetoGenerico() { ID = objetoBase.ID };

                objetoBase.Acompanhamentos = this.Acompanhamento.GetAll(null, new ralmelio.entities.Acompanhamento() { Base = referencia }, null, null)?.OrderBy(a => a.Sequencia)?.ToList();
                objetoBase.Comentarios = this.Comentario.GetAll(null, new ralmelio.entities.Comentario() { Base = referencia }, null, null)?.OrderByDescending(a => a.CriadoEm)?.ToList();
                objetoBase.Compartilhamentos = this.Compartilhamento.GetAll(null, new ralmelio.entities.Compartilhamento() { Base = referencia }, null, null)?.OrderByDescending(a => a.CriadoEm)?.ToList();
                objetoBase.Anexos = this.Anexo.GetAll(null, new ralmelio.entities.Anexo() { Base = referencia }, null, null)?.OrderByDescending(a => a.CriadoEm)?.ToList();
                objetoBase.Tags = this.Tag.GetAll(null, new ralmelio.entities.Tag() { Base = referencia }, null, null)?.OrderBy(a => a.Nome)?.ToList();
            }

            return objetoBase;
        }

        /// <summary>
        /// Acesso aos acompanhamentos dos objetos.
        /// </summary>
        public BaseAcompanhamento Acompanhamento { get; set; }

        /// <summary>
        /// Acesso aos comentários dos objetos.
        /// </summary>
        public BaseComentario Comentario { get; set; }

        /// <summary>
        /// Acesso aos compartilhamentos dos objetos.
        /// </summary>
        public BaseCompartilhamento Compartilhamento { get; set; }

        /// <summary>
        /// Acesso aos anexos dos objetos.
        /// </summary>
        public BaseAnexo Anexo { get; set; }

        /// <summary>
        /// Acesso às tags dos objetos.
        /// </summary>
        public BaseTag Tag { get; set; }

        public class BaseAcompanhamento : Base
        {
            private ralmelio.data.BaseObject<ralmelio.entities.Base> _data;

            public BaseAcompanhamento(ralmelio.data.BaseObject<ralmelio.entities.Base> data)
            {
                _data = data;
            }

            public ralmelio.entities.Acompanhamento Get(Guid id)
            {
                var item = _data.Acompanhamento.Get(id);
                return item;
            }

            public List<ralmelio.entities.Acompanhamento> GetAll(string chaves = null, ralmelio.entities.Acompanhamento filtro = null, ralmelio.entities.Acompanhamento filtroDe = null, ralmelio.entities.Acompanhamento filtroAte = null)
            {
                var itens = _data.Acompanhamento.GetAll(chaves, filtro, filtroDe, filtroAte);
                return itens;
            }

            public List<ralmelio.entities.Acompanhamento> GetAll(string chaves = null, ralmelio.entities.Acompanhamento filtro = null, ralmelio.entities.Acompanhamento filtroDe = null, ralmelio.entities.Acompanhamento filtroAte = null, string sortExpression = null, int skip = 0, int take = 20)
            {
                var itens = _data.Acompanhamento.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
                return itens;
            }

            public int Count(string chaves = null, ralmelio.entities.Acompanhamento filtro = null, ralmelio.entities.Acompanhamento filtroDe = null, ralmelio.entities.Acompanhamento filtroAte = null)
            {
                int count = _data.Acompanhamento.Count(chaves, filtro, filtroDe, filtroAte);
                return count;
            }

            public ralmelio.entities.Base PrepareNew(ralmelio.entities.Base objetoBase)
            {
                return objetoBase;
            }

            public ralmelio.entities.Acompanhamento Prepare(ralmelio.entities.Acompanhamento item)
            {
                return item;
            }

            public void Validate(ralmelio.entities.Acompanhamento item)
            {
                if (item == null) throw new BusinessException("Acompanhamento a ser salvo não foi informado.");
            }

            public ralmelio.entities.Acompanhamento Save(ralmelio.entities.Acompanhamento item)
            {
                Validate(item);
                item = _data.Acompanhamento.Save(item);
                return item;
            }
            
            public void Delete(Guid id)
            {
                _data.Acompanhamento.Delete(id);
            }
        }

        public class BaseComentario : Base
        {
            private ralmelio.data.BaseObject<ralmelio.entities.Base> _data;

            public BaseComentario(ralmelio.data.BaseObject<ralmelio.entities.Base> data)
            {
                _data = data;
            }

            public ralmelio.entities.Comentario Get(Guid id)
            {
                var item = _data.Comentario.Get(id);
                return item;
            }

            public List<ralmelio.entities.Comentario> GetAll(string chaves = null, ralmelio.entities.Comentario filtro = null, ralmelio.entities.Comentario filtroDe = null, ralmelio.entities.Comentario filtroAte = null)
            {
                var itens = _data.Comentario.GetAll(chaves, filtro, filtroDe, filtroAte);
                return itens;
            }

            public List<ralmelio.entities.Comentario> GetAll(string chaves = null, ralmelio.entities.Comentario filtro = null, ralmelio.entities.Comentario filtroDe = null, ralmelio.entities.Comentario filtroAte = null, string sortExpression = null, int skip = 0, int take = 20)
            {
                var itens = _data.Comentario.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
                return itens;
            }

            public int Count(string chaves = null, ralmelio.entities.Comentario filtro = null, ralmelio.entities.Comentario filtroDe = null, ralmelio.entities.Comentario filtroAte = null)
            {
                int count = _data.Comentario.Count(chaves, filtro, filtroDe, filtroAte);
                return count;
            }

            public ralmelio.entities.Base PrepareNew(ralmelio.entities.Base objetoBase)
            {
                return objetoBase;
            }

            public ralmelio.entities.Comentario Prepare(ralmelio.entities.Comentario item)
            {
                return item;
            }

            public void Validate(ralmelio.entities.Comentario item)
            {
                if (item == null) throw new BusinessException("Comentário a ser salvo não foi informado.");
            }

            public ralmelio.entities.Comentario Save(ralmelio.entities.Comentario item)
            {
                Validate(item);
                item = _data.Comentario.Save(item);
                return item;
            }
            
            public void Delete(Guid id)
            {
                _data.Comentario.Delete(id);
            }
        }

        public class BaseCompartilhamento : Base
        {
            private ralmelio.data.BaseObject<ralmelio.entities.Base> _data;

            public BaseCompartilhamento(ralmelio.data.BaseObject<ralmelio.entities.Base> data)
            {
                _data = data;
            }

            public ralmelio.entities.Compartilhamento Get(Guid id)
            {
                var item = _data.Compartilhamento.Get(id);
                return item;
            }

            public List<ralmelio.entities.Compartilhamento> GetAll(string chaves = null, ralmelio.entities.Compartilhamento filtro = null, ralmelio.entities.Compartilhamento filtroDe = null, ralmelio.entities.Compartilhamento filtroAte = null)
            {
                var itens = _data.Compartilhamento.GetAll(chaves, filtro, filtroDe, filtroAte);
                return itens;
            }

            public List<ralmelio.entities.Compartilhamento> GetAll(string chaves = null, ralmelio.entities.Compartilhamento filtro = null, ralmelio.entities.Compartilhamento filtroDe = null, ralmelio.entities.Compartilhamento filtroAte = null, string sortExpression = null, int skip = 0, int take = 20)
            {
                var itens = _data.Compartilhamento.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
                return itens;
            }

            public int Count(string chaves = null, ralmelio.entities.Compartilhamento filtro = null, ralmelio.entities.Compartilhamento filtroDe = null, ralmelio.entities.Compartilhamento filtroAte = null)
            {
                int count = _data.Compartilhamento.Count(chaves, filtro, filtroDe, filtroAte);
                return count;
            }

            public ralmelio.entities.Base PrepareNew(ralmelio.entities.Base objetoBase)
            {
                return objetoBase;
            }

            public ralmelio.entities.Compartilhamento Prepare(ralmelio.entities.Compartilhamento item)
            {
                return item;
            }

            public void Validate(ralmelio.entities.Compartilhamento item)
            {
                if (item == null) throw new BusinessException("Compartilhamento a ser salvo não foi informado.");
            }

            public ralmelio.entities.Compartilhamento Save(ralmelio.entities.Compartilhamento item)
            {
                Validate(item);
                item = _data.Compartilhamento.Save(item);
                return item;
            }
            
            public void Delete(Guid id)
            {
                _data.Compartilhamento.Delete(id);
            }
        }

        public class BaseAnexo : Base
        {
            private ralmelio.data.BaseObject<ralmelio.entities.Base> _data;

            public BaseAnexo(ralmelio.data.BaseObject<ralmelio.entities.Base> data)
            {
                _data = data;
            }

            public ralmelio.entities.Anexo Get(Guid id)
            {
                var item = _data.Anexo.Get(id);
                return item;
            }

            public List<ralmelio.entities.Anexo> GetAll(string chaves = null, ralmelio.entities.Anexo filtro = null, ralmelio.entities.Anexo filtroDe = null, ralmelio.entities.Anexo filtroAte = null)
            {
                var itens = _data.Anexo.GetAll(chaves, filtro, filtroDe, filtroAte);
                return itens;
            }

            public List<ralmelio.entities.Anexo> GetAll(string chaves = null, ralmelio.entities.Anexo filtro = null, ralmelio.entities.Anexo filtroDe = null, ralmelio.entities.Anexo filtroAte = null, string sortExpression = null, int skip = 0, int take = 20)
            {
                var itens = _data.Anexo.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
                return itens;
            }

            public int Count(string chaves = null, ralmelio.entities.Anexo filtro = null, ralmelio.entities.Anexo filtroDe = null, ralmelio.entities.Anexo filtroAte = null)
            {
                int count = _data.Anexo.Count(chaves, filtro, filtroDe, filtroAte);
                return count;
            }

            public ralmelio.entities.Base PrepareNew(ralmelio.entities.Base objetoBase)
            {
                return objetoBase;
            }

            public ralmelio.entities.Anexo Prepare(ralmelio.entities.Anexo item)
            {
                return item;
            }

            public void Validate(ralmelio.entities.Anexo item)
            {
                if (item == null) throw new BusinessException("Anexo a ser salvo não foi informado.");
            }

            public ralmelio.entities.Anexo Save(ralmelio.entities.Anexo item)
            {
                Validate(item);
                item = _data.Anexo.Save(item);
                return item;
            }
            
            public void Delete(Guid id)
            {
                _data.Anexo.Delete(id);
            }
        }

        public class BaseTag : Base
        {
            private ralmelio.data.BaseObject<ralmelio.entities.Base> _data;

            public BaseTag(ralmelio.data.BaseObject<ralmelio.entities.Base> data)
            {
                _data = data;
            }

            public ralmelio.entities.Tag Get(Guid id)
            {
                var item = _data.Tag.Get(id);
                return item;
            }

            public List<ralmelio.entities.Tag> GetAll(string chaves = null, ralmelio.entities.Tag filtro = null, ralmelio.entities.Tag filtroDe = null, ralmelio.entities.Tag filtroAte = null)
            {
                var itens = _data.Tag.GetAll(chaves, filtro, filtroDe, filtroAte);
                return itens;
            }

            public List<ralmelio.entities.Tag> GetAll(string chaves = null, ralmelio.entities.Tag filtro = null, ralmelio.entities.Tag filtroDe = null, ralmelio.entities.Tag filtroAte = null, string sortExpression = null, int skip = 0, int take = 20)
            {
                var itens = _data.Tag.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
                return itens;
            }

            public int Count(string chaves = null, ralmelio.entities.Tag filtro = null, ralmelio.entities.Tag filtroDe = null, ralmelio.entities.Tag filtroAte = null)
            {
                int count = _data.Tag.Count(chaves, filtro, filtroDe, filtroAte);
                return count;
            }

            public ralmelio.entities.Base PrepareNew(ralmelio.entities.Base objetoBase)
            {
                return objetoBase;
            }

            public ralmelio.entities.Tag Prepare(ralmelio.entities.Tag item)
            {
                return item;
            }

            public void Validate(ralmelio.entities.Tag item)
            {
                if (item == null) throw new BusinessException("Tag a ser salva não foi informado.");
            }

            public ralmelio.entities.Tag Save(ralmelio.entities.Tag item)
            {
                Validate(item);
                item = _data.Tag.Save(item);
                return item;
            }
            
            public void Delete(Guid id)
            {
                _data.Tag.Delete(id);
            }
        }
    }
}
