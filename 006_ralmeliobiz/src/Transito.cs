/*
 * Business layer for transit documents, working through a data.Transito object shared with the
 * ItemTransito property. Get loads the header, its items by transit ID and each item's positions.
 * The four-filter GetAll attaches items but not positions, and the paged GetAll attaches neither.
 * Calculate derives item and header quantities and totals from position quantities, and Save
 * validates with Prepare before persisting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class Transito : Base
    {
        /// <summary>
        /// Data object for headers; its ItemTransito members are used to load items and positions.
        /// </summary>
        private data.Transito _data;

        public Transito(data.Transito data)
        {
            _data = data;
            ItemTransito = new ItemTransito(_data);
        }

        public Transito() : this(new data.Transito())
        {
        }

        public entities.Transito Get(Guid id)
        {
            var obj = _data.Get(id);

            if (obj != null)
            {
                // Items are filtered by a stub transit carrying only the ID.
                obj.Itens = _data.ItemTransito.GetAll(
                    new entities.ItemTransito()
                    {
                        Transito = new entities.Transito()
                        {
                            ID = obj.ID
                        }
                    });

                // Each item's Posicoes is filled with one query per item.
                foreach (var item in obj.Itens ?? new List<entities.ItemTransito>())
                {
                    item.Posicoes = _data.ItemTransito.PosicaoItemTransito.GetAll(new entities.PosicaoItemTransito() { Item = new entities.ItemTransito() { ID = item.ID } });
                }
            }
            return obj;

        }

        public List<entities.Transito> GetAll(string chaves, entities.Transito filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }

        public List<entities.Transito> GetAll(string chaves, entities.Transito filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, entities.Transito filtro)
        {
            return Count(chaves, filtro, null, null);
        }

        /// <summary>
        /// Non-paged listing; filtroDe and filtroAte are passed to the data layer with the main
        /// filter.
        /// </summary>
        public List<entities.Transito> GetAll(string chaves, entities.Transito filtro, entities.Transito filtroDe, entities.Transito filtroAte)
        {
            // Items come from a freshly constructed data.ItemTransito, filtered by the whole
            // transit object from the list.
            var itemData = new data.ItemTransito();
            var posicaoItemData = new data.PosicaoItemTransito();

            var lista = _data.GetAll(chaves, filtro, filtroDe, filtroAte);
            foreach (var transito in lista)
            {
                if (transito.Itens == null) transito.Itens = new List<entities.ItemTransito>();
                transito.Itens = itemData.GetAll(new entities.ItemTransito()
                {
                    Transito = transito
                });
            }
            return lista;
        }

        public List<entities.Transito> GetAll(string chaves, entities.Transito filtro, entities.Transito filtroDe, entities.Transito filtroAte, string sortExpression, int skip, int take)
        {
            // The sort goes through ToDefault with "Emissao desc" as the default.
            var lista = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("Emissao desc"), skip, take);
            return lista;
        }

        public int Count(string chaves, entities.Transito filtro, entities.Transito filtroDe, entities.Transito filtroAte)
        {
            // Counting uses a new data.Transito carrying this object's Credentials instead of
            // _data.
            var count = new data.Transito() { Credentials = this.Credentials }.Count(chaves, filtro, filtroDe, filtroAte);
            return count;
        }

        /// <summary>
        /// Builds an unsaved header with an empty Codigo and status Novo; Responsavel is the name
        /// of the user found from Credentials.
        /// </summary>
        public entities.Transito PrepareNew()
        {
            var usuarioBiz = new Usuario();
            var usuario = usuarioBiz.Get(Credentials);
            var transito = new entities.Transito()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Nome = "Transito",
                Ativo = true,
                Emissao = DateTime.Now,
                PercentualDesconto = 0,
                Quantidade = 0,
                ValorTotal = 0,
                Responsavel = usuario.Nome,
                Status = entities.TransitoStatus.Novo
            };
            return transito;
        }

        public entities.Transito Prepare(entities.Transito item)
        {
            // An item is rejected unless both Emitente and Destinatario have a company whose ID is
            // not turned to null by ToNullIfEmpty.
            if (item == null) throw new BusinessException("A Transito a ser preparada está vazio ou nulo.");
            if (item.Emitente == null || item.Emitente?.Empresa?.ID.ToNullIfEmpty() == null) throw new BusinessException("O fornecedor deve ser informado.");
            if (item.Destinatario == null || item.Destinatario?.Empresa?.ID.ToNullIfEmpty() == null) throw new BusinessException("O destinatario deve ser informada.");
            if (string.IsNullOrWhiteSpace(item.Nome)) item.Nome = "Transito";

            return item;
        }

        /// <summary>
        /// With statusPreNew true, zero-quantity items, such as rows just made by PrepareNew, are
        /// kept; otherwise they are dropped.
        /// </summary>
        public entities.Transito Calculate(entities.Transito Transito, bool statusPreNew)
        {
            if (Transito == null) return Transito;
            Transito.Itens = Transito.Itens ?? new List<entities.ItemTransito>();

            foreach (var item in Transito.Itens)
            {
                // Item quantity is the sum of its position quantities, so every item needs a
                // non-null Posicoes.
                item.Quantidade = item.Posicoes.Sum(a => a.Quantidade);
            }

            if (!statusPreNew)
                Transito.Itens.RemoveAll(a => a.Quantidade == 0);


            // With no items left, the header quantity and total are zero.
            if (Transito.Itens.Count == 0) { Transito.Quantidade = 0; Transito.ValorTotal = 0; return Transito; }

            // Example: PrecoUnitario 10, PrecoLiquido 8 and positions of 2 and 3 give Quantidade
            // 5, ValorSubtotal 50, DescontoUnitario 2 and ValorTotal 40.
            Transito.Itens?.ForEach(item => item.ValorSubtotal = item.PrecoUnitario * (decimal)item.Quantidade.Value);
            Transito.Itens?.ForEach(item => item.DescontoUnitario = item.PrecoUnitario - item.PrecoLiquido);
            Transito.Itens?.ForEach(item => item.ValorTotal = item.PrecoLiquido * (decimal)item.Quantidade.Value);
            // Header totals are sums over the remaining items.
            Transito.Quantidade = Transito.Itens?.Sum(a => a.Quantidade) ?? 0;
            Transito.ValorTotal = Transito.Itens?.Sum(a => a.ValorTotal) ?? 0;
            return Transito;
        }

        public entities.Transito Save(entities.Transito item)
        {
            // Prepare runs first, so an invalid item raises BusinessException before anything is
            // written.
            item = Prepare(item);
            item = _data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            // Delete uses a new data.Transito with this object's Credentials rather than _data.
            new data.Transito() { Credentials = this.Credentials }.Delete(id);
        }


        /// <summary>
        /// Item operations built over this object's data layer in the constructor.
        /// </summary>
        public ItemTransito ItemTransito { get; set; }
    }
}
