using System;
using System.Collections.Generic;
using System.Linq;

using Entities = ralmelio.entities;
using System.Web;

namespace ralmelio.biz
{
    /// <summary>
    /// Serviço para gestão de Contas Contábeis.
    /// </summary>
    public class ContaContabil : Base
    {

        #region Objecto de acesso aos dados

        private data.ContaContabil _data;

        /// <summary>
        /// Setting credentials propagates to the movement data object too, keeping both accesses
        /// under the same identity.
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
                _data.MovimentacaoConta.Credentials = value;
            }
        }

        /// <summary>
        /// Constroi o objeto com acesso ao tipo de dado escolhido para mobilidade de implementações futuras.
        /// </summary>
        /// <param name="data">Objeto de acesso ao tipo de dados usado para a persistência dos dados do dominio em questão.</param>
        public ContaContabil(data.ContaContabil data)
        {
            _data = data;

            // The movement service shares this data object, so credentials set on this class reach
            // it.
            this.MovimentacaoConta = new MovimentacaoConta(_data);
        }

        /// <summary>
        /// Constroi o objeto já criando o acesso ao tipo de dado escolhido para mobilidade de implementações futuras.
        /// </summary>
        public ContaContabil() : this(new data.ContaContabil()) { }

        #endregion

        #region ContaContabil

        /// <summary>
        /// Pesquisa a Conta Contábil procurando pela chave primária: Id.
        /// </summary>
        /// <param name="id">Id da Conta Contábil.</param>
        /// <returns>Retorna a Conta Contábil. Se não haver retorna null.</returns>
        public Entities.ContaContabil Get(Guid id)
        {
            var item = _data.Get(id);

            if (item != null)
            {
                // Subaccounts are those whose ContaSuperior has this id; only direct children are
                // loaded, not deeper levels.
                var filtroSubconta = new Entities.ContaContabil() { ContaSuperior = new Entities.ContaContabil() { ID = id } };

                item.Subcontas = _data.GetAll(null, filtroSubconta);
            }

            return item;

        }

        /// <summary>
        /// Retorna as Conta Contábil mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna as Conta Contábil. Se não haver retorna a lista vazia.</returns>
        public List<Entities.ContaContabil> GetAll(string chaves, Entities.ContaContabil filtro)
        {
            var ret = _data.GetAll(chaves, filtro);

            return ret;
        }

        /// <summary>
        /// Retorna as Conta Contábil mapeadas através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna as Conta Contábil. Se não haver retorna a lista vazia.</returns>
        public List<Entities.ContaContabil> GetAll(string chaves, Entities.ContaContabil filtro, string sortExpression, int skip, int take)
        {
            // When no sort is given, results are ordered by Codigo.
            var ret = _data.GetAll(chaves, filtro, sortExpression.ToDefault("Codigo"), skip, take);

            return ret;
        }

        /// <summary>
        /// Retorna a quantidade da Conta Contábil mapeada através dos filtros recebidos onde apenas campos strings são verificados com igualdade.
        /// </summary>
        /// <param name="filtro">Objeto tipado com os filtros.</param>
        /// <returns>Retorna a quantidade da Conta Contábil. Se não haver retorna 0.</returns>
        public int Count(string chaves, Entities.ContaContabil filtro)
        {
            var ret = _data.Count(chaves, filtro);

            return ret;
        }

        /// <summary>
        /// Prepara uma nova Conta Contábil para gravação.
        /// </summary>
        /// <returns>Retorna o novo Conta Contábil.</returns>
        public Entities.ContaContabil PrepareNew()
        {
            var ret = new Entities.ContaContabil()
            {
                ID = Guid.NewGuid(),

                Codigo = string.Empty,
                Nome = string.Empty,
                Descricao = string.Empty,
                Ativo = true,

                Tipo = Entities.ContaContabilTipo.Conta,
                Grupo = Entities.ContaContabilGrupo.Ativo
            };

            return ret;

        }

        /// <summary>
        /// Prepara um novo Conta Contábil para gravação a partir de um preexistente.
        /// </summary>
        /// <returns>Retorna o Conta Contábil.</returns>
        public Entities.ContaContabil PrepareNewSubconta(Entities.ContaContabil item)
        {
            if (item == null)
                throw new BusinessException("Não é possível preparar com a conta nula.");

            // The new subaccount inherits the parent's group, and its code is the parent code plus
            // the next ordinal, e.g. parent "1.2" with 3 loaded subaccounts gives "1.2.4".
            var ret = PrepareNew();

            ret.ContaSuperior = new Entities.ContaContabil
            {
                ID = item.ID,
                Codigo = item.Codigo,
                Nome = item.Nome
            };

            ret.Grupo = item.Grupo;
            ret.Tipo = Entities.ContaContabilTipo.Conta;
            // The ordinal counts only subaccounts already in the list, so it depends on Subcontas
            // having been loaded, for instance by Get.
            ret.Codigo = item.Codigo + "." + ((item.Subcontas?.Count ?? 0) + 1);

            item.Subcontas = item.Subcontas ?? new List<Entities.ContaContabil>();

            item.Subcontas.Add(ret);

            // The parent becomes synthetic once it has a child; the method returns the parent, not
            // the new subaccount.
            item.Tipo = Entities.ContaContabilTipo.Sintética;

            return item;

        }

        /// <summary>
        /// Preprar a Conta Contábil para gravação. Se a Conta Contábil já existir no banco será carregado e alterado com os valores do objeto de entrada, caso contrário será criado um novo conteúdo.
        /// </summary>
        /// <param name="item">Conta Contábil a ser preparada.</param>
        /// <returns>Retorna o objeto da Conta Contábil.</returns>
        public Entities.ContaContabil Prepare(Entities.ContaContabil item)
        {
            // A null item yields a blank new account instead of failing.
            if (item == null)
                return PrepareNew();

            if (!item.Codigo.ToHasValue())
                throw new BusinessException("A conta não teve o seu CÓDIGO preenchido.");

            if (!item.Nome.ToHasValue())
                throw new BusinessException("A conta não teve o seu NOME preenchido.");

            if (!item.Grupo.HasValue)
                throw new BusinessException("A conta não teve o seu GRUPO preenchido.");

            // A missing Tipo becomes the enum default before the synthetic/analytic decision
            // below.
            item.Tipo = item.Tipo.GetValueOrDefault();

            item.Subcontas = item.Subcontas ?? new List<Entities.ContaContabil>();

            // The stored version is loaded to count subaccounts that exist in the database but
            // were not sent in item.Subcontas.
            var bConta = Get(item.ID) ?? new Entities.ContaContabil();
            bConta.Subcontas = bConta.Subcontas ?? new List<Entities.ContaContabil>();

            // Children marked Deleted do not count; stored children absent from the input still
            // count, e.g. 1 live input child plus 2 stored children not in the input gives 3.
            var count = item.Subcontas.Count(a => !a.Deleted);

            count += bConta.Subcontas.Count(a => !item.Subcontas.Select(b => b.ID).Contains(a.ID));

            // Any child makes the account synthetic; with none, an analytic account stays analytic
            // and anything else becomes a plain account.
            if (count > 0)
                item.Tipo = Entities.ContaContabilTipo.Sintética;
            else if (item.Tipo != Entities.ContaContabilTipo.Analítica)
                item.Tipo = Entities.ContaContabilTipo.Conta;

            // Subaccounts are validated recursively, so a child missing code, name or group aborts
            // the whole save.
            for (int i = 0; i < item.Subcontas.Count; i++)
                item.Subcontas[i] = Prepare(item.Subcontas[i]);

            return item;

        }

        /// <summary>
        /// Grava as informações da Conta Contábil levando em consideração o Insert ou Update. Se a Conta Contábil já existir no banco será carregado e alterado com os valores do objeto de entrada, caso contrário será criado um novo conteúdo.
        /// </summary>
        /// <param name="item">Conta Contábil a ser salvo.</param>
        /// <returns>Retorna o objeto da Conta Contábil.</returns>
        public Entities.ContaContabil Save(Entities.ContaContabil item)
        {
            item = Prepare(item);
            item = _data.Save(item);
            // Reloaded after saving so the returned object includes its freshly read subaccounts.
            item = Get(item.ID);

            return item;

        }

        /// <summary>
        /// Deleta uma Conta Contábil pela PK.
        /// </summary>
        /// <param name="id">Id da Conta Contábil.</param>
        public void Delete(Guid id)
        {
            // Unknown ids are ignored silently.
            var item = Get(id);

            if (item == null)
                return;

            // An account with subaccounts cannot be deleted; they must be removed first.
            if ((item.Subcontas?.Count ?? 0) > 0)
                throw new BusinessException(string.Format("Não é possível excluir a conta '{0}', porque ela possui {1} subconta(s).", item.Codigo, item.Subcontas.Count));

            var svcMovimentacao = this.MovimentacaoConta;
            var filMovimentacao = new Entities.MovimentacaoConta() { ContaContabil = new Entities.ContaContabil() { ID = id } };

            // Accounts with any movement are also protected from deletion.
            if (svcMovimentacao.Count(null, filMovimentacao) > 0)
                throw new BusinessException("Não é possível excluir a conta '" + item.Codigo + "', porque ela possui movimentações.");

            _data.Delete(id);
        }
        #endregion

        #region Propriedades

        public MovimentacaoConta MovimentacaoConta { get; set; }

        #endregion
    }
}
