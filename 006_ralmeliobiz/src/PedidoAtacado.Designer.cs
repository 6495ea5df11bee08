using System;
using System.Collections.Generic;
using System.Linq;

using ralmelio;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    /// <summary>
    /// Objeto de negócio do(a) PedidoAtacado.
    /// </summary>
    public class PedidoAtacado : Base
    {
        private ralmelio.data.PedidoAtacado _data;

        /// <summary>
        /// Cria uma nova instância do objeto de negócio.
        /// </summary>
        public PedidoAtacado(ralmelio.data.PedidoAtacado data)
        {
            _data = data;
        }

        /// <summary>
        /// Cria uma nova instância do objeto de negócio.
        /// </summary>
        public PedidoAtacado() : this(new ralmelio.data.PedidoAtacado()) { }

        /// <summary>
        /// Preenche com os dados iniciais de um novo PedidoAtacado.
        /// </summary>
        /// <returns>Novo PedidoAtacado.</returns>
        public ralmelio.entities.PedidoAtacado PrepareNew()
        {
            return new ralmelio.entities.PedidoAtacado { ID = Guid.NewGuid(), Codigo = string.Empty, Descricao = string.Empty, Nome = string.Empty, Ativo = true, CriadoEm = DateTime.Today };
        }

        /// <summary>
        /// Busca o(a) PedidoAtacado pelo Id.
        /// </summary>
        /// <param name="id">O Id do(a) PedidoAtacado.</param>
        /// <returns>O(A) PedidoAtacado encontrado. Caso não encontre retorna null.</returns>
        public ralmelio.entities.PedidoAtacado Get(Guid id)
        {
            var item = _data.Get(id);
            return item;
        }

        /// <summary>
        /// Busca todos(as) os(as) PedidoAtacados baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chave">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da PedidoAtacado. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>        
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da PedidoAtacado que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da PedidoAtacado que se aplicam.</param>
        /// <returns>Lista com todos(as) os(as) PedidoAtacados encontrados com os parâmetros informados. Caso não encontre nenhuma PedidoAtacado retorna uma lista vazia.</returns>
        public List<ralmelio.entities.PedidoAtacado> GetAll(string chave, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte)
        {
            var itens = _data.GetAll(chave, filtro, filtroDe, filtroAte);
            return itens;
        }

        /// <summary>
        /// Busca todos(as) os(as) PedidoAtacados baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chave">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da PedidoAtacado. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>        
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da PedidoAtacado que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da PedidoAtacado que se aplicam.</param>
        /// <param name="sortExpression">A expressão de ordenação que definirá a ordem dos elementos na lista.</param>
        /// <param name="skip">Quantidade de PedidoAtacados que serão "pulados" buscando a partir da primeira posição da lista.</param>
        /// <param name="take">Quantidade de PedidoAtacados que serão retornados a partir do "skip".</param>
        /// <returns>Lista com todos(as) os(as) PedidoAtacados encontrados com os parâmetros informados. Caso não encontre nenhuma PedidoAtacado retorna uma lista vazia.</returns>
        public List<ralmelio.entities.PedidoAtacado> GetAll(string chave, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte, string sortExpression, int skip, int take)
        {
            var itens = _data.GetAll(chave, filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return itens;
        }

        /// <summary>
        /// Busca o número de PedidoAtacados encontrados baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chave">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da PedidoAtacado. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>        
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da PedidoAtacado que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da PedidoAtacado que se aplicam.</param>
        /// <returns>Número de PedidoAtacados encontrados com os parâmetros informados.</returns>
        public int Count(string chave, ralmelio.entities.PedidoAtacado filtro, ralmelio.entities.PedidoAtacado filtroDe, ralmelio.entities.PedidoAtacado filtroAte)
        {
            int count = _data.Count(chave, filtro, filtroDe, filtroAte);
            return count;
        }


        /// <summary>
        /// Salva um(a) PedidoAtacado.
        /// </summary>
        /// <param name="item">O(A) PedidoAtacado a ser salvo(a).</param>
        /// <returns>O(A) PedidoAtacado após ser salvo(a).</returns>
        public ralmelio.entities.PedidoAtacado Save(ralmelio.entities.PedidoAtacado item)
        {
            item = _data.Save(item);
            return item;
        }

        /// <summary>
        /// Deleta um(a) PedidoAtacado.
        /// </summary>
        /// <param name="id">O Id do(a) PedidoAtacado a ser deletado(a).</param>
        public void Delete(Guid id)
        {
            _data.Delete(id);
        }
    }

}
