/*
 * Passes single positions of a Saida's items straight to the data layer's ItemSaida.PosicaoSaida,
 * with no validation or calculation. It shares its data object and credentials with the ItemSaida
 * that creates it.
 */
using System;
using System.Collections.Generic;
using ralmelio.entities;
using ralmelio.data;

namespace ralmelio.biz
{
    public class PosicaoSaida : Base
    {

        /// <summary>
        /// Data-layer object, which may be the same instance an ItemSaida holds.
        /// </summary>
        private ralmelio.data.Saida _data;

        /// <summary>
        /// Setting credentials on any of the three business classes updates the document, item
        /// and position data layers together.
        /// </summary>
        public override Guid Credentials
        {
            get => _data.Credentials;
            set => Saida.SetCredentials(_data, value);
        }

        /// <summary>
        /// Receives the ItemSaida's data object when created by that class.
        /// </summary>
        public PosicaoSaida(ralmelio.data.Saida data)
        { 
           _data = data;
        }

        /// <summary>
        /// Creates a fresh data layer of its own.
        /// </summary>
        public PosicaoSaida() : this(new ralmelio.data.Saida())
        { }

        public ralmelio.entities.PosicaoSaida Get(Guid id)
        {
            ralmelio.entities.PosicaoSaida item = _data.ItemSaida.PosicaoSaida.Get(id);
            return item;
        }

        public List<ralmelio.entities.PosicaoSaida> GetAll(ralmelio.entities.PosicaoSaida filtro)
        {
            var itens = _data.ItemSaida.PosicaoSaida.GetAll(filtro);
            return itens;
        }

        public List<ralmelio.entities.PosicaoSaida> GetAll(ralmelio.entities.PosicaoSaida filtro, string sortExpression, int skip, int take)
        {
            var itens = _data.ItemSaida.PosicaoSaida.GetAll(filtro, sortExpression, skip, take);
            return itens;
        }

        public int Count(ralmelio.entities.PosicaoSaida filtro)
        {
            int count = _data.ItemSaida.PosicaoSaida.Count(filtro);
            return count;
        }

        /// <summary>
        /// Stores the position as given. The parent item's quantity and total are not recomputed
        /// here, unlike ItemSaida.Save.
        /// </summary>
        public ralmelio.entities.PosicaoSaida Save(ralmelio.entities.PosicaoSaida item)
        {
            item = _data.ItemSaida.PosicaoSaida.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.ItemSaida.PosicaoSaida.Delete(id);
        }
    }
}
