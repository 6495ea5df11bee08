/*
 * Business logic for purchase orders, layered over data.PedidoCompra. Queries, counts and
 * groupings are passed straight to the data object. Get builds a full order with its items and
 * each item's positions through the ItemPedidoCompra helper. Save runs Prepare, which validates
 * the order and calls Calculate to roll position quantities up into items and items into order
 * totals, before the data layer stores it. Credentials set here are copied to the data object and
 * its nested item and position data objects, so set them before any call that reaches the store.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class PedidoCompra : Base
    {
        /// <summary>
        /// Data-layer object that the constructor also hands to the item helper; every call to the
        /// store except Delete goes through it.
        /// </summary>
        private data.PedidoCompra _data;

        /// <summary>
        /// Reading returns the data object's value. Writing copies the same Guid to the order, item
        /// and position data objects, so all three levels use one identity.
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
                _data.ItemPedidoCompra.Credentials = value;
                _data.ItemPedidoCompra.PosicaoItemPedidoCompra.Credentials = value;
            }
        }

        public PedidoCompra(data.PedidoCompra data)
        {
            _data = data;
            // The item helper works over the same data object whose nested item and position
            // objects get their Credentials from the setter above.
            ItemPedidoCompra = new ItemPedidoCompra(_data);
        }
        public PedidoCompra() : this(new data.PedidoCompra()) { }

        public entities.PedidoCompra Get(Guid id)
        {
            entities.PedidoCompra result = _data.Get(id);
            // Items are fetched with a filter holding only the order ID, and positions with a
            // filter holding only the item ID. A missing order returns null without running those
            // extra queries.
            if (result != null)
            {
                result.Itens = ItemPedidoCompra.GetAll(new entities.ItemPedidoCompra
                {
                    PedidoCompra = new entities.PedidoCompra { ID = result.ID }
                });
                // The null-conditional skips loading positions when GetAll returns no list.
                result.Itens?.ForEach(a => a.Posicoes = ItemPedidoCompra.PosicaoItemPedidoCompra.GetAll(new entities.PosicaoItemPedidoCompra
                {
                    Item = new entities.ItemPedidoCompra { ID = a.ID }
                }));
            }
            return result;
        }
        public List<entities.PedidoCompra> GetAll(String chaves, entities.PedidoCompra filtro)
        {
            // Null from, to and in-list filters leave only chaves and filtro to narrow the result.
            return GetAll(chaves, filtro, null, null, null);
        }
        public List<entities.PedidoCompra> GetAll(String chaves, entities.PedidoCompra filtro, String sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }
        public Int32 Count(String chaves, entities.PedidoCompra filtro)
        {
            return Count(chaves, filtro, null, null, null);
        }

        public List<entities.PedidoCompra> GetAll(String chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm)
        {
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }
        public List<entities.PedidoCompra> GetAll(String chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm, String sortExpression, int skip, int take)
        {
            // The sort expression goes through ToDefault paired with "Emissao desc", newest
            // emission date first.
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression.ToDefault("Emissao desc"), skip, take);
            return result;
        }
        public Int32 Count(String chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm)
        {
            var result = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        /// <summary>
        /// Builds an unsaved order in memory with a new ID, zeroed quantities and values, status
        /// Pendente, and the current user's name as Responsavel. The expected delivery date is one
        /// month after today and the limit is two months after. AddMonths clamps to the month's
        /// last day, so day 31 followed by a 30-day month gives day 30.
        /// </summary>
        public entities.PedidoCompra PrepareNew()
        {
            var usuarioBIZ = new Usuario();
            var usuario = usuarioBIZ.Get(Credentials);
            var pedidoCompra = new entities.PedidoCompra
            {
                ID = Guid.NewGuid(),
                Codigo = String.Empty,
                Nome = "Pedido de Compra",
                Ativo = true,
                Emissao = DateTime.Today,
                PeriodoEntrega = new entities.PeriodoEntrega
                {
                    Data = DateTime.Today.AddMonths(1),
                    Limite = DateTime.Today.AddMonths(2)
                },
                Frete = entities.TipoFrete.CIFFOB,
                IndicaDevolucao = false,
                PercentualDesconto = 0.00,
                Quantidade = new entities.AtacadoQuantidades
                {
                    Entregar = 0.00,
                    Entregue = 0.00,
                    Cancelada = 0.00,
                    Total = 0.00
                },
                Valor = new entities.AtacadoValores
                {
                    Entregar = 0.00M,
                    Entregue = 0.00M,
                    Cancelado = 0.00M,
                    Subtotal = 0.00M,
                    Acrescimo = 0.00M,
                    Desconto = 0.00M,
                    Total = 0.00M
                },
                Responsavel = usuario.Nome,
                Status = entities.PedidoCompraStatus.Pendente
            };
            return pedidoCompra;
        }
        public entities.PedidoCompra Prepare(entities.PedidoCompra item)
        {
            // Checks run in order: the order itself, then the supplier's company ID, then the
            // branch's company ID. The first failure throws a BusinessException and nothing is
            // calculated.
            if (item == null)
                throw new System.BusinessException("O pedido de compra a ser preparado está vazio ou nulo.");
            else if (item.Fornecedor == null || item.Fornecedor.Empresa == null || item.Fornecedor.Empresa.ID.ToNullIfEmpty() == null)
                throw new System.BusinessException("O fornecedor deve ser informado.");
            else if (item.Filial == null || item.Filial.Empresa == null || item.Filial.Empresa.ID.ToNullIfEmpty() == null)
                throw new System.BusinessException("A filial deve ser informada.");
            else
            {
                if (String.IsNullOrWhiteSpace(item.Nome))
                    item.Nome = "Pedido de Compra";
                // Passing true keeps items whose total quantity is zero.
                item = Calculate(item, true);
            }
            return item;
        }

        public ItemPedidoCompra ItemPedidoCompra { get; set; }
        public void DeleteItem(entities.ItemPedidoCompra item)
        {
            // Each of the item's positions is deleted by ID before the item that owns them.
            item.Posicoes.ForEach(a => { ItemPedidoCompra.PosicaoItemPedidoCompra.Delete(a.ID); });
            ItemPedidoCompra.Delete(item.ID);
        }

        /// <summary>
        /// Recalculates the order in place and returns the same object. The steps are: prepare each
        /// item, delete and drop items flagged Deleted, recompute position and item quantities,
        /// then item values, then order totals. Acrescimo, Desconto and PercentualDesconto on the
        /// order are left untouched.
        /// </summary>
        public entities.PedidoCompra Calculate(entities.PedidoCompra pedidoCompra, Boolean statusPreNew)
        {
            if (pedidoCompra == null)
                return pedidoCompra;

            pedidoCompra.Itens = pedidoCompra.Itens ?? new List<entities.ItemPedidoCompra>();
            pedidoCompra.Itens.ForEach(a =>
            {
                a = ItemPedidoCompra.Prepare(a);
            });
            // ToList gives a List to iterate for the store deletions. RemoveAll then drops the
            // same items from the order so they count in no total.
            pedidoCompra.Itens.Where(obj => obj.Deleted).ToList().ForEach(a => { DeleteItem(a); });
            pedidoCompra.Itens.RemoveAll(a => a.Deleted);
            foreach (var item in pedidoCompra.Itens)
            {
                item.Posicoes.ForEach(a =>
                {
                    // The amount still to deliver is what remains after deliveries and
                    // cancellations, e.g. total 10, delivered 4, cancelled 1 gives 5.
                    a.Quantidade.Entregar = (a.Quantidade.Total - a.Quantidade.Entregue) - a.Quantidade.Cancelada;
                });
                // An item's quantities are the sums of its positions' quantities, so the position
                // values set just above feed the item's Entregar.
                item.Quantidade.Total = item.Posicoes.Sum(a => a.Quantidade?.Total) ?? 0;
                item.Quantidade.Entregar = item.Posicoes.Sum(a => a.Quantidade?.Entregar) ?? 0;
                item.Quantidade.Entregue = item.Posicoes.Sum(a => a.Quantidade?.Entregue) ?? 0;
                item.Quantidade.Cancelada = item.Posicoes.Sum(a => a.Quantidade?.Cancelada) ?? 0;
            }
            // When statusPreNew is false, items left with no quantity are dropped before any value
            // is computed.
            if (!statusPreNew) pedidoCompra.Itens.RemoveAll(a => a.Quantidade.Total == 0);
            pedidoCompra.Itens.ForEach(item =>
            {
                // With PrecoUnitario 12, PrecoLiquido 10 and total 3: ValorSubtotal is 36,
                // DescontoUnitario is 2 and ValorTotal is 30.
                item.ValorSubtotal = item.PrecoUnitario * (decimal)item.Quantidade.Total;
            });
            pedidoCompra.Itens.ForEach(item =>
            {
                item.DescontoUnitario = item.PrecoUnitario - item.PrecoLiquido;
            });
            pedidoCompra.Itens.ForEach(item =>
            {
                item.ValorTotal = item.PrecoLiquido * (decimal)item.Quantidade.Total;
            });
            // Order quantities are plain sums over the remaining items.
            pedidoCompra.Quantidade.Total = pedidoCompra.Itens.Sum(a => a.Quantidade.Total) ?? 0;
            pedidoCompra.Quantidade.Entregar = pedidoCompra.Itens.Sum(a => a.Quantidade.Entregar) ?? 0;
            pedidoCompra.Quantidade.Entregue = pedidoCompra.Itens.Sum(a => a.Quantidade.Entregue) ?? 0;
            pedidoCompra.Quantidade.Cancelada = pedidoCompra.Itens.Sum(a => a.Quantidade.Cancelada) ?? 0;
            pedidoCompra.Valor.Total = pedidoCompra.Itens.Sum(a => a.ValorTotal) ?? 0M;
            pedidoCompra.Valor.Subtotal = pedidoCompra.Itens.Sum(a => a.ValorSubtotal) ?? 0M;
            // Value to deliver, delivered and cancelled use each item's net price, e.g. net 10
            // with 5, 4 and 1 units gives 50, 40 and 10.
            pedidoCompra.Valor.Entregar = pedidoCompra.Itens.Sum(a => a.PrecoLiquido * (decimal)a.Quantidade.Entregar) ?? 0M;
            pedidoCompra.Valor.Entregue = pedidoCompra.Itens.Sum(a => a.PrecoLiquido * (decimal)a.Quantidade.Entregue) ?? 0M;
            pedidoCompra.Valor.Cancelado = pedidoCompra.Itens.Sum(a => a.PrecoLiquido * (decimal)a.Quantidade.Cancelada) ?? 0M;
            return pedidoCompra;
        }

        public entities.PedidoCompra Save(entities.PedidoCompra item)
        {
            item = Prepare(item);
            // Callers should use the object the data layer's Save returns, not the argument they
            // passed.
            item = _data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            // Uses a new data object carrying this object's Credentials instead of _data. Only the
            // order ID is passed here; no item or position deletions are issued.
            new data.PedidoCompra { Credentials = Credentials }.Delete(id);
        }

        public List<Dictionary<string, object>> GroupAll(string chaves, entities.PedidoCompra filtro, entities.PedidoCompra filtroDe, entities.PedidoCompra filtroAte, List<entities.PedidoCompra> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            // Rows come back as column-to-value dictionaries built from the data layer's grouping.
            return _data.GroupAll(chaves, filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem, contendo);
        }
        public List<Dictionary<string, object>> GroupAll(string chaves, entities.PedidoCompra filtro, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            // Null from, to and in-list filters, as in the short GetAll and Count overloads.
            return GroupAll(chaves, filtro, null, null, null, expressoes, agrupamentos, ordem, contendo);
        }
    }
}
