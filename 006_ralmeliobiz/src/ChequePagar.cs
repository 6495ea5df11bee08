/*
 * Exposes cheque records and their settlements (liquidações) to callers by delegating every query,
 * count, total, save and delete to a single data-layer ChequePagar object. The outer class owns
 * that data object and builds the LiquidacaoChequePagar business object on the same instance, so
 * both read and write through one shared data object. Setting Credentials on the outer class
 * pushes the value into both the cheque data object and its nested settlement data object. New
 * records get their ID from PrepareNew but are stored only when Save is called.
 */
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;
using data = ralmelio.data;

namespace ralmelio.biz
{
    public class ChequePagar : Base
    {
        /// <summary>
        /// Shared with the LiquidacaoChequePagar instance built in the constructor, so both classes
        /// act on the same data object.
        /// </summary>
        private data.ChequePagar _data;

        public override System.Guid Credentials
        {
            get { return _data.Credentials; }
            // Writes both credentials so that cheque queries and settlement queries run under the
            // same value; the settlement class's getter reads the nested one, so it sees this
            // change too.
            set
            {
                _data.Credentials = value;
                _data.LiquidacaoChequePagar.Credentials = value;
            }
        }

        public ChequePagar(data.ChequePagar data)
        {
            _data = data;
            // _data must already be assigned here, because the settlement object is handed this
            // same instance rather than creating its own.
            LiquidacaoChequePagar = new LiquidacaoChequePagar(_data);
        }

        /// <summary>
        /// Builds its own data object, which then also serves the settlement object through the
        /// chained constructor.
        /// </summary>
        public ChequePagar() : this(new data.ChequePagar())
        {

        }


        public entities.ChequePagar Get(System.Guid id)
        {
            var item = _data.Get(id);
            return item;
        }

        /// <summary>
        /// Unpaged lookup; chaves and filtro are passed to the data layer as they are, with no
        /// checks here.
        /// </summary>
        public List<entities.ChequePagar> GetAll(string chaves, entities.ChequePagar filtro)
        {
            List<entities.ChequePagar> itens = _data.GetAll(chaves, filtro);
            return itens;
        }

        /// <summary>
        /// Paged variant: skip and take are forwarded unchanged, so paging and sorting depend
        /// entirely on the data layer.
        /// </summary>
        public List<entities.ChequePagar> GetAll(string chaves, entities.ChequePagar filtro, string sortExpression, int skip, int take)
        {
            List<entities.ChequePagar> itens = _data.GetAll(chaves, filtro, sortExpression, skip, take);
            return itens;
        }

        /// <summary>
        /// Takes the same chaves and filtro as the unpaged GetAll, with no paging.
        /// </summary>
        public int Count(string chaves, entities.ChequePagar filtro)
        {
            int count = _data.Count(chaves, filtro);
            return count;
        }

        public Dictionary<string, object> Totalize(string chaves, entities.ChequePagar filtro)
        {
            // Passing null for filtroDe and filtroAte gives a total with no range bounds.
            var totais = Totalize(chaves, filtro, null, null);
            return totais;
        }


        /// <summary>
        /// filtroDe and filtroAte bound a range on top of the plain filtro.
        /// </summary>
        public List<entities.ChequePagar> GetAll(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte)
        {
            List<entities.ChequePagar> itens = _data.GetAll(chaves, filtro, filtroDe, filtroAte);
            return itens;
        }

        public List<entities.ChequePagar> GetAll(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte, string sortExpression, int skip, int take)
        {
            List<entities.ChequePagar> itens = _data.GetAll(chaves, filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return itens;
        }
        public int Count(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte)
        {
            int count = _data.Count(chaves, filtro, filtroDe, filtroAte);
            return count;
        }

        /// <summary>
        /// Sums the four money columns over the records the filters select and returns them as one
        /// dictionary.
        /// </summary>
        public Dictionary<string, object> Totalize(string chaves, entities.ChequePagar filtro, entities.ChequePagar filtroDe, entities.ChequePagar filtroAte)
        {
            // Each string pairs a result name with its aggregate, so the dictionary returned for a
            // row uses these four names.
            var expressoes = new string[] {
                    "ValorOriginal = sum(ValorOriginal)",
                    "ValorEmAberto = sum(ValorEmAberto)",
                    "ValorLiquidado = sum(ValorLiquidado)",
                    "ValorAbatido = sum(ValorAbatido)"                    
                };
            // With no grouping and no ordering, the aggregates cover the whole filtered set.
            string[] agrupamentos = null;
            string[] ordem = null;
            // Only the first row GroupAll returns is kept; FirstOrDefault yields null when it
            // returns no rows, so callers must handle a null result.
            var totais = _data.GroupAll(chaves, filtro, filtroDe, filtroAte, expressoes, agrupamentos, ordem).FirstOrDefault();
            return totais;
        }

        /// <summary>
        /// Only assigns a new Guid; nothing is stored until Save.
        /// </summary>
        public entities.ChequePagar PrepareNew()
        {
            var item = new entities.ChequePagar()
            {
                ID = System.Guid.NewGuid()
            };

            return item;
        }

        /// <summary>
        /// Returns the item unchanged.
        /// </summary>
        public entities.ChequePagar Prepare(entities.ChequePagar item)
        {
            return item;
        }

        public entities.ChequePagar Save(entities.ChequePagar item)
        {
            // The caller gets back whatever instance the data layer returns, which may not be the
            // object passed in.
            item = _data.Save(item);
            return item;
        }

        public void Delete(System.Guid id)
        {
            _data.Delete(id);
        }

        /// <summary>
        /// Has a public setter, so replacing it can break the shared data object and credential
        /// link set up in the constructor.
        /// </summary>
        public LiquidacaoChequePagar LiquidacaoChequePagar { get; set; }
    }

    public class LiquidacaoChequePagar : Base
    {
        private data.ChequePagar _data;

        /// <summary>
        /// Reads and writes only the nested settlement credentials on the shared data object.
        /// </summary>
        public override System.Guid Credentials
        {
            get { return _data.LiquidacaoChequePagar.Credentials; }
            set { _data.LiquidacaoChequePagar.Credentials = value; }
        }

        public LiquidacaoChequePagar(data.ChequePagar data)
        {
            _data = data;
        }
        /// <summary>
        /// Creates its own data object, so this instance does not share credentials with any
        /// ChequePagar business object.
        /// </summary>
        public LiquidacaoChequePagar() : this(new data.ChequePagar())
        {
        }

        public entities.LiquidacaoChequePagar Get(System.Guid id)
        {
            var item = _data.LiquidacaoChequePagar.Get(id);
            return item;
        }

        public List<entities.LiquidacaoChequePagar> GetAll(entities.LiquidacaoChequePagar filtro)
        {
            List<entities.LiquidacaoChequePagar> itens = _data.LiquidacaoChequePagar.GetAll(filtro);
            return itens;
        }

        public List<entities.LiquidacaoChequePagar> GetAll(entities.LiquidacaoChequePagar filtro, string sortExpression, int skip, int take)
        {
            List<entities.LiquidacaoChequePagar> itens = _data.LiquidacaoChequePagar.GetAll(filtro, sortExpression, skip, take);
            return itens;
        }

        public int Count(entities.LiquidacaoChequePagar filtro)
        {
            int count = _data.LiquidacaoChequePagar.Count(filtro);
            return count;
        }

        public List<entities.LiquidacaoChequePagar> GetAll(entities.LiquidacaoChequePagar filtro, entities.LiquidacaoChequePagar filtroDe, entities.LiquidacaoChequePagar filtroAte)
        {
            List<entities.LiquidacaoChequePagar> itens = _data.LiquidacaoChequePagar.GetAll(filtro, filtroDe, filtroAte);
            return itens;
        }

        public List<entities.LiquidacaoChequePagar> GetAll(entities.LiquidacaoChequePagar filtro, entities.LiquidacaoChequePagar filtroDe, entities.LiquidacaoChequePagar filtroAte, string sortExpression, int skip, int take)
        {
            List<entities.LiquidacaoChequePagar> itens = _data.LiquidacaoChequePagar.GetAll(filtro, filtroDe, filtroAte, sortExpression, skip, take);
            return itens;
        }

        public int Count(entities.LiquidacaoChequePagar filtro, entities.LiquidacaoChequePagar filtroDe, entities.LiquidacaoChequePagar filtroAte)
        {
            int count = _data.LiquidacaoChequePagar.Count(filtro, filtroDe, filtroAte);
            return count;
        }

        /// <summary>
        /// Links the new settlement to the given cheque and gives it a fresh Guid; nothing is
        /// stored until Save.
        /// </summary>
        public entities.LiquidacaoChequePagar PrepareNew(entities.ChequePagar cheque)
        {
            var item = new entities.LiquidacaoChequePagar()
            {
                ID = System.Guid.NewGuid(),
                Cheque = cheque
            };

            return item;
        }

        public entities.LiquidacaoChequePagar Prepare(entities.LiquidacaoChequePagar item)
        {
            return item;
        }

        public entities.LiquidacaoChequePagar Save(entities.LiquidacaoChequePagar item)
        {
            item = _data.LiquidacaoChequePagar.Save(item);
            return item;
        }

        public void Delete(System.Guid id)
        {
            _data.LiquidacaoChequePagar.Delete(id);
        }
    }


}
