/*
 * Business logic for romaneio items, built on a data.Romaneio object whose ItemRomaneio and nested
 * PosicaoRomaneio members do the storage. Reads load an item together with its positions.
 * PrepareNew builds unsaved items from a barcode or product code, one per product variant, each
 * with a zero-quantity position for every grade position. Save recomputes the item quantity from
 * its positions before storing it. When that quantity changes, Save reloads the parent romaneio
 * and saves it again through the Romaneio business class. The PosicaoRomaneio child is created on
 * the same data object, so credentials set on either object reach both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class ItemRomaneio : Base
    {
        /// <summary>
        /// The setter copies the value to the data object and both nested data objects so every
        /// query layer uses the same credentials, while the getter reads only the top-level value.
        /// </summary>
        public override Guid Credentials
        {
            get => _data.Credentials;
            set
            {
                _data.Credentials = value;
                _data.ItemRomaneio.Credentials = value;
                _data.ItemRomaneio.PosicaoRomaneio.Credentials = value;
            }
        }

        #region [ Initializers ]

        private data.Romaneio _data;

        public ItemRomaneio(data.Romaneio data)
        {
            _data = data;
            // The child shares this _data instance, so Credentials set here also apply to position
            // queries made through PosicaoRomaneio.
            PosicaoRomaneio = new PosicaoRomaneio(_data);
        }

        public ItemRomaneio()
            : this(new data.Romaneio())
        {
        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// Returns null when the item is not found. Otherwise its Posicoes are filled by a second
        /// query whose filter is an item entity that carries only the ID.
        /// </summary>
        public entities.ItemRomaneio Get(Guid id)
        {
            var item = _data.ItemRomaneio.Get(id);
            if (item != null)
            {
                item.Posicoes = PosicaoRomaneio.GetAll(new entities.PosicaoRomaneio { Item = new entities.ItemRomaneio { ID = item.ID } });
            }
            return item;
        }

        /// <summary>
        /// This overload and the next two pass null range filters, leaving only filtro to narrow
        /// the query.
        /// </summary>
        public List<entities.ItemRomaneio> GetAll(entities.ItemRomaneio filtro)
        {
            return GetAll(filtro, null, null);
        }

        public List<entities.ItemRomaneio> GetAll(entities.ItemRomaneio filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        public int Count(entities.ItemRomaneio filtro)
        {
            return Count(filtro, null, null);
        }

        /// <summary>
        /// filtro, filtroDe and filtroAte go to the data layer unchanged, and their meaning is
        /// defined there. Positions are not loaded for the returned items.
        /// </summary>
        public List<entities.ItemRomaneio> GetAll(entities.ItemRomaneio filtro, entities.ItemRomaneio filtroDe, entities.ItemRomaneio filtroAte)
        {
            var items = _data.ItemRomaneio.GetAll(filtro, filtroDe, filtroAte);
            return items;
        }

        public List<entities.ItemRomaneio> GetAll(entities.ItemRomaneio filtro, entities.ItemRomaneio filtroDe, entities.ItemRomaneio filtroAte, string sortExpression, int skip, int take)
        {
            var items = _data.ItemRomaneio.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return items;
        }

        public int Count(entities.ItemRomaneio filtro, entities.ItemRomaneio filtroDe, entities.ItemRomaneio filtroAte)
        {
            var count = _data.ItemRomaneio.Count(filtro, filtroDe, filtroAte);
            return count;
        }

        /// <summary>
        /// The product is looked up by barcode first and then by product Codigo; if neither finds
        /// one, a BusinessException is thrown. The product is then loaded again by ID, and the
        /// loops below read Variantes and Grade.Posicoes from that loaded copy.
        /// </summary>
        public entities.Romaneio PrepareNew(entities.Romaneio romaneio, string codigoProdutoOuBarras)
        {
            var codigoBarras = new CodigoBarra().Get(codigoProdutoOuBarras);
            var produto = codigoBarras?.SKU?.Produto;
            if (produto == null)
            {
                produto = new biz.Produto().GetAll(null,
                                                    new entities.Produto()
                                                    {
                                                        Codigo = codigoProdutoOuBarras,
                                                    },
                                                    null,
                                                    null,
                                                    null).FirstOrDefault();
                if (produto == null)
                    throw new BusinessException("Produto ou código de barras não encontrados.");
            }
            produto = new Produto().Get(produto.ID);

            // Items are added to the caller's romaneio object, which is also the object returned.
            romaneio.Itens = romaneio.Itens ?? new List<entities.ItemRomaneio>();

            foreach (var variante in produto.Variantes)
            {
                // A variant that already has a non-deleted item is skipped, but a deleted item
                // does not block adding the variant again. Existing items must carry Produto and
                // Variante, otherwise this check throws.
                if (romaneio.Itens.Any(a => a.Produto.ID == produto.ID && a.Variante.ID == variante.ID && !a.Deleted))
                    continue;

                var itemRomaneio = new entities.ItemRomaneio
                {
                    ID = Guid.NewGuid(),
                    Romaneio = new entities.Romaneio
                    {
                        ID = romaneio.ID,
                        Codigo = romaneio.Codigo,
                        Nome = romaneio.Nome
                    },
                    Sequencial = romaneio.Itens.Count(a => !a.Deleted) + 1,
                    Produto = new entities.Produto
                    {
                        ID = produto.ID,
                        Codigo = produto.Codigo,
                        Nome = produto.Nome
                    },
                    Variante = new entities.Variante
                    {
                        ID = variante.ID,
                        Codigo = variante.Codigo,
                        Nome = variante.Nome
                    },
                    Quantidade = 0,
                    Posicoes = new List<entities.PosicaoRomaneio>()
                };

                // One zero-quantity position is added per grade position, pointing at the SKU for
                // this product, variant and position. If any SKU is missing, the throw leaves in
                // romaneio.Itens the items already added for earlier variants.
                foreach (var posicao in produto.Grade.Posicoes)
                {
                    var _sku = new Produto().GetAllSKU(new entities.SKU
                    {
                        Produto = new entities.Produto { ID = produto.ID },
                        Variante = new entities.Variante { ID = variante.ID },
                        Posicao = new entities.Posicao { ID = posicao.ID }
                    }).FirstOrDefault();

                    if (_sku == null)
                        throw new BusinessException("Produto com Posição de nome - " + posicao.Nome + " , variante  " + variante.Nome + " , e   produto  " + produto.Nome + " está sem SKU.");

                    itemRomaneio.Posicoes.Add(new entities.PosicaoRomaneio
                    {
                        ID = Guid.NewGuid(),
                        Item = new entities.ItemRomaneio
                        {
                            ID = itemRomaneio.ID,
                        },
                        Quantidade = 0,
                        SKU = new entities.SKU
                        {
                            ID = _sku.ID,
                            Posicao = _sku.Posicao,
                            Variante = _sku.Variante,
                            Produto = _sku.Produto
                        }
                    });
                }

                romaneio.Itens.Add(itemRomaneio);
            }

            #region [ Tratamento para retornar o código de barras informado ]
            // The barcode list is cleared on every item. When the input resolved as a barcode,
            // items with the resolved product's code get a one-entry list holding just that
            // barcode; when it resolved as a product code, every list stays null.
            foreach (var item in romaneio.Itens)
            {
                item.Produto.CodigosBarra = null;
                if (codigoBarras != null)
                {
                    if (item.Produto.Codigo == produto.Codigo)
                        item.Produto.CodigosBarra = new List<entities.CodigoBarra>
                        {
                            new entities.CodigoBarra
                            {
                                Codigo = codigoBarras.Codigo
                            }
                        };
                }
            }
            #endregion

            return romaneio;
        }

        /// <summary>
        /// A null item is rejected. Null Posicoes becomes an empty list, and Quantidade becomes the
        /// sum of the position quantities, e.g. 2, 3 and 0 give 5. The item's Deleted flag is
        /// copied onto every position, so deleting an item also marks its positions.
        /// </summary>
        public entities.ItemRomaneio Prepare(entities.ItemRomaneio item)
        {
            if (item == null)
                throw new BusinessException("Não foi possível preparar o item romaneio, pois ele está nulo.");

            item.Posicoes = item.Posicoes ?? new List<entities.PosicaoRomaneio>();
            item.Quantidade = item.Posicoes.Sum(s => s.Quantidade);

            item.Posicoes.ForEach(a => a.Deleted = item.Deleted);

            return item;
        }


        /// <summary>
        /// A null item makes Prepare throw before anything is stored.
        /// </summary>
        public entities.ItemRomaneio Save(entities.ItemRomaneio item)
        {
            var quantidadeAnterior = item?.Quantidade;
            var saved = Prepare(item);

            _data.ItemRomaneio.Save(saved);

            // Prepare returns the same object it was given, so the quantity before preparing is
            // kept aside for this comparison.
            if ( saved.Quantidade != quantidadeAnterior)
            {
               // This runs only when recalculation changed the quantity. The parent is loaded with
               // its items and positions and saved through Romaneio.Save, which adjusts stock when
               // its status is Finish. The Quantidade on the reloaded object is then copied to
               // saved.Romaneio, which must be non-null.
               var romaneio = new Romaneio().Get( item.Romaneio.ID);

                new Romaneio().Save(romaneio);
                saved.Romaneio.Quantidade = romaneio.Quantidade;
            }

            return saved;
        }

        public void Delete(Guid id)
        {
            // Only the item ID is passed on; this method does not touch the parent romaneio's
            // quantity.
            _data.ItemRomaneio.Delete(id);
        }

        #endregion

        /// <summary>
        /// Used by Get to load positions and, through Romaneio.ItemRomaneio, by Romaneio.Get.
        /// </summary>
        public virtual PosicaoRomaneio PosicaoRomaneio { get; set; }
        
    }

}
