using System;
using System.Collections.Generic;

using System.Linq;


using ralmelio;

using ralmelio.entities;

namespace ralmelio.biz
{
    public class SituacaoTributaria : Base
    {
        /// <summary>
        /// Busca um(a) SituacaoTributaria pelo Id.
        /// </summary>
        /// <param name="id">O Id do(a) SituacaoTributaria.</param>
        /// <returns>O(A) SituacaoTributaria encontrado. Caso não encontre retorna null.</returns>
        public ralmelio.entities.SituacaoTributaria Get(System.Guid id)
        {
            ralmelio.data.SituacaoTributaria _data = new ralmelio.data.SituacaoTributaria() { Credentials = this.Credentials };

            ralmelio.entities.SituacaoTributaria item = _data.Get(id);
            return item;
        }

        /// <summary>
        /// Busca todos os(as) SituacaoTributarias.
        /// </summary>
        /// <returns>Lista de todos(as) SituacaoTributarias. Caso não encontre retorna uma lista vazia.</returns>
        public List<ralmelio.entities.SituacaoTributaria> GetAll()
        {
            ralmelio.data.SituacaoTributaria _data = new ralmelio.data.SituacaoTributaria() { Credentials = this.Credentials };

            List<ralmelio.entities.SituacaoTributaria> itens = _data.GetAll();
            return itens;
        }

        /// <summary>
        /// Busca todos(as) SituacaoTributarias de acordo com os parâmetros informados.
        /// </summary>
        /// <param name="sortExpression">A expressão de ordenação que definirá a ordem dos elementos na lista.</param>
        /// <param name="skip">Quantidade de SituacaoTributarias que serão "pulados" buscando a partir da primeira posição da lista.</param>
        /// <param name="take">Quantidade de SituacaoTributarias que serão retornados a partir do "skip".</param>
        /// <returns>Lista com todos(as) os(as) SituacaoTributarias encontrados com os parâmetros informados. Caso não encontre nenhuma SituacaoTributaria retorna uma lista vazia.</returns>
        public List<ralmelio.entities.SituacaoTributaria> GetAll(string sortExpression, int skip, int take)
        {
            ralmelio.data.SituacaoTributaria _data = new ralmelio.data.SituacaoTributaria() { Credentials = this.Credentials };

            List<ralmelio.entities.SituacaoTributaria> itens = _data.GetAll(sortExpression, skip, take);
            return itens;
        }
        /// <summary>
        /// Busca o(a) número de SituacaoTributarias.
        /// </summary>
        /// <returns>Número de SituacaoTributarias.</returns>
        public int Count()
        {
            ralmelio.data.SituacaoTributaria _data = new ralmelio.data.SituacaoTributaria() { Credentials = this.Credentials };

            int count = _data.Count();
            return count;
        }

        /// <summary>
        /// Busca todos(as) SituacaoTributarias baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da SituacaoTributaria. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <returns>Lista com todos(as) os(as) SituacaoTributarias encontrados com os parâmetros informados. Caso não encontre nenhuma SituacaoTributaria retorna uma lista vazia.</returns>
        public List<ralmelio.entities.SituacaoTributaria> GetAll(string chaves, ralmelio.entities.SituacaoTributaria filtro)
        {
            return this.GetAll(chaves, filtro, null, null, null);
        }

        /// <summary>
        /// Busca todos(as) SituacaoTributarias baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da SituacaoTributaria. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <param name="sortExpression">A expressão de ordenação que definirá a ordem dos elementos na lista.</param>
        /// <param name="skip">Quantidade de SituacaoTributarias que serão "pulados" buscando a partir da primeira posição da lista.</param>
        /// <param name="take">Quantidade de SituacaoTributarias que serão retornados a partir do "skip".</param>
        /// <returns>Lista com todos(as) os(as) SituacaoTributarias encontrados com os parâmetros informados. Caso não encontre nenhuma SituacaoTributaria retorna uma lista vazia.</returns>
        public List<ralmelio.entities.SituacaoTributaria> GetAll(string chaves, ralmelio.entities.SituacaoTributaria filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }
        /// <summary>
        /// Busca o número de SituacaoTributarias encontrados baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da SituacaoTributaria. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <returns>Número de SituacaoTributarias encontrados com os parâmetros informados.</returns>
        public int Count(string chaves, ralmelio.entities.SituacaoTributaria filtro)
        {
            return this.Count(chaves, filtro, null, null, null);
        }

        /// <summary>
        /// Busca todos(as) SituacaoTributarias baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da SituacaoTributaria. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <param name="filtroEm">Pesquisa em (array) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <returns>Lista com todos(as) os(as) SituacaoTributarias encontrados com os parâmetros informados. Caso não encontre nenhuma SituacaoTributaria retorna uma lista vazia.</returns>
        public List<ralmelio.entities.SituacaoTributaria> GetAll(string chaves, ralmelio.entities.SituacaoTributaria filtro, ralmelio.entities.SituacaoTributaria filtroDe, ralmelio.entities.SituacaoTributaria filtroAte, List<ralmelio.entities.SituacaoTributaria> filtroEm)
        {
            ralmelio.data.SituacaoTributaria _data = new ralmelio.data.SituacaoTributaria() { Credentials = this.Credentials };

            List<ralmelio.entities.SituacaoTributaria> itens = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return itens;
        }

        /// <summary>
        /// Busca todos(as) SituacaoTributarias baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da SituacaoTributaria. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <param name="filtroEm">Pesquisa em (array) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <param name="sortExpression">A expressão de ordenação que definirá a ordem dos elementos na lista.</param>
        /// <param name="skip">Quantidade de SituacaoTributarias que serão "pulados" buscando a partir da primeira posição da lista.</param>
        /// <param name="take">Quantidade de SituacaoTributarias que serão retornados a partir do "skip".</param>
        /// <returns>Lista com todos(as) os(as) SituacaoTributarias encontrados com os parâmetros informados. Caso não encontre nenhuma SituacaoTributaria retorna uma lista vazia.</returns>
        public List<ralmelio.entities.SituacaoTributaria> GetAll(string chaves, ralmelio.entities.SituacaoTributaria filtro, ralmelio.entities.SituacaoTributaria filtroDe, ralmelio.entities.SituacaoTributaria filtroAte, List<ralmelio.entities.SituacaoTributaria> filtroEm, string sortExpression, int skip, int take)
        {
            ralmelio.data.SituacaoTributaria _data = new ralmelio.data.SituacaoTributaria() { Credentials = this.Credentials };

            List<ralmelio.entities.SituacaoTributaria> itens = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return itens;
        }        
        
        /// <summary>
        /// Busca o número de SituacaoTributarias encontrados baseados nos os filtros e métricas de pesquisa informados.
        /// </summary>
        /// <param name="chaves">As palavras chave de pesquisa separadas por espaço. Todas as palavras chave devem ser atendidas.</param>
        /// <param name="filtro">Pesquisa exata para possíveis campos da SituacaoTributaria. Campos DE/ATÉ e array estáo presentes seus respectivos parâmetros.</param>
        /// <param name="filtroDe">Pesquisa de (DE) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <param name="filtroAte">Pesquisa até (ATÉ) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <param name="filtroEm">Pesquisa em (array) para possíveis campos da SituacaoTributaria que se aplicam.</param>
        /// <returns>Número de SituacaoTributarias encontrados com os parâmetros informados.</returns>
        public int Count(string chaves, ralmelio.entities.SituacaoTributaria filtro, ralmelio.entities.SituacaoTributaria filtroDe, ralmelio.entities.SituacaoTributaria filtroAte, List<ralmelio.entities.SituacaoTributaria> filtroEm) 
        {
            ralmelio.data.SituacaoTributaria _data = new ralmelio.data.SituacaoTributaria() { Credentials = this.Credentials };

            int count = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

    }
}
