/*
 * Builds, prices and stores the items of a Saida, and one position per grid slot inside each item.
 * The class wraps one ralmelio.data.Saida object, reaches its ItemSaida layer for reads, counts,
 * saves and deletes, and hands the same object to the PosicaoSaida it creates, so both read the
 * same credentials and data state. PrepareNew finds a product by product code or barcode and
 * appends one item per variant not yet present, each with looked-up prices and empty positions.
 * Prepare derives quantity, discounts, net prices and total. Save always runs Prepare before
 * storing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using ralmelio.data;

namespace ralmelio.biz
{
    public class ItemSaida: Base
    {

        /// <summary>
        /// Shared data-layer object. The constructor passes this same instance to the PosicaoSaida
        /// property, so credentials set through either class are read back from this one object.
        /// </summary>
        private ralmelio.data.Saida _data;

        /// <summary>
        /// Setting credentials on any of the three business classes updates the document, item
        /// and position data layers together.
        /// </summary>
        public override Guid Credentials
        {
            get => _data.Credentials;
            set => Saida.SetCredentials(_data, value);
        }

        public ItemSaida(ralmelio.data.Saida data)
        { 
           _data = data;
           // The position business object gets the same data object rather than a new one, so both
           // work through one data layer.
           PosicaoSaida = new PosicaoSaida(_data);
        }

        /// <summary>
        /// Creates a fresh data layer. Credentials must then be set before data calls that need
        /// them.
        /// </summary>
        public ItemSaida() : this(new ralmelio.data.Saida())
        { }

        /// <summary>
        /// Returns null when the item does not exist. Otherwise its Posicoes are loaded by
        /// filtering positions on a stub item that carries only the ID.
        /// </summary>
        public ralmelio.entities.ItemSaida Get(Guid id)
        {
            ralmelio.entities.ItemSaida item = _data.ItemSaida.Get(id);

            if (item != null)
                item.Posicoes = _data.ItemSaida.PosicaoSaida.GetAll(new entities.PosicaoSaida {
                    Item = new entities.ItemSaida
                    {
                        ID = item.ID
                    }
                });

            return item;
        }

        /// <summary>
        /// Unlike Get, this returns the items as the data layer gives them and loads no Posicoes.
        /// </summary>
        public List<ralmelio.entities.ItemSaida> GetAll(ralmelio.entities.ItemSaida filtro)
        {
            var itens = _data.ItemSaida.GetAll(filtro);
            
            return itens;
        }

        /// <summary>
        /// Paged form: the sort expression, skip and take are passed to the data layer unchanged.
        /// </summary>
        public List<ralmelio.entities.ItemSaida> GetAll(ralmelio.entities.ItemSaida filtro, string sortExpression, int skip, int take)
        {
            var itens = _data.ItemSaida.GetAll(filtro, sortExpression, skip, take);
            
            return itens;
        }

        public int Count(ralmelio.entities.ItemSaida filtro)
        {
            int count = _data.ItemSaida.Count(filtro);
            return count;
        }

        /// <summary>
        /// Mutates and returns the same saida instance. Items are matched on product ID plus
        /// variant ID, so a second call with the same code adds nothing. Example: a saida with 2
        /// items and a product with 3 variants, one already present, gains 2 items with Sequencial
        /// 3 and 4. If a later variant throws, items added for earlier variants stay in
        /// saida.Itens.
        /// </summary>
        public ralmelio.entities.Saida PrepareNew(string codigoProdutoOuBarras, ralmelio.entities.Saida saida)
        {
            // New items copy the saida ID into their back-references, so an empty ID is rejected
            // first.
            if (saida.ID.ToNullIfEmpty() == null)
                throw new BusinessException("A saída em questão não foi informada.");

            var biz = new Produto();
            var bizPreco = new PrecoProduto();
            ralmelio.entities.CodigoBarra objCodigo= null;
            string tamanhoCodBarra = string.Empty;

            // Pricing modes in which the price is looked up per variant rather than per product.
            var variacoesPreco = new List<ProdutoVariacaoPreco> 
            {
                ProdutoVariacaoPreco.VariacaoPreco,
                ProdutoVariacaoPreco.MapaPosicao
            };

            // The input is tried as a product code first, taking the first match. The product is
            // then reloaded by ID so that its SKUs, variants and grid are present.
            var produto = biz.GetAll(null, new ralmelio.entities.Produto { Codigo = codigoProdutoOuBarras }).FirstOrDefault();
            if (produto != null)
                produto = biz.Get(produto.ID);
            else
            {
                // Only when no product code matches is the input treated as a barcode.
                var bzCodBarra = new CodigoBarra();
                objCodigo = bzCodBarra.Get(codigoProdutoOuBarras);
                if (objCodigo == null)
                    throw new BusinessException("O produto " + codigoProdutoOuBarras + " não pode ser encontrado.");

                if (!objCodigo.Ativo)
                    throw new BusinessException("O código de barras '" + codigoProdutoOuBarras + "' está inativo.");
              
                // Remembers the barcode's position name. It stays empty when the product was found
                // by code, and that skips the position check below.
                tamanhoCodBarra = objCodigo.SKU.Posicao.Nome ?? string.Empty;

                produto = biz.Get(objCodigo.SKU.Produto.ID);
            }

            if (produto == null)
                throw new BusinessException("O produto " + codigoProdutoOuBarras + " não pode ser encontrado ou está inativo.");

             //Caso possua o código de barras a posição dele seja validada.
            if (tamanhoCodBarra != string.Empty)
            {
                // Rejects the barcode when any SKU of the product has a position with that name
                // marked inactive.
                var validaPosicao = produto.SKUs.Where(a => a.Posicao.Nome == tamanhoCodBarra && a.Posicao.Ativa == false).ToList();
                if (validaPosicao.Count > 0)
                    throw new BusinessException("O produto " + codigoProdutoOuBarras + " está com a posição '" + tamanhoCodBarra.Trim().ToUpper() + "' inativa");
            }


            // Creates the list when it is null, so the duplicate check and Add below work on a new
            // saida.
            saida.Itens = saida.Itens ?? new List<entities.ItemSaida>(); 

            if (produto.Variantes.Count() == 0)
                throw new BusinessException("O produto " + codigoProdutoOuBarras + " não possui nenhuma variante cadastrada .");

            foreach (var variante in produto.Variantes)
            {
                // Variants that already have an item in this saida are skipped, so no item is
                // duplicated.
                if (!saida.Itens.Any(a => a.Produto.ID == produto.ID && a.Variante.ID == variante.ID))
                {
                    var precoProduto = new ralmelio.entities.PrecoProduto();
                    // Prices are looked up only when the saida has a price table. Otherwise the
                    // zero prices below are used.
                    if ((saida.TabelaPreco?.ID).ToHasValue())
                    {
                        if(variacoesPreco.Contains(produto.VariacaoPreco.Value))
                            precoProduto = bizPreco.Get(produto.ID, variante.ID, saida.TabelaPreco.ID);
                        else
                            precoProduto = bizPreco.Get(produto.ID, saida.TabelaPreco.ID);
                    }


                    // A missing price, or one with an empty ID, falls back to zero for all four
                    // prices.
                    precoProduto = precoProduto != null && precoProduto.ID.ToNullIfEmpty() != null ? precoProduto : new ralmelio.entities.PrecoProduto {
                        Preco1 = 0,
                        Preco2 = 0,
                        Preco3 = 0,
                        Preco4 = 0
                    };

                    // Sequencial continues from the current item count. Quantity, discount percent
                    // and unit discounts start at zero. The unit and net prices both start at the
                    // looked-up price.
                    var item = new ralmelio.entities.ItemSaida
                    {
                        ID = Guid.NewGuid(),
                        Sequencial = saida.Itens.Count() + 1,
                        Saida = new ralmelio.entities.Saida
                        {
                            ID = saida.ID,
                            Codigo = saida.Codigo
                        },
                        Produto = new ralmelio.entities.Produto
                        {
                            ID = produto.ID,
                            Codigo = produto.Codigo,
                            Nome = produto.Nome
                        },
                        Variante = new ralmelio.entities.Variante
                        {
                            ID = variante.ID, 
                            Codigo = variante.Codigo, 
                            Nome = variante.Nome
                        },
                        Quantidade = 0,
                        PercentualDesconto = 0,
                        PrecoLiquido1 = precoProduto.Preco1,
                        PrecoLiquido2 = precoProduto.Preco2,
                        PrecoLiquido3 = precoProduto.Preco3,
                        PrecoLiquido4 = precoProduto.Preco4,
                        DescontoUnitario1 = 0,
                        DescontoUnitario2 = 0,
                        DescontoUnitario3 = 0,
                        DescontoUnitario4 = 0,
                        PrecoUnitario1 = precoProduto.Preco1,
                        PrecoUnitario2 = precoProduto.Preco2,
                        PrecoUnitario3 = precoProduto.Preco3,
                        PrecoUnitario4 = precoProduto.Preco4,
                        ValorTotal = 0,
                        Posicoes = new List<entities.PosicaoSaida>()
                    };


                    //Criando as posições
                    foreach (var posicao in produto.Grade.Posicoes)
                    {
                        // Each grid position needs an SKU that matches position, product and
                        // variant. One missing SKU aborts the call before this item is added.
                        var sku = produto.SKUs.FirstOrDefault(a => 
                            a.Posicao.ID == posicao.ID && 
                            a.Produto.ID == produto.ID && 
                            a.Variante.ID == variante.ID);

                        if (sku == null)
                            throw new BusinessException("Produto com Posição de codigo - " + posicao.Codigo + " , variante de codigo "+variante.Codigo+" , e  codigo do produto  " + produto.Codigo + " está sem SKU.");

                        // Quantidade is left null until it is filled in. Prepare treats a null
                        // quantity as 0.
                        item.Posicoes.Add(new entities.PosicaoSaida
                        {
                            ID = Guid.NewGuid(),
                            Item = new entities.ItemSaida {
                                ID = item.ID,
                                Saida = new entities.Saida { 
                                    ID = item.Saida.ID,
                                    Codigo = item.Saida.Codigo
                                }
                            },
                            Quantidade = null,
                            SKU = new entities.SKU
                            {
                                ID = sku.ID,
                                Variante = new entities.Variante { 
                                    ID = variante.ID,
                                    Codigo = variante.Codigo
                                },
                                Posicao = new entities.Posicao { 
                                    ID = posicao.ID,
                                    Codigo = posicao.Codigo,
                                    Nome = posicao.Nome
                                },
                                Produto = new entities.Produto { 
                                    ID = produto.ID,
                                    Codigo = produto.Codigo
                                }
                            }
                        });
                    }


                    saida.Itens.Add(item);
                }
            }
            
            return saida;
        }

        /// <summary>
        /// Fills derived values in place and returns the same item. Values already set for a unit
        /// discount or net price are kept, so only empty ones are computed.
        /// </summary>
        public ralmelio.entities.ItemSaida Prepare(ralmelio.entities.ItemSaida item)
        {
            var bizProduto = new Produto();


            var variacoesPreco = new List<ProdutoVariacaoPreco> 
            {
                ProdutoVariacaoPreco.VariacaoPreco,
                ProdutoVariacaoPreco.MapaPosicao
            };

            // Pricing mode and price map are loaded from the stored product only when the item
            // carries neither.
            if (!item.Produto.VariacaoPreco.HasValue && !item.Produto.MapaPrecoPosicao.ToHasValue())
            {
                var produtoPesq = bizProduto.Get(item.Produto.ID);
                if (produtoPesq == null)
                    throw new BusinessException("Produto '" + item.Produto.Codigo + "' não pôde ser encontrado.");

                item.Produto.VariacaoPreco = produtoPesq.VariacaoPreco;
                item.Produto.MapaPrecoPosicao = produtoPesq.MapaPrecoPosicao;
            }

            // Null position quantities are skipped by the sum, so an item with no filled positions
            // gets 0.
            item.Quantidade = item.Posicoes.Sum(a => a.Quantidade);


            // A unit price below the net price is raised to it, for example unit 10 and net 12
            // gives unit 12. A null unit price compares false and stays null.
            if (item.PrecoUnitario1 < (item.PrecoLiquido1 ?? 0))
                item.PrecoUnitario1 = item.PrecoLiquido1;

            if (item.PrecoUnitario2 < (item.PrecoLiquido2 ?? 0))
                item.PrecoUnitario2 = item.PrecoLiquido2;

            if (item.PrecoUnitario3 < (item.PrecoLiquido3 ?? 0))
                item.PrecoUnitario3 = item.PrecoLiquido3;

            if (item.PrecoUnitario4 < (item.PrecoLiquido4 ?? 0))
                item.PrecoUnitario4 = item.PrecoLiquido4;

            // When no discount is set, it becomes unit price × percent / 100, rounded to 2 places.
            // For example 50 at 10% gives 5.00.
            if(item.PrecoUnitario1 != null)
                item.DescontoUnitario1 = item.DescontoUnitario1 ?? Math.Round((decimal)item.PrecoUnitario1 * (decimal)item.PercentualDesconto / 100, 2);

            if (item.PrecoUnitario2 != null)
                item.DescontoUnitario2 = item.DescontoUnitario2 ?? Math.Round((decimal)item.PrecoUnitario2 * (decimal)item.PercentualDesconto / 100, 2);

            if (item.PrecoUnitario3 != null)
                item.DescontoUnitario3 = item.DescontoUnitario3 ?? Math.Round((decimal)item.PrecoUnitario3 * (decimal)item.PercentualDesconto / 100, 2);

            if (item.PrecoUnitario4 != null)
                item.DescontoUnitario4 = item.DescontoUnitario4 ?? Math.Round((decimal)item.PrecoUnitario4 * (decimal)item.PercentualDesconto / 100, 2);

            // When no net price is set, it becomes unit price minus discount. For example 50 −
            // 5.00 gives 45.00.
            if (item.PrecoUnitario1 != null)
                item.PrecoLiquido1 = item.PrecoLiquido1 ?? Math.Round((decimal)item.PrecoUnitario1 - (decimal)item.DescontoUnitario1, 2);

            if (item.PrecoUnitario2 != null)
                item.PrecoLiquido2 = item.PrecoLiquido2 ?? Math.Round((decimal)item.PrecoUnitario2 - (decimal)item.DescontoUnitario2, 2);

            if (item.PrecoUnitario3 != null)
                item.PrecoLiquido3 = item.PrecoLiquido3 ?? Math.Round((decimal)item.PrecoUnitario3 - (decimal)item.DescontoUnitario3, 2);

            if (item.PrecoUnitario4 != null)
                item.PrecoLiquido4 = item.PrecoLiquido4 ?? Math.Round((decimal)item.PrecoUnitario4 - (decimal)item.DescontoUnitario4, 2);

            // In map-based modes each position picks one of the four net prices. Other modes use
            // net price 1 for the whole quantity.
            if (variacoesPreco.Contains(item.Produto.VariacaoPreco.Value))
            {
                // Reset first because the loop below accumulates into the total.
                item.ValorTotal = 0;

                var mapaPosicao = item.Produto.MapaPrecoPosicao?.ToArray();
                if (mapaPosicao == null)
                    throw new BusinessException("O mapa de preços do produto '" + item.Produto.Codigo + "' não foi informado.");

                foreach (var posicao in item.Posicoes)
                {
                    // Position codes are 1-based indexes into the map string, so each code must
                    // lie between 1 and the map length. For example, map "1123" with position code
                    // "3" reads '2'.
                    var precoMarcado = mapaPosicao[posicao.SKU.Posicao.Codigo.ToInt32()-1];


                    // '1' to '3' select net prices 1 to 3, and any other character selects net
                    // price 4. A null quantity adds nothing.
                    if (precoMarcado == '1')
                        item.ValorTotal += (decimal)posicao.Quantidade.GetValueOrDefault(0) * item.PrecoLiquido1;
                    else if (precoMarcado == '2')
                        item.ValorTotal += (decimal)posicao.Quantidade.GetValueOrDefault(0) * item.PrecoLiquido2;
                    else if (precoMarcado == '3')
                        item.ValorTotal += (decimal)posicao.Quantidade.GetValueOrDefault(0) * item.PrecoLiquido3;
                    else
                        item.ValorTotal += (decimal)posicao.Quantidade.GetValueOrDefault(0) * item.PrecoLiquido4;
                }
            }
            else
            {
                // For example, quantity 6 at net price 45 gives 270. A null net price gives 0.
                item.ValorTotal = (decimal)item.Quantidade.Value * (item.PrecoLiquido1 ?? 0);
            }

           
            return item;
        }

        /// <summary>
        /// Prepare runs first so the stored quantity, prices and total reflect the current
        /// positions.
        /// </summary>
        public ralmelio.entities.ItemSaida Save(ralmelio.entities.ItemSaida item)
        {
            item = Prepare(item);

            item = _data.ItemSaida.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemSaida.Delete(id);
        }

        /// <summary>
        /// Position operations that work through the same data object as this class.
        /// </summary>
        public PosicaoSaida PosicaoSaida
        {
            get;
            set;
        }

    }
}
