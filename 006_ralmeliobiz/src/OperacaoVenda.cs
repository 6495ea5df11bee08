/*
 * Handles sales operations and owns three child wrappers, for payment conditions, branches and
 * customer types, all built on one shared data.OperacaoVenda object. Setting Credentials pushes
 * the value into that data object and its three child members, and Get uses the child wrappers to
 * fill the operation's three link lists after loading it. PrepareNew builds a default operation
 * for the current user, Prepare validates and trims it, and Save and Delete each use a fresh data
 * object carrying the current credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class OperacaoVenda : Base
    {
        private data.OperacaoVenda _data;

        /// <summary>
        /// The getter reads from the shared data object; the setter also writes the three child
        /// data members that the child wrappers query through, so one assignment reaches their
        /// queries as well.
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
                this._data.CondicaoPagamentoOperacao.Credentials = value;
                this._data.FilialOperacao.Credentials = value;
                this._data.TipoClienteOperacao.Credentials = value;
            }
        }

        #region Properties
        public virtual CondicaoPagamentoOperacao CondicaoPagamentoOperacao { get; set; }
        public virtual FilialOperacao FilialOperacao { get; set; }
        public virtual TipoClienteOperacao TipoClienteOperacao { get; set; }
        #endregion

        public OperacaoVenda(data.OperacaoVenda data)
            : base()
        {
            this._data = data;
            // Each child gets this same _data instance, which is why the Credentials setter only
            // has to update _data and its members.
            this.CondicaoPagamentoOperacao = new CondicaoPagamentoOperacao(_data);
            this.FilialOperacao = new FilialOperacao(_data);
            this.TipoClienteOperacao = new TipoClienteOperacao(_data);
        }

        public OperacaoVenda() : this(new data.OperacaoVenda()) { }

        public entities.OperacaoVenda Get(Guid id)
        {
            var model = this._data.Get(id);

            // The three link lists are loaded only when the operation exists; each filter carries
            // only the operation ID, and a null result skips all three queries.
            if (model != null)
            {
                #region GetCondicaoPagamentoOperacao
                model.CondicoesPagamento = this.CondicaoPagamentoOperacao.GetAll(new entities.CondicaoPagamentoOperacao()
                {
                    OperacaoVenda = new entities.OperacaoVenda() { ID = model.ID }
                });
                #endregion

                #region GetFilialOperacao
                model.Filiais = this.FilialOperacao.GetAll(new entities.FilialOperacao()
                {
                    OperacaoVenda = new entities.OperacaoVenda() { ID = model.ID }
                });
                #endregion

                #region GetTipoClienteOperacao
                model.TiposCliente = this.TipoClienteOperacao.GetAll(new entities.TipoClienteOperacao()
                {
                    OperacaoVenda = new entities.OperacaoVenda() { ID = model.ID }
                });
                #endregion
            }

            return model;
        }

        /// <summary>
        /// chaves is passed through untouched to the data layer together with the filters.
        /// </summary>
        public List<entities.OperacaoVenda> GetAll(string chaves, entities.OperacaoVenda filtro)
        {
            return this.GetAll(chaves, filtro, null, null, null);
        }

        public List<entities.OperacaoVenda> GetAll(string chaves, entities.OperacaoVenda filtro, string sortExpression, int skip, int take)
        {
            return this.GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, entities.OperacaoVenda filtro)
        {
            return this.Count(chaves, filtro, null, null, null);
        }

        public List<entities.OperacaoVenda> GetAll(string chaves, entities.OperacaoVenda filtro, entities.OperacaoVenda filtroDe, entities.OperacaoVenda filtroAte, List<entities.OperacaoVenda> filtroEm)
        {
            List<entities.OperacaoVenda> result = this._data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<entities.OperacaoVenda> GetAll(string chaves, entities.OperacaoVenda filtro, entities.OperacaoVenda filtroDe, entities.OperacaoVenda filtroAte, List<entities.OperacaoVenda> filtroEm, string sortExpression, int skip, int take)
        {
            List<entities.OperacaoVenda> result = this._data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return result;
        }

        public int Count(string chaves, entities.OperacaoVenda filtro, entities.OperacaoVenda filtroDe, entities.OperacaoVenda filtroAte, List<entities.OperacaoVenda> filtroEm)
        {
            int count = this._data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        public entities.OperacaoVenda PrepareNew()
        {
            biz.Usuario usuario = new biz.Usuario();
            // CriadoPor is the user looked up by the current Credentials value, so the creator
            // depends on Credentials having been set before this call.
            entities.Usuario vendedor = usuario.Get(this.Credentials);

            // Defaults are a new ID, empty Codigo, active, every permission false, every discount
            // limit 0 and empty link lists. The validity window is 50 days from now: created at
            // 09:00 on day 1, TerminoEm is 09:00 on day 51.
            entities.OperacaoVenda item = new entities.OperacaoVenda()
            {
                ID = Guid.NewGuid(),
                Codigo = string.Empty,
                Nome = "Operação  de Venda",
                Ativo = true,
                InicioEm = DateTime.Now,
                TerminoEm = DateTime.Now.AddDays(50),
                Permitir = new entities.OperacaoVendaPermissao()
                {
                    AlterarDesconto = false,
                    AlterarPreco = false,
                    AlterarTabelaPreco = false,
                    CadastrarCliente = false,
                    FormaMista = false
                },
                CriadoPor = vendedor,

                Desconto = new entities.OperacaoVendaDesconto()
                {
                    LimiteGerente = 0.0,
                    LimiteGerenteItem = 0.0,
                    LimiteVendedor = 0.0,
                    LimiteVendedorItem = 0.0,
                    PercentualPadrao = 0.0
                },
                TiposCliente = new List<entities.TipoClienteOperacao>(),
                CondicoesPagamento = new List<entities.CondicaoPagamentoOperacao>(),
                Filiais = new List<entities.FilialOperacao>()
            };

            return item;
        }

        public entities.OperacaoVenda Prepare(entities.OperacaoVenda item)
        {
            // Checks run in order, name, then price table, then conditions; the first failure
            // throws a BusinessException and later checks are skipped.
            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome da operação  de venda  deve ser preenchido.");

            if (item.TabelaPreco == null)
                throw new BusinessException("Necessário selecionar tabela de preço para continuar o processo de cadastro. ");

            if (item.CondicoesPagamento != null)
            {
                // Drops placeholder rows that never got a condition and are marked Deleted; a
                // deleted row with a real condition ID stays in the list. Example: rows
                // [empty+Deleted, empty, ID set] leave [empty, ID set], and the loop below then
                // throws on the empty one.
                item.CondicoesPagamento.RemoveAll(obj => obj.CondicaoPagamento.ID.ToNullIfEmpty() == null && obj.Deleted == true);

                foreach (var i in item.CondicoesPagamento)
                {
                    entities.CondicaoPagamento cond = i.CondicaoPagamento;
                    // Any row left without a condition ID, such as an unfilled PrepareNew
                    // placeholder, stops the save with this message.
                    if (cond == null || cond.ID.ToNullIfEmpty() == null)
                        throw new BusinessException("Condição de pagamento deve ser adicionado em todos os itens. ");
                }
            }

            return item;
        }
        
        public entities.OperacaoVenda Save(entities.OperacaoVenda item)
        {
            // Save does not call Prepare and uses a fresh data object rather than the shared one,
            // copying the current Credentials into it.
            data.OperacaoVenda _data = new data.OperacaoVenda();
            _data.Credentials = Credentials;

            item = _data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            // Same pattern as Save: a new data object holding the current credentials performs the
            // delete.
            data.OperacaoVenda _data = new data.OperacaoVenda();
            _data.Credentials = Credentials;

            _data.Delete(id);
        }


    }
}
