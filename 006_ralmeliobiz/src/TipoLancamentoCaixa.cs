/*
 * Business layer for cash-entry types that forwards reads, counts, saves and deletes to the
 * matching data-layer class. Every method builds a fresh data object and copies this instance's
 * Credentials onto it, so Credentials must be set before any call. Prepare holds the only business
 * rules here: a name that is not blank and a selected movement type. Save does not call Prepare,
 * so callers who want those checks run Prepare first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class TipoLancamentoCaixa : ralmelio.biz.Base
    {
        #region CRUD generico

        /// <summary>
        /// Returns whatever the data layer's Get yields for the id; nothing here handles a missing
        /// record.
        /// </summary>
        public ralmelio.entities.TipoLancamentoCaixa Get(Guid id)
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            ralmelio.entities.TipoLancamentoCaixa ret = data.Get(id);

            return ret;
        }

        public List<ralmelio.entities.TipoLancamentoCaixa> GetAll()
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            List<ralmelio.entities.TipoLancamentoCaixa> ret = data.GetAll();

            return ret;
        }

        /// <summary>
        /// Sorting and paging arguments pass through unchanged; for example, skip 20 and take 10
        /// ask the data layer for the third page of ten.
        /// </summary>
        public List<ralmelio.entities.TipoLancamentoCaixa> GetAll(string sortExpression, int skip, int take)
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            List<ralmelio.entities.TipoLancamentoCaixa> ret = data.GetAll(sortExpression, skip, take);

            return ret;
        }

        public int Count()
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            int ret = data.Count();

            return ret;
        }

        /// <summary>
        /// Wraps ativo in an otherwise empty filter entity so the data layer's chave-plus-filter
        /// count is reused; only Ativo is set, and the other filter fields keep their defaults.
        /// </summary>
        public int Count(string chave, bool? ativo)
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            int ret = data.Count(chave, new ralmelio.entities.TipoLancamentoCaixa { Ativo = ativo });

            return ret;
        }

        /// <summary>
        /// Obtem os tipos de lançamento, filtrando a partir da chave.
        /// </summary>
        /// <param name="chave"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public List<ralmelio.entities.TipoLancamentoCaixa> GetAll(string chave, ralmelio.entities.TipoLancamentoCaixa filtro)
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            List<ralmelio.entities.TipoLancamentoCaixa> ret = data.GetAll(chave, filtro);

            return ret;
        }

        /// <summary>
        /// Obtem os tipos de lançamento, filtrando a partir da chave.
        /// </summary>
        /// <param name="chave"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public List<ralmelio.entities.TipoLancamentoCaixa> GetAll(string chave, ralmelio.entities.TipoLancamentoCaixa filtro, string sortExpression, int skip, int take)
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            List<ralmelio.entities.TipoLancamentoCaixa> ret = data.GetAll(chave, filtro, sortExpression, skip, take);

            return ret;
        }

        /// <summary>
        /// Obtem os tipos de lançamento, filtrando a partir da chave.
        /// </summary>
        /// <param name="chave"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public int Count(string chave, ralmelio.entities.TipoLancamentoCaixa filtro)
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            int ret = data.Count(chave, filtro);

            return ret;
        }

        /// <summary>
        /// Validates and returns the same instance, throwing BusinessException with a user-facing
        /// message at the first failed rule. A whitespace-only name such as "   " fails the first
        /// check, and a null item throws NullReferenceException before either check runs.
        /// </summary>
        public ralmelio.entities.TipoLancamentoCaixa Prepare(ralmelio.entities.TipoLancamentoCaixa item)
        {
            if (String.IsNullOrWhiteSpace(item.Nome)) throw new BusinessException("O nome do tipo lancamento deve ser preenchido.");
            if (item.TipoMovimentacao == null) throw new BusinessException("O tipo de movimentação deve ser selecionado.");

            return item;
        }

        /// <summary>
        /// Reassigns item to the data layer's return value, so callers should keep the returned
        /// object rather than the one they passed in.
        /// </summary>
        public ralmelio.entities.TipoLancamentoCaixa Save(ralmelio.entities.TipoLancamentoCaixa item)
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            item = data.Save(item);

            return item;
        }

        /// <summary>
        /// Deletion is passed straight to the data layer, with no business checks on the id.
        /// </summary>
        public void Delete(Guid id)
        {
            ralmelio.data.TipoLancamentoCaixa data = new ralmelio.data.TipoLancamentoCaixa() { Credentials = this.Credentials };
            data.Delete(id);
        }
        #endregion
    }
}
