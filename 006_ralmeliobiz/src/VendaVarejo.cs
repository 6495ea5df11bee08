/*
 * Business operations for retail sales: reading a sale with its items and payments, filtered
 * listing, canceling, generating an invoice, saving and deleting. Setting Credentials reaches the
 * sale, item and payment data objects, and the item and payment business helpers are built on that
 * same sale data object. Save runs Prepare, then the data save, and then a step that may save the
 * sale's stock romaneio through a Romaneio business object that uses the same credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class VendaVarejo : ralmelio.biz.Base
    {
        private ralmelio.data.VendaVarejo _data;

        /// <summary>
        /// The setter covers every data object the helpers use, so items and payments are read
        /// under the sale's credentials.
        /// </summary>
        public override Guid Credentials
        {
            get
            {
                return this._data.Credentials;
            }
            set
            {
                this._data.Credentials = value;
                this._data.ItemVendaVarejo.Credentials = value;
                this._data.PagamentoVendaVarejo.Credentials = value;
            }
        }

        public VendaVarejo(ralmelio.data.VendaVarejo data)
        {
            this._data = data;
            this.ItemVendaVarejo = new ralmelio.biz.ItemVendaVarejo(this._data);
            this.PagamentoVendaVarejo = new ralmelio.biz.PagamentoVendaVarejo(this._data);
        }

        public VendaVarejo() : this(new ralmelio.data.VendaVarejo())
        {
        }

        #region CRUD generico

        /// <summary>
        /// The sale is loaded first, and its items and payments are queried by the sale ID only
        /// when it exists.
        /// </summary>
        public ralmelio.entities.VendaVarejo Get(Guid id)
        {
            ralmelio.entities.VendaVarejo ret = this._data.Get(id);
            if (ret != null)
            {
                ret.Itens = this.ItemVendaVarejo.GetAll(new ralmelio.entities.ItemVendaVarejo()
                {
                    VendaVarejo = new ralmelio.entities.VendaVarejo() { ID = ret.ID }
                });

                ret.Pagamentos = this.PagamentoVendaVarejo.GetAll(new ralmelio.entities.PagamentoVendaVarejo()
                {
                    VendaVarejo = new ralmelio.entities.VendaVarejo() { ID = ret.ID }
                });
            }

            return ret;
        }

        /// <summary>
        /// Works like Get, but also replaces the sale's Romaneio with the one loaded by its ID. The
        /// loaded sale must therefore carry a Romaneio reference.
        /// </summary>
        public ralmelio.entities.VendaVarejo GetIntegacao(Guid id)
        {
            ralmelio.biz.Romaneio romaneioBiz = new biz.Romaneio() { Credentials = this.Credentials };
            ralmelio.entities.VendaVarejo ret = this._data.Get(id);

            if (ret != null)
            {
                ret.Itens = this.ItemVendaVarejo.GetAll(new ralmelio.entities.ItemVendaVarejo()
                {
                    VendaVarejo = new ralmelio.entities.VendaVarejo() { ID = ret.ID }
                });

                ret.Pagamentos = this.PagamentoVendaVarejo.GetAll(new ralmelio.entities.PagamentoVendaVarejo()
                {
                    VendaVarejo = new ralmelio.entities.VendaVarejo() { ID = ret.ID }
                });

                ret.Romaneio = romaneioBiz.Get(ret.Romaneio.ID);
            }

            return ret;
        }

        /// <summary>
        /// The overloads without a date or value range pass null for filtroDe and filtroAte, so
        /// only the plain filter and keys apply.
        /// </summary>
        public List<ralmelio.entities.VendaVarejo> GetAll(string chaves, ralmelio.entities.VendaVarejo filtro)
        {
            return this.GetAll(chaves, filtro, null, null);
        }

        public List<ralmelio.entities.VendaVarejo> GetAll(string chaves, ralmelio.entities.VendaVarejo filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, ralmelio.entities.VendaVarejo filtro)
        {
            return this.Count(chaves, filtro, null, null);
        }

        public List<ralmelio.entities.VendaVarejo> GetAll(string chaves, ralmelio.entities.VendaVarejo filtro, ralmelio.entities.VendaVarejo filtroDe, ralmelio.entities.VendaVarejo filtroAte)
        {
            List<ralmelio.entities.VendaVarejo> ret = this._data.GetAll(chaves, filtro, filtroDe, filtroAte);

            return ret;
        }

        public List<ralmelio.entities.VendaVarejo> GetAll(string chaves, ralmelio.entities.VendaVarejo filtro, ralmelio.entities.VendaVarejo filtroDe, ralmelio.entities.VendaVarejo filtroAte, string sortExpression, int skip, int take)
        {
            List<ralmelio.entities.VendaVarejo> ret = this._data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);

            return ret;
        }

        public int Count(string chaves, ralmelio.entities.VendaVarejo filtro, ralmelio.entities.VendaVarejo filtroDe, ralmelio.entities.VendaVarejo filtroAte)
        {
            int ret = this._data.Count(chaves, filtro, filtroDe, filtroAte);

            return ret;
        }

        public void Cancel(Guid id)
        {
            this._data.Cancel(id);
        }

        public void GerarNota(Guid id)
        {
            this._data.GerarNota(id);
        }

        /// <summary>
        /// Items are loaded in full. Payments are limited to those with IndicaFinanceiroGerado =
        /// false, so a sale whose payments all have financial entries returns an empty payment
        /// list.
        /// </summary>
        public ralmelio.entities.VendaVarejo GetVendaPagamentoSemFinanceiro(Guid id)
        {
            ralmelio.entities.VendaVarejo ret = this._data.Get(id);
            if (ret != null)
            {
                ret.Itens = this.ItemVendaVarejo.GetAll(new ralmelio.entities.ItemVendaVarejo()
                {
                    VendaVarejo = new ralmelio.entities.VendaVarejo() { ID = ret.ID }
                });

                ret.Pagamentos = this.PagamentoVendaVarejo.GetAll(new ralmelio.entities.PagamentoVendaVarejo()
                {
                    IndicaFinanceiroGerado = false,
                    VendaVarejo = new ralmelio.entities.VendaVarejo() { ID = ret.ID }
                });
            }

            return ret;
        }

        public ralmelio.entities.VendaVarejo PrepareNew()
        {
            ralmelio.entities.VendaVarejo item = new entities.VendaVarejo()
            {
                ID = Guid.NewGuid(),
                Codigo = String.Empty,
                Nome = "Venda de Varehjo",
                Ativo = true
            };

            return item;
        }

        /// <summary>
        /// Copies the sale's Vendedor to every item, overwriting each item's own value. Itens must
        /// not be null.
        /// </summary>
        public ralmelio.entities.VendaVarejo Prepare(ralmelio.entities.VendaVarejo item)
        {
            //Atualiza os itens com o mesmo vendedor dessa venda.
            item.Itens.ForEach(obj => obj.Vendedor = item.Vendedor);

            return item;
        }

        /// <summary>
        /// The stock step runs on the item returned by the data save, so it sees any values the
        /// data layer set.
        /// </summary>
        public ralmelio.entities.VendaVarejo Save(ralmelio.entities.VendaVarejo item)
        {
            //////P.repare
            item = this.Prepare(item);
            //////S.ave
            item = this._data.Save(item);

            //Gerar movimentação de estoque
            this.GerarMovimentacao(item);

            return item;
        }


        /// <summary>
        /// A romaneio is saved only when the sale status is Facturado, its Romaneio ID is not
        /// Guid.Empty, and no romaneio with that ID is found yet. For example, if a Facturado sale
        /// is saved a second time, its romaneio already exists, so nothing is saved again.
        /// </summary>
        private void GerarMovimentacao(ralmelio.entities.VendaVarejo item)
        {
            ralmelio.biz.Romaneio biz = new ralmelio.biz.Romaneio() { Credentials = this.Credentials };

            //Se a venda esta facturada e não tem Romaneio gerado.
            if (item.Status == ralmelio.entities.VendaVarejoStatus.Facturado
                && item.Romaneio.ID.ToNullIfEmpty().HasValue)
            {
                ralmelio.entities.Romaneio romaneio = biz.Get(item.Romaneio.ID);
                if (romaneio == null)
                {
                    biz.Save(item.Romaneio);
                }
            }
        }

        /// <summary>
        /// Uses the same Prepare step as Save but calls the data layer's external-key save, and no
        /// stock movement is generated.
        /// </summary>
        public ralmelio.entities.VendaVarejo SaveByExternalKey(ralmelio.entities.VendaVarejo item)
        {
            //////P.repare
            item = this.Prepare(item);
            //////S.ave
            item = this._data.SaveByExternalKey(item);

            return item;
        }

        public void Delete(Guid id)
        {
            this._data.Delete(id);
        }
        #endregion


        public ItemVendaVarejo ItemVendaVarejo { get; set; }
        public PagamentoVendaVarejo PagamentoVendaVarejo { get; set; }
    }
}
