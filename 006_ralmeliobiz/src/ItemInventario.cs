/*
 * Builds and maintains inventory count lines, each pairing a product with a variant and holding
 * one position per grade slot backed by a SKU. PrepareNew expands a product code or barcode into
 * zero-quantity lines for every active variant not yet in the inventory. PrepareNewContagem
 * records a single barcode scan: it creates the line the first time and adds to the matching
 * position afterwards. Both change and return the inventario passed in, numbering new lines from
 * the current line count and summing position quantities into the line. Reads, saves and deletes
 * go through one data.Inventario, which is also handed to the PosicaoInventario property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class ItemInventario : Base
    {
        #region Data Members

        private data.Inventario _data;

        #endregion

        #region Constructors

        public ItemInventario(data.Inventario data)
        {
            _data = data;
            // The position business object reuses this instance's data object rather than building
            // its own.
            PosicaoInventario = new PosicaoInventario(_data);
        }

        public ItemInventario()
            : this(new data.Inventario())
        {
        }

        #endregion

        #region Data Access Methods

        public entities.ItemInventario Get(Guid id)
        {
            var entity = _data.ItemInventario.Get(id);
            // Only this single-item read attaches positions; both GetAll overloads and Count
            // return items exactly as the data layer gives them.
            if (entity != null)
                entity.Posicoes = _data.ItemInventario.PosicaoInventario.GetAll(new entities.PosicaoInventario { ItemInventario = new entities.ItemInventario { ID = entity.ID } });

            return entity;
        }

        public List<entities.ItemInventario> GetAll(entities.ItemInventario filtro)
        {
            var entities = _data.ItemInventario.GetAll(filtro);
            return entities;
        }

        public List<entities.ItemInventario> GetAll(entities.ItemInventario filtro, string sortExpression, int skip, int take)
        {
            var entities = _data.ItemInventario.GetAll(filtro, sortExpression, skip, take);
            return entities;
        }

        public int Count(entities.ItemInventario filtro)
        {
            var count = _data.ItemInventario.Count(filtro);
            return count;
        }

        #endregion

        public entities.Inventario PrepareNew(string codigoProdutoOuBarras, entities.Inventario inventario)
        {
            var produtoBiz = new Produto();
            entities.CodigoBarra codBarra = null;

            string tamanhoCodBarra = string.Empty;

            // The input is first treated as a product code filter and the first hit is taken. That
            // hit is then reloaded by ID through Get, and the reloaded product is what the rest of
            // the method reads.
            var produto = produtoBiz.GetAll(null, new entities.Produto { Codigo = codigoProdutoOuBarras }, null, null, null).FirstOrDefault();

            if (produto != null)
            {
                produto = produtoBiz.Get(produto.ID);
            }
            else
            {
                // No product carries that code, so the input is retried as a barcode. Only this
                // path sets the position name used by the inactive-position check below.
                var codigoBarraBiz = new CodigoBarra();
                codBarra = codigoBarraBiz.Get(codigoProdutoOuBarras);

                if (codBarra == null)
                    throw new BusinessException($"O produto { codigoProdutoOuBarras } não pode ser encontrado.");
                if (!codBarra.Ativo)
                    throw new BusinessException($"O código de barras '{codigoProdutoOuBarras}' está inativo.");

                tamanhoCodBarra = codBarra.SKU.Posicao.Nome ?? string.Empty;
                produto = produtoBiz.Get(codBarra.SKU.Produto.ID);
            }

            // Reached when the reload by ID, or the lookup through the barcode's SKU product,
            // returns null.
            if (produto == null)
                throw new BusinessException($"O produto { codigoProdutoOuBarras } não pode ser encontrado ou está inativo.");

            // Skipped when the input matched a product code. Example: a barcode whose SKU sits on
            // position 'm' fails if any SKU of the product has a position named 'm' with Ativa
            // false, and the message shows the name as 'M'.
            if (tamanhoCodBarra != string.Empty)
            {
                var skuProd = produto.SKUs.Where(a => a.Posicao.Nome == tamanhoCodBarra && a.Posicao.Ativa == false).ToList();

                if (skuProd.Count > 0)
                    throw new BusinessException($"O produto { codigoProdutoOuBarras } está com a posição '{tamanhoCodBarra.Trim().ToUpper()}' inativa");
            }

            // A null Itens list is replaced so the loops below can add to it.
            inventario.Itens = inventario.Itens ?? new List<entities.ItemInventario>();

            // Only variants whose Ativa is true are expanded; a product with none adds no lines.
            foreach (var variante in produto.Variantes.Where(a => a.Ativa == true))
            {
                // Pairs already present are skipped, so a second call with the same code adds
                // nothing. Example: with 3 existing lines, the first new line gets Sequencia 4 and
                // the next gets 5.
                if (!inventario.Itens.Any(a => a.Produto.ID == produto.ID && a.Variante.ID == variante.ID))
                {
                    var item = new entities.ItemInventario
                    {
                        ID = Guid.NewGuid(),
                        Sequencia = inventario.Itens.Count() + 1,
                        Inventario = new entities.Inventario { ID = inventario.ID, Codigo = inventario.Codigo },
                        Produto = new entities.Produto { ID = produto.ID, Codigo = produto.Codigo, Nome = produto.Nome },
                        Variante = new entities.Variante { ID = variante.ID, Codigo = variante.Codigo, Nome = variante.Nome },
                        Quantidade = 0,
                        Posicoes = new List<entities.PosicaoInventario>(), // Monta as posições depois
                        Deleted = false
                    };

                    // Every grade position is used here, active or not, unlike PrepareNewContagem.
                    // Each position must have a SKU for this product and variant or the whole call
                    // throws, and lines already added for earlier variants stay in
                    // inventario.Itens.
                    foreach (var posicao in produto.Grade.Posicoes)
                    {
                        var skuAdd = produto.SKUs.FirstOrDefault(a => a.Posicao.ID == posicao.ID && a.Produto.ID == produto.ID && a.Variante.ID == variante.ID);
                        if (skuAdd == null)
                        {
                            var msgErro = $"O Produto { produto.Codigo }, na Variante { variante.Codigo}/{variante.Nome.Trim()} não possui SKU ou está com todas as SKUs inativas.";
                            throw new BusinessException(msgErro);
                        }

                        item.Posicoes.Add(new entities.PosicaoInventario
                        {
                            ID = Guid.NewGuid(),
                            ItemInventario = new entities.ItemInventario
                            {
                                ID = item.ID,
                                Inventario = new entities.Inventario { ID = inventario.ID, Codigo = inventario.Codigo }
                            },
                            Quantidade = 0,
                            CodigoBarra = null,
                            SKU = new entities.SKU
                            {
                                ID = skuAdd.ID,
                                Variante = new entities.Variante { ID = variante.ID, Codigo = variante.Codigo },
                                Posicao = new entities.Posicao { ID = posicao.ID, Codigo = posicao.Codigo, Nome = posicao.Nome },
                                Produto = new entities.Produto { ID = produto.ID, Codigo = produto.Codigo }
                            }
                        });
                    }

                    // An empty grade leaves no positions, and the line is rejected before it is
                    // added.
                    if (item.Posicoes.Count <= 0)
                    {
                        var msgErro = $"O Produto { produto.Codigo }, na Variante { variante.Codigo}/{variante.Nome.Trim()} não possui Grade ou sua Grade está inativa";
                        throw new BusinessException(msgErro);
                    }
                    // All positions start at 0, so a new line's Quantidade is 0.
                    item.Quantidade = item.Posicoes.Sum(a => a.Quantidade);
                    inventario.Itens.Add(item);
                }
            }

            return inventario;
        }

        public entities.Inventario PrepareNewContagem(string codigoBarra, double? quantidade, entities.Inventario inventario)
        {
            // A barcode for which ToHasValue is false is rejected before any lookup.
            if (!codigoBarra.ToHasValue())
                throw new BusinessException($"O código de barras está em branco.");

            var codigoBarraBiz = new CodigoBarra();
            var codBarra = codigoBarraBiz.Get(codigoBarra);

            if (codBarra == null)
                throw new BusinessException($"O produto { codigoBarra } não pode ser encontrado.");
            if (!codBarra.Ativo)
                throw new BusinessException($"O código de barras '{codigoBarra}' está inativo.");

            var produtoBiz = new Produto();
            var produto = produtoBiz.Get(codBarra.SKU.Produto.ID);

            if (produto == null)
                throw new BusinessException($"O produto { codigoBarra } não pode ser encontrado ou está inativo.");

            // The variant comes from the scanned SKU, so one scan touches exactly one
            // product/variant line.
            var variante = codBarra.SKU.Variante;

            inventario.Itens = inventario.Itens ?? new List<entities.ItemInventario>();

            // Matches on product and variant IDs, as PrepareNew does, so a line created there is
            // reused here.
            var item = inventario.Itens.FirstOrDefault(a => a.Produto.ID == produto.ID && a.Variante.ID == variante.ID);

            if (item == null)
            {
                item = new entities.ItemInventario
                {
                    ID = Guid.NewGuid(),
                    Sequencia = inventario.Itens.Count() + 1,
                    Inventario = new entities.Inventario { ID = inventario.ID, Codigo = inventario.Codigo },
                    Produto = new entities.Produto { ID = produto.ID, Codigo = produto.Codigo, Nome = produto.Nome },
                    Variante = new entities.Variante { ID = variante.ID, Codigo = variante.Codigo, Nome = variante.Nome },
                    Quantidade = 0,
                    Posicoes = new List<entities.PosicaoInventario>(), // Monta as posições depois
                    Deleted = false
                };

                // Only positions whose Ativa is true are built; a null Ativa counts as inactive.
                foreach (var posicao in produto.Grade.Posicoes.Where(a => a.Ativa.GetValueOrDefault(false)))
                {
                    var skuAdd = produto.SKUs.FirstOrDefault(a => a.Produto.ID == produto.ID && a.Variante.ID == variante.ID && a.Posicao.ID == posicao.ID);
                    if (skuAdd == null)
                    {
                        var msgErro = $"O Produto { produto.Codigo }, na Variante { variante.Codigo}/{variante.Nome.Trim()} não possui SKU ou está com todas as SKUs inativas.";
                        throw new BusinessException(msgErro);
                    }

                    // Only the position whose SKU is the scanned one receives the quantity and the
                    // barcode; the others start at 0 with no barcode. Example: scanning 4 of size
                    // M on a grade P/M/G gives positions 0, 4 and 0, and a line total of 4.
                    item.Posicoes.Add(new entities.PosicaoInventario
                    {
                        ID = Guid.NewGuid(),
                        ItemInventario = new entities.ItemInventario
                        {
                            ID = item.ID,
                            Inventario = new entities.Inventario { ID = inventario.ID, Codigo = inventario.Codigo }
                        },
                        Quantidade = skuAdd.ID == codBarra.SKU.ID ? quantidade : 0,
                        CodigoBarra = skuAdd.ID == codBarra.SKU.ID ? codigoBarra : null,
                        SKU = new entities.SKU
                        {
                            ID = skuAdd.ID,
                            Variante = new entities.Variante { ID = variante.ID, Codigo = variante.Codigo },
                            Posicao = new entities.Posicao { ID = posicao.ID, Codigo = posicao.Codigo, Nome = posicao.Nome },
                            Produto = new entities.Produto { ID = produto.ID, Codigo = produto.Codigo }
                        }
                    });
                }

                if (item.Posicoes.Count <= 0)
                {
                    var msgErro = $"O Produto { produto.Codigo }, na Variante { variante.Codigo}/{variante.Nome.Trim()} não possui Grade ou sua Grade está inativa";
                    throw new BusinessException(msgErro);
                }
                // Fails when the scanned SKU's position is inactive and so was never built; in
                // that case the new line is not added.
                if (!item.Posicoes.Any(a => a.SKU.ID == codBarra.SKU.ID))
                    throw new BusinessException($"Posição não encontrada no item '{item.Sequencia}' com o código de barras '{codigoBarra}'");
                // Enumerable.Sum over nullable doubles skips nulls, so a null scanned quantity
                // adds 0 to the line total.
                item.Quantidade = item.Posicoes.Sum(a => a.Quantidade);
                inventario.Itens.Add(item);
            }
            else
            {
                // A line created by PrepareNew holds every grade position, so here a scanned SKU
                // on an inactive position can still be found.
                var sku = item.Posicoes.FirstOrDefault(a => a.SKU.ID == codBarra.SKU.ID);

                if (sku is null)
                    throw new BusinessException($"Posição não encontrada no item '{item.Sequencia}' com o código de barras '{codigoBarra}'");

                // Scans add up: 2 then 3 on the same SKU gives 5. Adding null makes the position
                // null. The line's Quantidade is recalculated from its positions.
                sku.Quantidade += quantidade;
                // Stores the code taken from the barcode record rather than the string that was
                // typed.
                sku.CodigoBarra = codBarra.Codigo;
                item.Quantidade = item.Posicoes.Sum(a => a.Quantidade);
            }

            return inventario;
        }

        public entities.ItemInventario Prepare(entities.ItemInventario item)
        {
            return item;
        }

        /// <summary>
        /// Runs Prepare, which returns the item unchanged, then returns the data layer's result
        /// rather than the argument.
        /// </summary>
        public entities.ItemInventario Save(entities.ItemInventario item)
        {
            item = Prepare(item);
            item = _data.ItemInventario.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemInventario.Delete(id);
        }

        /// <summary>
        /// Set by the constructor to a position business object that shares _data.
        /// </summary>
        public PosicaoInventario PosicaoInventario
        {
            get; set;
        }
    }
}
