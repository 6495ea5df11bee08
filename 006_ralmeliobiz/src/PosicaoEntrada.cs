/*
 * Passes entry-position reads, counts, saves and deletes straight to the
 * ItemEntrada.PosicaoEntrada part of the data layer, with no checks or calculations of its own.
 */
namespace ralmelio.biz
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PosicaoEntrada : Base
    {
        private ralmelio.data.Entrada _data;

        /// <summary>
        /// ItemEntrada passes its own data instance here, so both objects share one source.
        /// </summary>
        public PosicaoEntrada(ralmelio.data.Entrada data)
        {
            _data = data;
        }

        public PosicaoEntrada()
            : this(new ralmelio.data.Entrada())
        { }

        public ralmelio.entities.PosicaoEntrada Get(Guid id)
        {
            var retorno =
                _data.ItemEntrada.PosicaoEntrada.Get(id);

            return retorno;
        }

        public List<ralmelio.entities.PosicaoEntrada> GetAll(ralmelio.entities.PosicaoEntrada filtro)
        {
            var retorno =
                _data.ItemEntrada.PosicaoEntrada.GetAll(filtro);

            return retorno;
        }

        public List<ralmelio.entities.PosicaoEntrada> GetAll(ralmelio.entities.PosicaoEntrada filtro, string sortExpression, int skip, int take)
        {
            var retorno =
                _data.ItemEntrada.PosicaoEntrada.GetAll(filtro, sortExpression, skip, take);

            return retorno;
        }

        public int Count(ralmelio.entities.PosicaoEntrada filtro)
        {
            var retorno =
                _data.ItemEntrada.PosicaoEntrada.Count(filtro);

            return retorno;
        }

        /// <summary>
        /// Saving a position alone doesn't recompute the owning item's Quantidade or ValorTotal;
        /// ItemEntrada.Prepare derives those from the positions.
        /// </summary>
        public ralmelio.entities.PosicaoEntrada Save(ralmelio.entities.PosicaoEntrada item)
        {
            item = _data.ItemEntrada.PosicaoEntrada.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemEntrada.PosicaoEntrada.Delete(id);
        }
    }
}
