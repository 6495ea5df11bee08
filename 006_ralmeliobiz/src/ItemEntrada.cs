/*
 * Handles stock-entry items in the business layer. It builds new items for an entry from a product
 * code, a barcode or an invoice line, recalculates an item's quantity, discounts and total, and
 * passes reads, saves and deletes to the data layer. All of this goes through one
 * ralmelio.data.Entrada instance, which it also hands to the PosicaoEntrada object it creates, so
 * both work against the same data source. The PrepareNew overloads only change the Entrada object
 * in memory, adding items identified by product and variant, each with one position per grid
 * position and SKU. Save runs Prepare before storing, so the stored quantity and total are derived
 * from the positions and prices at that moment.
 */
namespace ralmelio.biz
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An entry item is matched by product and variant, and its positions spread the item's
    /// quantity over the SKUs of that variant.
    /// </summary>
    public class ItemEntrada : Base
    {
        /// <summary>
        /// Set once in the constructor and shared with the PosicaoEntrada built there.
        /// </summary>
        private ralmelio.data.Entrada _data;

        public ItemEntrada(ralmelio.data.Entrada data)
        {
            _data = data;
            // The position object is built over this same data instance, so item and position
            // calls reach one source.
            PosicaoEntrada = new PosicaoEntrada(_data);
        }

        /// <summary>
        /// Creates its own data instance, and the chained constructor passes that same instance on
        /// to PosicaoEntrada.
        /// </summary>
        public ItemEntrada()
            : this(new ralmelio.data.Entrada())
        { }

        public PosicaoEntrada PosicaoEntrada { get; set; }

        /// <summary>
        /// Returns null when the item doesn't exist. Otherwise it fills Posicoes with the positions
        /// found by a filter that carries only this item's ID.
        /// </summary>
        public ralmelio.entities.ItemEntrada Get(Guid id)
        {
            var retorno =
                _data.ItemEntrada.Get(id);

            if (retorno != null)
                retorno.Posicoes = _data.ItemEntrada.PosicaoEntrada.GetAll(new ralmelio.entities.PosicaoEntrada()
                {
                    Item = new ralmelio.entities.ItemEntrada()
                    { ID = retorno.ID }
                });

            return retorno;
        }

        public List<ralmelio.entities.ItemEntrada> GetAll(ralmelio.entities.ItemEntrada filtro)
        {
            var retorno =
                _data.ItemEntrada.GetAll(filtro);

            return retorno;
        }

        /// <summary>
        /// Uses the same filter as GetAll, with the sort, skip and take values passed unchanged to
        /// the data layer; Count with the same filter gives the total number of matches.
        /// </summary>
        public List<ralmelio.entities.ItemEntrada> GetAll(ralmelio.entities.ItemEntrada filtro, string sortExpression, int skip, int take)
        {
            var retorno =
                _data.ItemEntrada.GetAll(filtro, sortExpression, skip, take);

            return retorno;
        }

        public int Count(ralmelio.entities.ItemEntrada filtro)
        {
            var retorno =
                _data.ItemEntrada.Count(filtro);

            return retorno;
        }
        /// <summary>
        /// Adds one zero-quantity item to entrada for each product variant not yet in it, priced
        /// from the entry's price table, and returns the same entrada. The code is first tried as a
        /// product code. Only when no product has that code is it treated as a barcode, whose SKU
        /// supplies the product and the grid position name to check.
        /// </summary>
        public ralmelio.entities.Entrada PrepareNew(string codigoProdutoOuBarras, ralmelio.entities.Entrada entrada)
        {
            if (entrada == null)
                throw new BusinessException("A entrada em questão não foi informada.");


            Produto bizProduto = new Produto();
            PrecoProduto bizPrecoProduto = new PrecoProduto();

            // Both stay null or empty when the product code matched, so the inactive-position
            // check below is skipped in that case.
            entities.CodigoBarra codbar = null;
            string tamanhoCodBarra = string.Empty;

            // Tipo de variação de preço que faz com que envie preço por variante e posição.
            var tiposVariacaoComVariante = new List<entities.ProdutoVariacaoPreco> {
                entities.ProdutoVariacaoPreco.ProdutoVarianteEPosicao,
                entities.ProdutoVariacaoPreco.ProdutoVariante
            };

            // Procura o produto na base ou nos códigos de barra (ficando com o produto).
            var produto = bizProduto.GetAll(null, new ralmelio.entities.Produto { Codigo = codigoProdutoOuBarras })
            .FirstOrDefault();

            // Reloads the product by ID with Get; the steps below read its Variantes, SKUs, Grade
            // and VariacaoPreco.
            if (produto != null)
                produto = bizProduto.Get(produto.ID);
            else
            {
                CodigoBarra codigoBarra = new CodigoBarra();
                codbar = codigoBarra.Get(codigoProdutoOuBarras);


                // A missing barcode and an inactive barcode raise different messages.
                if (codbar == null)
                    throw new BusinessException("O código de barras '" + codigoProdutoOuBarras + "' não pode ser encontrado.");

                if (!codbar.Ativo)
                    throw new BusinessException(String.Format("O código de barras '{0}' está inativo.", codigoProdutoOuBarras));

                // A null position name becomes empty, which also skips the inactive-position
                // check.
                tamanhoCodBarra = (codbar.SKU.Posicao.Nome ?? string.Empty);
                produto = bizProduto.Get(codbar.SKU.Produto.ID);
            }

            // Also reached when the barcode's product can't be loaded by its ID.
            if (produto == null)
                throw new BusinessException("O produto " + codigoProdutoOuBarras + " não pode ser encontrado ou está inativo.");

            if (tamanhoCodBarra != string.Empty)
            {
                // Matches by position name only, not by variant, so an inactive SKU of any variant
                // with that position name rejects the whole code.
                var posic = produto.SKUs.Where(sku => sku.Posicao.Nome == tamanhoCodBarra && sku.Posicao.Ativa == false).ToList();

                if (posic.Count > 0)
                    throw new BusinessException("O produto " + codigoProdutoOuBarras + " está com a posição '" + tamanhoCodBarra.Trim().ToUpper() + "' inativa");

            }
            // Itens may arrive null, and the existence check and Sequencial below need a list.
            entrada.Itens = entrada.Itens ?? new List<ralmelio.entities.ItemEntrada>();

            // Para cada variante do produto, prepara um item de entrada.
            foreach (var variante in produto.Variantes)
            {
                // Se não existe no mapa ainda, adiciona o item.
                if (!entrada.Itens.Any(a => a.Produto.ID == produto.ID &&
                    a.Variante.ID == variante.ID))
                {
                    // This default price entity stays in use when the entry has no price table.
                    var precoProdutoVariante = new ralmelio.entities.PrecoProduto();

                    // The price table is used only when the entry's table ID passes ToHasValue.
                    // ProdutoVariante and ProdutoVarianteEPosicao fetch a price per variant; every
                    // other kind fetches one price for the whole product.
                    if ((entrada.TabelaPreco?.ID).ToHasValue())
                    {
                        if (tiposVariacaoComVariante.Contains(produto.VariacaoPreco.Value))
                            precoProdutoVariante = bizPrecoProduto.Get(produto.ID, variante.ID, entrada.TabelaPreco.ID);
                        else
                            precoProdutoVariante = bizPrecoProduto.Get(produto.ID, entrada.TabelaPreco.ID);
                    }

                    // A null from the price lookup falls back to four zero prices.
                    var neoItem = precoProdutoVariante ?? new ralmelio.entities.PrecoProduto()
                    {
                        Preco1 = 0,
                        Preco2 = 0,
                        Preco3 = 0,
                        Preco4 = 0
                    };

                    // Sequencial is computed from the current count for each new item, so in an
                    // empty entry the first item gets 1 and the next gets 2. Unit and net prices
                    // start equal, with zero discount and quantity.
                    var item = new ralmelio.entities.ItemEntrada
                    {
                        ID = Guid.NewGuid(),
                        Sequencial = entrada.Itens.Count() + 1,
                        Entrada = new ralmelio.entities.Entrada { ID = entrada.ID, Codigo = entrada.Codigo },
                        Produto = new ralmelio.entities.Produto { ID = produto.ID, Codigo = produto.Codigo, Nome = produto.Nome },
                        Variante = new ralmelio.entities.Variante { ID = variante.ID, Codigo = variante.Codigo, Nome = variante.Nome },
                        Quantidade = 0,
                        PercentualDesconto = 0,
                        PrecoLiquido1 = neoItem.Preco1,
                        PrecoLiquido2 = neoItem.Preco2,
                        PrecoLiquido3 = neoItem.Preco3,
                        PrecoLiquido4 = neoItem.Preco4,
                        DescontoUnitario1 = 0,
                        DescontoUnitario2 = 0,
                        DescontoUnitario3 = 0,
                        DescontoUnitario4 = 0,
                        PrecoUnitario1 = neoItem.Preco1,
                        PrecoUnitario2 = neoItem.Preco2,
                        PrecoUnitario3 = neoItem.Preco3,
                        PrecoUnitario4 = neoItem.Preco4,
                        ValorTotal = 0,
                        Posicoes = new List<ralmelio.entities.PosicaoEntrada>()
                    };

                    // Creates one position for each grid position. A missing SKU throws here, but
                    // items already added for earlier variants stay in entrada.Itens.
                    foreach (var posicao in produto.Grade.Posicoes)
                    {
                        var sku = produto.SKUs.FirstOrDefault(a => a.Posicao.ID == posicao.ID && a.Produto.ID == produto.ID && a.Variante.ID == variante.ID);

                        if (sku == null)
                            throw new BusinessException("Produto com Posição de codigo - " + posicao.Codigo + " , variante de codigo "
                            + variante.Codigo + " , e  codigo do produto  " + produto.Codigo + " está sem SKU.");

                        // Each position holds reduced copies of the SKU, variant, position and
                        // product that carry only IDs, codes and names.
                        item.Posicoes.Add(new ralmelio.entities.PosicaoEntrada
                        {
                            ID = Guid.NewGuid(),
                            Item = new ralmelio.entities.ItemEntrada
                            {
                                ID = item.ID,
                                Entrada = new ralmelio.entities.Entrada
                                {
                                    ID = item.ID,
                                    Codigo = item.Entrada.Codigo
                                }
                            },
                            Quantidade = 0,
                            SKU = new ralmelio.entities.SKU
                            {
                                ID = sku.ID,
                                Variante = new ralmelio.entities.Variante
                                {
                                    ID = variante.ID,
                                    Codigo = variante.Codigo
                                },
                                Posicao = new ralmelio.entities.Posicao
                                {
                                    ID = posicao.ID,
                                    Codigo = posicao.Codigo,
                                    Nome = posicao.Nome
                                },
                                Produto = new ralmelio.entities.Produto
                                {
                                    ID = produto.ID,
                                    Codigo = produto.Codigo
                                }
                            }
                        });
                    }

                    // Adding inside the loop is what makes the next item's Sequencial one higher.
                    entrada.Itens.Add(item);
                }
            }

            return entrada;
        }

        /// <summary>
        /// Recomputes Quantidade, discounts, net prices and ValorTotal in place and returns the
        /// same object. It reads PrecoUnitario1..4 and PercentualDesconto through .Value, so these
        /// must have values when it runs.
        /// </summary>
        public ralmelio.entities.ItemEntrada Prepare(ralmelio.entities.ItemEntrada item)
        {
            List<ralmelio.entities.ProdutoVariacaoPreco> tiposVariacaoComVariante;

            // Recupera o produto.
            if (!item.Produto.VariacaoPreco.HasValue && !item.Produto.MapaPrecoPosicao.ToHasValue())
            {
                Produto bizProduto = new Produto();
                var produto = bizProduto.Get(item.Produto.ID);

                if (produto == null)
                    throw new BusinessException("Produto '" + item.Produto.Codigo + "' não pôde ser encontrado.");


                item.Produto.VariacaoPreco = produto.VariacaoPreco;
                item.Produto.MapaPrecoPosicao = produto.MapaPrecoPosicao;
            }


            // Tipo de variação de preço que faz com que envie preço por variante e posição.
            tiposVariacaoComVariante = new List<ralmelio.entities.ProdutoVariacaoPreco> {
                entities.ProdutoVariacaoPreco.ProdutoVarianteEPosicao,
                entities.ProdutoVariacaoPreco.ProdutoVariante
            };

            // Calcula a quantidade por posição.
            item.Quantidade = item.Posicoes.Sum(a => a.Quantidade);

            // -> Calcula os preços líquidos do item.
            if (item.PrecoUnitario1.GetValueOrDefault(0) < item.PrecoLiquido1.GetValueOrDefault(0)) item.PrecoUnitario1 = item.PrecoLiquido1;
            // Each unit price is raised to at least its net price. For example, unit 40 and net 45
            // make the unit 45 before the discount is taken.
            if (item.PrecoUnitario2.GetValueOrDefault(0) < item.PrecoLiquido2.GetValueOrDefault(0)) item.PrecoUnitario2 = item.PrecoLiquido2;
            if (item.PrecoUnitario3.GetValueOrDefault(0) < item.PrecoLiquido3.GetValueOrDefault(0)) item.PrecoUnitario3 = item.PrecoLiquido3;
            if (item.PrecoUnitario4.GetValueOrDefault(0) < item.PrecoLiquido4.GetValueOrDefault(0)) item.PrecoUnitario4 = item.PrecoLiquido4;
            // The discount is a percentage of the unit price, rounded to two places. For example,
            // unit 50.00 at 12.5% gives 6.25, and the net price becomes 43.75.
            item.DescontoUnitario1 = Math.Round(item.PrecoUnitario1.Value * (Decimal)item.PercentualDesconto.Value / 100, 2);
            item.DescontoUnitario2 = Math.Round(item.PrecoUnitario2.Value * (Decimal)item.PercentualDesconto.Value / 100, 2);
            item.DescontoUnitario3 = Math.Round(item.PrecoUnitario3.Value * (Decimal)item.PercentualDesconto.Value / 100, 2);
            item.DescontoUnitario4 = Math.Round(item.PrecoUnitario4.Value * (Decimal)item.PercentualDesconto.Value / 100, 2);
            // The net price is overwritten here, so on the next Prepare it becomes the floor for
            // the unit price.
            item.PrecoLiquido1 = Math.Round(item.PrecoUnitario1.Value - item.DescontoUnitario1.Value, 2);
            item.PrecoLiquido2 = Math.Round(item.PrecoUnitario2.Value - item.DescontoUnitario2.Value, 2);
            item.PrecoLiquido3 = Math.Round(item.PrecoUnitario3.Value - item.DescontoUnitario3.Value, 2);
            item.PrecoLiquido4 = Math.Round(item.PrecoUnitario4.Value - item.DescontoUnitario4.Value, 2);

            // -> Calcula o valor total.
            if (tiposVariacaoComVariante.Contains(item.Produto.VariacaoPreco.Value))
            {
                // For the two per-variant pricing kinds, the total is summed position by position
                // using each position's price slot. Every other kind uses Quantidade times
                // PrecoLiquido1.
                item.ValorTotal = 0;
                // The map is read one character per position, in the order of the position codes.
                var mapaPreco = item.Produto.MapaPrecoPosicao.ToArray();
                if (mapaPreco == null)
                    throw new BusinessException(string.Format("O mapa de preços do produto '{0}' não foi informado.", item.Produto.Codigo));

                foreach (var posicao in item.Posicoes)
                {
                    // The position code is turned into a number and 1 is subtracted to get the map
                    // index. With the map "1123" and position code "3", the index is 2 and the
                    // character is '2', so PrecoLiquido2 is used. Any character other than '1',
                    // '2' or '3' selects PrecoLiquido4.
                    var tipoPreco = mapaPreco[posicao.SKU.Posicao.Codigo.ToInt32(0) - 1];

                    if (tipoPreco == '1')
                        item.ValorTotal = item.ValorTotal + ((Decimal)posicao.Quantidade.GetValueOrDefault(0) * (item.PrecoLiquido1));
                    else if (tipoPreco == '2')
                        item.ValorTotal = item.ValorTotal + ((Decimal)posicao.Quantidade.GetValueOrDefault(0) * (item.PrecoLiquido2));
                    else if (tipoPreco == '3')
                        item.ValorTotal = item.ValorTotal + ((Decimal)posicao.Quantidade.GetValueOrDefault(0) * (item.PrecoLiquido3));
                    else
                        item.ValorTotal = item.ValorTotal + ((Decimal)posicao.Quantidade.GetValueOrDefault(0) * (item.PrecoLiquido4));
                }
            }
            else
                item.ValorTotal = (Decimal)item.Quantidade.Value * (item.PrecoLiquido1);

            return item;
        }

        /// <summary>
        /// Merges one invoice line into entrada. The barcode is looked up by GTIN, or by Referencia
        /// when GTIN is null. An unknown barcode returns entrada untouched, and Itens is not
        /// initialized in that case. An existing product-and-variant item gets its quantity added
        /// to the barcode SKU's position; otherwise a new item is built with the full grid.
        /// </summary>
        public ralmelio.entities.Entrada PrepareNew(ralmelio.entities.ItemNotaFiscal itemNotaFiscal, ralmelio.entities.Entrada entrada)
        {
            CodigoBarra bizCodigoBarra = new CodigoBarra();
            var codigoBarras = bizCodigoBarra.Get(itemNotaFiscal.GTIN ?? itemNotaFiscal.Referencia);

            // Se o código de barras (GTIN) não encontrado, aborta.
            if (codigoBarras == null)
                return entrada;

            entrada.Itens = entrada.Itens ?? new List<ralmelio.entities.ItemEntrada>();

            // Tenta localizar o item.
            var item = entrada.Itens.Where(a => a.Produto.ID == codigoBarras.SKU.Produto.ID && a.Variante.ID == codigoBarras.SKU.Variante.ID).FirstOrDefault();

            // Não achou o item na base, adiciona grade vazia ao item.
            if (item == null)
            {
                // The product is loaded only for a new item, because its grid and SKUs define the
                // positions.
                Produto bizProduto = new Produto();
                var produto = bizProduto.Get(codigoBarras.SKU.Produto.ID);
                var variante = codigoBarras.SKU.Variante;

                // The invoice's prices fill all four slots, and its Quantidade and ValorTotal are
                // copied. Sequencial is the highest existing value plus one: existing 1, 2 and 5
                // give 6, and an empty list gives 1 because Max returns null there.
                item = new ralmelio.entities.ItemEntrada
                {
                    ID = Guid.NewGuid(),
                    Entrada = new ralmelio.entities.Entrada { ID = entrada.ID },
                    Produto = new ralmelio.entities.Produto { ID = codigoBarras.SKU.Produto.ID, Codigo = codigoBarras.SKU.Produto.Codigo, Nome = codigoBarras.SKU.Produto.Nome },
                    Variante = new ralmelio.entities.Variante { ID = codigoBarras.SKU.Variante.ID, Codigo = codigoBarras.SKU.Variante.Codigo, Nome = codigoBarras.SKU.Variante.Nome },
                    DescontoUnitario1 = itemNotaFiscal.DescontoUnitario,
                    DescontoUnitario2 = itemNotaFiscal.DescontoUnitario,
                    DescontoUnitario3 = itemNotaFiscal.DescontoUnitario,
                    DescontoUnitario4 = itemNotaFiscal.DescontoUnitario,
                    PrecoLiquido1 = itemNotaFiscal.PrecoLiquido,
                    PrecoLiquido2 = itemNotaFiscal.PrecoLiquido,
                    PrecoLiquido3 = itemNotaFiscal.PrecoLiquido,
                    PrecoLiquido4 = itemNotaFiscal.PrecoLiquido,
                    PrecoUnitario1 = itemNotaFiscal.PrecoUnitario,
                    PrecoUnitario2 = itemNotaFiscal.PrecoUnitario,
                    PrecoUnitario3 = itemNotaFiscal.PrecoUnitario,
                    PrecoUnitario4 = itemNotaFiscal.PrecoUnitario,
                    Quantidade = itemNotaFiscal.Quantidade,
                    Sequencial = entrada.Itens.Max(a => a.Sequencial).GetValueOrDefault() + 1,
                    PercentualDesconto = 0,
                    ValorTotal = itemNotaFiscal.ValorTotal,
                    Posicoes = new List<ralmelio.entities.PosicaoEntrada>()
                };

                // Uses the same SKU rule as the other overload. A throw here leaves entrada.Itens
                // without this item, because the item is added only after the loop.
                foreach (var posicao in produto.Grade.Posicoes)
                {
                    var sku = produto.SKUs.FirstOrDefault(a => a.Posicao.ID == posicao.ID && a.Produto.ID == produto.ID && a.Variante.ID == variante.ID);

                    if (sku == null)
                        throw new BusinessException("Produto com Posição de codigo - " + posicao.Codigo + " , variante de codigo "
                        + variante.Codigo + " , e  codigo do produto  " + produto.Codigo + " está sem SKU.");

                    // Only the position whose SKU is the barcode's SKU receives the invoice
                    // quantity; all others start at zero.
                    item.Posicoes.Add(new ralmelio.entities.PosicaoEntrada
                    {
                        ID = Guid.NewGuid(),
                        Item = new ralmelio.entities.ItemEntrada
                        {
                            ID = item.ID,
                            Entrada = new ralmelio.entities.Entrada
                            {
                                ID = item.ID,
                                Codigo = item.Entrada.Codigo
                            }
                        },
                        Quantidade = sku.ID == codigoBarras.SKU.ID ? itemNotaFiscal.Quantidade : 0,
                        SKU = new ralmelio.entities.SKU
                        {
                            ID = sku.ID,
                            Variante = new ralmelio.entities.Variante
                            {
                                ID = variante.ID,
                                Codigo = variante.Codigo
                            },
                            Posicao = new ralmelio.entities.Posicao
                            {
                                ID = posicao.ID,
                                Codigo = posicao.Codigo,
                                Nome = posicao.Nome
                            },
                            Produto = new ralmelio.entities.Produto
                            {
                                ID = produto.ID,
                                Codigo = produto.Codigo
                            }
                        }
                    });
                }

                entrada.Itens.Add(item);
            }
            else // Já existe o item.
            {
                // Localiza a posição.
                var posicao = item.Posicoes.Where(a => a.SKU.ID == codigoBarras.SKU.ID).FirstOrDefault();

                // If no position matches, the quantity is dropped. The item's Quantidade and
                // ValorTotal aren't changed here; Prepare recomputes Quantidade from the
                // positions.
                if (posicao != null)
                    posicao.Quantidade = posicao.Quantidade.GetValueOrDefault() + itemNotaFiscal.Quantidade;
            }

            return entrada;
        }
        /// <summary>
        /// Prepare runs before the data save so that the stored quantity, discounts, net prices and
        /// total match the positions.
        /// </summary>
        public ralmelio.entities.ItemEntrada Save(ralmelio.entities.ItemEntrada item)
        {
            item = Prepare(item);
            item = _data.ItemEntrada.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemEntrada.Delete(id);
        }
    }
}
