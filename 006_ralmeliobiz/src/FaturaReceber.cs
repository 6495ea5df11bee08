/*
 * Business layer for receivable invoices. It checks and completes an invoice before storage,
 * splits a new invoice into instalments, and reads invoices back with their instalments,
 * settlements and origins. A data.FaturaReceber object held in _data does all storage, and its
 * nested instalment, settlement and origin objects share the credentials set on this class. Save
 * runs Prepare, hands the result to _data.Save, then reloads it through Get, so callers get the
 * stored state with its children attached. The GetAll and Count overloads only forward to _data,
 * passing null for any range filter they do not take.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
	public class FaturaReceber : Base
	{
        #region Propriedades

        /// <summary>
        /// Setting credentials pushes the same value to the data object and to its nested
        /// instalment, settlement and origin objects, so all four queries that Get makes below run
        /// with one set of credentials.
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
                _data.TituloReceber.Credentials = value;
                _data.TituloReceber.LiquidacaoTituloReceber.Credentials = value;
                _data.OrigemFaturaReceber.Credentials = value;
            }
        }

        #region Inferiores

        /// <summary>
        /// Both are built in the constructor on the same _data instance this class uses.
        /// </summary>
        public TituloReceber TituloReceber { get; set; }
        public OrigemFaturaReceber OrigemFaturaReceber { get; set; }

        #endregion

        #endregion

        #region Construtores

        private data.FaturaReceber _data;

        public FaturaReceber(data.FaturaReceber data)
        {
            _data = data;
            this.TituloReceber = new TituloReceber(_data);
            this.OrigemFaturaReceber = new OrigemFaturaReceber(_data);
        }

        /// <summary>
        /// Creates its own data object and chains to the constructor above, so the child objects
        /// are still built.
        /// </summary>
        public FaturaReceber()
            : this(new data.FaturaReceber())
        { }

        #endregion

        #region GetAll

        /// <summary>
        /// Returns null when _data finds no invoice. Otherwise it attaches the instalments filtered
        /// by this invoice ID, each instalment's settlements filtered by that instalment's ID, and
        /// the invoice's origins. That costs one settlement query per instalment.
        /// </summary>
        public ralmelio.entities.FaturaReceber Get(Guid id)
        {
            ralmelio.entities.FaturaReceber item = _data.Get(id);
            if (item != null)
            {
                item.Titulos = _data.TituloReceber.GetAll(null, new entities.TituloReceber() { Fatura = new entities.FaturaReceber() { ID = item.ID } });
                foreach (var parcela in item.Titulos)
                    parcela.Liquidacoes = _data.TituloReceber.LiquidacaoTituloReceber.GetAll(new entities.LiquidacaoTituloReceber() { Titulo = new entities.TituloReceber() { ID = parcela.ID } });
                item.Origens = _data.OrigemFaturaReceber.GetAll(new entities.OrigemFaturaReceber() { Fatura = new entities.FaturaReceber() { ID = item.ID } });
            }
            return item;
        }

        /// <summary>
        /// Forwards with null for both range filters and with no sorting or paging.
        /// </summary>
        public List<ralmelio.entities.FaturaReceber> GetAll(string chaves, ralmelio.entities.FaturaReceber filtro)
        {
            var items = GetAll(chaves, filtro, null, null);

            return items;
        }


        public List<ralmelio.entities.FaturaReceber> GetAll(string chaves, ralmelio.entities.FaturaReceber filtro, string sortExpression, int skip, int take)
        {
            var items = GetAll(chaves, filtro, null, null, sortExpression, skip, take);

            return items;
        }

        public int Count(string chaves, ralmelio.entities.FaturaReceber filtro)
        {
            var count = Count(chaves, filtro, null, null);
            return count;
        }

        public List<ralmelio.entities.FaturaReceber> GetAll(string chaves, ralmelio.entities.FaturaReceber filtro, ralmelio.entities.FaturaReceber filtroDe, ralmelio.entities.FaturaReceber filtroAte)
        {
            var items = _data.GetAll(chaves, filtro, filtroDe, filtroAte);

            return items;
        }

        public List<ralmelio.entities.FaturaReceber> GetAll(string chaves, ralmelio.entities.FaturaReceber filtro, ralmelio.entities.FaturaReceber filtroDe, ralmelio.entities.FaturaReceber filtroAte, string sortExpression, int skip, int take)
        {
            var items = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return items;
        }

        public int Count(string chaves, ralmelio.entities.FaturaReceber filtro, ralmelio.entities.FaturaReceber filtroDe, ralmelio.entities.FaturaReceber filtroAte)
        {
            var count = _data.Count(chaves, filtro, filtroDe, filtroAte);

            return count;
        }

        #endregion

        #region Save & Update

        public ralmelio.entities.FaturaReceber PrepareNew()
        {
            ralmelio.entities.FaturaReceber item = new ralmelio.entities.FaturaReceber()
            {
                ID = Guid.NewGuid(),
                Codigo = String.Empty,
                Nome = String.Empty,
                Ativo = true,
                Emissao = DateTime.Today,
                Cliente = new entities.Cliente(),
                Filial = new ralmelio.entities.Filial(),
                ValorOriginal = 0,
                ValorEmAberto = 0,
                ValorLiquidado = 0,
                ValorAbatido = 0,
                JurosMoraDia = 0,
                MultaPorAtraso = 0,
                NumeroParcelas = 1,
                Origens = new List<ralmelio.entities.OrigemFaturaReceber>(),
                Sugestao = new entities.FaturaSugestao()
                {
                    DiaVencimentoNoMes = DateTime.Today.Day,
                    IndicaFaturaServico = false,
                    IndicaRecebimentoAntecipado = false,
                    IndicaProvisao = true,
                    PrimeiroVencimento = DateTime.Today.AddMonths(1)
                }
            };
            return item;
        }

        /// <summary>
        /// Finds the month's length by taking the first day of the given month, moving one month
        /// ahead and stepping back one day. Any date in April yields 30, and any date in a
        /// leap-year February yields 29.
        /// </summary>
        public int GetUltimoDiaMes(DateTime data)
        {
            DateTime primeiroDiaProximoMes = new DateTime(data.Year, data.Month, 1);

            DateTime proximoMes = primeiroDiaProximoMes.AddMonths(1);

            DateTime ultimoDiaMes = proximoMes.AddDays(-1);

            return ultimoDiaMes.Day;
        }

        /// <summary>
        /// Changes the given object in place and returns it. After validation it either recomputes
        /// the totals from the instalments (Alter) or builds the instalment schedule (New). Any
        /// other change kind returns the item after validation only.
        /// </summary>
        public ralmelio.entities.FaturaReceber Prepare(ralmelio.entities.FaturaReceber item)
        {
            if(item == null)
            {
                throw new BusinessException("Nenhuma fatura foi informada para a sua preparação.");
            }

            // A null total is not rejected here, since ToNullIfEmpty is not involved and null
            // compares unequal to 0, so null passes both checks. The new-invoice branch checks
            // it before reading .Value.
            if (item.ValorOriginal == 0)
            {
                throw new BusinessException("O valor total da fatura não pode ser zerado.");
            }
            else if(item.ValorOriginal < 0)
            {
                throw new BusinessException("O valor total da fatura não pode ser negativo.");
            }

            // Emission must be present because the new-invoice branch reads Emissao.Value to
            // derive each instalment's competence.
            if(item.Emissao == null)
            {
                throw new BusinessException("O data de emissão deve ser informada.");
            }

            // Rejects the invoice when both the company ID and the contact ID of the client come
            // back null from ToNullIfEmpty. This also happens when Cliente, Empresa or Contato is
            // itself null.
            if (item.Cliente?.Empresa?.ID.ToNullIfEmpty() == null && item.Cliente?.Contato?.ID.ToNullIfEmpty() == null)
            {
                throw new BusinessException("O campo cliente  deve ser informada.");
            }

            // Guarantees a non-null list, so the Count and Where calls below cannot fail on a
            // missing list.
            item.Titulos = item.Titulos ?? new List<ralmelio.entities.TituloReceber>();

            // The data object decides from its table name and the item whether this is a new
            // record or a change. The two branches below depend on that result.
            var kind = _data.GetChangeKindFor(_data.TableName, item);

            #region Editar

            if (kind == entities.ChangeKind.Alter)
            {
                // Reloads the stored invoice with its instalments through Get, so the comparison
                // below sees the saved schedule.
                var current = this.Get(item.ID);

                // Throws only when the stored invoice has an empty instalment list and the caller
                // sends none. When the stored list exists and the incoming one is empty, the
                // stored instalments are reused.
                if (current.Titulos?.Count == 0 && item.Titulos.Count == 0)
                {
                    throw new BusinessException("Fatura registrada sem parcelas. Uma inconsistência foi encontrada para a fatura " + item.Codigo + ". Deve ser tratada pontualmente pela equipe de manutenção de dados.");
                }
                else if(current?.Titulos != null && item.Titulos.Count == 0)
                {
                    item.Titulos = current.Titulos;
                }

                // Totals are always rebuilt from the instalments not marked deleted, replacing
                // whatever the caller sent. The zero and negative checks above therefore applied
                // only to the caller's total.
                item.ValorOriginal = item.Titulos.Where(a => !a.Deleted).Sum(a => a.ValorOriginal);

                item.ValorEmAberto = item.Titulos.Where(a => !a.Deleted).Sum(a => a.ValorEmAberto);
                
                item.ValorLiquidado = item.Titulos.Where(a => !a.Deleted).Sum(a => a.ValorLiquidado);

                item.ValorAbatido = item.Titulos.Where(a => !a.Deleted).Sum(a => a.ValorAbatido);
            }

            #endregion

            #region Novo

            if (kind == entities.ChangeKind.New)
            {
                // A new invoice needs an explicit total because every instalment value is derived
                // from it.
                if (item.ValorOriginal == null)
                {
                    throw new BusinessException("O valor total da fatura deve ser informado.");
                }

                if (item.NumeroParcelas == null || item.NumeroParcelas < 1)
                {
                    throw new BusinessException("O número de parcelas deve ser maior que zero.");
                }

                // Any instalments sent with a new invoice are discarded and regenerated.
                item.Titulos = new List<ralmelio.entities.TituloReceber>();

                // A new invoice starts fully open, with nothing settled or abated.
                item.ValorEmAberto = item.ValorOriginal;

                item.ValorLiquidado = 0;

                item.ValorAbatido = 0;

                // Carries this object's credentials into the competence lookups made for each
                // instalment.
                Competencia competencia = new Competencia() { Credentials = this.Credentials };

                // Falls back to the current time when no first due date is suggested.
                DateTime primeiroVencimento = item.Sugestao.PrimeiroVencimento ?? DateTime.Now;

                // Accumulates the rounded instalment values, so the rounding remainder can be
                // placed on the first instalment after the loop.
                decimal totalParcelas = 0;

                // NumeroParcelas is at least 1 here; zero is rejected above.
                for (int i = 0; i < item.NumeroParcelas; i++)
                {
                    DateTime vencimentoOriginal;
                        
                    if(i == 0)
                    {
                        // The first instalment uses the suggested first due date as is, or today
                        // when none is given.
                        vencimentoOriginal = primeiroVencimento;
                    }
                    else
                    {
                        // Later instalments fall on the first due date's day, clamped to the
                        // target month's length. A preferred day of month replaces that day and is
                        // clamped the same way. Example: a first due date on day 31 with no
                        // preferred day gives day 30 in a 30-day month, and a preferred day of 31
                        // gives 28 or 29 in February.
                        int dia = Math.Min(primeiroVencimento.Day, GetUltimoDiaMes(primeiroVencimento.AddMonths(i)));
                        if (item.Sugestao.DiaVencimentoNoMes != null)
                        {
                            dia = GetUltimoDiaMes(primeiroVencimento.AddMonths(i)) >= item.Sugestao.DiaVencimentoNoMes.Value ? item.Sugestao.DiaVencimentoNoMes.Value : GetUltimoDiaMes(primeiroVencimento.AddMonths(i));
                        }

                        // Year and month come from shifting the first due date by i months, so
                        // each instalment advances one calendar month.
                        vencimentoOriginal = new DateTime(primeiroVencimento.AddMonths(i).Year, primeiroVencimento.AddMonths(i).Month, dia);
                    }

                    DateTime vencimento;

                    // VencimentoOriginal keeps the computed date, while Vencimento takes the value
                    // that Helper.Financeiro.GetVencimentoUtil returns for it.
                    vencimento = Helper.Financeiro.GetVencimentoUtil(vencimentoOriginal);

                    // Codes run from #-A to #-Z while there are at most 26 instalments, since i +
                    // 65 starts at 'A'. From 27 instalments upward they switch to zero-padded
                    // numbers such as #-01. Each value is the total divided by the count, rounded
                    // to two places. Competence stays at the emission month only when
                    // IndicaFaturaServico is false. When it is true or Sugestao is null,
                    // instalment i takes the month i + 1 months after emission.
                    entities.TituloReceber titulo = new entities.TituloReceber()
                    {
                        ID = Guid.NewGuid(),
                        Fatura = new entities.FaturaReceber()
                        {
                            ID = item.ID,
                            Codigo = item.Codigo,
                            Nome = item.Nome
                        },
                        Codigo = "#-" + (item.NumeroParcelas > 26 ? (i + 1).ToString().PadLeft(2, '0') : ((Char)(i + 65)).ToString()),
                        IndicaRestrito = item.IndicaRestrito,
                        Nome = item.Nome,
                        VencimentoOriginal = vencimentoOriginal,
                        Vencimento = vencimento,
                        IndicaConciliado = false,
                        Ativo = true,
                        ValorOriginal = Math.Round((item.ValorOriginal.Value / item.NumeroParcelas.Value), 2),
                        ValorEmAberto = Math.Round((item.ValorOriginal.Value / item.NumeroParcelas.Value), 2),
                        ValorLiquidado = 0,
                        ValorAbatido = 0,
                        ContaAnalitica = item.Sugestao?.ContaAnalitica,
                        Categoria = item.Sugestao?.Categoria,
                        Subcategoria = item.Sugestao?.Subcategoria,
                        RateioCentroCusto = item.Sugestao?.RateioCentroCusto,
                        NumeroNotaFiscal = item.Sugestao?.NumeroNotaFiscal,
                        UrlNotaFiscal = item.Sugestao?.UrlNotaFiscal,
                        IndicaProvisao = item.Sugestao?.IndicaProvisao,
                        Competencia = item.Sugestao?.IndicaFaturaServico == false ? competencia.GetMes(item.Emissao.Value) : competencia.GetMes(item.Emissao.Value.AddMonths(i + 1))
                    };

                    item.Titulos.Add(titulo);

                    totalParcelas += titulo.ValorOriginal.Value;
                }

                // Adds the rounding difference to the first instalment so the instalments add up
                // to the invoice total. Example: 100 over 3 rounds each share to 33.33, giving
                // 99.99 in total, so the first instalment becomes 33.34.
                item.Titulos[0].ValorOriginal = item.Titulos[0].ValorOriginal + (item.ValorOriginal - totalParcelas);
                // Only the first instalment's open amount needs resetting. The others were created
                // with open equal to original.
                item.Titulos[0].ValorEmAberto = item.Titulos[0].ValorOriginal;
            }

            #endregion

            return item;
        }

        /// <summary>
        /// Prepare must run first because it validates the invoice and fills in its instalments and
        /// totals. The final Get reloads from storage, so the result carries the instalments,
        /// settlements and origins as stored rather than the prepared object.
        /// </summary>
        public ralmelio.entities.FaturaReceber Save(ralmelio.entities.FaturaReceber item)
        {
                item = Prepare(item);

                item = _data.Save(item);

                item = this.Get(item.ID);

                return item;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes through the data object only. This method does not load or check instalments or
        /// settlements first.
        /// </summary>
        public void Delete(Guid id)
        {
                _data.Delete(id);
        }

        #endregion
    }
}
