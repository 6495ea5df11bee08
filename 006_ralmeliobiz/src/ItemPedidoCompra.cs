/*
 * Business layer for purchase-order items. Most methods pass their queries, counts, groupings,
 * saves and deletes to the item repository on one data.PedidoCompra instance. The constructor
 * hands that same instance to a PosicaoItemPedidoCompra companion, so item and position calls
 * share one data object. Get loads an item and then fills its Posicoes through the companion.
 * PrepareNew finds a product by code or barcode and appends unsaved items for its variants to the
 * order it is given, each with one position per grid position. Save runs Prepare first, so Deleted
 * is reset before the item is persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class ItemPedidoCompra : Base
    {
        /// <summary>
        /// Data access object set by the constructor and also handed to the position companion, so
        /// both classes read and write through the same instance.
        /// </summary>
        private data.PedidoCompra _data;
        public ItemPedidoCompra(data.PedidoCompra data)
        {
            this._data = data;
            // Built over the same _data so that position lookups in Get use the item repository's
            // data object.
            this.PosicaoItemPedidoCompra = new biz.PosicaoItemPedidoCompra(this._data);
        }
        /// <summary>
        /// Creates its own data.PedidoCompra, which the position companion then shares as well.
        /// </summary>
        public ItemPedidoCompra() : this(new data.PedidoCompra()) { }

        public entities.ItemPedidoCompra Get(Guid id)
        {
            // When no item is found, null is returned and the position lookup is skipped.
            entities.ItemPedidoCompra item = _data.ItemPedidoCompra.Get(id);

            // The position filter is a stub item that carries only the loaded item's ID.
            if (item != null)
                item.Posicoes = this.PosicaoItemPedidoCompra.GetAll(new entities.PosicaoItemPedidoCompra() { Item = new entities.ItemPedidoCompra() { ID = item.ID } });

            return item;
        }

        /// <summary>
        /// All four filter arguments go to the data layer unchanged, and their matching rules live
        /// there.
        /// </summary>
        public List<entities.ItemPedidoCompra> GetAll(entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm)
        {
            List<entities.ItemPedidoCompra> lista = _data.ItemPedidoCompra.GetAll(filtro, filtroDe, filtroAte, filtroEm);

            return lista;
        }
        /// <summary>
        /// Paged variant: sortExpression, skip and take are passed through as given, with no checks
        /// here.
        /// </summary>
        public List<entities.ItemPedidoCompra> GetAll(entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm, string sortExpression, int skip, int take)
        {
            List<entities.ItemPedidoCompra> lista = _data.ItemPedidoCompra.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

            return lista;
        }
        public int Count(entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm)
        {
            int count = _data.ItemPedidoCompra.Count(filtro, filtroDe, filtroAte, filtroEm);

            return count;
        }

        /// <summary>
        /// Shorthand overloads: the other filters, and for Count and GroupAll the list filter too,
        /// are passed as null.
        /// </summary>
        public List<entities.ItemPedidoCompra> GetAll(entities.ItemPedidoCompra filtro)
            { return this.GetAll(filtro, null, null, null); }
        public List<entities.ItemPedidoCompra> GetAll(entities.ItemPedidoCompra filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(filtro, null, null, null, sortExpression, skip, take);
        }

        public int Count(entities.ItemPedidoCompra filtro)
            { return this.Count(filtro, null, null, null); }

        /// <summary>
        /// statusCodigo ends true only when the product was found through a barcode. Any other way
        /// out either returns with it false or throws.
        /// </summary>
        public entities.PedidoCompra PrepareNew(string codigoProdutoOuBarras, entities.PedidoCompra pedidoCompra, out bool statusCodigo)
        {
            Produto produtoBiz = new Produto();
            PrecoProduto precoProdutoBiz = new PrecoProduto();

            entities.CodigoBarra codigoBarras = null;

            statusCodigo = false;

            // First tries the text as a product code, passed as the second filter argument. On a
            // match the product is reloaded with Get, and later steps use that reloaded object.
            entities.Produto produto = produtoBiz.GetAll(null, new entities.Produto() { Codigo = codigoProdutoOuBarras }, null, null, null).FirstOrDefault();
            if (produto != null)
            {
                produto = produtoBiz.Get(produto.ID);
            }
            else
            {
                // Fallback when no product has that code: treat the text as a barcode, and throw
                // when it is not found either.
                CodigoBarra codigoBarrasBiz = new CodigoBarra();
                codigoBarras = codigoBarrasBiz.Get(codigoProdutoOuBarras);
                if(codigoBarras == null)
                    throw new BusinessException("Produto não pôde ser encontrado.");

                // The product comes from the SKU that the barcode is linked to.
                produto = produtoBiz.Get(codigoBarras.SKU.Produto.ID);
                statusCodigo = true;
            }


            // Get can still return null after a match, so this check covers both lookup paths.
            if (produto == null) throw new BusinessException("Produto não pôde ser encontrado.");

            if (pedidoCompra.Itens == null) pedidoCompra.Itens = new List<entities.ItemPedidoCompra>();

            // One new item per product variant. A variant that already has a non-deleted item for
            // this product is skipped. Items marked Deleted do not block, so such a variant gets a
            // second item.
            foreach (var variante in produto.Variantes)
            {
                // Verifica se já não existe no pedido essa referência
                if (pedidoCompra.Itens.Any(a => !a.Deleted && a.Produto.ID == produto.ID && a.Variante.ID == variante.ID))
                    continue;

                // Price lookup order: a variant-specific row in the order's price table, then a
                // product-level row in that table. If neither exists, the price falls back to
                // produto.Custo1 and then to 0.
                entities.PrecoProduto precoProduto = precoProdutoBiz.Get(produto.ID, variante.ID, pedidoCompra.TabelaPreco.ID);

                if (precoProduto == null)
                    precoProduto = precoProdutoBiz.Get(produto.ID, pedidoCompra.TabelaPreco.ID);;

                // Sequencia counts every item in the list, deleted ones included. With 3 existing
                // items, the next variants get 4, then 5, because each is appended before the next
                // is built. Delivery starts at today plus one month, with a limit at today plus
                // two months. All quantities and totals start at zero.
                entities.ItemPedidoCompra itemPedidoCompra = new entities.ItemPedidoCompra()
                {
                    ID = Guid.NewGuid(),
                    PeriodoEntrega = new entities.PeriodoEntrega() 
                    {
                        Data = DateTime.Today.AddMonths(1),
                        Limite = DateTime.Today.AddMonths(2)
                    },
                    Sequencia = pedidoCompra.Itens.Count() + 1,
                    PedidoCompra = new entities.PedidoCompra() { ID = pedidoCompra.ID, Codigo = pedidoCompra.Codigo },
                    Produto = new entities.Produto() { ID = produto.ID, Codigo = produto.Codigo, Nome = produto.Nome },
                    Variante = new entities.Variante() { ID = variante.ID, Codigo = variante.Codigo, Nome = variante.Nome },
                    PrecoLiquido = precoProduto?.Preco1 ?? produto.Custo1 ?? 0,
                    PrecoUnitario = precoProduto?.Preco1 ?? produto.Custo1 ?? 0,
                    Quantidade = new entities.AtacadoQuantidades() { Total = 0, Entregar = 0, Entregue = 0, Cancelada = 0 },
                    DescontoUnitario = 0,
                    ValorSubtotal = 0,
                    ValorTotal = 0,
                    Posicoes = new List<entities.PosicaoItemPedidoCompra>()
                };



                // Each grid position needs a SKU with the same position, product and variant, or a
                // BusinessException is thrown. Items already built for earlier variants stay in
                // pedidoCompra.Itens when that happens.
                foreach (var posicao in produto.Grade.Posicoes)
                {
                    entities.SKU sku = produto.SKUs.FirstOrDefault(a => a.Posicao.ID == posicao.ID && a.Produto.ID == produto.ID && a.Variante.ID == variante.ID);

                    if (sku == null)
                        throw new BusinessException($"Produto com Posição de codigo - {posicao.Codigo} , variante de codigo {variante.Codigo} , e  codigo do produto  {produto.Codigo} está sem SKU.");

                    // The nested references are stubs holding only IDs, codes and names, not the
                    // full loaded entities.
                    itemPedidoCompra.Posicoes.Add(new entities.PosicaoItemPedidoCompra()
                    {
                        ID = Guid.NewGuid(),
                        Item = new entities.ItemPedidoCompra() { ID = itemPedidoCompra.ID, PedidoCompra = new entities.PedidoCompra() { ID = pedidoCompra.ID, Codigo = pedidoCompra.Codigo } },
                        Quantidade = new entities.AtacadoQuantidades() { Total = 0, Entregar = 0, Entregue = 0, Cancelada = 0 },
                        SKU = new entities.SKU()
                        {
                            ID = sku.ID,
                            Variante = new entities.Variante()
                            {
                                ID = variante.ID,
                                Codigo = variante.Codigo
                            },
                            Posicao = new entities.Posicao()
                            {
                                ID = posicao.ID,
                                Codigo = posicao.Codigo,
                                Nome = posicao.Nome
                            },
                            Produto = new entities.Produto()
                            {
                                ID = produto.ID,
                                Codigo = produto.Codigo,
                            }
                        }
                    });
                }

                // The item is appended only after all of its positions were built.
                pedidoCompra.Itens.Add(itemPedidoCompra);
            }

            // This pass covers every item in the order, including ones that existed before. It
            // clears each Produto.CodigosBarra, and after a barcode lookup it sets the scanned
            // barcode on items whose product code matches the found product.
            foreach(var itemPedidoCompra in pedidoCompra.Itens)
            {
                itemPedidoCompra.Produto.CodigosBarra = null;
                if (codigoBarras != null)
                {
                    if (itemPedidoCompra.Produto.Codigo == produto.Codigo)
                        itemPedidoCompra.Produto.CodigosBarra = new List<entities.CodigoBarra>() { new entities.CodigoBarra() { Codigo = codigoBarras.Codigo } };
                }
            }

            // Returns the same order instance that was passed in, now changed in place.
            return pedidoCompra;
        }

        /// <summary>
        /// Implementa coerências que são necessárias, utilizado antes de salvar;
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public entities.ItemPedidoCompra Prepare(entities.ItemPedidoCompra item)
        { item.Deleted = false; return item; }

        /// <summary>
        /// Salva item na base de dados, criando um novo quando não existir (ID inexistente);
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public entities.ItemPedidoCompra Save(entities.ItemPedidoCompra item)
        {
            // Prepare must run first so a saved item always has Deleted set to false.
            item = this.Prepare(item);

            item = _data.ItemPedidoCompra.Save(item);

            return item;
        }

        /// <summary>
        /// Deleta item na base de dados;
        /// </summary>
        /// <param name="id">GUID de entities.ItemPedidoCompra</param>
        public void Delete(Guid id)
        {
            // Forwarded directly, with no check that the item exists.
            _data.ItemPedidoCompra.Delete(id);
        }

        /// <summary>
        /// The expression, grouping, order and contendo arrays go to the data layer unchanged. Each
        /// result row is a dictionary of column values.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(
            entities.ItemPedidoCompra filtro, entities.ItemPedidoCompra filtroDe, entities.ItemPedidoCompra filtroAte, List<entities.ItemPedidoCompra> filtroEm,
            string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            return _data.ItemPedidoCompra.GroupAll(filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem, contendo);
        }
        public List<Dictionary<string, object>> GroupAll(
            entities.ItemPedidoCompra filtro,
            string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            return this.GroupAll(
                filtro, null, null, null,
                expressoes, agrupamentos, ordem, contendo);

        }

        /// <summary>
        /// Settable, so whatever instance is assigned here is the one Get uses to load positions.
        /// </summary>
        public PosicaoItemPedidoCompra PosicaoItemPedidoCompra { get; set; }
    }
}
