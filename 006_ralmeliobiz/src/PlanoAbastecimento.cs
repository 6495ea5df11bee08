/*
 * Business-layer entry point for PlanoAbastecimento records and their items. Each plan operation
 * builds a fresh data-layer object, copies this instance's Credentials onto it and forwards the
 * call. Item operations go through the nested ItemPlanoAbastecimento business object, which shares
 * the data object held in _data. Get loads a plan and, if it exists, fills its Itens by querying
 * items filtered by that plan's ID. Setting Credentials updates both the shared data object and
 * its item member, so it has to be set before calls for those credentials to apply.
 */
using System;
using System.Collections.Generic;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class PlanoAbastecimento : Base
    {
        /// <summary>
        /// Used for Credentials and shared with the ItemPlanoAbastecimento business object. The
        /// plan methods below do not use it; each creates its own data object per call.
        /// </summary>
        private ralmelio.data.PlanoAbastecimento _data;

        /// <summary>
        /// Reads and writes _data rather than local state. The setter also pushes the value to the
        /// item data member, so item queries made by Get run under the same credentials as the plan
        /// query.
        /// </summary>
        public override System.Guid Credentials
        {
            get { return _data.Credentials; }
            set
            {
                _data.Credentials = value;
                _data.ItemPlanoAbastecimento.Credentials = value;
            }
        }

        /// <summary>
        /// The item business object receives this same _data instance, which is what lets the
        /// Credentials setter reach its calls.
        /// </summary>
        public PlanoAbastecimento(ralmelio.data.PlanoAbastecimento data)
        {
            _data = data;
            ItemPlanoAbastecimento = new ralmelio.biz.ItemPlanoAbastecimento(_data);
        }

        public PlanoAbastecimento() : this(new ralmelio.data.PlanoAbastecimento())
        {

        }

        /// <summary>
        /// The plan comes from a new data object, while the items come through
        /// ItemPlanoAbastecimento. If the data Get returns null, no item query runs and null is
        /// returned. The filter plan holds only the ID, so items are matched by plan alone.
        /// </summary>
        public ralmelio.entities.PlanoAbastecimento Get(Guid id)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var item = data.Get(id);
            if (item != null)
            {
                var planoAbastecimento = new ralmelio.entities.PlanoAbastecimento { ID = id };
                item.Itens = ItemPlanoAbastecimento.GetAll(new ralmelio.entities.ItemPlanoAbastecimento { PlanoAbastecimento = planoAbastecimento });
            }
            return item;
        }

        /// <summary>
        /// Same as Get(id), but the item filter also carries filialOrigem, so Itens holds only this
        /// plan's items for that FilialOrigem.
        /// </summary>
        public ralmelio.entities.PlanoAbastecimento Get(Guid id, Filial filialOrigem)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var item = data.Get(id);
            if (item != null)
            {
                var planoAbastecimento = new ralmelio.entities.PlanoAbastecimento { ID = id };
                item.Itens = ItemPlanoAbastecimento.GetAll(
                    new ralmelio.entities.ItemPlanoAbastecimento { PlanoAbastecimento = planoAbastecimento, FilialOrigem = filialOrigem });
            }

            return item;
        }

        public List<ralmelio.entities.PlanoAbastecimento> GetAll()
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var itens = data.GetAll();
            return itens;
        }

        public List<ralmelio.entities.PlanoAbastecimento> GetAll(string chave, ralmelio.entities.PlanoAbastecimento filtro, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var itens = data.GetAll(chave, filtro, sortExpression, skip, take);
            return itens;
        }

        public List<ralmelio.entities.PlanoAbastecimento> GetAll(string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var itens = data.GetAll(sortExpression, skip, take);
            return itens;
        }

        public int Count()
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var count = data.Count();
            return count;
        }

        public List<ralmelio.entities.PlanoAbastecimento> GetAll(string chaves, ralmelio.entities.PlanoAbastecimento filtro, ralmelio.entities.PlanoAbastecimento filtroDe, ralmelio.entities.PlanoAbastecimento filtroAte)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var itens = data.GetAll(chaves, filtro, filtroDe, filtroAte);
            return itens;
        }

        public List<ralmelio.entities.PlanoAbastecimento> GetAll(string chaves, ralmelio.entities.PlanoAbastecimento filtro, ralmelio.entities.PlanoAbastecimento filtroDe, ralmelio.entities.PlanoAbastecimento filtroAte, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var itens = data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return itens;
        }

        public int Count(string chaves, ralmelio.entities.PlanoAbastecimento filtro, ralmelio.entities.PlanoAbastecimento filtroDe, ralmelio.entities.PlanoAbastecimento filtroAte)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            var count = data.Count(chaves, filtro, filtroDe, filtroAte);
            return count;
        }

        ///<summary>Este método deve ser usado apenas por importação de dados de outros softwares.</summary>
        public ralmelio.entities.PlanoAbastecimento SaveByExternalKey(ralmelio.entities.PlanoAbastecimento item)
        {
            // Like Save, this returns the data layer's result rather than the argument.
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            item = data.SaveByExternalKey(item);
            return item;
        }

        /// <summary>
        /// This method makes no item calls. Whether the entries in item.Itens are stored depends on
        /// the data layer's Save.
        /// </summary>
        public ralmelio.entities.PlanoAbastecimento Save(ralmelio.entities.PlanoAbastecimento item)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            item = data.Save(item);
            return item;
        }

        /// <summary>
        /// Deletes only through the plan data object; no item delete call is made here.
        /// </summary>
        public void Delete(Guid id)
        {
            var data = new ralmelio.data.PlanoAbastecimento();
            data.Credentials = Credentials;
            data.Delete(id);
        }

        /// <summary>
        /// Set by the constructor. If it is replaced, the new object does not necessarily share
        /// _data, and the Credentials setter would then not reach the new object's data.
        /// </summary>
        public ralmelio.biz.ItemPlanoAbastecimento ItemPlanoAbastecimento { get; set; }
    }
}
