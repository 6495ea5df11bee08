/*
 * Business logic for payable invoices, working over a single `data.FaturaPagar` object that also
 * exposes the installment, settlement and origin data objects. `Get` loads an invoice together
 * with its installments, each installment's settlements, and its origins. `Save` runs `Prepare`,
 * hands the result to the data layer, then reloads it through `Get` so the caller receives the
 * stored state with its child lists. `Prepare` checks the invoice and then branches on the change
 * kind the data layer reports: an edited invoice has its totals rebuilt from its installments,
 * while a new one has its installments generated from `NumeroParcelas` and `Sugestao`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using System.Data;

namespace ralmelio.biz
{
    public class FaturaPagar : Base
    {
        #region Propriedades

        /// <summary>
        /// The getter reads only from `_data`, but the setter also pushes the value into the nested
        /// installment, settlement and origin data objects, so every query made through them runs
        /// with the same credentials.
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
                _data.TituloPagar.Credentials = value;
                _data.TituloPagar.LiquidacaoTituloPagar.Credentials = value;
                _data.OrigemFaturaPagar.Credentials = value;
            }
        }

        #endregion

        #region Atributos

        private data.FaturaPagar _data;
        public TituloPagar TituloPagar { get; set; }
        public OrigemFaturaPagar OrigemFaturaPagar { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Both child business objects are built over this same data instance, so they share its
        /// state and credentials with this object.
        /// </summary>
        public FaturaPagar(data.FaturaPagar data)
        {
            this._data = data;
            this.TituloPagar = new TituloPagar(this._data);
            this.OrigemFaturaPagar = new OrigemFaturaPagar(this._data);
        }

        /// <summary>
        /// Creates a fresh data object, so an instance built this way starts without credentials
        /// until `Credentials` is set.
        /// </summary>
        public FaturaPagar()
            : this(new data.FaturaPagar())
        {
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Returns null when the invoice is not found. Otherwise it fills `Titulos` by filtering
        /// installments on the invoice ID, then makes one settlement query per installment, then
        /// loads the origins.
        /// </summary>
        public entities.FaturaPagar Get(Guid id)
        {
            var retorno = this._data.Get(id);
            if (retorno != null)
            {
                retorno.Titulos = this._data.TituloPagar.GetAll(null, new entities.TituloPagar(){ Fatura = new entities.FaturaPagar(){ ID = retorno.ID}});
                foreach (var titulo in retorno.Titulos)
                    titulo.Liquidacoes = this._data.TituloPagar.LiquidacaoTituloPagar.GetAll(new entities.LiquidacaoTituloPagar(){ Titulo = new entities.TituloPagar(){ ID = titulo.ID}});
                retorno.Origens = this._data.OrigemFaturaPagar.GetAll(new entities.OrigemFaturaPagar() { Fatura = new entities.FaturaPagar() { ID = retorno.ID } });
            }
            return retorno;
        }

        /// <summary>
        /// These shorter overloads pass null for the `filtroDe`/`filtroAte` range filters and
        /// delegate to the full versions below.
        /// </summary>
        public List<entities.FaturaPagar> GetAll(string chaves, entities.FaturaPagar filtro)
        {
            return this.GetAll(chaves, filtro, null, null);
        }

        public List<entities.FaturaPagar> GetAll(string chaves, entities.FaturaPagar filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, entities.FaturaPagar filtro)
        {
            return this.Count(chaves, filtro, null, null);
        }

        public List<entities.FaturaPagar> GetAll(string chaves, entities.FaturaPagar filtro, entities.FaturaPagar filtroDe, entities.FaturaPagar filtroAte)
        {
            return this._data.GetAll(chaves, filtro, filtroDe, filtroAte);
        }

        public List<entities.FaturaPagar> GetAll(string chaves, entities.FaturaPagar filtro, entities.FaturaPagar filtroDe, entities.FaturaPagar filtroAte, string sortExpression, int skip, int take)
        {
            return this._data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
        }

        public int Count(string chaves, entities.FaturaPagar filtro, entities.FaturaPagar filtroDe, entities.FaturaPagar filtroAte)
        {
            return this._data.Count(chaves, filtro, filtroDe, filtroAte);
        }

        /// <summary>
        /// Produces default values for a new-invoice form. `ValorOriginal` starts at zero, so
        /// `Prepare` rejects the invoice until a positive total is filled in. The suggested first
        /// due date is 30 days from today, with later installments on day 5.
        /// </summary>
        public entities.FaturaPagar PrepareNew()
        {
            entities.FaturaPagar retorno;
            retorno = new entities.FaturaPagar()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Nome = string.Empty,
                Ativo = true,
                Emissao = DateTime.Today,
                Fornecedor = new entities.Fornecedor(),
                Filial = new entities.Filial(),
                JurosMoraDia = 0,
                MultaPorAtraso = 0,
                NumeroParcelas = 1,

                Origens = new List<entities.OrigemFaturaPagar>()
            };
            retorno.ValorOriginal = 0;
            retorno.ValorEmAberto = 0;
            retorno.ValorLiquidado = 0;
            retorno.ValorAbatido = 0;
            retorno.Sugestao = new entities.FaturaSugestao()
            {
                DiaVencimentoNoMes = 5,
                IndicaFaturaServico = false,
                IndicaRecebimentoAntecipado = false,
                IndicaProvisao = true,
                PrimeiroVencimento = System.DateTime.Today.AddDays(30)
            };
            return retorno;
        }

        /// <summary>
        /// Returns the number of days in the month of `data`. For any day in February of a leap
        /// year, the first of February moves to the first of March, and stepping back one day lands
        /// on 29 February, so the result is 29.
        /// </summary>
        public int GetUltimoDiaMes(DateTime data)
        {
            DateTime dataRef = new DateTime(data.Year, data.Month, 1);
            dataRef = dataRef.AddMonths(1);
            dataRef = dataRef.AddDays(-1);
            return dataRef.Day;
        }

        /// <summary>
        /// Validation happens in a fixed order and stops at the first failure with a
        /// `BusinessException`. The emission date is required before the Added branch reads
        /// `Emissao.Value`.
        /// </summary>
        public entities.FaturaPagar Prepare(entities.FaturaPagar item)
        {
            if (item == null)
                throw new BusinessException("Nenhuma fatura foi informada para a sua preparação.");

            // A null total counts as zero here and is rejected. The negative check below only ever
            // sees non-null values.
            if (item.ValorOriginal.GetValueOrDefault() == 0)
                throw new BusinessException("O valor total da fatura não pode ser zerado.");
            if (item.ValorOriginal < 0)
                throw new BusinessException("O valor total da fatura não pode ser negativo.");

            if (!item.Emissao.HasValue)
                throw new BusinessException("O data de emissão deve ser informada.");
            if (item.Fornecedor == null || item.Fornecedor.Empresa == null || item.Fornecedor.Empresa.ID.ToNullIfEmpty() == null)
                throw new BusinessException("O campo fornecedor deve ser informada.");

            // This guarantees a non-null list, so the `Count` checks and sums below never run on
            // null.
            item.Titulos = item.Titulos ?? new List<entities.TituloPagar>();

            // Only the Modified and Added branches change the item. Any other change kind returns
            // it after validation alone.
            var changeKind = _data.GetChangeKindFor(this._data.TableName, item);

            if (changeKind == entities.ChangeKind.Modified)
            {
                var persisted = Get(item.ID);
                // This rejects an edit when neither the stored invoice nor the call carries
                // installments, because there would be nothing to total.
                if ((persisted.Titulos?.Count ?? 0) == 0 && item.Titulos.Count == 0)
                    throw new BusinessException($"Fatura registrada sem parcelas. Uma inconsistência foi encontrada para a fatura {item.Codigo}. Deve ser tratada pontualmente pela equipe de manutenção de dados.");

                //Titulo não informado na chamada do Save - Recupera do Banco
                if (persisted?.Titulos != null && item.Titulos.Count == 0)
                    item.Titulos = persisted.Titulos;

                // Totals are rebuilt from the non-deleted installments and overwrite what the
                // caller sent. Installments of 40 and 60 plus a deleted one of 25 give a
                // `ValorOriginal` of 100.
                item.ValorOriginal = item.Titulos.Where(a => a.Deleted == false).Sum(a => a.ValorOriginal);
                item.ValorEmAberto = item.Titulos.Where(a => a.Deleted == false).Sum(a => a.ValorEmAberto);
                item.ValorLiquidado = item.Titulos.Where(a => a.Deleted == false).Sum(a => a.ValorLiquidado);
                item.ValorAbatido = item.Titulos.Where(a => a.Deleted == false).Sum(a => a.ValorAbatido);
            }

            if (changeKind == entities.ChangeKind.Added)
            {
                // A null `NumeroParcelas` counts as zero and fails here, so `.Value` is safe
                // inside the loop.
                if (item.NumeroParcelas.GetValueOrDefault() < 1)
                    throw new BusinessException("O número de parcelas deve ser maior que zero.");
                // Any installments supplied by the caller are discarded, so a new invoice's
                // installments always come from this loop.
                item.Titulos = new List<entities.TituloPagar>();
                item.ValorEmAberto = item.ValorOriginal;
                item.ValorLiquidado = 0;
                item.ValorAbatido = 0;
                var primeiroVencimento = item.Sugestao.PrimeiroVencimento ?? DateTime.Now;
                Competencia competencia = new Competencia() { Credentials = this.Credentials };

                decimal TotalizadorParcelas = 0;
                for (int i = 0; i < item.NumeroParcelas; i++)
                {
                    DateTime VencimentoOriginal;
                    DateTime Vencimento;

                    if (i == 0)
                    {
                        // The first installment uses Sugestao.PrimeiroVencimento.
                        // When it is not set, the DateTime.Now fallback computed above is used.
                        var temp = item.Sugestao.PrimeiroVencimento;
                        VencimentoOriginal = temp ?? primeiroVencimento;
                        Vencimento = Helper.Financeiro.GetVencimentoUtil(VencimentoOriginal);
                    }
                    else
                    {
                        // The day defaults to the first due date's day, capped at the target
                        // month's last day. A first due date on the 31st followed by a 30-day
                        // month gives 30. When `DiaVencimentoNoMes` is set it wins, capped the
                        // same way: 5 stays 5, while 31 in a 30-day month becomes 30.
                        int dia = Math.Min(primeiroVencimento.Day, GetUltimoDiaMes(primeiroVencimento.AddMonths(i)));
                        if (item.Sugestao.DiaVencimentoNoMes != null)
                        {
                            int ultimoDiaMes = GetUltimoDiaMes(primeiroVencimento.AddMonths(i));
                            dia = ultimoDiaMes >= item.Sugestao.DiaVencimentoNoMes.Value ? item.Sugestao.DiaVencimentoNoMes.Value : GetUltimoDiaMes(primeiroVencimento.AddMonths(i));
                        }
                        // Later installments step whole months from the first due date, using the
                        // first due date's day (capped at the month's last day) unless
                        // DiaVencimentoNoMes overrides it.
                        VencimentoOriginal = new DateTime(primeiroVencimento.AddMonths(i).Year, primeiroVencimento.AddMonths(i).Month, dia);
                        // `VencimentoOriginal` keeps the computed calendar date, and `Vencimento`
                        // stores whatever `Helper.Financeiro.GetVencimentoUtil` returns for it.
                        Vencimento = Helper.Financeiro.GetVencimentoUtil(VencimentoOriginal);
                    }
                    var newTitulo = new entities.TituloPagar() { ID = Guid.NewGuid() };
                    newTitulo.Fatura = new entities.FaturaPagar() { ID = item.ID, Codigo = item.Codigo, Nome = item.Nome };
                    // With at most 26 installments the suffix is a letter counted from 'A', so the
                    // third installment is "#-C". With more than 26 it becomes a zero-padded
                    // number such as "#-03".
                    newTitulo.Codigo = "#-" + (item.NumeroParcelas > 26 ? (i + 1).ToString().PadLeft(2, '0') : ((char)(i + 65)).ToString());
                    newTitulo.Nome = item.Nome;
                    newTitulo.Ativo = true;
                    newTitulo.VencimentoOriginal = VencimentoOriginal;
                    newTitulo.Vencimento = Vencimento;
                    newTitulo.IndicaConciliado = false;
                    // Each installment gets the total divided evenly and rounded to cents. A total
                    // of 100 over 3 installments gives 33.33 each.
                    newTitulo.ValorOriginal = Math.Round(item.ValorOriginal.Value / item.NumeroParcelas.Value, 2);
                    newTitulo.ValorEmAberto = Math.Round(item.ValorOriginal.Value / item.NumeroParcelas.Value, 2);
                    newTitulo.ValorLiquidado = 0;
                    newTitulo.ValorAbatido = 0;
                    newTitulo.ContaAnalitica = item.Sugestao?.ContaAnalitica;
                    newTitulo.Categoria = item.Sugestao?.Categoria;
                    newTitulo.Subcategoria = item.Sugestao?.Subcategoria;
                    newTitulo.RateioCentroCusto = item.Sugestao?.RateioCentroCusto;
                    newTitulo.NumeroNotaFiscal = item.Sugestao?.NumeroNotaFiscal;
                    newTitulo.UrlNotaFiscal = item.Sugestao?.UrlNotaFiscal;
                    newTitulo.IndicaProvisao = item.Sugestao?.IndicaProvisao;
                    // Non-service invoices put every installment in the emission month's
                    // competence. Service invoices shift installment i by i+1 months, so the first
                    // one falls in the month after emission.
                    newTitulo.Competencia = item.Sugestao?.IndicaFaturaServico != true ? competencia.GetMes(item.Emissao.Value) : competencia.GetMes(item.Emissao.Value.AddMonths(i + 1));

                    item.Titulos.Add(newTitulo);

                    TotalizadorParcelas += newTitulo.ValorOriginal.Value;
                }

                // The rounding remainder goes to the first installment. In the 100/3 case, 100
                // minus 99.99 adds 0.01, making it 33.34, and its open value is reset to match.
                item.Titulos[0].ValorOriginal = item.Titulos[0].ValorOriginal + (item.ValorOriginal - TotalizadorParcelas);
                item.Titulos[0].ValorEmAberto = item.Titulos[0].ValorOriginal;
            }

            return item;
        }

        public entities.FaturaPagar Save(entities.FaturaPagar item)
        {
            // `Prepare` must run first so validation and installment generation reach the data
            // layer. The final `Get` returns the stored invoice with its reloaded child lists
            // rather than the prepared object.
            item = Prepare(item);
            item = this._data.Save(item);
            item = Get(item.ID);

            return item;
        }

        /// <summary>
        /// Deletion goes straight to the data layer with no business checks here.
        /// </summary>
        public void Delete(Guid id)
        {
            this._data.Delete(id);
        }

        #endregion

    }
}
