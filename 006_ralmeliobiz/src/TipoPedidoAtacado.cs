/*
 * Business layer for TipoPedidoAtacado records that forwards queries, counts, grouping, saves and
 * deletes to one ralmelio.data.TipoPedidoAtacado object, whose Credentials this class exposes. It
 * derives from BaseObject rather than Base. Single-record reads pass a found item to GetFlags
 * before returning it, and Save finishes by calling Get, so a saved record goes through GetFlags
 * as well.
 */
namespace ralmelio.biz
{
    public class TipoPedidoAtacado : BaseObject
    {
        private ralmelio.data.TipoPedidoAtacado _data;

        /// <summary>
        /// Credentials is held by the data object; this property only forwards to it.
        /// </summary>
        public override System.Guid Credentials
        {
            get
            {
                return _data.Credentials;
            }
            set
            {
                _data.Credentials = value;
            }
        }

        public TipoPedidoAtacado(ralmelio.data.TipoPedidoAtacado data)
        {
            _data = data;
        }

        public TipoPedidoAtacado()
            : this(new ralmelio.data.TipoPedidoAtacado())
        {
        }

        public ralmelio.entities.TipoPedidoAtacado Get(System.Guid id)
        {
            var item = _data.Get(id);
            // GetFlags runs only on a found item; a missing id returns null untouched.
            if (item != null)
            {
                this.GetFlags(item);
            }

            return item;
        }

        public System.Collections.Generic.List<ralmelio.entities.TipoPedidoAtacado> GetAll(string chaves = null, ralmelio.entities.TipoPedidoAtacado filtro = null, ralmelio.entities.TipoPedidoAtacado filtroDe = null, ralmelio.entities.TipoPedidoAtacado filtroAte = null, System.Collections.Generic.List<ralmelio.entities.TipoPedidoAtacado> filtroEm = null, string sortExpression = null, int skip = 0, int take = 20)
        {
            // Rows returned here are not passed to GetFlags, unlike those from Get. With the
            // defaults only the first 20 matches come back.
            var items = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return items;
        }

        public int Count(string chaves, ralmelio.entities.TipoPedidoAtacado filtro, ralmelio.entities.TipoPedidoAtacado filtroDe, ralmelio.entities.TipoPedidoAtacado filtroAte, System.Collections.Generic.List<ralmelio.entities.TipoPedidoAtacado> filtroEm)
        {
            var count = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        public ralmelio.entities.TipoPedidoAtacado PrepareNew()
        {
            // Nothing is saved yet; new records start with a fresh Guid, empty Nome and Codigo,
            // Ativo true and Indicador set to Ambos.
            var item = new ralmelio.entities.TipoPedidoAtacado
            {
                ID = System.Guid.NewGuid(),
                Nome = string.Empty,
                Codigo = string.Empty,
                Ativo = true,
                Indicador = ralmelio.entities.IndicadorTipoPedidoAtacado.Ambos
            };
            return item;
        }

        public void Validate(ralmelio.entities.TipoPedidoAtacado item)
        {
            if (item == null) throw new System.BusinessException("Nenhum Tipo de Pedido de Atacado foi informado para a sua preparação.");
        }

        public ralmelio.entities.TipoPedidoAtacado Prepare(ralmelio.entities.TipoPedidoAtacado item)
        {
            return item;
        }

        public ralmelio.entities.TipoPedidoAtacado Save(ralmelio.entities.TipoPedidoAtacado item)
        {
            item = Prepare(item);
            // Prepare returns its input unchanged, so a null item is rejected here before the data
            // layer is called.
            Validate(item);
            item = _data.Save(item);
            // Re-reading through Get rather than the data object is what applies GetFlags to the
            // record handed back.
            item = Get(item.ID);
            return item;
        }

        public void Delete(System.Guid id)
        {
            _data.Delete(id);
        }

        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> GroupAll(string chaves = null, ralmelio.entities.TipoPedidoAtacado filtro = null, ralmelio.entities.TipoPedidoAtacado filtroDe = null, ralmelio.entities.TipoPedidoAtacado filtroAte = null, System.Collections.Generic.List<ralmelio.entities.TipoPedidoAtacado> filtroEm = null, string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null)
        {
            // Each result row is a dictionary from a string key to a value; expressoes,
            // agrupamentos and ordem are passed through as given.
            var items = _data.GroupAll(chaves, filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem);
            return items;
        }
    }
}
