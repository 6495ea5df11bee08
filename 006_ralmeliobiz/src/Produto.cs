/*
 * Implements business rules for products: it loads a product with its related collections, builds
 * blank child records, validates and normalises a product before it is stored, and passes product,
 * SKU and variant operations through to a data-access object. Every read and write goes through
 * the `_data` object. Save runs Prepare and then `_data.Save`; SaveIntegracao runs
 * PrepareIntegracao and then the same save. The PrepareNew* helpers change the product they
 * receive and return that same instance, so callers can chain them. Rule violations are reported
 * by throwing BusinessException. Both Prepare methods reload the stored version through Get to
 * compare grades, and they copy Credentials onto helper objects they create.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CodigoBarra = ralmelio.entities.CodigoBarra;
using Colecao = ralmelio.entities.Colecao;
using Fabricacao = ralmelio.entities.Fabricacao;
using Produto = ralmelio.entities.Produto;
using Unidade = ralmelio.entities.Unidade;

namespace ralmelio.biz
{
    /// <summary>
    /// Adds one field, the data object, to Base. Most methods either forward to it or create
    /// further business or data objects on the spot, so an instance carries little state of its
    /// own.
    /// </summary>
    public class Produto : Base
    {
        /// <summary>
        /// Data-access object behind every read and write in this class. It is set once in a
        /// constructor and never replaced.
        /// </summary>
        private readonly ralmelio.data.Produto _data;
        public Produto(ralmelio.data.Produto data) => _data = data;
        /// <summary>
        /// Creates its own data object. The other constructor lets a caller supply one instead.
        /// </summary>
        public Produto() : this(new ralmelio.data.Produto())
        { }

        #region Get data
        /// <summary>
        /// Returns null when the data layer finds no product. Otherwise each child collection is
        /// filled by its own query, filtered by a stub Produto that carries only the ID. Colecoes,
        /// Variantes, Looks and CodigosBarra are sorted by Codigo and Midias by Sequencia. Grupos,
        /// Fabricacoes, Combinados, Similares and SKUs keep the order the data layer returns.
        /// </summary>
        public virtual ralmelio.entities.Produto Get(Guid id)
        {
            var result = _data.Get(id);
            if (result != null)
            {
                result.Colecoes = _data.GetAllColecao(new ColecaoProduto { Produto = new ralmelio.entities.Produto { ID = result.ID } }).OrderBy(a => a.Codigo).ToList();
                result.Grupos = _data.GetAllGrupo(new GrupoProduto { Produto = new ralmelio.entities.Produto { ID = result.ID } });
                result.Fabricacoes = _data.GetAllFabricacao(new Fabricacao() { Produto = new ralmelio.entities.Produto { ID = result.ID } });
                result.Variantes = _data.GetAllVariante(new Variante { Produto = new ralmelio.entities.Produto { ID = result.ID } }).OrderBy(a => a.Codigo).ToList();
                result.Midias = _data.GetAllMidiaProduto(new MidiaProduto { Produto = new ralmelio.entities.Produto { ID = result.ID } }).OrderBy(a => a.Sequencia).ToList();
                result.Looks = _data.GetAllLook(new LookProduto { Produto = new ralmelio.entities.Produto { ID = result.ID } }).OrderBy(a => a.Codigo).ToList();
                result.Combinados = _data.GetAllCombinacao(new CombinacaoProduto() { Produto = new ralmelio.entities.Produto { ID = result.ID } });
                result.Similares = _data.GetAllSimilaridade(new SimilaridadeProduto() { Produto = new ralmelio.entities.Produto { ID = result.ID } });
                result.SKUs = _data.GetAllSKU(new SKU { Produto = new ralmelio.entities.Produto { ID = result.ID } });
                // Barcodes hang off SKUs, so the product ID is nested inside an SKU stub rather
                // than set on the barcode filter directly.
                result.CodigosBarra = _data.GetAllCodigoBarra(new ralmelio.entities.CodigoBarra { SKU = new SKU { Produto = new ralmelio.entities.Produto { ID = result.ID } } }).OrderBy(a => a.Codigo).ToList();

                // Each variant's media need one extra query, so a product with five variants costs
                // five more calls. Unlike the product-level Midias, these lists are not sorted.
                if (result.Variantes != null)
                    foreach (var variante in result.Variantes)
                    {
                        variante.Midias = _data.GetAllMidiaProduto(new MidiaProduto { Variante = new Variante { ID = variante.ID } });
                    }

                // Grade positions are loaded only when the product has a grade, and they are
                // ordered by the value ToInt32(0) gives for each position Codigo.
                if (result.Grade != null)
                {
                    // A separate data.Grade object is created and given the current Credentials,
                    // instead of going through `_data`.
                    var gradeData = new data.Grade { Credentials = Credentials };
                    result.Grade.Posicoes = gradeData.Posicao.GetAll(new ralmelio.entities.Posicao { Grade = new ralmelio.entities.Grade { ID = result.Grade.ID } }, null, null, null)
                                                         .OrderBy(a => a.Codigo.ToInt32(0)).ToList();
                }

                // Prices come from the price-table data object, again with the caller's
                // Credentials, and are ordered by the Codigo of each price's table.
                var tabelaPrecoData = new data.TabelaPreco { Credentials = Credentials };
                result.Precos = tabelaPrecoData.GetAllPrecoProduto(new ralmelio.entities.PrecoProduto() { Produto = new ralmelio.entities.Produto { ID = result.ID } }).OrderBy(a => a.TabelaPreco.Codigo).ToList();
            }
            return result;
        }
        /// <summary>
        /// Plain filtered search. All five filter arguments reach the data layer unchanged. The
        /// result has none of the child collections that Get fills in.
        /// </summary>
        public virtual List<ralmelio.entities.Produto> GetAll(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Produto filtroDe, ralmelio.entities.Produto filtroAte, List<ralmelio.entities.Produto> filtroEm)
        {
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }
        /// <summary>
        /// Convenience overload. The range filters default to null and the list filter is always
        /// null.
        /// </summary>
        public virtual List<ralmelio.entities.Produto> GetAll(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Produto filtroDe = null, ralmelio.entities.Produto filtroAte = null)
        {
            return GetAll(chaves, filtro, filtroDe, filtroAte, null);
        }
        /// <summary>
        /// Paged and sorted form of the search. sortExpression, skip and take are passed straight
        /// to the data layer.
        /// </summary>
        public virtual List<ralmelio.entities.Produto> GetAll(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Produto filtroDe, ralmelio.entities.Produto filtroAte, List<ralmelio.entities.Produto> filtroEm
                                                               , string sortExpression, int skip, int take)
        {
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return result;
        }
        /// <summary>
        /// Loads the products for the given IDs, then enriches each one with five more calls:
        /// group, barcodes, store-visible media, SKUs and variants. The loop reads item.Grupo.ID,
        /// so it depends on every returned product having a Grupo object.
        /// </summary>
        public virtual List<ralmelio.entities.Produto> GetAll(List<Guid> ids)
        {
            var result = _data.GetAll(ids);

            foreach (var item in result)
            {
                // The group is fetched through a new Grupo business object, one call per product,
                // so it replaces the stub the list query returned.
                item.Grupo = new Grupo().Get(item.Grupo.ID);
                item.CodigosBarra = _data.GetAllCodigoBarra(new ralmelio.entities.CodigoBarra { SKU = new SKU { Produto = new ralmelio.entities.Produto { ID = item.ID } } });
                // The media filter sets only the Loja display flag, so this list can differ from
                // the full Midias that Get loads.
                item.Midias = _data.GetAllMidiaProduto(new MidiaProduto { Produto = new ralmelio.entities.Produto { ID = item.ID }, Exibir = new MidiaProdutoExibir { Loja = true } });
                item.SKUs = _data.GetAllSKU(new SKU { Produto = new ralmelio.entities.Produto { ID = item.ID } });
                item.Variantes = _data.GetAllVariante(new Variante { Produto = new ralmelio.entities.Produto { ID = item.ID } });
            }

            return result;
        }
        /// <summary>
        /// Unfiltered total as reported by the data layer.
        /// </summary>
        public virtual int Count()
        {
            var result = _data.Count();
            return result;
        }
        /// <summary>
        /// Takes the same filter arguments as GetAll. Prepare and PrepareIntegracao use it with a
        /// Codigo-only filter to detect an existing product code before an insert.
        /// </summary>
        public virtual int Count(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Produto filtroDe, ralmelio.entities.Produto filtroAte, List<ralmelio.entities.Produto> filtroEm)
        {
            var result = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }
        #endregion
        #region Prepare data
        /// <summary>
        /// IndicaCadastroSimplificado starts from the "Core.ModoMiniMercado" parameter. It is true
        /// only if the parameter's text parses as a boolean true, so "True" gives true while "1" or
        /// an empty value leaves it false.
        /// </summary>
        public ralmelio.entities.Produto PrepareNew()
        {
            bool enabled = false;

            if (bool.TryParse(new Config().Parametro.GetValor("Core.ModoMiniMercado").ToString(), out bool modoMiniMercado))
            {
                enabled = modoMiniMercado;
            }

            // Blank product with a fresh ID and today's date (no time part). Its status is
            // Desenvolvimento, so Prepare's approval checks do not apply yet and its barcodes may
            // still be deleted.
            var result = new ralmelio.entities.Produto
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Descricao = string.Empty,
                Nome = string.Empty,
                Ativo = true,
                CadastradoEm = DateTime.Today,
                MapaPrecoPosicao = new String('1', 48),
                PossuiSKU = false,
                Status = ProdutoStatus.Desenvolvimento,
                VariacaoCusto = ProdutoVariacaoPreco.PorVarianteTamanho,
                VariacaoPreco = ProdutoVariacaoPreco.PorVarianteTamanho,
                Temporada = Temporada.AnoTodo,
                IndicaCadastroSimplificado = enabled
            };
            return result;
        }
        /// <summary>
        /// Appends a new, inactive variant whose code is the last non-deleted variant's code plus
        /// one. The zero-padding width copies that code's length. For example, "007" gives the
        /// format "000", and 7 + 1 renders as "008". When every existing variant is deleted, the
        /// format is "000". When Variantes was null, the format stays empty, so the number is not
        /// padded.
        /// </summary>
        public ralmelio.entities.Produto PrepareNewVariante(ralmelio.entities.Produto item)
        {
            var varianteFormat = new StringBuilder();

            if (item.Variantes == null)
                item.Variantes = new List<Variante>();
            else if (item.Variantes.Any(obj => !obj.Deleted))
            {
                var lastOrDefault = item.Variantes.LastOrDefault(obj => !obj.Deleted);
                // Each character of the last code adds one '0' to the format. The width therefore
                // follows the length of that code, and a number that outgrows it is not cut: with
                // "99", the format "00" renders 100 as "100".
                if (lastOrDefault == null) { }
                else lastOrDefault.Codigo.ToCharArray().ToList().ForEach(obj => varianteFormat.Append("0"));
            }
            else
                varianteFormat.Append("000");

            // Midias is made non-null here and in the other PrepareNew* helpers, so the caller can
            // rely on it afterwards.
            item.Midias = item.Midias ?? new List<MidiaProduto>();
            // The argument is built before Add runs, so LastOrDefault still sees the previous last
            // variant and not the one being added.
            item.Variantes.Add(new Variante()
            {
                ID = Guid.NewGuid(),
                Codigo = ((item.Variantes.LastOrDefault(obj => !obj.Deleted)?.Codigo).ToInt32(0) + 1).ToString(varianteFormat.ToString()),
                Nome = "",
                Produto = new ralmelio.entities.Produto { ID = item.ID },
                Ativa = false,
                PeriodoVendas = new Periodo { Inicio = null, Termino = null }
            });

            return item;
        }
        /// <summary>
        /// Appends a price with all four values at zero and an empty TabelaPreco. Prepare rejects a
        /// non-deleted price whose table has no ID, so the caller must pick a table before saving.
        /// </summary>
        public ralmelio.entities.Produto PrepareNewPrecoProduto(ralmelio.entities.Produto item)
        {

            if (item.Precos == null)
                item.Precos = new List<ralmelio.entities.PrecoProduto>();

            item.Midias = item.Midias ?? new List<MidiaProduto>();
            item.Precos.Add(new ralmelio.entities.PrecoProduto()
            {
                ID = Guid.NewGuid(),
                Produto = new ralmelio.entities.Produto { ID = item.ID },
                TabelaPreco = new ralmelio.entities.TabelaPreco(),
                Preco1 = 0,
                Preco2 = 0,
                Preco3 = 0,
                Preco4 = 0,
                Promocao = new TabelaPrecoPromocao
                {
                    PercentualDesconto = 0,
                    LimiteDesconto = 0,
                    Periodo = new Periodo { Inicio = null, Termino = null }
                }
            });

            return item;
        }
        /// <summary>
        /// Appends an inactive photo medium with every display channel off and an empty URL and
        /// title.
        /// </summary>
        public ralmelio.entities.Produto PrepareNewMidia(ralmelio.entities.Produto item)
        {
            if (item.Midias == null)
                item.Midias = new List<MidiaProduto>();

            item.Midias.Add(new MidiaProduto()
            {
                ID = Guid.NewGuid(),
                Produto = new ralmelio.entities.Produto { ID = item.ID },
                Sequencia = item.Midias.Count + 1,
                Exibir = new MidiaProdutoExibir { AFV = false, B2B = false, B2C = false, Catalogo = false, Franquia = false, Loja = false },
                Tipo = MidiaProdutoTipo.Foto,
                Url = string.Empty,
                Titulo = string.Empty,
                Ativa = false
            });
            return item;
        }
        /// <summary>
        /// Appends an active EAN barcode with a blank code and empty variant and position stubs.
        /// Prepare rejects a blank code on a non-deleted barcode, so it must be filled before
        /// saving.
        /// </summary>
        public ralmelio.entities.Produto PrepareNewCodigoBarra(ralmelio.entities.Produto item)
        {
            if (item.CodigosBarra == null)
                item.CodigosBarra = new List<ralmelio.entities.CodigoBarra>();

            item.Midias = item.Midias ?? new List<MidiaProduto>();
            item.CodigosBarra.Add(new ralmelio.entities.CodigoBarra()
            {
                ID = Guid.NewGuid(),
                SKU = new SKU { Produto = new ralmelio.entities.Produto { ID = item.ID }, Variante = new Variante(), Posicao = new ralmelio.entities.Posicao() },
                Tipo = CodigoBarraTipo.EAN,
                Codigo = string.Empty,
                Ativo = true
            });

            return item;
        }

        /// <summary>
        /// Adds a similar-product link unless one with the same code already exists. The comparison
        /// ignores case and trailing spaces only: "abc " matches "ABC", but " abc" does not. When
        /// the code is new, the product is found by code and the method throws if there is none.
        /// </summary>
        public ralmelio.entities.Produto PrepareNewSimilar(ralmelio.entities.Produto item, string codigoProdutoSimilar)
        {
            if (item.Similares == null)
                item.Similares = new List<SimilaridadeProduto>();

            item.Midias = item.Midias ?? new List<MidiaProduto>();

            if (item.Similares.Any(a => a.Similar.Codigo.ToLower().TrimEnd() == codigoProdutoSimilar.ToLower().TrimEnd()))
                return item;

            // The first product returned for a Codigo-only filter is linked, so which product that
            // is depends on how the data layer matches the code.
            var produtoSimilar = GetAll(null, new ralmelio.entities.Produto { Codigo = codigoProdutoSimilar }, null, null, null).
                                       FirstOrDefault();

            if (produtoSimilar == null)
                throw new BusinessException("Não foi possível encontrar o produto com o código '" + codigoProdutoSimilar + "'");

            item.Similares.Add(new SimilaridadeProduto()
            {
                ID = Guid.NewGuid(),
                Produto = new ralmelio.entities.Produto { ID = item.ID },
                Similar = produtoSimilar
            });

            return item;

        }
        /// <summary>
        /// Works the same way as PrepareNewSimilar but fills Combinados. The duplicate test ignores
        /// case and trailing spaces, and a code with no matching product throws.
        /// </summary>
        public ralmelio.entities.Produto PrepareNewCombinado(ralmelio.entities.Produto item, string codigoProdutoCombinado)
        {
            if (item.Combinados == null)
                item.Combinados = new List<CombinacaoProduto>();

            item.Midias = item.Midias ?? new List<MidiaProduto>();

            // An already-linked code returns the product unchanged, without a lookup and without
            // an error.
            if (item.Combinados.Any(a => a.Combinado.Codigo.ToLower().TrimEnd() == codigoProdutoCombinado.ToLower().TrimEnd()))
                return item;

            var produtoCombinado = GetAll(null, new ralmelio.entities.Produto { Codigo = codigoProdutoCombinado }, null, null, null)
                .FirstOrDefault();

            if (produtoCombinado == null)
                throw new BusinessException("Não foi possível encontrar o produto com o código '" + codigoProdutoCombinado + "'");

            item.Combinados.Add(new CombinacaoProduto()
            {
                ID = Guid.NewGuid(),
                Produto = new ralmelio.entities.Produto { ID = item.ID },
                Combinado = produtoCombinado
            });

            return item;
        }
        #endregion
        #region Save
        /// <summary>
        /// Validation and normalisation run by Save before storing. It changes the item as it goes:
        /// it resolves fiscal IDs, fills defaults, stores uploaded files and picks the main image.
        /// It stops at the first broken rule with a BusinessException. Some steps also write other
        /// records (grade, grade type, unit, files) before a later check may still fail.
        /// </summary>
        public ralmelio.entities.Produto Prepare(ralmelio.entities.Produto item)
        {
            if (item == null)
                throw new BusinessException("Nenhum produto foi informado.");

            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome do produto deve ser informado.");

            // When only a code is given for NCM, OrigemTributo or GrupoFiscalProduto, its ID is
            // looked up by code, and Guid.Empty is used if nothing is found. These lookups run
            // before the approval checks, so a product that carries only codes can still pass
            // them.
            if (item.Fisco?.NCM?.Codigo.ToHasValue() == true && item.Fisco?.NCM?.ID.ToHasValue() == false)
            {
                item.Fisco.NCM.ID = new NCM().GetAll(null, new ralmelio.entities.NCM { Codigo = item.Fisco.NCM.Codigo }).FirstOrDefault()?.ID ?? Guid.Empty;
            }

            if (item.Fisco?.OrigemTributo?.Codigo.ToHasValue() == true && item.Fisco?.OrigemTributo?.ID.ToHasValue() == false)
            {
                item.Fisco.OrigemTributo.ID = new OrigemTributo().GetAll(null, new ralmelio.entities.OrigemTributo { Codigo = item.Fisco.OrigemTributo.Codigo }).FirstOrDefault()?.ID ?? Guid.Empty;
            }

            if (item.Fisco?.GrupoFiscalProduto?.Codigo.ToHasValue() == true && item.Fisco?.GrupoFiscalProduto?.ID.ToHasValue() == false)
            {
                item.Fisco.GrupoFiscalProduto.ID = new GrupoFiscalProduto()
                    .GetAll(null, new ralmelio.entities.GrupoFiscalProduto { Codigo = item.Fisco.GrupoFiscalProduto.Codigo })
                    .FirstOrDefault()
                    ?.ID ?? Guid.Empty;
            }

            // An empty NCM code is allowed, but a code of 1 to 7 characters is rejected. For
            // example, "1234567" fails and "12345678" passes. This runs after the ID lookup above.
            if ((item.Fisco?.NCM?.Codigo ?? string.Empty).Length > 0 && (item.Fisco?.NCM?.Codigo ?? string.Empty).Length < 8)
                throw new BusinessException("O NCM deve conter no mínimo 8 caracteres.");

            // The data layer decides whether the save is an insert. The duplicate-code check runs
            // only for inserts with a non-blank code, so an update may keep its existing code.
            var changeKind = _data.GetChangeKindFor("Product", item);
            if (changeKind == ChangeKind.Insert)
            {
                if (!string.IsNullOrWhiteSpace(item.Codigo) && Count(null, new ralmelio.entities.Produto { Codigo = item.Codigo }, null, null, null) > 0)
                    throw new BusinessException("Já existe um registro com o código '" + item.Codigo + "'. Por favor verifique antes de inserir um novo.");
            }

            // Status Aprovado requires a grade, fiscal group, NCM, tax origin, at least one
            // non-deleted active variant (a null Ativa counts as inactive) and a unit code. These
            // checks run before the simplified-registration defaults below, so those defaults
            // cannot help a product pass approval within the same call.
            if (item.Status == ProdutoStatus.Aprovado)
            {
                if (item.Grade?.ID.ToNullIfEmpty() == null)
                    throw new BusinessException("Não é possível APROVAR este produto, porque ele ainda não possui uma GRADE definida.");

                if (item.Fisco?.GrupoFiscalProduto?.ID.ToNullIfEmpty() == null)
                    throw new BusinessException("Não é possível APROVAR este produto, porque ele ainda não possui um GRUPO FISCAL DEFINIDO.");

                if (item.Fisco?.NCM?.ID.ToNullIfEmpty() == null)
                    throw new BusinessException("Não é possível APROVAR este produto, porque ele ainda não possui um N.C.M. definido.");

                if (item.Fisco?.OrigemTributo?.ID.ToNullIfEmpty() == null)
                    throw new BusinessException("Não é possível APROVAR este produto, porque ele ainda não possui uma ORIGEM DE TRIBUTO definida.");

                // Comparing with true also rejects a null Variantes list.
                if (item.Variantes?.Any(a => !a.Deleted && a.Ativa.GetValueOrDefault(false)) != true)
                    throw new BusinessException("Para APROVAR um produto, ele precisa possuir pelo menos uma VARIANTE/COR definida e ativa.");

                if (string.IsNullOrWhiteSpace(item.Unidade?.Codigo))
                    throw new BusinessException("Para APROVAR um produto, ele precisa possuir uma unidade selecionada");

            }

            // A missing Fator is replaced with one priced at zero, so the saved product always
            // carries a Fator.
            if (item.Fator == null)
            {
                item.Fator = new ProdutoFator()
                {
                    Preco = 0
                };
            }

            // In simplified-registration mode, a missing grade, unit or variant list is filled
            // with fixed defaults. The shared default grade, its type and the "UN" unit are
            // created in the store the first time they are needed.
            if (item.IndicaCadastroSimplificado == true)
            {
                Grade gBiz = new Grade();
                TipoGrade tBiz = new TipoGrade();
                Unidade uBiz = new Unidade();
                if (item.Grade == null || item.Grade.ID == Guid.Empty)
                {
                    // The same fixed identifier is used to look up, create and assign the default
                    // grade, so later saves find the grade created here instead of making another.
                    var grade = gBiz.Get(Guid.Parse("5507D713-59F8-4BA9-89AC-7AD1F9BFE567"));
                    if (grade == null)
                    {
                        var tpGrade = tBiz.Get(Guid.Parse("8C17A8A3-2F4A-4D91-83F6-3D08E416D1DC"));
                        if (tpGrade == null)
                        {
                            tpGrade = new ralmelio.entities.TipoGrade()
                            {
                                Nome = "Base Produto Simplificado",
                                ID = Guid.Parse("8C17A8A3-2F4A-4D91-83F6-3D08E416D1DC")
                            };
                            tBiz.Save(tpGrade);
                        }
                        // The default grade is named "Unico". It has a single active position
                        // named "UN" with code "1", and it refers to the default grade type by
                        // that type's fixed ID.
                        grade = new ralmelio.entities.Grade()
                        {
                            Ativo = true,
                            Nome = "Unico",
                            ID = Guid.Parse("5507D713-59F8-4BA9-89AC-7AD1F9BFE567"),
                            Tipo = new ralmelio.entities.TipoVariante()
                            {
                                ID = Guid.Parse("8C17A8A3-2F4A-4D91-83F6-3D08E416D1DC"),
                            },
                            Posicoes = new List<ralmelio.entities.Posicao>()
                        };
                        grade.Posicoes.Add(new ralmelio.entities.Posicao()
                        {
                            Codigo = "1",
                            Nome = "UN",
                            Ativa = true,
                            Grade = new ralmelio.entities.Grade() { ID = Guid.Parse("5507D713-59F8-4BA9-89AC-7AD1F9BFE567") }
                        });
                        gBiz.Save(grade);
                    }
                    item.Grade = new ralmelio.entities.Grade() { ID = Guid.Parse("5507D713-59F8-4BA9-89AC-7AD1F9BFE567") };
                }
                // The first unit returned for "UN" is reused; only when there is none is a new
                // active unit named "UN" saved and used.
                if (item.Unidade == null || item.Unidade.ID == Guid.Empty)
                {
                    var un = uBiz.GetAll("UN", true).FirstOrDefault();
                    if (un == null)
                    {
                        un = uBiz.Save(new ralmelio.entities.Unidade()
                        {
                            ID = Guid.NewGuid(),
                            Ativo = true,
                            Nome = "UN"
                        });
                    }
                    item.Unidade = un;
                }
                // A single active variant "Basica" with code "001" is added only when the list is
                // null or empty. A list that holds only deleted variants is left as it is.
                if (item.Variantes == null || !item.Variantes.Any())
                {
                    item.Variantes = new List<Variante>();
                    item.Variantes.Add(new Variante()
                    {
                        Nome = "Basica",
                        Codigo = "001",
                        Ativa = true,
                        Produto = new ralmelio.entities.Produto()
                    });
                }
            }

            // Once the status has left Desenvolvimento, any barcode flagged Deleted blocks the
            // save. The message points the user to deactivating the barcode instead.
            if (item.Status != ProdutoStatus.Desenvolvimento && item.CodigosBarra?.Any(a => a.Deleted) == true)
                throw new BusinessException("Não é possível excluir nenhum código de barras, pois o produto não está mais em desenvolvimento. Você pode desativá-lo em vez disto.");


            var cBarraBiz = new CodigoBarra();
            var arquivoBiz = new Arquivo();
            if (item.Variantes != null)
            {
                var romneioBiz = new Romaneio();
                var vendaBiz = new VendaVarejo();
                var pedVarBiz = new PedidoVarejo();
                var pedCompBiz = new PedidoCompra();
                var entradaBiz = new Entrada();
                var saidaBiz = new Saida();
                var estoqueBiz = new Estoque();
                // Each variant flagged for deletion must have a name and no use in romaneios,
                // retail sales, retail orders, purchase orders, entries, exits or stock, checked
                // in that order. On the first use found, Deleted is set back to false on the
                // caller's object before throwing, so the returned state shows the variant as
                // kept.
                foreach (var v in item.Variantes.Where(a => a.Deleted))
                {
                    // One stub carrying only the variant ID serves as the filter for all seven
                    // usage counts.
                    var fVariante = new Variante { ID = v.ID };

                    if (!v.Nome.ToHasValue())
                        throw new BusinessException("A variante '" + v.Codigo + "' do produto precisa possuir um nome.");

                    if (romneioBiz.ItemRomaneio.Count(new ralmelio.entities.ItemRomaneio { Variante = fVariante }) > 0)
                    {
                        v.Deleted = false;
                        throw new BusinessException("Variação '" + v.Codigo + "' do produto '" + item.Codigo + "' não pode ser excluida pois já existem movimentações em romaneios.");
                    }

                    if (vendaBiz.ItemVendaVarejo.Count(new ralmelio.entities.ItemVendaVarejo { SKU = new SKU { Variante = fVariante } }) > 0)
                    {
                        v.Deleted = false;
                        throw new BusinessException("Variação '" + v.Codigo + "' do produto '" + item.Codigo + "' não pode ser excluida pois já existem movimentações em vendas de varejo.");
                    }

                    if (pedVarBiz.ItemPedidoVarejo.Count(new ralmelio.entities.ItemPedidoVarejo { SKU = new SKU { Variante = fVariante } }) > 0)
                    {
                        v.Deleted = false;
                        throw new BusinessException("Variação '" + v.Codigo + "' do produto '" + item.Codigo + "' não pode ser excluida pois já existem em pedidos de varejo para ela.");
                    }

                    if (pedCompBiz.ItemPedidoCompra.Count(new ralmelio.entities.ItemPedidoCompra { Variante = fVariante }) > 0)
                    {
                        v.Deleted = false;
                        throw new BusinessException("Variação '" + v.Codigo + "' do produto '" + item.Codigo + "' não pode ser excluida pois já existem pedidos de compra para ela.");
                    }

                    if (entradaBiz.ItemEntrada.Count(new ralmelio.entities.ItemEntrada { Variante = fVariante }) > 0)
                    {
                        v.Deleted = false;
                        throw new BusinessException("Variação '" + v.Codigo + "' do produto '" + item.Codigo + "' não pode ser excluida pois já existem entradas lógicas para ela.");
                    }

                    if (saidaBiz.ItemSaida.Count(new ralmelio.entities.ItemSaida { Variante = fVariante }) > 0)
                    {
                        v.Deleted = false;
                        throw new BusinessException("Variação '" + v.Codigo + "' do produto '" + item.Codigo + "' não pode ser excluida pois já existem saídas lógicas para ela.");
                    }

                    if (estoqueBiz.Count(null, new ralmelio.entities.Estoque { Variante = fVariante }) > 0)
                    {
                        v.Deleted = false;
                        throw new BusinessException("Variação '" + v.Codigo + "' do produto '" + item.Codigo + "' não pode ser excluida pois já existem saídas lógicas para ela.");
                    }

                }
            }
            // Verificando se há alguma alteração na grade
            var original = Get(item.ID);
            // A grade change is blocked only when the stored grade is non-empty, the IDs differ,
            // and both the stored and the incoming status are Aprovado. Saving an approved product
            // as Desenvolvimento with a new grade therefore passes this check. Get reloads every
            // child collection just for this comparison.
            if (original != null)
            {
                if (original.Grade?.ID != item.Grade?.ID &&
                    original.Grade?.ID.ToNullIfEmpty() != null &&
                    item.Status == ProdutoStatus.Aprovado && original.Status == ProdutoStatus.Aprovado)
                {
                    throw new BusinessException("Não é possível alterar a grade deste produto, porque ele é um produto já aprovado.");
                }
            }

            // These per-entry checks skip entries flagged Deleted, so an incomplete new entry can
            // be dropped by marking it deleted rather than filling it in.
            if (item.Precos?.Any(a => !a.Deleted && (a.TabelaPreco == null || !a.TabelaPreco.ID.ToHasValue())) == true)
                throw new BusinessException("Não é possível salvar um preço sem especificar a tabela de preços.");

            if (item.Variantes?.Any(a => !a.Deleted && string.IsNullOrWhiteSpace(a.Codigo)) == true)
                throw new BusinessException("Não é possível salvar uma variante com código em branco.");

            // For similar and combined links, the check looks at the link's own ID, not at the
            // linked product.
            if (item.Similares?.Any(a => !a.Deleted && !a.ID.ToNullIfEmpty().HasValue) == true)
                throw new BusinessException("Não é possível associar um produto similar sem espeficicá-lo.");

            if (item.Combinados?.Any(a => !a.Deleted && !a.ID.ToNullIfEmpty().HasValue) == true)
                throw new BusinessException("Não é possível associar um produto combinado sem espeficicá-lo.");

            if (item.Midias?.Any(a => !a.Deleted && !a.Sequencia.HasValue) == true)
                throw new BusinessException("Não é possível associar uma mídia sem espeficicar a sua sequência.");

            if (item.Midias?.Any(a => !a.Deleted && !a.Tipo.HasValue) == true)
                throw new BusinessException("Não é possível associar uma mídia sem espeficicar a seu tipo.");

            if (item.CodigosBarra?.Any(a => !a.Deleted && string.IsNullOrWhiteSpace(a.Codigo)) == true)
                throw new BusinessException("Não é possível gravar um código de barras em branco");
            // Each non-deleted barcode is looked up across all products, one query per code. It is
            // rejected when it is stored under a product whose code differs, ignoring case. A
            // barcode already stored for this product's code passes, so re-saving does not
            // conflict with itself.
            if (item.CodigosBarra != null)
                foreach (ralmelio.entities.CodigoBarra codBarras in item.CodigosBarra.Where(obj => !obj.Deleted))
                {
                    ralmelio.entities.CodigoBarra _codBarras = _data.GetAllCodigoBarra(new ralmelio.entities.CodigoBarra { Codigo = codBarras.Codigo }).FirstOrDefault();
                    if (_codBarras != null && _codBarras.SKU.Produto.Codigo.ToUpper() != item.Codigo.ToUpper())
                    {
                        throw new BusinessException($@"O codigo de barra {codBarras.Codigo} 
                         já está  cadastrado para o produto de codigo  {_codBarras.SKU?.Produto?.Codigo}");
                    }
                }

            // With these two pricing modes, a price table may appear only once among non-deleted
            // prices, whatever the variant. For example, two prices on table "T1" are rejected.
            // The first duplicated table code is the one reported.
            if (item.VariacaoPreco == ProdutoVariacaoPreco.PorVarianteTamanho || item.VariacaoPreco == ProdutoVariacaoPreco.PorTamanho)
            {
                var preco = item.Precos?.Where(a => !a.Deleted).GroupBy(a => a.TabelaPreco?.Codigo).Where(a => a.Count() > 1).Select(a => a.Key).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(preco))
                    throw new BusinessException($"A tabela de preços de código '{preco}' está sendo utilizada mais de uma vez. Isto não é permitido.");
            }

            // With per-variant or single pricing, the rule applies to the pair of table code and
            // variant code. "T1"/"001" together with "T1"/"002" is allowed, but two "T1"/"001"
            // entries are rejected. Anonymous types compare by value, so equal pairs fall into the
            // same group.
            if (item.VariacaoPreco == ProdutoVariacaoPreco.PorVariante || item.VariacaoPreco == ProdutoVariacaoPreco.Unico)
            {
                var dup = item.Precos?.Where(a => !a.Deleted).GroupBy(a => new { preco = a.TabelaPreco?.Codigo, variante = a.Variante?.Codigo }).Where(a => a.Count() > 1).Select(a => a.Key).FirstOrDefault();
                if (dup != null)
                    throw new BusinessException($"A tabela de preços de código '{dup.preco}' está sendo utilizada mais de uma vez para a variante '{dup.variante}'. Isto não é permitido.");
            }

            // Variant codes must be unique among non-deleted variants. The default string comparer
            // is used, so "A1" and "a1" count as different.
            var variante = item.Variantes?.Where(a => !a.Deleted).GroupBy(a => a.Codigo).Where(a => a.Count() > 1).Select(a => a.Key).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(variante))
                throw new BusinessException($"A variante de código '{variante}' está sendo utilizada mais de uma vez. Isto não é permitido.");

            var produtoSimilar = item.Similares?.Where(a => !a.Deleted).GroupBy(a => a.Similar.Codigo).Where(a => a.Count() > 1).Select(a => a.Key).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(produtoSimilar))
                throw new BusinessException($"O produto similar de código '{produtoSimilar}' está sendo utilizado mais de uma vez. Isto não é permitido.");

            var produtoCombinado = item.Combinados?.Where(a => !a.Deleted).GroupBy(a => a.Combinado.Codigo).Where(a => a.Count() > 1).Select(a => a.Key).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(produtoCombinado))
                throw new BusinessException($"O produto combinado de código '{produtoCombinado}' está sendo utilizado mais de uma vez. Isto não é permitido.");

            // Barcode codes are grouped ignoring case, so "abc123" and "ABC123" count as the same
            // code and are rejected together.
            var codBarra = item.CodigosBarra?.Where(obj => !obj.Deleted || !obj.Ativo)
                                             .GroupBy(a => a.Codigo, StringComparer.InvariantCultureIgnoreCase)
                                             .Where(a => a.Count() > 1).Select(a => a.Key)
                                             .FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(codBarra))
                throw new BusinessException($"O código de barras '{codBarra}' está sendo utilizado mais de uma vez. Isto não é permitido.");

            // When the manufacturing entry names a supplier company, the stored record for that
            // company, product and manufacturer reference is looked for. If found, it replaces the
            // incoming object entirely, so other fields sent by the caller are dropped. If not,
            // the incoming entry gets a new ID.
            if (item.Fabricacao?.Fornecedor?.Empresa?.ID.ToNullIfEmpty() != null)
            {
                var fabricacaoFilter = new Fabricacao
                {
                    Fornecedor = new Fornecedor { Empresa = new ralmelio.entities.Empresa { ID = item.Fabricacao.Fornecedor.Empresa.ID } },
                    Produto = new ralmelio.entities.Produto { ID = item.ID },
                    ReferenciaFabricante = item.Fabricacao?.ReferenciaFabricante
                };

                Fabricacao fabricacaoData = _data.GetAllFabricacao(fabricacaoFilter).FirstOrDefault();

                if (fabricacaoData == null)
                    item.Fabricacao.ID = Guid.NewGuid();
                else
                    item.Fabricacao = fabricacaoData;
            }
            // If no non-deleted medium is marked as main, the first non-deleted one becomes main.
            // Files carrying Base64 content are stored and replaced by the object Save returns.
            // Files without it are kept as given.
            if (item.Midias == null)
                item.Midias = new List<MidiaProduto>();

            if (item.Midias.Count > 0)
            {
                var midiasNovas = item.Midias.Where(a => !a.Deleted).ToList();
                if (midiasNovas != null && midiasNovas.Count > 0 && !midiasNovas.Any(a => a.IndicaPrincipal == true))
                    midiasNovas[0].IndicaPrincipal = true;

                foreach (var m in item.Midias.Where(a => !a.Deleted))
                {
                    if (m.Arquivo == null)
                        continue;
                    else if (m.Arquivo.Base64.ToHasValue())
                        m.Arquivo = arquivoBiz.Save(m.Arquivo);
                }

                // This runs after the upload loop, so a file just stored already has its ID. The
                // product image is changed only when that ID is set and differs from the current
                // image.
                var midia = item.Midias.FirstOrDefault(a => a.IndicaPrincipal == true);
                if (midia != null && midia.Arquivo != null && midia.Arquivo.ID.ToHasValue() && midia.Arquivo.ID != item.Imagem?.ID)
                    item.Imagem = midia.Arquivo;
            }

            return item;
        }
        /// <summary>
        /// Counterpart of Prepare for products arriving through synchronisation; its messages say
        /// the sync will retry on the next cycle. It requires the referenced grade, basic variants
        /// and supplier company to exist locally, and it strips non-alphanumeric characters from
        /// the NCM code. Its grade-change rule is stricter and it removes stored media missing from
        /// the incoming list. It has no approval, simplified-registration or variant-deletion
        /// checks.
        /// </summary>
        public ralmelio.entities.Produto PrepareIntegracao(ralmelio.entities.Produto item)
        {
            var biz = new Produto() { Credentials = Credentials };
            // Matches runs of characters outside ASCII letters and digits. Replacing them with ""
            // turns "1234.56.78" into "12345678". The pattern is applied here to the NCM code.
            const string FORMATO_CODIGO_BARRA = @"[^0-9a-zA-Z]+";
            Grade gradeBiz = new Grade() { Credentials = Credentials };
            Empresa _empresaBiz = new Empresa() { Credentials = Credentials };

            Produto _produtoBiz = new Produto() { Credentials = Credentials };
            var skuBiz = new data.SKU() { Credentials = Credentials };
            CodigoBarra codBarrasBiz = new CodigoBarra() { Credentials = Credentials };
            List<Variante> _Variantes = _produtoBiz.GetAllVariante(item.ID);
            var posSaidaBiz = new data.PosicaoSaida() { Credentials = Credentials };
            var posEntradaBiz = new data.PosicaoEntrada() { Credentials = Credentials };
            var itmVendaVarejoBiz = new data.ItemVendaVarejo() { Credentials = Credentials };
            var posItemPedidoCompraBiz = new data.PosicaoItemPedidoCompra() { Credentials = Credentials };
            var posEstoqueBiz = new data.PosicaoEstoque() { Credentials = Credentials };
            var arquivoBiz = new data.Arquivo() { Credentials = Credentials };
            var midiaBiz = new data.MidiaProduto() { Credentials = Credentials };

            ralmelio.entities.Grade _gradeTemp = null;
            if (item == null)
                throw new BusinessException("Nenhum produto foi informado.");

            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome do produto deve ser informado.");

            // When no variants arrive (null or empty list), the stored variants are loaded, so the
            // later checks and the save see the stored set.
            if (item.Variantes?.Any() != true)
                item.Variantes = biz.GetAllVariante(item.ID);

            // A grade ID that is set must point to a grade already stored here. Otherwise the
            // product waits, and the message carries the grade's code, ID and name.
            if (item.Grade?.ID.ToNullIfEmpty() != null)
            {
                _gradeTemp = gradeBiz.Get(item.Grade.ID);
                if (_gradeTemp == null)
                    throw new BusinessException($"Produto {item.Codigo} ({item.ID}) está aguardando  a grade " +
                        $"código {item.Grade?.Codigo}({item.Grade?.ID}) e nome {item.Grade?.Nome}, para sincronizar este produto.");
            }

            if (!string.IsNullOrWhiteSpace(item.Fisco?.NCM?.Codigo))
            {
                item.Fisco.NCM.Codigo = Regex.Replace(item.Fisco?.NCM?.Codigo, FORMATO_CODIGO_BARRA, "");
            }

            // Same insert-only duplicate-code check as in Prepare.
            var changeKind = _data.GetChangeKindFor("Product", item);
            if (changeKind == ChangeKind.Insert)
            {
                if (!string.IsNullOrWhiteSpace(item.Codigo) && Count(null, new ralmelio.entities.Produto { Codigo = item.Codigo }, null, null, null) > 0)
                    throw new BusinessException("Já existe um registro com o código '" + item.Codigo + "'. Por favor verifique antes de inserir um novo.");
            }

            //Tabela Basica - Validacao
            if (item.Variantes != null)
            {
                // Variants whose VarianteBasica ID is Guid.Empty are skipped. Every other one
                // needs its basic variant stored locally before the product can sync.
                foreach (var v in item.Variantes)
                {
                    if (v.VarianteBasica.ID == Guid.Empty)
                        continue;
                    VarianteBasica varbasicaTemp = new VarianteBasica() { Credentials = Credentials };
                    ralmelio.entities.VarianteBasica vb = varbasicaTemp.Get(v.VarianteBasica.ID);
                    if (vb == null)
                        throw new BusinessException($"Produto de código {item.Codigo}({item.ID}) está aguarda sincronização " +
                            $"da variante básica de  código {v.VarianteBasica?.Codigo} e id {v.VarianteBasica?.ID}" +
                            $" para poder continuar o proceso de sincronização.");
                }


            }
            // Verificando se há alguma alteração na grade
            var original = Get(item.ID);
            // If the stored grade is non-empty and the incoming one differs, the change is refused
            // when both versions are approved. It is also refused whenever SKUs already exist,
            // whatever the status. A Desenvolvimento product with three SKUs therefore cannot
            // change grade here, although Prepare would allow it.
            if (original != null)
            {
                if (original.Grade?.ID != item.Grade?.ID &&
                    original.Grade?.ID.ToNullIfEmpty() != null)
                {
                    if (item.Status == ProdutoStatus.Aprovado && original.Status == ProdutoStatus.Aprovado)
                        throw new BusinessException("Não é possível alterar a grade deste produto, porque ele é um produto já aprovado.");
                    // Verificando se já há SKU formado
                    if (CountSKU(new SKU { Produto = new ralmelio.entities.Produto { ID = item.ID } }) > 0)
                        throw new BusinessException("A grade deste produto não pode ser alterada, pois ele já possui SKU formado");
                }
            }

            // Here a price needs only a TabelaPreco object. Prepare additionally requires that
            // table's ID.
            if (item.Precos?.Any(a => !a.Deleted && a.TabelaPreco == null) == true)
                throw new BusinessException("Não é possível salvar um preço sem especificar a tabela de preços. A sincronização aguardará a correção do produto no próximo ciclo.");

            if (item.Variantes?.Any(a => !a.Deleted && string.IsNullOrWhiteSpace(a.Codigo)) == true)
                throw new BusinessException("Não é possível salvar uma variante com código em branco. A sincronização aguardará a correção do produto no próximo ciclo.");

            if (item.Similares?.Any(a => !a.Deleted && !a.ID.ToNullIfEmpty().HasValue) == true)
                throw new BusinessException("Não é possível associar um produto similar sem espeficicá-lo. A sincronização aguardará a correção do produto no próximo ciclo.");

            if (item.Combinados?.Any(a => !a.Deleted && !a.ID.ToNullIfEmpty().HasValue) == true)
                throw new BusinessException("Não é possível associar um produto combinado sem espeficicá-lo. A sincronização aguardará a correção do produto no próximo ciclo.");

            if (item.Midias?.Any(a => !a.Deleted && !a.Sequencia.HasValue) == true)
                throw new BusinessException("Não é possível associar uma mídia sem espeficicar a sua sequência. A sincronização aguardará a correção do produto no próximo ciclo.");

            if (item.Midias?.Any(a => !a.Deleted && !a.Tipo.HasValue) == true)
                throw new BusinessException("Não é possível associar uma mídia sem espeficicar a seu tipo. A sincronização aguardará a correção do produto no próximo ciclo.");

            if (item.CodigosBarra?.Any(a => !a.Deleted && string.IsNullOrWhiteSpace(a.Codigo)) == true)
                throw new BusinessException("Não é possível gravar um código de barras em branco. A sincronização aguardará a correção do produto no próximo ciclo.");
            if (item.CodigosBarra != null)
                foreach (ralmelio.entities.CodigoBarra codBarras in item.CodigosBarra.Where(obj => !obj.Deleted))
                {
                    ralmelio.entities.CodigoBarra _codBarras = _data.GetAllCodigoBarra(new ralmelio.entities.CodigoBarra { Codigo = codBarras.Codigo }).FirstOrDefault();
                    if (_codBarras != null && _codBarras.SKU.Produto.Codigo.ToUpper() != item.Codigo.ToUpper())
                    {
                        throw new BusinessException($@"O codigo de barra {codBarras.Codigo} 
                            já está  cadastrado para o produto de codigo  {_codBarras.SKU?.Produto?.Codigo}, 
                            e não pode ser utilizado no produto de codigo {item.Codigo.ToUpper()}.");
                    }
                }

            // Duplicate table-and-variant pairs are checked for every pricing mode, including
            // entries flagged Deleted, and the table code is reported. For example, two prices on
            // "T1" with no variant yield "T1".
            var preco = item.Precos?.GroupBy(a => new { preco = a.TabelaPreco?.Codigo, variante = a.Variante?.Codigo })
                                   .Where(a => a.Count() > 1)
                                   .Select(a => a.Key.preco)
                                   .FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(preco))
                throw new BusinessException($"A tabela de preços de código '{preco}' está sendo utilizada mais de uma vez. Isto não é permitido.");

            // Deleted variants take part in this grouping. A deleted "001" beside a new "001" is
            // rejected here, where Prepare would accept it.
            var variante = item.Variantes?.GroupBy(a => a.Codigo).Where(a => a.Count() > 1).Select(a => a.Key).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(variante))
                throw new BusinessException($"A variante de código '{variante}' está sendo utilizada mais de uma vez. Isto não é permitido.");

            var produtoSimilar = item.Similares?.GroupBy(a => a.Similar.Codigo).Where(a => a.Count() > 1).Select(a => a.Key).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(produtoSimilar))
                throw new BusinessException($"O produto similar de código '{produtoSimilar}' está sendo utilizado mais de uma vez. Isto não é permitido.");

            var produtoCombinado = item.Combinados?.GroupBy(a => a.Combinado.Codigo).Where(a => a.Count() > 1).Select(a => a.Key).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(produtoCombinado))
                throw new BusinessException($"O produto combinado de código '{produtoCombinado}' está sendo utilizado mais de uma vez. Isto não é permitido.");

            // Only non-deleted barcodes are compared, ignoring case as in Prepare.
            var codBarra = item.CodigosBarra?.Where(obj => !obj.Deleted)
                                             .GroupBy(a => a.Codigo, StringComparer.InvariantCultureIgnoreCase)
                                             .Where(a => a.Count() > 1).Select(a => a.Key)
                                             .FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(codBarra))
                throw new BusinessException($"O código de barras '{codBarra}' está sendo utilizado mais de uma vez. Isto não é permitido.");

            // The supplier company must already exist locally before the same reuse-or-new-ID
            // handling of the manufacturing record as in Prepare.
            if (item.Fabricacao?.Fornecedor?.Empresa?.ID.ToNullIfEmpty() != null)
            {
                ralmelio.entities.Empresa _empresa = _empresaBiz.Get((Guid)item.Fabricacao?.Fornecedor?.Empresa?.ID);
                if (_empresa == null)
                    throw new BusinessException($"Aguardando Fornecedor com esta referência de fabricante de id " +
                        $" '{item.Fabricacao?.Fornecedor?.Empresa?.ID}' para realizar sincronização do produto de id " +
                        $" {item.ID}.");
                Fabricacao fabricacaoFilter = new Fabricacao
                {
                    Fornecedor = new Fornecedor { Empresa = new ralmelio.entities.Empresa { ID = item.Fabricacao.Fornecedor.Empresa.ID } },
                    Produto = new ralmelio.entities.Produto { ID = item.ID },
                    ReferenciaFabricante = item.Fabricacao?.ReferenciaFabricante
                };

                Fabricacao fabricacaoData = _data.GetAllFabricacao(fabricacaoFilter).FirstOrDefault();

                if (fabricacaoData == null)
                    item.Fabricacao.ID = Guid.NewGuid();
                else
                    item.Fabricacao = fabricacaoData;
            }

            // Stored media are read directly through the media data object. When there are any,
            // the image becomes the file of the incoming main medium, or else of the first
            // incoming medium.
            var midias = midiaBiz.GetAll(new MidiaProduto() { Produto = new ralmelio.entities.Produto { ID = item.ID } });
            if (midias.Count > 0)
            {
                item.Imagem = item.Midias.FirstOrDefault(obj => obj.IndicaPrincipal == true)?.Arquivo ?? item.Midias.FirstOrDefault()?.Arquivo;
                // Media stored for this product but missing from the incoming list are treated as
                // removed. The delete below runs whenever there is at least one such medium.
                var _delMidias = midias.Where(obj => !item.Midias.Any(midia => midia.ID == obj.ID)).ToList();

                if (_delMidias.Count > 0)
                {
                    foreach (var m in _delMidias)
                    {
                        // The media record is deleted first and then its file, through
                        // m.Arquivo.ID, so each removed medium must carry its Arquivo.
                        midiaBiz.Delete(m.ID);
                        arquivoBiz.Delete(m.Arquivo.ID);
                    }
                }
            }
            return item;
        }
        #endregion
        #region Save Data
        /// <summary>
        /// A rule failure in Prepare stops the save, but records Prepare already wrote, such as
        /// default grade, unit or uploaded files, remain. The returned object is what the data
        /// layer gives back.
        /// </summary>
        public virtual ralmelio.entities.Produto Save(ralmelio.entities.Produto item)
        {
            item = this.Prepare(item);
            item = _data.Save(item);
            return item;
        }
        /// <summary>
        /// The deletion of media missing from the incoming list happens inside PrepareIntegracao,
        /// before `_data.Save` runs.
        /// </summary>
        public virtual ralmelio.entities.Produto SaveIntegracao(ralmelio.entities.Produto item)
        {
            item = this.PrepareIntegracao(item);
            item = _data.Save(item);
            return item;
        }
        /// <summary>
        /// Builds, but does not store, one barcode for each grade position and variant pair that
        /// has no non-deleted barcode yet. The code is the product code with non-alphanumerics
        /// removed, plus the variant code, plus the position name. Product "AB-12", variant "001"
        /// and position "M" give "AB12001M". The caller must save the product to keep the barcodes.
        /// </summary>
        public virtual ralmelio.entities.Produto GenerateCodigoBarra(ralmelio.entities.Produto item)
        {
            if (item.Codigo == string.Empty)
                throw new BusinessException("Codigo do produto é obrigatório para geraração codigo barra.");

            if (item.Grade == null || item.Grade.ID == Guid.Empty)
                throw new BusinessException("Grade é obrigatório para geraração codigo barra.");

            if (item.Variantes == null || !item.Variantes.Any())
                throw new BusinessException("A cor é obrigatório para geraração codigo barra.");

            // An empty code was rejected above, so only a whitespace-only code reaches this point.
            // It is replaced by a new code from data.Classe.GetNewCodigo.
            if (string.IsNullOrWhiteSpace(item.Codigo))
                item.Codigo = data.Classe.GetNewCodigo(Guid.Parse("D8D8B0D9-37CD-4BB6-8119-40B62FBF7CE7"));

            var biz = new Grade();
            string Codigo = Regex.Replace(item.Codigo, @"[^0-9a-zA-Z]+", "");
            // Positions are read for the grade ID on the item, and a grade with no positions stops
            // the generation.
            var posicoes = biz.Posicao.GetAll(new ralmelio.entities.Posicao { Grade = new ralmelio.entities.Grade { ID = item.Grade.ID } });

            if (posicoes.Count == 0)
                throw new BusinessException("Necessário cadastrar um tamanho para  gerar o codigo de barra.");

            foreach (ralmelio.entities.Posicao posicao in posicoes)
                foreach (Variante variante in item.Variantes)
                {

                    if (item.CodigosBarra == null)
                        item.CodigosBarra = new List<ralmelio.entities.CodigoBarra>();

                    //Ignora códigos lógicos que já existem
                    if (item.CodigosBarra.Any(obj => obj.SKU.Variante.ID == variante.ID && obj.SKU.Posicao.ID == posicao.ID && !obj.Deleted))
                        continue;
                    // Built from the cleaned product code, so "AB-12" contributes "AB12".
                    var cod = Codigo + variante.Codigo + posicao.Nome;

                    // The length parameter is read again on every pair. When its value parses as
                    // an integer, longer codes keep only their leftmost characters: "AB12001M"
                    // with a limit of 6 becomes "AB1200". Codes at or under the limit stay as they
                    // are.
                    var tam = new Parametro().GetAll("", new ralmelio.entities.Parametro { ID = Guid.Parse("73C76769-7372-4676-9E98-9914F860AF5B") })
                        .FirstOrDefault();
                    if (tam != null)
                    {
                        if (!string.IsNullOrWhiteSpace(tam.Valor?.ToString()))
                        {
                            int tamInt = 0;
                            if (int.TryParse(tam.Valor?.ToString(), out tamInt))
                            {
                                if (cod.Length > tamInt)
                                    cod = cod.Substring(0, tamInt);
                            }
                        }
                    }

                    // The SKU stub carries the product's ID, code and name together with the
                    // actual position and variant objects from the loops.
                    var codigoBarra = new ralmelio.entities.CodigoBarra
                    {
                        Codigo = cod,
                        Ativo = true,
                        Deleted = false,
                        Tipo = CodigoBarraTipo.EAN,
                        SKU = new SKU { Produto = new ralmelio.entities.Produto { ID = item.ID, Codigo = item.Codigo, Nome = item.Nome }, Posicao = posicao, Variante = variante, Deleted = false }
                    };

                    item.CodigosBarra.Add(codigoBarra);

                }
            return item;
        }
        /// <summary>
        /// Forwards straight to the data layer. None of the variant or barcode deletion rules that
        /// Prepare applies are checked here.
        /// </summary>
        public virtual void Delete(Guid id)
        {
            _data.Delete(id);
        }
        #endregion

        #region SKU
        /// <summary>
        /// Direct lookup of one SKU by ID.
        /// </summary>
        public virtual SKU GetSKU(Guid id)
        {
            var result = _data.GetSKU(id);
            return result;
        }
        /// <summary>
        /// Filters SKUs by product, variant and position codes, each wrapped in a stub of the
        /// matching type.
        /// </summary>
        public virtual List<SKU> GetAllSKU(string codigoProduto, string codigoVariante, string codigoPosicao)
        {
            var filtro = new SKU
            {
                Produto = new ralmelio.entities.Produto { Codigo = codigoProduto },
                Variante = new Variante { Codigo = codigoVariante },
                Posicao = new ralmelio.entities.Posicao { Codigo = codigoPosicao }
            };
            var result = _data.GetAllSKU(filtro);
            return result;
        }
        /// <summary>
        /// Same as the code-based overload but filters by IDs.
        /// </summary>
        public virtual List<SKU> GetAllSKU(Guid produtoID, Guid varianteID, Guid posicaoID)
        {
            var filtro = new SKU
            {
                Produto = new ralmelio.entities.Produto { ID = produtoID },
                Variante = new Variante { ID = varianteID },
                Posicao = new ralmelio.entities.Posicao { ID = posicaoID }
            };
            var result = _data.GetAllSKU(filtro);
            return result;
        }
        public virtual List<SKU> GetAllSKU(SKU filtro)
        {
            var result = _data.GetAllSKU(filtro);
            return result;
        }
        /// <summary>
        /// Paged and sorted SKU search, forwarded unchanged.
        /// </summary>
        public virtual List<SKU> GetAllSKU(SKU filtro, string sortExpression, int skip, int take)
        {
            var result = _data.GetAllSKU(filtro, sortExpression, skip, take);
            return result;
        }
        /// <summary>
        /// PrepareIntegracao uses this with a product-only filter to decide whether the grade may
        /// still change.
        /// </summary>
        public virtual int CountSKU(SKU filtro)
        {
            var result = _data.CountSKU(filtro);
            return result;
        }
        /// <summary>
        /// Stored as given; no SKU rules are applied here.
        /// </summary>
        public virtual SKU SaveSKU(SKU item)
        {
            item = _data.SaveSKU(item);
            return item;
        }
        public virtual void DeleteSKU(Guid id)
        {
            _data.DeleteSKU(id);
        }
        /// <summary>
        /// Deletes SKUs by product ID in one data-layer call.
        /// </summary>
        public virtual void DeleteAllSKU(Guid produtoID)
        {
            _data.DeleteAllSKU(produtoID);
        }
        #endregion
        #region Variant
        /// <summary>
        /// Direct lookup of one variant by ID.
        /// </summary>
        public virtual Variante GetVariant(Guid variantID)
        {
            var result = _data.GetVariante(variantID);
            return result;
        }
        public virtual List<Variante> GetAllVariante(Variante filtro)
        {
            var result = _data.GetAllVariante(filtro);
            return result;
        }

        /// <summary>
        /// Lists a product's variants through a Variante filter carrying only the product ID.
        /// PrepareIntegracao uses it when no variants arrive.
        /// </summary>
        public virtual List<Variante> GetAllVariante(Guid produtoID)
        {
            var filtro = new Variante { Produto = new ralmelio.entities.Produto { ID = produtoID } };
            return _data.GetAllVariante(filtro);
        }

        /// <summary>
        /// Checks, in order, that the variant's product has a non-empty grade ID, that the product
        /// ID is not empty, and that the product exists locally. On success, item.Produto is
        /// replaced with the product loaded through Get, including all its child collections.
        /// </summary>
        public Variante ValidateVarianteIntegracao(Variante item)
        {
            if ((item.Produto == null || (item.Produto?.Grade?.ID == null || item.Produto?.Grade?.ID == Guid.Empty)))
                throw new BusinessException($"Aguardando  a grade para sincronizar a variante produto de Id {item.ID}.");

            if (item.Produto != null && (item.Produto.ID == Guid.Empty))
                throw new BusinessException($"Aguardando o produto de id {item.Produto.ID} para sincronizar a variante produto de Id  {item.ID}.");

            var _produto = Get(item.Produto.ID);
            if (Get(item.Produto.ID) == null)
                throw new BusinessException($"Necessário inserir produto {item.Produto.ID} para sincronizar a variante produto de Id  {item.ID}.");

            item.Produto = _produto;
            return item;
        }

        /// <summary>
        /// Stored as given; the code and deletion rules that Prepare applies to variants are not
        /// run here.
        /// </summary>
        public virtual Variante SaveVariante(Variante item)
        {
            item = _data.SaveVariante(item);
            return item;
        }
        /// <summary>
        /// Forwards to the data layer without the movement and stock checks that Prepare performs
        /// before a variant is deleted.
        /// </summary>
        public virtual void DeleteVariante(Guid id)
        {
            _data.DeleteVariante(id);
        }
        #endregion
    }
}
