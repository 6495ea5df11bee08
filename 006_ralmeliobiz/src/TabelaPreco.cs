/*
 * Manages price lists and the product and service prices attached to them, forwarding every read,
 * count, save and delete to a new ralmelio.data.TabelaPreco built with the inherited Credentials.
 * Two business steps live here. PrepareNew builds an unsaved default price list, and Prepare
 * rejects a list with no name; Save always calls Prepare before writing. The product-price and
 * service-price queries take a filter entity instead of a key and flag. The data-layer
 * service-price query behind GetAllPrecoServico is also the one Servico.Get uses.
 */
using System;
using System.Collections.Generic;
using ralmelio.entities;
using ralmelio.data;
using PrecoServico = ralmelio.entities.PrecoServico;

namespace ralmelio.biz
{
    public class TabelaPreco : Base
    {
        public ralmelio.entities.TabelaPreco Get(System.Guid id)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            ralmelio.entities.TabelaPreco tabelapreco = data.Get(id);

            return tabelapreco;
        }

        public List<ralmelio.entities.TabelaPreco> GetAll()
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            List<ralmelio.entities.TabelaPreco> list = data.GetAll();

            return list;
        }

        public List<ralmelio.entities.TabelaPreco> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            List<ralmelio.entities.TabelaPreco> list = data.GetAll(sortExpression, skip, take);

            return list;
        }

        public int Count()
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            int count = data.Count();

            return count;
        }

        /// <summary>
        /// chave and ativo are forwarded unchanged, and a null ativo stays null; how it is treated
        /// is up to the data layer.
        /// </summary>
        public List<ralmelio.entities.TabelaPreco> GetAll(string chave, bool? ativo)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            List<ralmelio.entities.TabelaPreco> list = data.GetAll(chave, ativo);

            return list;
        }

        /// <summary>
        /// Count(chave, ativo) with the same arguments gives the total behind this page.
        /// </summary>
        public List<ralmelio.entities.TabelaPreco> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            List<ralmelio.entities.TabelaPreco> list = data.GetAll(chave, ativo, sortExpression, skip, take);

            return list;
        }

        public int Count(string chave, bool? ativo)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            int count = data.Count(chave, ativo);

            return count;
        }

        /// <summary>
        /// Builds a default in memory without calling the data layer: a new Guid for ID, empty
        /// Codigo, Nome and Descricao, Ativo true, only the Catalogo and Loja sales channels
        /// switched on, and a period starting at DateTime.Today (the local date at midnight). Nome
        /// is empty, so passing this item to Save unchanged makes it throw.
        /// </summary>
        public ralmelio.entities.TabelaPreco PrepareNew()
        {
            ralmelio.entities.TabelaPreco item = new ralmelio.entities.TabelaPreco()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Nome = string.Empty,
                Descricao = string.Empty,
                Ativo = true,
                CanalVenda = new ralmelio.entities.CanalVenda { Catalogo = true, Loja = true, LojaVirtual = false, Franquia = false, AFV = false, B2B = false},
                Periodo = new ralmelio.entities.Periodo { Inicio = DateTime.Today }
            };

            return item;
        }

        /// <summary>
        /// Throws BusinessException when Nome is null, empty or only whitespace, such as "   ".
        /// Otherwise it returns the same instance untouched, so it checks values but never adjusts
        /// them.
        /// </summary>
        public ralmelio.entities.TabelaPreco Prepare(ralmelio.entities.TabelaPreco item)
        {
            if (String.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome da tabela de preço deve ser preenchido.");

            return item;
        }

        /// <summary>
        /// Save runs Prepare first, so a price list without a name is refused.
        /// </summary>
        public ralmelio.entities.TabelaPreco Save(ralmelio.entities.TabelaPreco item)
        {
            // Prepare runs before the data object is created, so an item without a name throws
            // before any write is attempted.
            item = Prepare(item);
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            item = data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            data.Delete(id);
        }


        /// <summary>
        /// Looks up one product price by its own id and returns the data layer's result as is.
        /// </summary>
        public ralmelio.entities.PrecoProduto GetPrecoProduto(Guid id)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            ralmelio.entities.PrecoProduto item = data.GetPrecoProduto(id);

            return item;
        }

        public List<ralmelio.entities.PrecoProduto> GetAllPrecoProduto(ralmelio.entities.PrecoProduto filtro)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            List<ralmelio.entities.PrecoProduto> list = data.GetAllPrecoProduto(filtro);

            return list;
        }

        /// <summary>
        /// Paged form of the product-price query; CountPrecoProduto with the same filtro gives its
        /// total.
        /// </summary>
        public List<ralmelio.entities.PrecoProduto> GetAllPrecoProduto(ralmelio.entities.PrecoProduto filtro, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            List<ralmelio.entities.PrecoProduto> list = data.GetAllPrecoProduto(filtro, sortExpression, skip, take);

            return list;
        }

        public int CountPrecoProduto(ralmelio.entities.PrecoProduto filtro)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            int count = data.CountPrecoProduto(filtro);

            return count;
        }


        public PrecoServico GetPrecoServico(Guid id)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            PrecoServico item = data.GetPrecoServico(id);

            return item;
        }

        /// <summary>
        /// The same service-price query that Servico.Get runs to fill Precos, exposed here with
        /// whatever filter the caller builds.
        /// </summary>
        public List<PrecoServico> GetAllPrecoServico(PrecoServico filtro)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            List<PrecoServico> list = data.GetAllPrecoServico(filtro);

            return list;
        }

        public List<PrecoServico> GetAllPrecoServico(PrecoServico filtro, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            List<PrecoServico> list = data.GetAllPrecoServico(filtro, sortExpression, skip, take);

            return list;
        }

        public int CountPrecoServico(PrecoServico filtro)
        {
            var data = new ralmelio.data.TabelaPreco { Credentials = Credentials };
            int count = data.CountPrecoServico(filtro);

            return count;
        }

    }
}
