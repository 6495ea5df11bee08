/*
 * Business rules for payment conditions and their installments, layered over
 * data.CondicaoPagamento. Every public method builds a fresh data object carrying this instance's
 * Credentials, so no data state is kept between calls. The query overloads turn loose arguments
 * into filter entities. filtro takes Ativo and Mercado. filtroDe and filtroAte take the two ends
 * of PercentualDesconto and ValorMinimo, and any property not given stays null. Save runs
 * Validate, then Prepare, writes the header, and only then writes each installment against the ID
 * the header save returned. PrepareNewParcela appends an installment and re-spreads the
 * percentages so the non-deleted ones add up to 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class CondicaoPagamento : Base
    {
        /// <summary>
        /// Installments are loaded by a second call only when the header exists; an unknown id
        /// returns null.
        /// </summary>
        public new entities.CondicaoPagamento Get(Guid id)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento {  Credentials = Credentials};
            var item = data.Get(id);

            if (item != null)
                item.Parcelas = data.GetAllParcelaPagamento(item.ID);

            return item;
        }

        /// <summary>
        /// Passes all five filters straight through, with a null sort expression and no paging.
        /// </summary>
        public List<entities.CondicaoPagamento> GetAll(string chave, entities.CondicaoPagamento filtro, entities.CondicaoPagamento filtroDe, entities.CondicaoPagamento filtroAte, List<entities.CondicaoPagamento> filtroEm)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento {Credentials = Credentials};
            var items = data.GetAll(chave, filtro, filtroDe, filtroAte, filtroEm, null);

            return items;
        }

        /// <summary>
        /// Paged variant: sortExpression, skip and take are handed to the data layer along with the
        /// five filters.
        /// </summary>
        public List<entities.CondicaoPagamento> GetAll(string chave, entities.CondicaoPagamento filtro, entities.CondicaoPagamento filtroDe, entities.CondicaoPagamento filtroAte, List<entities.CondicaoPagamento> filtroEm, string sortExpression, int skip, int take)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento {Credentials = Credentials};
            var items = data.GetAll(chave, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

            return items;
        }

        /// <summary>
        /// Counts with the same five filters the GetAll overloads accept, without sort or paging.
        /// </summary>
        public int Count(string chave, entities.CondicaoPagamento filtro, entities.CondicaoPagamento filtroDe, entities.CondicaoPagamento filtroAte, List<entities.CondicaoPagamento> filtroEm)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento {Credentials = Credentials};
            var count = data.Count(chave, filtro, filtroDe, filtroAte, filtroEm);

            return count;
        }

        /// <summary>
        /// Filters on Ativo only. A null ativo leaves that field unset on filtro, and the range and
        /// list filters are null.
        /// </summary>
        public List<entities.CondicaoPagamento> GetAll(string chave, bool? ativo)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };

            entities.CondicaoPagamento filtro = new entities.CondicaoPagamento
            {
                Ativo = ativo
            };

            var items = data.GetAll(chave, filtro, null, null, null, null);

            return items;
        }

        public List<entities.CondicaoPagamento> GetAll(string chave, bool? ativo, string sortExpression, int skip, int take)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };

            entities.CondicaoPagamento filtro = new entities.CondicaoPagamento
            {
                Ativo = ativo
            };

            var items = data.GetAll(chave, filtro, null, null, null, sortExpression, skip, take);

            return items;
        }

        public int Count(string chave, bool? ativo)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };

            entities.CondicaoPagamento filtro = new entities.CondicaoPagamento
            {
                Ativo = ativo
            };

            var count = data.Count(chave, filtro, null, null, null);

            return count;
        }

        /// <summary>
        /// Ativo and Mercado go into filtro, and each range end goes into filtroDe or filtroAte.
        /// Giving only percentualDescontoDe, for example, leaves the matching field on filtroAte
        /// null.
        /// </summary>
        public List<entities.CondicaoPagamento> GetAll(string chave, bool? ativo, entities.Mercado? mercado, double? percentualDescontoDe, double? percentualDescontoAte, decimal? valorMinimoDe, decimal? valorMinimoAte)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };

            entities.CondicaoPagamento filtro = new entities.CondicaoPagamento
            {
                Ativo = ativo,
                Mercado = mercado
            };

            entities.CondicaoPagamento filtroDe = new entities.CondicaoPagamento
            {
                PercentualDesconto = percentualDescontoDe,
                ValorMinimo = valorMinimoDe
            };

            entities.CondicaoPagamento filtroAte = new entities.CondicaoPagamento
            {
                PercentualDesconto = percentualDescontoAte,
                ValorMinimo = valorMinimoAte
            };

            var items = data.GetAll(chave, filtro, filtroDe, filtroAte, null, null);

            return items;
        }

        /// <summary>
        /// Builds the same filters as the seven-argument GetAll and adds sort and paging.
        /// </summary>
        public List<entities.CondicaoPagamento> GetAll(string chave, bool? ativo, entities.Mercado? mercado, double? percentualDescontoDe, double? percentualDescontoAte, decimal? valorMinimoDe, decimal? valorMinimoAte, string sortExpression, int skip, int take)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };

            entities.CondicaoPagamento filtro = new entities.CondicaoPagamento
            {
                Ativo = ativo,
                Mercado = mercado
            };

            entities.CondicaoPagamento filtroDe = new entities.CondicaoPagamento
            {
                PercentualDesconto = percentualDescontoDe,
                ValorMinimo = valorMinimoDe
            };

            entities.CondicaoPagamento filtroAte = new entities.CondicaoPagamento
            {
                PercentualDesconto = percentualDescontoAte,
                ValorMinimo = valorMinimoAte
            };

            var items = data.GetAll(chave, filtro, filtroDe, filtroAte, null, sortExpression, skip, take);

            return items;
        }

        /// <summary>
        /// Builds the same filters as the seven-argument GetAll and returns only the count.
        /// </summary>
        public int Count(string chave, bool? ativo, entities.Mercado? mercado, double? percentualDescontoDe, double? percentualDescontoAte, decimal? valorMinimoDe, decimal? valorMinimoAte)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };

            entities.CondicaoPagamento filtro = new entities.CondicaoPagamento
            {
                Ativo = ativo,
                Mercado = mercado
            };

            entities.CondicaoPagamento filtroDe = new entities.CondicaoPagamento
            {
                PercentualDesconto = percentualDescontoDe,
                ValorMinimo = valorMinimoDe
            };

            entities.CondicaoPagamento filtroAte = new entities.CondicaoPagamento
            {
                PercentualDesconto = percentualDescontoAte,
                ValorMinimo = valorMinimoAte
            };

            var count = data.Count(chave, filtro, filtroDe, filtroAte, null);

            return count;
        }

        /// <summary>
        /// Defaults for a new condition: valid from today for ten years, no minimum value or
        /// discount, Consumidor market, active, and an empty installment list ready for
        /// PrepareNewParcela.
        /// </summary>
        public entities.CondicaoPagamento PrepareNew()
        {
            var item = new entities.CondicaoPagamento
            {
                InicioEm = DateTime.Today,
                TerminoEm = DateTime.Today.AddYears(10),
                ValorMinimo = 0,
                PercentualDesconto = 0,
                IndicaPreVenda = false,
                IndicaRestrito = false,
                Mercado = entities.Mercado.Consumidor,
                Ativo = true,
                Parcelas = new List<entities.ParcelaPagamento>()
            };

            return item;
        }

        /// <summary>
        /// Appends one installment and spreads 100% evenly over every non-deleted installment,
        /// giving any rounding remainder to the last one. With two live installments, the new one
        /// gets Codigo "3" and PrazoEmDias 90. Each of the three then gets Math.Round(100/3, 2) =
        /// 33.33, the total of 99.99 is 0.01 short, and the last becomes 33.34. Deleted
        /// installments keep their old percentage and are not counted.
        /// </summary>
        public entities.CondicaoPagamento PrepareNewParcela(entities.CondicaoPagamento item)
        {
            if (item.Parcelas == null) item.Parcelas = new List<entities.ParcelaPagamento>();

            // Counted before the add, so count + 1 is the position of the new installment.
            // Parcelas was made non-null just above, so count has a value here.
            var count = item.Parcelas?.Count(a => !a.Deleted).ToInt32();

            var itemparcela = new entities.ParcelaPagamento
            {
                Codigo = (count + 1).ToString(),
                PrazoEmDias = (count + 1) * 30,
                Percentual = 100,
                CondicaoPagamento = new entities.CondicaoPagamento { ID = item.ID, Codigo = item.Codigo, Nome = item.Nome },
                Tipo = item.Mercado == entities.Mercado.Atacado ? entities.TipoPagamento.Credito : entities.TipoPagamento.Todos,
                Deleted = false
            };

            item.Parcelas.Add(itemparcela);

            count = count + 1;

            foreach (var itemparvalida in item.Parcelas.Where(a => !a.Deleted))
                itemparvalida.Percentual = Math.Round(100.00 / count.ToDouble(), 2);

            // reducao is the rounding surplus (positive) or shortfall (negative). Subtracting it
            // from the last live installment, which is the one just added, brings the sum back to
            // 100.
            double? reducao = item.Parcelas.Where(a => !a.Deleted).Sum(a => a.Percentual) - 100;

            var itemreducao = item.Parcelas.Where(a => !a.Deleted).Last();
            itemreducao.Percentual = itemreducao.Percentual - reducao;

            return item;
        }

        /// <summary>
        /// Throws BusinessException with a user message on the first missing required field. The
        /// checks run in order, so only one message is reported.
        /// </summary>
        public void Validate(entities.CondicaoPagamento item)
        {
            if (!item.Nome.ToHasValue())
                throw new BusinessException("O nome da condição de pagamento deve ser informado.");

            if (!item.InicioEm.HasValue)
                throw new BusinessException("A data de início deve ser informada.");

            if (!item.TerminoEm.HasValue)
                throw new BusinessException("A data de término deve ser informada.");

            if (!item.ValorMinimo.HasValue)
                throw new BusinessException("O valor mínimo para utilização deve ser informado.");

            if (!item.PercentualDesconto.HasValue)
                throw new BusinessException("O percentual de desconto da condição deve ser informado.");

            if (!item.Mercado.HasValue)
                throw new BusinessException("O tipo de mercado a utilizar esta condição deve ser informado.");

            // The 100% check is skipped when Codigo is "##", when Parcelas is null, or when every
            // installment is flagged Deleted. The sum is compared to 100 directly, with no
            // tolerance.
            if (item.Codigo != "##" && item.Parcelas != null && item.Parcelas?.Where(a => !a.Deleted).Sum(a => a.Percentual) != 100 && item.Parcelas?.Where(a => !a.Deleted).ToList().Count > 0)
                throw new BusinessException("O soma dos percentuais das parcelas devem totalizar 100%.");
        }

        /// <summary>
        /// Fills defaults for any null field, matching PrepareNew except that Ativo and
        /// IndicaRestrito are left as they are.
        /// </summary>
        public entities.CondicaoPagamento Prepare(entities.CondicaoPagamento item)
        {
            item.Parcelas = item.Parcelas ?? new List<entities.ParcelaPagamento>();
            if (!item.InicioEm.HasValue) item.InicioEm = DateTime.Today;
            if (!item.TerminoEm.HasValue) item.TerminoEm = DateTime.Today.AddYears(10);
            if (!item.ValorMinimo.HasValue) item.ValorMinimo = 0;
            if (!item.PercentualDesconto.HasValue) item.PercentualDesconto = 0;
            if (!item.IndicaPreVenda.HasValue) item.IndicaPreVenda = false;
            if (!item.Mercado.HasValue) item.Mercado = entities.Mercado.Consumidor;

            return item;
        }

        public new entities.CondicaoPagamento Save(entities.CondicaoPagamento item)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };
            // Validate runs before Prepare, so InicioEm, TerminoEm, ValorMinimo,
            // PercentualDesconto and Mercado must already be set. In this path Prepare only
            // supplies Parcelas and IndicaPreVenda.
            Validate(item);
            item = Prepare(item);
            // The list is taken before the header save because item is then replaced by the object
            // data.Save returns. The installments are then written one by one against the returned
            // ID.
            var parcelas = item.Parcelas;
            item = data.Save(item);

            foreach (var parcela in parcelas)
            {
                // A stub holding only the saved header's ID links each installment. Installments
                // flagged Deleted are passed on too, with the flag as it is.
                parcela.CondicaoPagamento = new entities.CondicaoPagamento { ID = item.ID };
                data.SaveParcelaPagamento(parcela);
            }

            return item;
        }

        public new void Delete(Guid id)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };
            data.Delete(id);
        }

        /// <summary>
        /// Takes the condition's ID, not an installment ID, and hands it to the data layer.
        /// </summary>
        public void DeleteParcelaCondicaoPagamento(Guid idCondicaoPagamento)
        {
            data.CondicaoPagamento data = new data.CondicaoPagamento { Credentials = Credentials };
            data.DeleteParcelaCondicaoPagamento(idCondicaoPagamento);
        }
    }
}
