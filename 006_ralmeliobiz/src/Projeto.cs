/*
 * Business layer for Projeto records, passing reads, paged lists, counts, grouping, saves and
 * deletes to a single ralmelio.data.Projeto object. It adds a null check and a factory for blank
 * records. Credentials lives on that data object and must be set there, through this property,
 * before store calls.
 */
namespace ralmelio.biz
{
    public class Projeto : Base
    {
        private ralmelio.data.Projeto _data;

        /// <summary>
        /// Forwards to the data object, so credentials are shared by every business object wrapping
        /// the same data instance.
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

        public Projeto(ralmelio.data.Projeto data)
        {
            _data = data;
        }

        /// <summary>
        /// Supplies its own data object; use the other constructor to share or replace it.
        /// </summary>
        public Projeto()
            : this(new ralmelio.data.Projeto())
        {
        }

        public ralmelio.entities.Projeto Get(System.Guid id)
        {
            var item = _data.Get(id);
            return item;
        }

        /// <summary>
        /// The defaults skip 0 and take 20, giving the first page. Count with the same filters
        /// gives the total, so a total of 41 with take 20 needs three pages, the last holding 1.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.Projeto> GetAll(string chaves = null, ralmelio.entities.Projeto filtro = null, ralmelio.entities.Projeto filtroDe = null, ralmelio.entities.Projeto filtroAte = null, System.Collections.Generic.List<ralmelio.entities.Projeto> filtroEm = null, string sortExpression = null, int skip = 0, int take = 20)
        {
            var items = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return items;
        }

        public int Count(string chaves, ralmelio.entities.Projeto filtro, ralmelio.entities.Projeto filtroDe, ralmelio.entities.Projeto filtroAte, System.Collections.Generic.List<ralmelio.entities.Projeto> filtroEm)
        {
            var count = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return count;
        }

        public ralmelio.entities.Projeto PrepareNew()
        {
            // Nothing is saved here; the record gets its fresh Guid, empty Nome and Codigo, and
            // Ativo true only in memory.
            var item = new ralmelio.entities.Projeto
            {
                ID = System.Guid.NewGuid(),
                Nome = string.Empty,
                Codigo = string.Empty,
                Ativo = true
            };
            return item;
        }

        public void Validate(ralmelio.entities.Projeto item)
        {
            if (item == null) throw new System.BusinessException("Nenhuma demanda foi informada para a sua preparação.");
        }

        public ralmelio.entities.Projeto Prepare(ralmelio.entities.Projeto item)
        {
            return item;
        }

        public ralmelio.entities.Projeto Save(ralmelio.entities.Projeto item)
        {
            item = Prepare(item);
            // Prepare passes the item through as is, so a null item is rejected here before the
            // data layer sees it.
            Validate(item);
            item = _data.Save(item);
            // Re-reads by ID, so the caller gets what the store now holds, not the object that was
            // sent.
            item = Get(item.ID);
            return item;
        }

        public void Delete(System.Guid id)
        {
            _data.Delete(id);
        }

        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> GroupAll(string chaves = null, ralmelio.entities.Projeto filtro = null, ralmelio.entities.Projeto filtroDe = null, ralmelio.entities.Projeto filtroAte = null, System.Collections.Generic.List<ralmelio.entities.Projeto> filtroEm = null, string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null)
        {
            var items = _data.GroupAll(chaves, filtro, filtroDe, filtroAte, filtroEm, expressoes, agrupamentos, ordem);
            return items;
        }
    }
}
