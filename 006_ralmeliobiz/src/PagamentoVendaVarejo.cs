/*
 * Business layer for retail-sale payments. Its query, count, save and delete methods pass straight
 * through to the payment repository reached via the injected sale data object, and PrepareNew
 * seeds a sale with a blank cash payment. GenerateFinanceiro turns the pending payments of
 * completed sales into financial records. It fetches them with forced filters, checks up front
 * that each posting account they need is configured, and then creates a receivable invoice per
 * title payment, a card receivable per card payment, a cheque receivable per cheque payment and
 * one account credit per cash group. Payments are flagged as generated once their record is saved,
 * errors are collected per item, and any collected error is rethrown at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;
using System.Data.Common;
using System.Xml.Serialization;

namespace ralmelio.biz
{
    public class PagamentoVendaVarejo : Base
    {
        /// <summary>
        /// Sale data object. Its PagamentoVendaVarejo member is the payment repository used
        /// throughout, and its Get reloads full sales during generation.
        /// </summary>
        private data.VendaVarejo _data;
        public PagamentoVendaVarejo(data.VendaVarejo data)
        {
            _data = data;
        }

        /// <summary>
        /// Builds its own sale data object; the other constructor lets a caller supply one.
        /// </summary>
        public PagamentoVendaVarejo() : this(new data.VendaVarejo())
        {

        }

        /// <summary>
        /// Unsorted, unpaged query with null lower and upper range filters.
        /// </summary>
        public List<entities.PagamentoVendaVarejo> GetAll(entities.PagamentoVendaVarejo filtro)
        {
            return GetAll(filtro, null, null);
        }

        /// <summary>
        /// Sorted, paged query with null lower and upper range filters.
        /// </summary>
        public List<entities.PagamentoVendaVarejo> GetAll(string chaves, entities.PagamentoVendaVarejo filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Count with null lower and upper range filters.
        /// </summary>
        public int Count(entities.PagamentoVendaVarejo filtro)
        {
            return Count(filtro, null, null);
        }

        /// <summary>
        /// Hands the exact-match filter and both range filters to the repository as given;
        /// GenerateFinanceiro uses filtroDe to set a minimum Valor.
        /// </summary>
        public List<entities.PagamentoVendaVarejo> GetAll(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte)
        {
            List<entities.PagamentoVendaVarejo> r = _data.PagamentoVendaVarejo.GetAll(filtro, filtroDe, filtroAte);
            return r;
        }

        public List<entities.PagamentoVendaVarejo> GetAll(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte, string sortExpression, int skip, int take)
        {
            List<entities.PagamentoVendaVarejo> r = _data.PagamentoVendaVarejo.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return r;
        }

        public int Count(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte)
        {
            int r = _data.PagamentoVendaVarejo.Count(filtro, filtroDe, filtroAte);
            return r;
        }

        /// <summary>
        /// Mutates and returns the same sale instance. It creates Pagamentos when null, then
        /// appends a cash payment with a fresh Guid, zero value, zero cancelled value and the
        /// generated flag off. The payment's sale reference is a new object carrying only the
        /// sale's ID and Codigo, not the sale instance itself.
        /// </summary>
        public entities.VendaVarejo PrepareNew(entities.VendaVarejo venda)
        {
            venda.Pagamentos = venda.Pagamentos ?? new List<entities.PagamentoVendaVarejo>();
            venda.Pagamentos.Add(new entities.PagamentoVendaVarejo()
            {
                ID = Guid.NewGuid(),
                Tipo = entities.TipoPagamento.Dinheiro,
                VendaVarejo = new entities.VendaVarejo()
                {
                    ID = venda.ID,
                    Codigo = venda.Codigo
                },
                Valor = decimal.Zero,
                ValorCancelado = decimal.Zero,
                IndicaFinanceiroGerado = false
            });

            return venda;
        }

        /// <summary>
        /// Returns the item unchanged. Save runs it before persisting, but GenerateFinanceiro calls
        /// the repository directly, so any logic added here does not apply to payments flagged
        /// there.
        /// </summary>
        public entities.PagamentoVendaVarejo Prepare(entities.PagamentoVendaVarejo item)
        {
            return item;
        }

        /// <summary>
        /// Returns what the repository's Save returns, not necessarily the argument instance.
        /// </summary>
        public entities.PagamentoVendaVarejo Save(entities.PagamentoVendaVarejo item)
        {
            item = Prepare(item);
            item = _data.PagamentoVendaVarejo.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.PagamentoVendaVarejo.Delete(id);
        }

        /// <summary>
        /// Any argument may be null. Non-null filtro and filtroDe objects passed by the caller are
        /// modified in place.
        /// </summary>
        public void GenerateFinanceiro(entities.PagamentoVendaVarejo filtro, entities.PagamentoVendaVarejo filtroDe, entities.PagamentoVendaVarejo filtroAte)
        {
            filtro = filtro ?? new entities.PagamentoVendaVarejo();
            filtro.VendaVarejo = filtro.VendaVarejo ?? new entities.VendaVarejo();

            // Overrides whatever the caller set in these two fields. Only completed sales whose
            // payments are not yet flagged are fetched, so a rerun skips payments already
            // processed.
            filtro.VendaVarejo.Status = VendaVarejoStatus.Concluida;
            filtro.IndicaFinanceiroGerado = false;

            filtroDe = filtroDe ?? new entities.PagamentoVendaVarejo();

            // The Valor lower filter is never below one cent. Example: null, 0 or -3 become 0.01,
            // while 5 stays 5.
            if ((filtroDe.Valor ?? 0) <= decimal.Zero)
                filtroDe.Valor = new decimal(0.01);

            var r = _data.PagamentoVendaVarejo.GetAll(filtro, filtroDe, filtroAte);

            // An empty result is treated as an error, not a silent no-op.
            if (r.Count == 0)
                throw new BusinessException("Não existe nenhuma venda concluída com movimento financeiro pendente para estes critérios.");

            // These lists sort payments by Tipo into the four kinds of record generated below. A
            // fetched payment whose Tipo is in none of them is neither posted nor flagged. Tipo
            // must be set on every fetched payment, because its Value is read.
            var _titulos = new List<TipoPagamento> { TipoPagamento.BoletoBancario, TipoPagamento.DepositoEmConta, TipoPagamento.Duplicata, TipoPagamento.ReciboDePagamento, TipoPagamento.Outros };
            var _cartoes = new List<TipoPagamento> { TipoPagamento.CartaoDeCredito, TipoPagamento.CartaoDeDebito, TipoPagamento.CartaoPrivate, TipoPagamento.CartaoLoja };
            var _cheques = new List<TipoPagamento> { TipoPagamento.ChequeaPrazoClientedaLoja, TipoPagamento.ChequeaVista };
            var _dinheiro = new List<TipoPagamento> { TipoPagamento.Dinheiro };
            // Gathers one message line per failed item. If it is non-empty at the end, it becomes
            // the final exception.
            var ERR = string.Empty;
            // Configuration read once; its Varejo part supplies the accounts, category,
            // subcategory and cost allocation for every record.
            var config = new Config().Get();
            var conta = config.Varejo;

            // The four checks run before anything is written, so a missing account aborts the run
            // with nothing saved. Each check fires only when a payment that needs that account
            // exists. Non-restricted titles, cards and cheques need ContaLancamento, restricted
            // ones need ContaLancamentoDotacao, and cash needs the two cash accounts split the
            // same way. Example: if only restricted cash payments exist, only the missing
            // ContaLancamentoDinheiroDotacao triggers an error.
            if ((conta == null || !(conta.ContaLancamento?.ID.ToNullIfEmpty().HasValue ?? false)) &&
                r.Any(a => (_titulos.Contains(a.Tipo.Value) || _cartoes.Contains(a.Tipo.Value) || _cheques.Contains(a.Tipo.Value)) && !(a.VendaVarejo.IndicaRestrito ?? false)))
                throw new BusinessException("Existem lançamentos de vendas a serem integrados, porém, a conta de lançamento não foi definida nas configurações do módulo financeiro.");

            if ((conta == null || !(conta.ContaLancamentoDotacao?.ID.ToNullIfEmpty().HasValue ?? false)) &&
                r.Any(a => (_titulos.Contains(a.Tipo.Value) || _cartoes.Contains(a.Tipo.Value) || _cheques.Contains(a.Tipo.Value)) && (a.VendaVarejo.IndicaRestrito ?? false)))
                throw new BusinessException("Existem lançamentos de vendas com dotação a serem integrados, porém, a conta de lançamento com dotação não foi definida nas configurações do módulo financeiro.");

            if ((conta == null || !(conta.ContaLancamentoDinheiro?.ID.ToNullIfEmpty().HasValue ?? false)) &&
                r.Any(a => _dinheiro.Contains(a.Tipo.Value) && !(a.VendaVarejo.IndicaRestrito ?? false)))
                throw new BusinessException("Existem lançamentos em dinheiro a serem integrados, porém, a conta de lançamento para dinheiro não foi definida nas configurações do módulo financeiro.");

            if ((conta == null || !(conta.ContaLancamentoDinheiroDotacao?.ID.ToNullIfEmpty().HasValue ?? false)) &&
                r.Any(a => _dinheiro.Contains(a.Tipo.Value) && (a.VendaVarejo.IndicaRestrito ?? false)))
                throw new BusinessException("Existem lançamentos em dinheiro com dotação a serem integrados, porém, a conta de lançamento para dinheiro com dotação não foi definida nas configurações do módulo financeiro.");

            // Service instances shared by all the loops below.
            var faturaR = new FaturaReceber();
            var cartaoR = new CartaoReceber();
            var chequeR = new ChequeReceber();
            var movR = new MovimentacaoConta();
            var banco = new Banco();

            // Deferred queries over the fetched list r, evaluated anew each time they are
            // enumerated.
            var titulos = r.Where(a => _titulos.Contains(a.Tipo.Value));
            var cartoes = r.Where(a => _cartoes.Contains(a.Tipo.Value));
            var cheques = r.Where(a => _cheques.Contains(a.Tipo.Value));
            var dinheiro = r.Where(a => _dinheiro.Contains(a.Tipo.Value));
            // Cash is summed per restriction flag, store code and Emissao value instead of being
            // posted per payment. Example: unrestricted payments of 10 and 15 from sales with the
            // same CodigoLoja and Emissao form one group of 25, and a restricted payment from that
            // store and date forms its own group. The grouping uses the sale data as fetched,
            // because cash payments are never reloaded.
            var agrupa = dinheiro.GroupBy(a => new { a.VendaVarejo.IndicaRestrito, a.VendaVarejo.Filial.CodigoLoja, a.VendaVarejo.Emissao })
                .Select(a => new { a.Key.CodigoLoja, a.Key.Emissao, a.Key.IndicaRestrito, Valor = a.Sum(s => s.Valor) });

            #region Titulos
            // Each title payment becomes one single-instalment receivable invoice. Exceptions are
            // caught per payment, so the remaining payments still run.
            foreach (entities.PagamentoVendaVarejo tItem in titulos)
            {
                try
                {
                    // Reloads the full sale by ID, replacing the reference that came with the
                    // query result; branch, company, client, invoice and emission data are read
                    // from it.
                    tItem.VendaVarejo = _data.Get(tItem.VendaVarejo.ID);

                    var fItem = faturaR.PrepareNew();

                    fItem.ChaveExterna = tItem.Titulo.Numero;
                    fItem.IndicaRestrito = tItem.VendaVarejo.IndicaRestrito;
                    fItem.Nome = "Venda de Varejo: " + tItem.VendaVarejo.Codigo;

                    fItem.Filial = new entities.Filial
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = tItem.VendaVarejo.Filial.Empresa.ID,
                            Codigo = tItem.VendaVarejo.Filial.Empresa.Codigo,
                            Nome = tItem.VendaVarejo.Filial.Empresa.Nome
                        },
                        CodigoLoja = tItem.VendaVarejo.Filial.CodigoLoja
                    };

                    // The client is copied only when the sale's client has a contact ID; otherwise
                    // the invoice keeps whatever PrepareNew set.
                    if (tItem.VendaVarejo.Cliente?.Contato?.ID.ToHasValue() ?? false)
                    {
                        fItem.Cliente = new entities.Cliente
                        {
                            Contato = new entities.Contato
                            {
                                ID = tItem.VendaVarejo.Cliente.Contato.ID,
                                Codigo = tItem.VendaVarejo.Cliente.Contato.Codigo,
                                Nome = tItem.VendaVarejo.Cliente.Contato.Nome
                            }
                        };
                    }

                    fItem.NumeroParcelas = 1;
                    fItem.ChaveExterna = tItem.Titulo.Numero;
                    fItem.ValorOriginal = tItem.Valor;
                    fItem.Emissao = tItem.VendaVarejo.Emissao;

                    // Vencimento must be set, because its Value supplies the monthly due day; a
                    // due date on the 15th gives DiaVencimentoNoMes 15. A null Vencimento throws,
                    // and the payment ends up in ERR unflagged.
                    fItem.Sugestao.PrimeiroVencimento = tItem.Vencimento;
                    fItem.Sugestao.DiaVencimentoNoMes = tItem.Vencimento.Value.Day;
                    fItem.Sugestao.IndicaFaturaServico = false;
                    fItem.Sugestao.IndicaProvisao = false;
                    fItem.Sugestao.IndicaRecebimentoAntecipado = false;

                    fItem.Sugestao.NumeroNotaFiscal = tItem.VendaVarejo.NotaFiscal?.Codigo;
                    fItem.Sugestao.UrlNotaFiscal = tItem.VendaVarejo.NotaFiscal?.Sefaz?.QRCode;

                    // Restricted sales post to the dotação account and others to the standard one.
                    // The account, category, subcategory and allocation are each applied only when
                    // configured with an ID; otherwise the PrepareNew value stays.
                    var contaLanc = (tItem.VendaVarejo.IndicaRestrito ?? false) ? config.Varejo?.ContaLancamentoDotacao : config.Varejo?.ContaLancamento;
                    if (contaLanc?.ID.ToNullIfEmpty().HasValue ?? false)
                        fItem.Sugestao.ContaAnalitica = contaLanc;

                    // The category is the parent of the configured subcategory.
                    if (config.Varejo?.SubcategoriaFinanceira?.CategoriaSuperior?.ID.ToNullIfEmpty().HasValue ?? false)
                        fItem.Sugestao.Categoria = config.Varejo.SubcategoriaFinanceira.CategoriaSuperior;

                    if (config.Varejo?.SubcategoriaFinanceira?.ID.ToNullIfEmpty().HasValue ?? false)
                        fItem.Sugestao.Subcategoria = config.Varejo.SubcategoriaFinanceira;

                    if (config.Varejo?.RateioCentroCusto?.ID.ToNullIfEmpty().HasValue ?? false)
                        fItem.Sugestao.RateioCentroCusto = config.Varejo.RateioCentroCusto;

                    // Returns the invoice with its Origens prepared; the first origin, when there
                    // is one, is set to the sale's ID, code and name.
                    fItem = faturaR.OrigemFaturaReceber.PrepareNew(fItem);

                    var originItem = fItem.Origens.FirstOrDefault();

                    if (originItem != null)
                        originItem.Origem = new entities.ObjetoGenerico
                        {
                            ID = tItem.VendaVarejo.ID,
                            Codigo = tItem.VendaVarejo.Codigo,
                            Nome = tItem.VendaVarejo.Nome
                        };

                    faturaR.Save(fItem);

                    // The payment is flagged only after the invoice save returns, so a failed save
                    // leaves the payment eligible for the next run.
                    tItem.IndicaFinanceiroGerado = true;

                    _data.PagamentoVendaVarejo.Save(tItem);
                }
                catch (Exception ex)
                {
                    // Only the message is kept, and the loop moves on to the next payment.
                    ERR += ex.Message + Environment.NewLine;
                }
            }
            #endregion

            #region Cartoes

            // Each card payment becomes one card receivable, with the same per-item error handling
            // as titles.
            foreach (entities.PagamentoVendaVarejo cItem in cartoes)
            {
                try
                {
                    cItem.VendaVarejo = _data.Get(cItem.VendaVarejo.ID);

                    var crItem = cartaoR.PrepareNew();
                    // The brand is loaded in full only to read its fee percentage. The
                    // receivable's Bandeira is a stub built from the payment's card data, so the
                    // payment must carry Cartao and its BandeiraCartao.
                    var bandeira = new BandeiraCartao().Get(cItem.Cartao.BandeiraCartao.ID);

                    crItem.IndicaRestrito = cItem.VendaVarejo.IndicaRestrito;
                    crItem.Nome = "Venda de Varejo: " + cItem.VendaVarejo.Codigo;

                    crItem.Filial = new entities.Filial
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = cItem.VendaVarejo.Filial.Empresa.ID,
                            Codigo = cItem.VendaVarejo.Filial.Empresa.Codigo,
                            Nome = cItem.VendaVarejo.Filial.Empresa.Nome
                        },
                        CodigoLoja = cItem.VendaVarejo.Filial.CodigoLoja
                    };

                    if (cItem.VendaVarejo.Cliente?.Contato?.ID.ToHasValue() ?? false)
                    {
                        crItem.Cliente = new entities.Cliente
                        {
                            Contato = new entities.Contato
                            {
                                ID = cItem.VendaVarejo.Cliente.Contato.ID,
                                Codigo = cItem.VendaVarejo.Cliente.Contato.Codigo,
                                Nome = cItem.VendaVarejo.Cliente.Contato.Nome
                            }
                        };
                    }

                    // Emissao.Value requires the sale to have an emission date; without one, the
                    // exception is recorded in ERR.
                    crItem.Emissao = cItem.VendaVarejo.Emissao.Value;
                    crItem.ValorOriginal = cItem.Valor;
                    crItem.NumeroParcelas = cItem.Cartao.NumeroParcelas;
                    crItem.Bandeira = new entities.BandeiraCartao
                    {
                        ID = cItem.Cartao.BandeiraCartao.ID,
                        Codigo = cItem.Cartao.BandeiraCartao.Codigo,
                        Nome = cItem.Cartao.BandeiraCartao.Nome
                    };
                    crItem.PercentualTaxa = bandeira.PercentualTaxa;
                    crItem.CodigoAutorizacao = cItem.Cartao.Autorizacao;
                    crItem.CodigoTransacao = cItem.Cartao.Numero;
                    // Sugestao is reassigned to a new object before the same account, category,
                    // subcategory and allocation rules as for titles are applied.
                    crItem.Sugestao = new entities.CartaoSugestao();

                    var contaLanc = (cItem.VendaVarejo.IndicaRestrito ?? false) ? config.Varejo?.ContaLancamentoDotacao : config.Varejo?.ContaLancamento;
                    if (contaLanc?.ID.ToNullIfEmpty().HasValue ?? false)
                        crItem.Sugestao.ContaAnalitica = contaLanc;

                    if (config.Varejo?.SubcategoriaFinanceira?.CategoriaSuperior?.ID.ToNullIfEmpty().HasValue ?? false)
                        crItem.Sugestao.Categoria = config.Varejo.SubcategoriaFinanceira.CategoriaSuperior;

                    if (config.Varejo?.SubcategoriaFinanceira?.ID.ToNullIfEmpty().HasValue ?? false)
                        crItem.Sugestao.Subcategoria = config.Varejo.SubcategoriaFinanceira;

                    if (config.Varejo?.RateioCentroCusto?.ID.ToNullIfEmpty().HasValue ?? false)
                        crItem.Sugestao.RateioCentroCusto = config.Varejo.RateioCentroCusto;

                    // Unlike the invoice, which fills the first entry of Origens, the card
                    // receivable takes a single Origem set directly.
                    crItem.Origem = new entities.ObjetoGenerico
                    {
                        ID = cItem.VendaVarejo.ID,
                        Codigo = cItem.VendaVarejo.Codigo,
                        Nome = cItem.VendaVarejo.Nome
                    };

                    cartaoR.Save(crItem);

                    cItem.IndicaFinanceiroGerado = true;

                    _data.PagamentoVendaVarejo.Save(cItem);
                }
                catch (Exception ex)
                {
                    ERR += ex.Message + Environment.NewLine;
                }
            }

            #endregion

            #region Cheques

            // Each cheque payment becomes a cheque receivable. Here the account defaults are set
            // on the receivable itself rather than on a suggestion object.
            foreach (entities.PagamentoVendaVarejo cItem in cheques)
            {
                try
                {
                    cItem.VendaVarejo = _data.Get(cItem.VendaVarejo.ID);

                    var cqItem = chequeR.PrepareNew();

                    cqItem.IndicaRestrito = cItem.VendaVarejo.IndicaRestrito;
                    cqItem.Nome = "Venda de Varejo: " + cItem.VendaVarejo.Codigo;

                    cqItem.Filial = new entities.Filial
                    {
                        Empresa = new entities.Empresa
                        {
                            ID = cItem.VendaVarejo.Filial.Empresa.ID,
                            Codigo = cItem.VendaVarejo.Filial.Empresa.Codigo,
                            Nome = cItem.VendaVarejo.Filial.Empresa.Nome
                        },
                        CodigoLoja = cItem.VendaVarejo.Filial.CodigoLoja
                    };

                    if (cItem.VendaVarejo.Cliente?.Contato?.ID.ToHasValue() ?? false)
                    {
                        cqItem.Cliente = new entities.Cliente
                        {
                            Contato = new entities.Contato
                            {
                                ID = cItem.VendaVarejo.Cliente.Contato.ID,
                                Codigo = cItem.VendaVarejo.Cliente.Contato.Codigo,
                                Nome = cItem.VendaVarejo.Cliente.Contato.Nome
                            }
                        };
                    }

                    cqItem.Emissao = cItem.VendaVarejo.Emissao.Value;
                    cqItem.VencimentoOriginal = cItem.Vencimento;
                    cqItem.ValorOriginal = cItem.Valor;

                    // Looks the bank up by the cheque's bank code. With no match, a Banco with
                    // only that code set is used, so the receivable keeps the code without an ID
                    // or name.
                    var banc = banco.GetAll(null, new entities.Banco { Codigo = cItem.Cheque.Banco }).FirstOrDefault();

                    if (banc == null)
                    {
                        banc = new entities.Banco();
                        banc.Codigo = cItem.Cheque.Banco;
                    }

                    // A new Banco holding the copied ID, code and name is attached rather than the
                    // looked-up instance.
                    cqItem.Banco = new entities.Banco
                    {
                        ID = banc.ID,
                        Codigo = banc.Codigo,
                        Nome = banc.Nome
                    };

                    cqItem.Agencia = cItem.Cheque.Agencia;
                    cqItem.ContaCorrente = cItem.Cheque.ContaCorrente;
                    cqItem.Numero = cItem.Cheque.Numero;
                    cqItem.IndicaCruzado = false;
                    cqItem.CMC7 = cItem.Cheque.CMC7;

                    var contaLanc = (cItem.VendaVarejo.IndicaRestrito ?? false) ? config.Varejo?.ContaLancamentoDotacao : config.Varejo?.ContaLancamento;
                    if (contaLanc?.ID.ToNullIfEmpty().HasValue ?? false)
                        cqItem.ContaAnalitica = contaLanc;

                    if (config.Varejo?.SubcategoriaFinanceira?.CategoriaSuperior?.ID.ToNullIfEmpty().HasValue ?? false)
                        cqItem.Categoria = config.Varejo.SubcategoriaFinanceira.CategoriaSuperior;

                    if (config.Varejo?.SubcategoriaFinanceira?.ID.ToNullIfEmpty().HasValue ?? false)
                        cqItem.Subcategoria = config.Varejo.SubcategoriaFinanceira;

                    if (config.Varejo?.RateioCentroCusto?.ID.ToNullIfEmpty().HasValue ?? false)
                        cqItem.RateioCentroCusto = config.Varejo.RateioCentroCusto;

                    cqItem.Origem = new entities.ObjetoGenerico
                    {
                        ID = cItem.VendaVarejo.ID,
                        Codigo = cItem.VendaVarejo.Codigo,
                        Nome = cItem.VendaVarejo.Nome
                    };

                    chequeR.Save(cqItem);

                    cItem.IndicaFinanceiroGerado = true;

                    _data.PagamentoVendaVarejo.Save(cItem);
                }
                catch (Exception ex)
                {
                    ERR += ex.Message + Environment.NewLine;
                }
            }

            #endregion

            #region Dinheiro

            // Keys of cash groups whose movement failed. The flagging passes below skip their
            // payments, so those payments stay pending.
            var gruposFalhos = new List<object>();
            foreach (var dItem in agrupa)
            {
                try
                {
                    // config.Varejo cannot be null here. A cash group implies a cash payment, and
                    // the upfront checks would already have thrown with Varejo null.
                    var cont = config.Varejo.ContaLancamentoDinheiro;

                    if (dItem.IndicaRestrito ?? false)
                        cont = config.Varejo.ContaLancamentoDinheiroDotacao;

                    // With no ID, nothing is posted and nothing is thrown, so the group is not
                    // recorded as failed.
                    if (cont?.ID.ToNullIfEmpty().HasValue ?? false)
                    {
                        // One credit movement per group on the chosen account. It is dated with
                        // the group's Emissao, carries the summed Valor, and its history names the
                        // store code.
                        var mItem = movR.PrepareNew(cont);

                        mItem.Historico = "Dinheiro Consolidado da Loja '" + dItem.CodigoLoja + "'";
                        mItem.Data = dItem.Emissao;
                        mItem.Credito = dItem.Valor;

                        movR.Save(mItem);
                    }
                }
                catch (Exception ex)
                {
                    // This anonymous object repeats the grouping key's property names, types and
                    // order. That makes it the same anonymous type as the keys built in the passes
                    // below, and those compare by value. Renaming, retyping or reordering any
                    // property stops failed groups from being matched.
                    gruposFalhos.Add(new { dItem.IndicaRestrito, dItem.CodigoLoja, dItem.Emissao });
                    ERR += ex.Message + Environment.NewLine;
                }
            }

            // Unrestricted cash payments are flagged whenever the cash account has an ID. Payments
            // of a group whose movement failed above are skipped.
            // It runs outside any try block, so a save failure here propagates immediately.
            foreach (var dItem in dinheiro.Where(a => !(a.VendaVarejo.IndicaRestrito ?? false)))
            {
                // A payment whose group failed stays unflagged, and the next run picks it up
                // again.
                if (gruposFalhos.Contains(new { dItem.VendaVarejo.IndicaRestrito, dItem.VendaVarejo.Filial.CodigoLoja, dItem.VendaVarejo.Emissao }))
                    continue;

                var cont = config.Varejo.ContaLancamentoDinheiro;

                if (cont?.ID.ToHasValue() ?? false)
                {
                    dItem.IndicaFinanceiroGerado = true;
                    _data.PagamentoVendaVarejo.Save(dItem);
                }
            }

            // Restricted cash payments get the same treatment against the dotação cash account;
            // this pass also runs outside any try block.
            foreach (var dItem in dinheiro.Where(a => a.VendaVarejo.IndicaRestrito ?? false))
            {
                if (gruposFalhos.Contains(new { dItem.VendaVarejo.IndicaRestrito, dItem.VendaVarejo.Filial.CodigoLoja, dItem.VendaVarejo.Emissao }))
                    continue;

                var cont = config.Varejo.ContaLancamentoDinheiroDotacao;

                if (cont?.ID.ToHasValue() ?? false)
                {
                    dItem.IndicaFinanceiroGerado = true;
                    _data.PagamentoVendaVarejo.Save(dItem);
                }
            }

            #endregion

            // Reached only after all four kinds are processed, so records already saved stay
            // saved. The message lists one line per failed title, card, cheque or cash group.
            if (ERR.ToHasValue())
                throw new BusinessException("Processo de geração de financeiro de vendas de varejo concluído com ressalvas.\r\n" + ERR);
        }
    }
}
