/*
 * Passes entities.GrupoComposicaoImposto reads, list and paged queries, counts, saves and deletes
 * to data.GrupoComposicaoImposto, each on a fresh data object carrying this.Credentials. Only Get
 * does more. After loading the record, it fills Produtos and ComposicoesImposto with two further
 * queries on the same data object. A Get that finds its record therefore makes three data calls,
 * while the list methods return records without this class loading either collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class GrupoComposicaoImposto : Base
    {
        public entities.GrupoComposicaoImposto Get(Guid id)
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto() { Credentials = this.Credentials };
            entities.GrupoComposicaoImposto result = data.Get(id);
            // Both child queries run only when the record was found, so a missing id returns null
            // after a single call. Both are keyed by the id argument, the same value that loaded
            // the record.
            if (result != null)
            {
                result.Produtos = data.GetProdutoByGrupo(id);
                result.ComposicoesImposto = data.GetComposticaoImpostoByGrupo(id);
            }
            return result;
        }

        /// <summary>
        /// Records come back as the data layer returns them; Produtos and ComposicoesImposto are
        /// not loaded here, so callers needing them call Get for each record.
        /// </summary>
        public List<entities.GrupoComposicaoImposto> GetAll()
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto() { Credentials = this.Credentials };
            List<entities.GrupoComposicaoImposto> result = data.GetAll();
            
            return result;
        }

        /// <summary>
        /// sortExpression, skip and take go through unchanged; the paging and sort rules belong to
        /// the data layer.
        /// </summary>
        public List<entities.GrupoComposicaoImposto> GetAll(string sortExpression, int skip, int take)
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto() { Credentials = this.Credentials };
            List<entities.GrupoComposicaoImposto> result = data.GetAll(sortExpression, skip, take);
            
            return result;
        }
        
        public int Count()
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto() { Credentials = this.Credentials };
            int result = data.Count();
            
            return result;
        }

        /// <summary>
        /// chave and filtro are forwarded together, and Count(chave, filtro) takes the same pair.
        /// </summary>
        public List<entities.GrupoComposicaoImposto> GetAll(string chave, entities.GrupoComposicaoImposto filtro)
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto() { Credentials = this.Credentials };
            List<entities.GrupoComposicaoImposto> result = data.GetAll(chave, filtro);
            
            return result;
        }

        public List<entities.GrupoComposicaoImposto> GetAll(string chave, entities.GrupoComposicaoImposto filtro, string sortExpression, int skip, int take)
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto() { Credentials = this.Credentials };
            List<entities.GrupoComposicaoImposto> result = data.GetAll(chave, filtro, sortExpression, skip, take);
            
            return result;
        }

        public int Count(string chave, entities.GrupoComposicaoImposto filtro)
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto() { Credentials = this.Credentials };
            int result = data.Count(chave, filtro);
            
            return result;
        }

        /// <summary>
        /// The data layer's result replaces the argument. Whatever Produtos and ComposicoesImposto
        /// the item holds go with it, and this class adds no separate save for them.
        /// </summary>
        public entities.GrupoComposicaoImposto Save(entities.GrupoComposicaoImposto item)
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto { Credentials = this.Credentials };
            item = data.Save(item);

            return item;
        }

        /// <summary>
        /// Like every other method here, uses a fresh data object carrying the current Credentials.
        /// </summary>
        public void Delete(Guid id)
        {
            data.GrupoComposicaoImposto data = new data.GrupoComposicaoImposto { Credentials = this.Credentials };
            data.Delete(id);
        }
    }
}
