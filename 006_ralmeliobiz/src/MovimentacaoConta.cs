using System;
using System.Collections.Generic;
using System.Linq;

using Entities = ralmelio.entities;

namespace ralmelio.biz
{
    /// <summary>
    /// Serviço para gestão das movimentações de Crédito e Débito de uma conta contábil.
    /// </summary>
    public class MovimentacaoConta : Base
    {

        #region Objecto de acesso aos dados

        private data.ContaContabil _data;

        /// <summary>
        /// Constroi o objeto com acesso ao tipo de dado escolhido para mobilidade de implementações futuras.
        /// </summary>
        /// <param name="data">Objeto de acesso ao tipo de dados usado para a persistência dos dados do dominio em questão.</param>
        public MovimentacaoConta(data.ContaContabil data)
        {
            _data = data;

        }

        /// <summary>
        /// Constroi o objeto já criando o acesso ao tipo de dado escolhido para mobilidade de implementações futuras.
        /// </summary>
        public MovimentacaoConta() : this(new data.ContaContabil()) { }

        #endregion

        #region MovimentacaoConta

        /// <summary>
        /// Pesquisa a Movimentação da Conta procurando pela chave primária: Id.
        /// </summary>
        /// <param name="id">Id da Movimentação da Conta.</param>
        /// <returns>Retorna a Movimentação da Conta. Se não haver retorna null.</returns>
        public Entities.MovimentacaoConta Get(Guid id)
        {
            Entities.MovimentacaoConta MovimentacaoConta = _data.MovimentacaoConta.Get(id);

            return MovimentacaoConta;

        }

        /// <summary>
        /// Retorna as Movimentações da Conta mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// Retorna o Saldo dos Registros
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna as Movimentações da Conta. Se não haver retorna a lista vazia.</returns>
        public List<Entities.MovimentacaoConta> GetAllComSaldo(
            Guid contaAnaliticaID,
            DateTime dataDe,
            DateTime? dataAte)
		{
            // An empty account id returns null, not an empty list.
            if(contaAnaliticaID.ToNullIfEmpty() == null)
                return null;
            
            // Without an end date the range covers only the start date.
            if(dataAte == null)
                dataAte = dataDe;

            var filtroConta = new Entities.MovimentacaoConta { ContaContabil = new Entities.ContaContabil { ID = contaAnaliticaID }  };

            // The opening balance sums credits minus debits of movements filtered up to the day
            // before dataDe.
            var movAnteriores = 
            new Entities.MovimentacaoConta
            {
                Data = dataDe.AddDays(-1)
            };

            var funcOperacao = new string[1];

            funcOperacao[0] = "Saldo = sum(Credito - Debito)";

            var ret = _data
                .MovimentacaoConta
                .GroupAll(null, filtroConta, null, movAnteriores, funcOperacao, null, null)
                .FirstOrDefault();

            // Without earlier movements the opening balance is zero.
            decimal saldo = 0;
            if (ret != null)
                saldo = ret["Saldo"].ToDecimal(decimal.Zero);


            var filtro = new Entities.MovimentacaoConta { ContaContabil = new Entities.ContaContabil { ID = contaAnaliticaID } };

            var filtroDe =
            new Entities.MovimentacaoConta
            {
                Data = dataDe
            };

            var filtroAte =
            new Entities.MovimentacaoConta
            {
                Data = dataAte
            };

            var movimentacoes = GetAll(null, filtro, filtroDe, filtroAte);

            // Each row gets the running balance, e.g. opening 100, credit 50 then debit 30 gives
            // 150 then 120; this relies on movimentacoes arriving in date order.
            foreach (Entities.MovimentacaoConta item in movimentacoes)
            {
                saldo += item.Credito.GetValueOrDefault() - item.Debito.GetValueOrDefault();
                item.Saldo = saldo;
            }

            return movimentacoes;
		}

        /// <summary>
        /// Retorna as Movimentações da Conta mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna as Movimentações da Conta. Se não haver retorna a lista vazia.</returns>
        public List<Entities.MovimentacaoConta> GetAll(string chaves, Entities.MovimentacaoConta filtro)
        {
            // Null range filters turn this into a plain filtered query.
            var ret = GetAll(chaves, filtro, null, null);

            return ret;

        }

        /// <summary>
        /// Retorna as Movimentações da Conta mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna as Movimentações da Conta. Se não haver retorna a lista vazia.</returns>
		public List<Entities.MovimentacaoConta> GetAll(string chaves, Entities.MovimentacaoConta filtro, string sortExpression, int skip, int take)
        {
            var ret = GetAll(chaves, filtro, null, null, sortExpression, skip, take);

            return ret;

        }

        /// <summary>
        /// Retorna a quantidade de Movimentações da Conta mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna a quantidade de Movimentações da Conta mapeadas. Se não haver retorna 0.</returns>
		public int Count(string chaves, Entities.MovimentacaoConta filtro)
        {
            var ret = Count(chaves, filtro, null, null);

            return ret;

        }

        /// <summary>
        /// Retorna as Movimentações da Conta mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna as Movimentações da Conta. Se não haver retorna a lista vazia.</returns>
        public List<Entities.MovimentacaoConta> GetAll(string chaves, Entities.MovimentacaoConta filtro, Entities.MovimentacaoConta filtroDe, Entities.MovimentacaoConta filtroAte)
        {
            var ret = _data.MovimentacaoConta.GetAll(chaves, filtro, filtroDe, filtroAte);

            return ret;

        }

        /// <summary>
        /// Retorna as Movimentações da Conta mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna as Movimentações da Conta. Se não haver retorna a lista vazia.</returns>
        public List<Entities.MovimentacaoConta> GetAll(string chaves, Entities.MovimentacaoConta filtro, Entities.MovimentacaoConta filtroDe, Entities.MovimentacaoConta filtroAte, string sortExpression, int skip, int take)
        {
            var ret = _data.MovimentacaoConta.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);

            return ret;

        }

        /// <summary>
        /// Retorna a quantidade de Movimentações da Conta mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna a quantidade de Movimentações da Conta mapeadas. Se não haver retorna 0.</returns>
        public int Count(string chaves, Entities.MovimentacaoConta filtro, Entities.MovimentacaoConta filtroDe, Entities.MovimentacaoConta filtroAte)
        {
            var ret = _data.MovimentacaoConta.Count(chaves, filtro, filtroDe, filtroAte);

            return ret;

        }

        /// <summary>
        /// Prepara uma nova Movimentação da Conta para gravação.
        /// </summary>
        /// <returns>Retorna a nova Movimentação da Conta.</returns>
        public Entities.MovimentacaoConta PrepareNew(Entities.ContaContabil item)
        {
            if(item == null)
                throw new BusinessException("Não é possível preparar com a conta nula.");

            // A new movement starts dated today with zero debit and credit, not automatic and not
            // reconciled.
            var ret = new Entities.MovimentacaoConta()
            {
                ID = Guid.NewGuid()
            };

            ret.ContaContabil = new Entities.ContaContabil
            {
                ID  = item.ID,
                Codigo = item.Codigo,
                Nome = item.Nome
            };

            ret.Data = DateTime.Today;
            
            ret.Historico = string.Empty; 
            ret.Debito = 0;
            ret.Credito = 0;

            ret.IndicaAutomatico = false;
            ret.IndicaConciliado = false;

            return ret;

        }
        /// <summary>
        /// Grava as informações da Movimentação da Conta levando em consideração o Insert ou Update. Se a Movimentação da Conta já existir no banco será carregado e alterado com os valores da Movimentação da Conta de entrada, caso contrário será criado uma nova Movimentação da Conta.
        /// </summary>
        /// <param name="item">Movimentação da Conta a ser salva.</param>
        /// <returns>Retorna o objeto da Movimentação da Conta salva.</returns>
        public Entities.MovimentacaoConta Save(Entities.MovimentacaoConta item)
        {
            item = _data.MovimentacaoConta.Save(item);

            return item;

        }

        /// <summary>
        /// Deleta uma Movimentação da Conta pela PK.
        /// </summary>
        /// <param name="id">Id da Movimentação da Conta.</param>
        public void Delete(Guid id)
        {
            _data.MovimentacaoConta.Delete(id);
        }

        #endregion
        /// <summary>
        /// Marks the movement reconciled and saves it at once; the item must not be null.
        /// </summary>
        public void Reconcile(Entities.MovimentacaoConta item)
        {
            item.IndicaConciliado = true;

            _data.MovimentacaoConta.Save(item);
        }
    }
}
