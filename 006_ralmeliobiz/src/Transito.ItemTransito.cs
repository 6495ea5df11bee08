/*
 * Business operations for transit items. Reads, counts, saves and deletes go to the ItemTransito
 * member of a data.Transito object, and Get also loads the item's position lines by filtering on
 * the item ID. PrepareNew builds unsaved item lines in memory on a transit document from a product
 * code or barcode. Save runs Prepare, which returns the item as given, before persisting it. The
 * PosicaoItemTransito property is built in the constructor over the same data object, so items and
 * positions share one data layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class ItemTransito : Base
    {
        /// <summary>
        /// Shared data object; its ItemTransito member handles items and its
        /// ItemTransito.PosicaoItemTransito member handles their positions.
        /// </summary>
        private data.Transito _data;

        public ItemTransito(data.Transito data)
        {
            _data = data;
            // The position business object gets this same data instance rather than creating its
            // own.
            PosicaoItemTransito = new PosicaoItemTransito(_data);
        }

        public ItemTransito() : this(new data.Transito())
        {
        }

        public entities.ItemTransito Get(Guid id)
        {
            var item = _data.ItemTransito.Get(id);
            // A missing item is returned as null without querying positions; otherwise positions
            // are filtered by a stub item carrying only the ID.
            if (item != null)
                item.Posicoes = _data.ItemTransito.PosicaoItemTransito.GetAll(
                    new entities.PosicaoItemTransito()
                    {
                        Item = new entities.ItemTransito()
                        {
                            ID = item.ID
                        }
                    });
            return item;
        }

        public List<entities.ItemTransito> GetAll(entities.ItemTransito filtro)
        {
            var lista = _data.ItemTransito.GetAll(filtro);
            return lista;
        }

        public List<entities.ItemTransito> GetAll(entities.ItemTransito filtro, string sortExpression, int skip, int take)
        {
            var lista = _data.ItemTransito.GetAll(filtro, sortExpression, skip, take);
            return lista;
        }

        public int Count(entities.ItemTransito filtro)
        {
            var count = _data.ItemTransito.Count(filtro);
            return count;
        }

        /// <summary>
        /// Adds one line per product variant, each with a zero-quantity position per grid size that
        /// has a SKU. The code is tried as a product code first, then as a barcode. statusCodigo is
        /// always left false.
        /// </summary>
        public entities.Transito PrepareNew(string codigoProdutoOuBarras, entities.Transito Transito, out bool statusCodigo)
        {
            var produtoBiz = new Produto();
            var preco = new PrecoProduto();
            entities.CodigoBarra codigoBarra = null;

            statusCodigo = false;

            // The list lookup by Codigo is used only to find the product's ID; the product is then
            // reloaded with Get, and the loop below reads Variantes, Grade.Posicoes and SKUs from
            // that reloaded object.
            var produto = produtoBiz.GetAll(null, new entities.Produto { Codigo = codigoProdutoOuBarras }, null, null).FirstOrDefault();
            if (produto == null)
            {
                var codigoBarraBiz = new CodigoBarra();

                // Barcode path: the product ID is taken from the barcode's SKU, so
                // codigoBarra.SKU.Produto must be set.
                codigoBarra = codigoBarraBiz.Get(codigoProdutoOuBarras);
                if (codigoBarra == null) throw new BusinessException("Produto não pôde ser encontrado.");
                produto = produtoBiz.Get(codigoBarra.SKU.Produto.ID);
            }
            else
            {
                produto = produtoBiz.Get(produto.ID);
            }
            // Either lookup path can end with Get returning null, which is reported the same way
            // as an unknown code.
            if (produto == null) throw new BusinessException("Produto não pôde ser encontrado.");
            // Itens is created if absent so the Any, Count and Add calls below have a list to work
            // on.
            Transito.Itens = Transito.Itens ?? new List<entities.ItemTransito>();

            foreach (var variante in produto.Variantes)
            {
                // Variants already on the transit are skipped. For a product with variants A and B
                // where A is already listed, only B is added, and repeating the same code adds
                // nothing.
                if (!Transito.Itens.Any(a => a.Produto.ID == produto.ID && a.Variante.ID == variante.ID))
                {
                    // Price lookup by product, variant and the transit's price table;
                    // Transito.TabelaPreco must be non-null.
                    var tabelaPreco = preco.Get(produto.ID, variante.ID, Transito.TabelaPreco.ID);

                    // Sequencia continues the list, so 3 existing items give 4. Both prices take
                    // Preco1, then Custo1, then 0, so DescontoUnitario computed by Calculate is
                    // zero until one of them changes. The nested Transito, Produto and Variante
                    // are small copies holding only IDs and codes.
                    var item = new entities.ItemTransito()
                    {
                        ID = Guid.NewGuid(),
                        EntregaPedido = DateTime.Now,
                        Sequencia = Transito.Itens.Count() + 1,
                        Transito = new entities.Transito()
                        {
                            ID = Transito.ID,
                            Codigo = Transito.Codigo
                        },
                        Produto = new entities.Produto()
                        {
                            ID = produto.ID,
                            Codigo = produto.Codigo,
                            Nome = produto.Nome
                        },
                        Variante = new entities.Variante()
                        {
                            ID = variante.ID,
                            Codigo = variante.Codigo,
                            Nome = variante.Nome
                        },
                        PrecoLiquido = tabelaPreco?.Preco1 ?? produto.Custo1 ?? 0,
                        PrecoUnitario = tabelaPreco?.Preco1 ?? produto.Custo1 ?? 0,
                        Quantidade = 0,
                        DescontoUnitario = (decimal)0,
                        ValorSubtotal = (decimal)0,
                        ValorTotal = (decimal)0,
                        Posicoes = new List<entities.PosicaoItemTransito>()
                    };
                    // A position is built only where a SKU matches this grid position, product and
                    // variant.
                    foreach (var posicao in produto.Grade.Posicoes)
                    {
                        // Grid positions without a SKU for this variant get no position line.
                        var sku = produto.SKUs.FirstOrDefault(a => a.Posicao.ID == posicao.ID && a.Produto.ID == produto.ID && a.Variante.ID == variante.ID);
                        if (sku == null) continue;
                        item.Posicoes.Add(new entities.PosicaoItemTransito()
                        {
                            ID = Guid.NewGuid(),
                            Item = new entities.ItemTransito()
                            {
                                ID = item.ID,
                                Transito = new entities.Transito()
                                {
                                    ID = Transito.ID,
                                    Codigo = Transito.Codigo
                                }
                            },
                            Quantidade = 0,
                            SKU = new entities.SKU()
                            {
                                ID = sku.ID,
                                Variante = new entities.Variante() { ID = variante.ID, Codigo = variante.Codigo },
                                Posicao = new entities.Posicao() { ID = posicao.ID, Codigo = posicao.Codigo, Nome = posicao.Nome },
                                Produto = new entities.Produto() { ID = produto.ID, Codigo = produto.Codigo }
                            }
                        });
                    }

                    // The item is added even if no grid position had a SKU, leaving it with an
                    // empty Posicoes list.
                    Transito.Itens.Add(item);
                }
            }
            // The same transit instance passed in is returned, now with the new items in its Itens
            // list.
            return Transito;
        }

        public entities.ItemTransito Prepare(entities.ItemTransito item)
        {
            return item;
        }

        /// <summary>
        /// Nothing is validated before the data layer's Save, since Prepare returns the item as
        /// given.
        /// </summary>
        public entities.ItemTransito Save(entities.ItemTransito item)
        {
            item = Prepare(item);
            item = _data.ItemTransito.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemTransito.Delete(id);
        }


        /// <summary>
        /// Position operations that share this object's data layer; set in the constructor.
        /// </summary>
        public PosicaoItemTransito PosicaoItemTransito { get; set; }
    }
}
