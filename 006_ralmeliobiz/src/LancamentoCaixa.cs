/*
 * Reads, filters, checks and saves entities.LancamentoCaixa records through one injected
 * data.LancamentoCaixa. New records start from PrepareNew, which fills in default values. Save
 * always runs Prepare first, which throws BusinessException at the first missing Filial company,
 * OperadorCaixa contact, Terminal or Tipo. A failing record therefore never reaches the data layer
 * through Save or SaveByExternalKey. The shorter GetAll and Count overloads pass null range
 * filters to the full ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class LancamentoCaixa : Base
    {
        /// <summary>
        /// Set once in the constructor; every method except Delete calls this instance.
        /// </summary>
        private readonly data.LancamentoCaixa _data;

        /// <summary>
        /// A null argument is stored as is, and the first call that uses _data then throws
        /// NullReferenceException.
        /// </summary>
        public LancamentoCaixa(data.LancamentoCaixa data)
        {
            _data = data;
        }

        public LancamentoCaixa() : this(new data.LancamentoCaixa())
        {
            
        }

        public entities.LancamentoCaixa Get(Guid id)
        {
            entities.LancamentoCaixa result = _data.Get(id);
            
            return result;
        }

        public List<entities.LancamentoCaixa> GetAll(string chaves, entities.LancamentoCaixa filtro)
        {
            return GetAll(chaves, filtro, null, null);
        }

        public List<entities.LancamentoCaixa> GetAll(string chaves, entities.LancamentoCaixa filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, sortExpression, skip, take);
        }

        public int Count(string chaves, entities.LancamentoCaixa filtro)
        {
            return Count(chaves, filtro, null, null);
        }

        public List<entities.LancamentoCaixa> GetAll(string chaves, entities.LancamentoCaixa filtro, entities.LancamentoCaixa filtroDe, entities.LancamentoCaixa filtroAte)
        {
            List<entities.LancamentoCaixa> result = _data.GetAll(chaves, filtro, filtroDe, filtroAte);
            
            return result;
        }

        public List<entities.LancamentoCaixa> GetAll(string chaves, entities.LancamentoCaixa filtro, entities.LancamentoCaixa filtroDe, entities.LancamentoCaixa filtroAte, string sortExpression, int skip, int take)
        {
            // sortExpression goes through ToDefault with "LancadoEm desc" as the alternative
            // value. Because this is an extension method call, a null sortExpression does not
            // throw at this point.
            List<entities.LancamentoCaixa> result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression.ToDefault("LancadoEm desc"), skip, take);

            return result;
        }

        public int Count(string chaves, entities.LancamentoCaixa filtro, entities.LancamentoCaixa filtroDe, entities.LancamentoCaixa filtroAte)
        {
            int result = _data.Count(chaves, filtro, filtroDe, filtroAte);

            return result;
        }

        public entities.LancamentoCaixa PrepareNew()
        {
            // Fresh ID from Guid.NewGuid and Emissao set to DateTime.Today, which is the local
            // date at midnight. Filial, OperadorCaixa, Terminal and Tipo are new objects, and
            // nothing here sets the IDs that Prepare checks.
            entities.LancamentoCaixa result = new entities.LancamentoCaixa
            {
                ID = Guid.NewGuid(),
                Codigo = String.Empty,
                Emissao = DateTime.Today,
                Filial = new entities.Filial(),
                Historico = String.Empty,
                OperadorCaixa = new entities.Vendedor(),
                Terminal = new entities.Terminal(),
                Tipo = new entities.TipoLancamentoCaixa(),
                PeriodoFechamento = "01",
                Valor = default(decimal)
            };
            
            return result;
        }

        public entities.LancamentoCaixa Prepare(entities.LancamentoCaixa item)
        {
            // Checks run in this order and stop at the first failure, so a caller sees one message
            // at a time. For Filial and OperadorCaixa the ID checked sits one level down, on
            // Empresa and Contato.
            if (item == null)
                throw new BusinessException("Não foi possível preparar o lançamento de caixa, pois sua instância esta vazia ou nula.");
            if (item.Filial == null || item.Filial.Empresa == null || !item.Filial.Empresa.ID.ToNullIfEmpty().HasValue)
                throw new BusinessException("Por favor, informe a filial ou loja para este lançamento.");
            if (item.OperadorCaixa == null || item.OperadorCaixa.Contato == null || !item.OperadorCaixa.Contato.ID.ToNullIfEmpty().HasValue)
                throw new BusinessException("Por favor, informe o operador de caixa para este lançamento.");
            if (item.Terminal == null || !item.Terminal.ID.ToNullIfEmpty().HasValue)
                throw new BusinessException("Por favor, informe terminal para este lançamento.");
            if (item.Tipo == null || !item.Tipo.ID.ToNullIfEmpty().HasValue)
                throw new BusinessException("Por favor, informe tipo para este lançamento.");

            // The same instance is returned; Prepare checks but fills nothing in.
            return item;
        }

        public entities.LancamentoCaixa Save(entities.LancamentoCaixa item)
        {
            // Checking comes before the data call, so a BusinessException stops the save before
            // data.Save is called.
            item = Prepare(item);

            item = _data.Save(item);
            
            return item;
        }

        /// <summary>
        /// Delegates entirely to Save, with the same checks and the same data call.
        /// </summary>
        public entities.LancamentoCaixa SaveByExternalKey(entities.LancamentoCaixa item)
        {
            return Save(item);
        }

        public void Delete(Guid id)
        {
            // Builds its own data object carrying this.Credentials instead of going through _data.
            new data.LancamentoCaixa{Credentials = this.Credentials}.Delete(id);
        }

        /// <summary>
        /// codigoLoja, codigoTerminal and data are passed unchanged, and the new code comes back
        /// from the data layer as is.
        /// </summary>
        public string GetNewCodigo(string codigoLoja, string codigoTerminal, DateTime data)
        {
            return _data.GetNewCodigo(codigoLoja, codigoTerminal, data);
        }
    }
}
